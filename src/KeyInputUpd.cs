/*
 * Key plus UpdatedTime. UpdOne maps edit inputs into it to read Id, and DelOneSoft maps it into
 * the delete type before setting IsDeleted.
 */
using System;

namespace dralavel.Services
{
    public class KeyInputUpd<Tkey> where Tkey : IEquatable<Tkey>
    {
        public Tkey Id { get; set; }

        #region IApiOutputTkey
        /// <summary>
        /// 修改时间
        /// </summary>
        public virtual DateTime? UpdatedTime { get; set; }
        #endregion
    }
}
