/*
 * Row types for one collection of line values, named by r and d registers, with the equipment id,
 * collect_id and an optional creation time. Eqmt18 inherits every property unchanged.
 */
namespace dralavel.Model.Entity
{
    /// <summary>
    /// 17线数据, read from two PLC ports
    /// </summary>
    public class Eqmt17
    {
        public int eqmt_id { get; set; }
        public string collect_id { get; set; }
        public DateTime? gmt_create { get; set; }
        public int r622 { get; set; }
        public int r602 { get; set; }
        public int r600 { get; set; }
        public int r604 { get; set; }
        public decimal r612 { get; set; }
        public int r651 { get; set; }
        public int r652 { get; set; }
        public int r661 { get; set; }
        public int r662 { get; set; }
        public int r702 { get; set; }
        public int r700 { get; set; }
        public decimal r682 { get; set; }
        public int r689 { get; set; }
        /// <summary>
        /// d10 is a string here, unlike the int d10 of Eqmt16.
        /// </summary>
        public string d10 { get; set; }
        public int d0 { get; set; }
        public byte m610 { get; set; }
        public byte m6490 { get; set; }
    }

    /// <summary>
    /// 18线数据, same register map as line 17
    /// </summary>
    public class Eqmt18 : Eqmt17
    {
    }
}
