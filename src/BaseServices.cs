/*
 * Generic service base that wraps one repository per entity type and moves data between request
 * objects and entities with MapTo. Lookups, updates and soft deletes all begin by fetching the row
 * by key. Updates and soft deletes write only when that row exists; otherwise they return false.
 * Derived services hand their repository to the constructor and can also query _rep directly.
 */
using dralavel.Common.Helper;
using dralavel.Model;
using dralavel.Repository;
using System.Linq.Expressions;

namespace dralavel.Services
{
    /// <summary>
    /// BaseServices
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    public class BaseServices<TEntity> : IBaseServices<TEntity> where TEntity : class
    {
        /// <summary>
        /// Public and settable, so derived services such as TestServices can call repository
        /// methods that are not wrapped here.
        /// </summary>
        public IBaseRepository<TEntity> _rep { get; set; }
        public BaseServices(IBaseRepository<TEntity> baseRepository)
        {
            this._rep = baseRepository;
        }

        #region Query
        /// <summary>
        /// 根据key 查询一个实体
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<Tout> GetOneById<Tout, Tkey>(Tkey key) where Tout : class, new()
        {
            // Prefilled so that a missing row yields a Tout with default property values instead
            // of null.
            Tout ret = new Tout();
            TEntity entity = await _rep.FirstOrDefaultByIdAsync(key);
            if (entity != null)
            {
                ret = entity.MapTo<TEntity, Tout>();
            }
            return ret;
        }
        #endregion

        #region 增删改查
        /// <summary>
        /// 根据条件查询分页数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="whereExpression"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderByFields"></param>
        /// <returns></returns>
        public async Task<PageModel<T>> GetPageList<T>(Expression<Func<T, bool>> whereExpression, int pageIndex = 1, int pageSize = 20, string orderByFields = null)
        {
            // Callers must use TEntity as T, because an Expression with one type argument does not
            // convert to one with a different type argument.
            Expression<Func<TEntity, bool>> where = whereExpression as Expression<Func<TEntity, bool>>;
            var pageData = await _rep.QueryPageAsync(where, pageIndex, pageSize, orderByFields);
            // ConvertTo turns the page of entities into a page of T, and the paging data comes
            // from the repository result.
            return pageData.ConvertTo<T>();
        }
        /// <summary>
        /// 插入一个实体
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public async Task<bool> AddOne(TEntity entity)
        {
            int ret = await _rep.InsertAsync(entity);
            // True when the repository reports at least one inserted row.
            return ret > 0;
        }
        /// <summary>
        /// 插入一个实体(dto)
        /// </summary>
        /// <typeparam name="TAddDto"></typeparam>
        /// <typeparam name="Tkey"></typeparam>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<bool> AddOne<TAddDto, Tkey>(TAddDto input) where Tkey : IEquatable<Tkey>
        {
            TEntity newEntity = input.MapTo<TAddDto, TEntity>();
            return await _rep.InsertAsync(newEntity) > 0;
        }
        /// <summary>
        /// 根据实体修改
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<bool> UpdOne<TUpdDto, Tkey>(TUpdDto input) where Tkey : IEquatable<Tkey>
        {
            bool ret = false;
            // The input is mapped to KeyInputUpd<Tkey> only to read its Id, which then picks the
            // stored row.
            var tar = input.MapTo<TUpdDto, KeyInputUpd<Tkey>>();

            var dbEntity = await _rep.FirstOrDefaultByIdAsync(tar.Id);
            if (dbEntity != null)
            {
                // Passes the loaded row as the mapping target, and UpdateAsync writes the result.
                var updEntity = input.MapTo<TUpdDto, TEntity>(dbEntity);
                ret = await _rep.UpdateAsync(updEntity);
            }
            // False when no row has that Id or when UpdateAsync reports failure.
            return ret;
        }
        public async Task<bool> DelOneSoft<TDel, Tkey>(KeyInputUpd<Tkey> input) where TDel : RootEntityTkey<Tkey> where Tkey : IEquatable<Tkey>
        {
            bool ret = false;
            // Builds a TDel from the key and UpdatedTime, then flags IsDeleted, so the write marks
            // the row as deleted instead of removing it.
            var tar = input.MapTo<KeyInputUpd<Tkey>, TDel>();
            tar.IsDeleted = true;

            // Existence check: when no row has this Id, nothing is written and false is returned.
            var dbEntity = await _rep.FirstOrDefaultByIdAsync(tar.Id);
            if (dbEntity != null)
            {
                // Converts the flagged TDel into TEntity for UpdateAsync.
                var updEntity = tar.MapTo<TDel, TEntity>();
                ret = await _rep.UpdateAsync(updEntity);
            }
            return ret;
        }
        #endregion
    }
}
