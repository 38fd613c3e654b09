/*
 * Row types for one collection of line values: the equipment id, collect_id, an optional creation
 * time and register-named values. Eqmt2 and Eqmt20 both inherit it unchanged, so three lines share
 * this shape.
 */
namespace dralavel.Model.Entity
{
    /// <summary>
    /// 7线数据
    /// </summary>
    public class Eqmt7
    {
        public int eqmt_id { get; set; }
        public string collect_id { get; set; }
        public DateTime? gmt_create { get; set; }
        public int d2000 { get; set; }
        public int w10 { get; set; }
        public int d9500 { get; set; }
        public int d9502 { get; set; }
        public int d9554 { get; set; }
        public int d9504 { get; set; }
        public int d9506 { get; set; }
        public int d9508 { get; set; }
        public int d9510 { get; set; }
        public int d9522 { get; set; }
        /// <summary>
        /// d9524, d9526 and d9528 are the decimal values; all the others are ints.
        /// </summary>
        public decimal d9524 { get; set; }
        public decimal d9526 { get; set; }
        public decimal d9528 { get; set; }
        public int d9530 { get; set; }
    }

    /// <summary>
    /// 2线数据, same register map as line 7
    /// </summary>
    public class Eqmt2 : Eqmt7
    {
    }

    /// <summary>
    /// 20线数据, same register map as line 7
    /// </summary>
    public class Eqmt20 : Eqmt7
    {
    }
}
