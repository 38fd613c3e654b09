/*
 * One reading of a line, as passed to CreateEqmtCollectAddData and CollectDataDaily01: product
 * type, speed, total and today's counts, today's times and rates, status flags and oee. gmt_create
 * defaults to the construction time. The stored row with the latest gmt_create is the earlier
 * reading that CreateEqmtCollectAddData subtracts from.
 */
namespace dralavel.Model.Entity
{
    /// <summary>
    /// 设备公共数据: one reading of a line
    /// </summary>
    public class EqmtPubData
    {
        public string collect_id { get; set; }
        public int eqmt_id { get; set; }
        public string product_type { get; set; }
        public string product_type_name { get; set; }
        public int speed { get; set; }
        public int total_product_qty { get; set; }
        public int intraday_product_qty { get; set; }
        public int intraday_ok_qty { get; set; }
        public int intraday_ng_qty { get; set; }
        /// <summary>
        /// Multiplied into oee as stored, with no scaling, so 0.98 enters as 0.98.
        /// </summary>
        public decimal intraday_yield_rate { get; set; }
        public int intraday_eqmt_run_time { get; set; }
        /// <summary>
        /// Divisor of the OEE time factor; a zero here makes that factor 0.
        /// </summary>
        public int intraday_eqmt_work_time { get; set; }
        public int intraday_eqmt_stop_time { get; set; }
        public decimal intraday_eqmt_work_rate { get; set; }
        public int intraday_eqmt_stop_times { get; set; }
        public byte eqmt_status { get; set; }
        public byte eqmt_except_flag { get; set; }
        public byte eqmt_alarm_flag { get; set; }
        public decimal oee { get; set; }
        public int? eqmt_using { get; set; }
        public string lot_num { get; set; }
        public string product_code { get; set; }
        public int eqmt_status_code { get; set; }
        public DateTime? gmt_create { get; set; } = DateTime.Now;
    }
}
