/*
 * Row types for one collection of line values. Eqmt13 holds the equipment id, a collect_id, an
 * optional creation time and one property per register-named value. Eqmt15 inherits all of them
 * and adds none, so the two lines share one shape.
 */
namespace dralavel.Model.Entity
{
    /// <summary>
    /// 13线数据
    /// </summary>
    public class Eqmt13
    {
        public int eqmt_id { get; set; }
        public string collect_id { get; set; }
        public DateTime? gmt_create { get; set; }
        /// <summary>
        /// l271 to l273 and m88 are the byte properties, and d10650 is the only decimal one; every
        /// other value is an int.
        /// </summary>
        public byte l271 { get; set; }
        public byte l272 { get; set; }
        public byte l273 { get; set; }
        public int d60 { get; set; }
        public int d5030 { get; set; }
        public int d5032 { get; set; }
        public int d10398 { get; set; }
        public int d10448 { get; set; }
        public decimal d10650 { get; set; }
        public int d10700 { get; set; }
        public int d10750 { get; set; }
        public byte m88 { get; set; }
        public int d10240 { get; set; }
        public int d10250 { get; set; }
        public int d10260 { get; set; }
        public int d10270 { get; set; }
        public int d900 { get; set; }
        public int d901 { get; set; }
        public int d902 { get; set; }
        public int d903 { get; set; }
        public int d904 { get; set; }
        public int d905 { get; set; }
        public int d906 { get; set; }
        public int d907 { get; set; }
        public int d908 { get; set; }
        public int d909 { get; set; }
        public int d910 { get; set; }
        public int d911 { get; set; }
        public int d950 { get; set; }
        public int d952 { get; set; }
        public int d954 { get; set; }
        public int d10900 { get; set; }
        public int d10950 { get; set; }
        public int d10970 { get; set; }
    }

    /// <summary>
    /// 15线数据, same register map as line 13
    /// </summary>
    public class Eqmt15 : Eqmt13
    {
    }
}
