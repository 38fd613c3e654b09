/*
 * Generic service contract for entity TEntity. It reads one record by key mapped to Tout, pages a
 * predicate (page 1 and size 20 unless given), adds an entity or a DTO, updates from a DTO, and
 * deletes by key input for types derived from RootEntityTkey.
 */
using System.Linq.Expressions;
using dralavel.Model;

namespace dralavel.Services
{
    /// <summary>
    /// IBaseServices
    /// </summary>
    public interface IBaseServices<TEntity> where TEntity : class
    {
        Task<Tout> GetOneById<Tout, Tkey>(Tkey key) where Tout : class, new();

        Task<PageModel<T>> GetPageList<T>(Expression<Func<T, bool>> whereExpression, int pageIndex = 1, int pageSize = 20, string orderByFields = null);

        Task<bool> AddOne(TEntity entity);

        Task<bool> AddOne<TAddDto, Tkey>(TAddDto input) where Tkey : IEquatable<Tkey>;

        Task<bool> UpdOne<TUpdDto, Tkey>(TUpdDto input) where Tkey : IEquatable<Tkey>;

        Task<bool> DelOneSoft<TDel, Tkey>(KeyInputUpd<Tkey> input) where TDel : RootEntityTkey<Tkey> where Tkey : IEquatable<Tkey>;
    }
}
