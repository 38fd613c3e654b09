/*
 * Result of CreateEqmtCollectAddData: the equipment's names and product type, its status, oee, and
 * the quantity and time increases since the previous reading.
 */
namespace dralavel.Model.Entity
{
    /// <summary>
    /// OEE and the increase since the previous reading
    /// </summary>
    public class EqmtCollectAddData
    {
        public int eqmt_id { get; set; }
        public string line_name { get; set; }
        public string product { get; set; }
        public string product_type { get; set; }
        public string product_type_name { get; set; }
        public byte eqmt_status { get; set; }
        public decimal oee { get; set; }
        public long add_qty { get; set; }
        public long add_qty_ok { get; set; }
        public long add_qty_ng { get; set; }
        public decimal add_during_time { get; set; }
        public DateTime? add_datetime { get; set; }
        /// <summary>
        /// Set when the object is built. add_datetime copies this value and add_during_time is
        /// measured from it.
        /// </summary>
        public DateTime? gmt_create { get; set; } = DateTime.Now;
    }
}
