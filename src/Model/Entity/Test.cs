/*
 * Test row with a long identity Id, IsDeleted and UpdatedTime taken from RootEntityTkey. Every
 * column it declares itself may be null.
 */
namespace dralavel.Model.Entity
{
    /// <summary>
    /// Test
    /// </summary>
    public class Test : RootEntityTkey<long>
    {
        public string Txt1 { get; set; }
        public double? Flo1 { get; set; }
        public string UnitCode { get; set; }
        public string UnitName { get; set; }
        public string UnitHelpCode { get; set; }
        public int? Sort { get; set; }
        public string Remark { get; set; }
    }
}
