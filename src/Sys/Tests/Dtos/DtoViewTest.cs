/*
 * Row shape for the paged Test listing: GetPageListTest converts each Test in the page into this
 * type, with the unit fields, sort and remark but without Txt1 or Flo1.
 */
namespace dralavel.Services.Sys.Tests.Dtos
{
    public class DtoViewTest
    {
        /// <summary>
        /// Not nullable, since every listed row comes from a stored entity.
        /// </summary>
        public long Id { get; set; }

        #region IApiOutputTkey
        /// <summary>
        /// 修改时间
        /// </summary>
        public virtual DateTime? UpdatedTime { get; set; }
        #endregion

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
        /// 排序
        /// </summary>
        public int? Sort { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
