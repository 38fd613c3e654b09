/*
 * Paging input that defaults to page 1, 20 rows, sorted by Id descending. SortSql builds the order
 * text for QueryPageAsync: "ascending" gives the field alone and "descending" adds " desc", so
 * SortField "UnitCode" with "descending" gives "UnitCode desc". A blank field, a blank order, any
 * other order word, or a field that fails IsFieldName gives an empty string.
 */
namespace dralavel.Services
{
    /// <summary>
    /// PageInputBase
    /// </summary>
    public class PageInputBase
    {
        /// <summary>
        /// 页码
        /// </summary>
        public virtual int PageIndex { get; set; } = 1;

        /// <summary>
        /// 每页数量
        /// </summary>
        public virtual int PageSize { get; set; } = 20;

        /// <summary>
        /// 排序字段
        /// </summary>
        public virtual string SortField { get; set; } = "Id";

        /// <summary>
        /// 排序类型
        /// </summary>
        public virtual string SortOrder { get; set; } = "descending";

        /// <summary>
        /// Linq排序表达式
        /// </summary>
        public string SortSql => !string.IsNullOrWhiteSpace(SortField) && IsFieldName(SortField) && !string.IsNullOrWhiteSpace(SortOrder) ? SortOrder switch
        {
            "ascending" => this.SortField,
            "descending" => this.SortField + " desc",
            _ => string.Empty,
        } : string.Empty;

        /// <summary>
        /// Accepts only letters, digits, underscore and dot, so a name such as "Id;x" returns false
        /// and SortSql becomes empty.
        /// </summary>
        private static bool IsFieldName(string name)
        {
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_' && c != '.')
                {
                    return false;
                }
            }
            return true;
        }
    }
}
