/*
 * Current exception built by ConvertExcept. It is stored only on a new stop, and only for
 * except_type 1, 2 or 3.
 */
namespace dralavel.Model.Entity
{
    /// <summary>
    /// 设备当前异常
    /// </summary>
    public class EqmtExcept
    {
        public string collect_id { get; set; }
        public int eqmt_id { get; set; }
        public string registor_address { get; set; }
        public int? qc_result { get; set; }
        public int? except_type { get; set; }
    }
}
