/*
 * One shift row per equipment. CollectDataDaily01 inserts it when a shift starts and updates it in
 * place for later readings of that shift. Most columns copy today's values from the reading; speed
 * and oee are computed there.
 */
using SqlSugar;

namespace dralavel.Model.Entity
{
    /// <summary>
    /// 每日班次数据
    /// </summary>
    public class EqmtCollectDailyShift
    {
        /// <summary>
        /// Identity key that the database assigns on insert, so new rows leave it unset.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public long id { get; set; }
        public int eqmt_id { get; set; }
        public string line_name { get; set; }
        public string product { get; set; }
        public string product_type { get; set; }
        public string product_type_name { get; set; }
        /// <summary>
        /// Used to pick an equipment's latest shift and to key that shift's QC results.
        /// </summary>
        public DateTime? shift_begin_dt { get; set; }
        public DateTime? shift_begin_time { get; set; }
        public DateTime? shift_end_time { get; set; }
        /// <summary>
        /// Whole units per minute of run time with the remainder dropped, e.g. 108 for 5400 pieces
        /// in 3000 s.
        /// </summary>
        public int speed { get; set; }
        public int total_product_qty { get; set; }
        public int intraday_product_qty { get; set; }
        public int intraday_ok_qty { get; set; }
        public int intraday_ng_qty { get; set; }
        public decimal intraday_yield_rate { get; set; }
        public int intraday_eqmt_run_time { get; set; }
        public int intraday_eqmt_work_time { get; set; }
        public int intraday_eqmt_stop_time { get; set; }
        public decimal intraday_eqmt_work_rate { get; set; }
        public int intraday_eqmt_stop_times { get; set; }
        public decimal oee { get; set; }
        public decimal total_cnt { get; set; }
        public decimal qualified_cnt { get; set; }
        public decimal p_total_cnt { get; set; }
        public decimal plan_work_time { get; set; }
        /// <summary>
        /// gmt_create and create_time are set on insert, and update_time and gmt_modified on each
        /// update.
        /// </summary>
        public DateTime? gmt_create { get; set; }
        public DateTime? create_time { get; set; }
        public DateTime? update_time { get; set; }
        public DateTime? gmt_modified { get; set; }
    }
}
