/*
 * Edit input for Test records, shared by AddTest and UpdTest through AddOrUpdTestInput and GetTest
 * through GetTestOutput, so it carries both the text and number values and the unit fields.
 */
namespace dralavel.Services.Sys.Tests.Dtos
{
    public class DtoEditTest
    {
        /// <summary>
        /// Nullable so one object serves both inserts and updates; on update, UpdOne reads this Id
        /// to find the stored row.
        /// </summary>
        public long? Id { get; set; }

        #region IApiOutputTkey
        /// <summary>
        /// 修改时间
        /// </summary>
        public virtual DateTime? UpdatedTime { get; set; }
        #endregion

        /// <summary>
        /// 文本1
        /// </summary>
        public string Txt1 { get; set; }

        /// <summary>
        /// 数字1
        /// </summary>
        public double Flo1 { get; set; }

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
