namespace dralavel.Model.Entity
{
    /// <summary>
    /// 异常主数据: what a register address means on an equipment
    /// </summary>
    public class EqmtExceptMaster
    {
        public int except_type_id { get; set; }
        public int eqmt_id { get; set; }
        public string eqmt_code { get; set; }
        public string registor_address { get; set; }
        public int? except_type { get; set; }
        public string except_type_name { get; set; }
        public string except_message { get; set; }
    }
}
