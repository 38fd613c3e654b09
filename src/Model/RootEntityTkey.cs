/*
 * Base entity giving an Id marked as SqlSugar identity primary key, a deletion flag and an
 * optional update time. Tkey must implement IEquatable.
 */
using SqlSugar;

namespace dralavel.Model
{
    public class RootEntityTkey<Tkey> where Tkey : IEquatable<Tkey>
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public Tkey Id { get; set; }

        /// <summary>
        /// 是否删除
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? UpdatedTime { get; set; }
    }
}
