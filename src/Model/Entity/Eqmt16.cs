/*
 * Row types for one collection of line values: the equipment id, a collect_id, an optional
 * creation time and one property per register-named value. Eqmt19 inherits all of them unchanged,
 * so the two lines share one shape.
 */
namespace dralavel.Model.Entity
{
    /// <summary>
    /// 16线数据
    /// </summary>
    public class Eqmt16
    {
        public int eqmt_id { get; set; }
        public string collect_id { get; set; }
        public DateTime? gmt_create { get; set; }
        public int d10 { get; set; }
        public int d0 { get; set; }
        public int d4000 { get; set; }
        public int d4002 { get; set; }
        public int d4004 { get; set; }
        public int d4006 { get; set; }
        /// <summary>
        /// d4008 and d4080 are the decimal values, and m40 and m6490 are bytes; the rest are ints.
        /// </summary>
        public decimal d4008 { get; set; }
        public int d4022 { get; set; }
        public int d4030 { get; set; }
        public int d4032 { get; set; }
        public int d4042 { get; set; }
        public int d4050 { get; set; }
        public int d4052 { get; set; }
        public int d4062 { get; set; }
        public int d4070 { get; set; }
        public int d4072 { get; set; }
        public decimal d4080 { get; set; }
        public byte m40 { get; set; }
        public byte m6490 { get; set; }
    }

    /// <summary>
    /// 19线数据, same register map as line 16
    /// </summary>
    public class Eqmt19 : Eqmt16
    {
    }
}
