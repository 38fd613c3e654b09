/*
 * Async contract for the generic repository: reads by key, by predicate or by page, plus inserts,
 * null-skipping updates and deletes by predicate. BaseRepository implements it over
 * DBServerProvider.DB and leaves soft-deleted rows out of its reads.
 */
using System.Linq.Expressions;
using dralavel.Model;

namespace dralavel.Repository
{
    public interface IBaseRepository<TEntity> where TEntity : class
    {
        Task<TEntity> FirstOrDefaultByIdAsync(object id);

        Task<List<TEntity>> QueryAsync(Expression<Func<TEntity, bool>> whereExpression);

        Task<PageModel<TEntity>> QueryPageAsync(Expression<Func<TEntity, bool>> whereExpression, int pageIndex, int pageSize, string orderByFields);

        Task<int> InsertAsync(TEntity entity);

        Task<int> InsertAsync(IEnumerable<TEntity> entities);

        Task<bool> UpdateAsync(TEntity entity);

        Task<int> DeleteAsync(Expression<Func<TEntity, bool>> whereExpression);
    }
}
