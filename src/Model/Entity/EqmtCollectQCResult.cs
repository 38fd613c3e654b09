/*
 * QC row built by ConvertQC for one exception reading and shift. CollectDataDaily01 replaces a
 * shift's rows on each call and keeps only those with except_type 0.
 */
namespace dralavel.Model.Entity
{
    /// <summary>
    /// QC结果
    /// </summary>
    public class EqmtCollectQCResult
    {
        public DateTime? shift_begin_dt { get; set; }
        public string collect_id { get; set; }
        public int eqmt_id { get; set; }
        public string registor_address { get; set; }
        public int? except_type { get; set; }
        public string except_type_name { get; set; }
        public string except_message { get; set; }
        public int? qc_result { get; set; }
    }
}
