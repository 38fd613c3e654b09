/*
 * Paging and filter input for GetPageListTest. Only UnitCode and UnitName become Contains filters
 * there. UnitHelpCode and Remark are not read by that method.
 */
namespace dralavel.Services.Sys.Tests.Dtos
{
    public class GetPageListTestInput : PageInputBase
    {
        /// <summary>
        /// 编码
        /// </summary>
        public string UnitCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string UnitName { get; set; }

        /// <summary>
        /// 编码助记码
        /// </summary>
        public string UnitHelpCode { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
