/*
 * Narrower edit input with only the key, UpdatedTime, Txt1 and Flo1, which UpdTest2 passes to
 * UpdOne for a Test row.
 */
namespace dralavel.Services.Sys.Tests.Dtos
{
    public class DtoEditTest2
    {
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
    }
}
