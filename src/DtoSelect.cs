namespace dralavel.Services
{
    /// <summary>
    /// 下拉选择
    /// </summary>
    public class DtoSelect<T>
    {
        /// <summary>
        /// Value
        /// </summary>
        public T value { get; set; }

        /// <summary>
        /// Label
        /// </summary>
        public string label { get; set; }

        /// <summary>
        /// TypeCode
        /// </summary>
        public string typeCode { get; set; }

        /// <summary>
        /// ParentCode
        /// </summary>
        public string parentCode { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int? sort { get; set; } = null;

        /// <summary>
        /// 扩展列(字符串)01
        /// </summary>
        public string strExtend01 { get; set; }

        /// <summary>
        /// 扩展列(字符串)02
        /// </summary>
        public string strExtend02 { get; set; }

        /// <summary>
        /// 扩展列(字符串)03
        /// </summary>
        public string strExtend03 { get; set; }

        /// <summary>
        /// 扩展列(字符串)04
        /// </summary>
        public string strExtend04 { get; set; }

        /// <summary>
        /// 扩展列(字符串)05
        /// </summary>
        public string strExtend05 { get; set; }
    }
}
