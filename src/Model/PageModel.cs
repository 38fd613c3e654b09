using dralavel.Common.Helper;

namespace dralavel.Model
{
    public class PageModel<T>
    {
        /// <summary>
        /// 当前页
        /// </summary>
        public int Page { get; set; } = 1;

        /// <summary>
        /// 每页数量
        /// </summary>
        public int PageSize { get; set; } = 20;

        /// <summary>
        /// 总条数
        /// </summary>
        public int DataCount { get; set; }

        /// <summary>
        /// 总页数
        /// </summary>
        public int PageCount { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public List<T> Data { get; set; } = new List<T>();

        /// <summary>
        /// The same page with each row mapped to TOut.
        /// </summary>
        public PageModel<TOut> ConvertTo<TOut>()
        {
            return new PageModel<TOut>
            {
                Page = Page,
                PageSize = PageSize,
                DataCount = DataCount,
                PageCount = PageCount,
                Data = Data.Select(x => x.MapTo<T, TOut>()).ToList(),
            };
        }
    }
}
