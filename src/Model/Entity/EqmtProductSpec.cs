/*
 * Product spec keyed by product_code. Readings find it by eqmt_id and the string product_type to
 * get product_type_name, and only the first match is used.
 */
using SqlSugar;

namespace dralavel.Model.Entity
{
    /// <summary>
    /// 产品规格
    /// </summary>
    public class EqmtProductSpec
    {
        [SugarColumn(IsPrimaryKey = true)]
        public string product_code { get; set; }
        public int eqmt_id { get; set; }
        public string product_type { get; set; }
        public string product_type_name { get; set; }
        public string product_spec_data { get; set; }
    }
}
