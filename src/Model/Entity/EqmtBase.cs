/*
 * Base row of one equipment, keyed by eqmt_id through SqlSugar's primary key attribute.
 * CreateEqmtCollectAddData and CollectDataDaily01 copy line_name and product from it into their
 * own rows. They also take strand_speed as the standard speed that the OEE speed factor divides
 * by.
 */
using SqlSugar;

namespace dralavel.Model.Entity
{
    /// <summary>
    /// 设备基础信息: status and KPIs of one equipment
    /// </summary>
    public class EqmtBase
    {
        [SugarColumn(IsPrimaryKey = true)]
        public int eqmt_id { get; set; }
        public string eqmt_code { get; set; }
        public string line_name { get; set; }
        public string product { get; set; }
        public string product_code { get; set; }
        /// <summary>
        /// A zero here turns the speed factor, and with it oee, into 0. Otherwise a reading speed
        /// of 120 against 150 gives a factor of 0.8.
        /// </summary>
        public int strand_speed { get; set; }
        public int? eqmt_using { get; set; }
        public int eqmt_structure { get; set; }
        public int eqmt_valid { get; set; }
        public string lot_num { get; set; }
        public int eqmt_status_code { get; set; }
        public string crack_rate { get; set; }
        public string yield_rate { get; set; }
        public decimal mtbf { get; set; }
        public decimal mttr { get; set; }
        public decimal nameplate_capacity { get; set; }
        public decimal output_reality { get; set; }
        public decimal design_capacity { get; set; }
        public decimal capacity_rate { get; set; }
    }
}
