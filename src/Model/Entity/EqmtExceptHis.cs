/*
 * One exception reading given to CollectDataDaily01, matched to the equipment's master rows by
 * registor_address.
 */
namespace dralavel.Model.Entity
{
    /// <summary>
    /// 设备异常历史
    /// </summary>
    public class EqmtExceptHis
    {
        public string collect_id { get; set; }
        public int eqmt_id { get; set; }
        public string registor_address { get; set; }
        public int? qc_result { get; set; }
        public int? except_type { get; set; }
        public int? eqmt_except_level { get; set; }
    }
}
