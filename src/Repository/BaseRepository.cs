/*
 * Repository over DBServerProvider.DB. Reads leave out rows whose IsDeleted is true, so a
 * soft-deleted record no longer shows. UpdateAsync writes only the columns whose value is not null.
 */
using System.Linq.Expressions;
using dralavel.Model;
using SqlSugar;

namespace dralavel.Repository
{
    public class BaseRepository<TEntity> : IBaseRepository<TEntity> where TEntity : class, new()
    {
        /// <summary>
        /// x => !x.IsDeleted for entities that have IsDeleted, else null.
        /// </summary>
        private static readonly Expression<Func<TEntity, bool>> NotDeleted = CreateNotDeleted();

        /// <summary>
        /// Builds x =&gt; !x.IsDeleted with expression trees, finding the property by name. It runs
        /// once for each closed TEntity because NotDeleted is a static field.
        /// </summary>
        private static Expression<Func<TEntity, bool>> CreateNotDeleted()
        {
            var isDeleted = typeof(TEntity).GetProperty(nameof(RootEntityTkey<long>.IsDeleted));
            if (isDeleted == null)
            {
                return null;
            }
            var x = Expression.Parameter(typeof(TEntity), "x");
            return Expression.Lambda<Func<TEntity, bool>>(Expression.Not(Expression.Property(x, isDeleted)), x);
        }

        private static SqlSugarScope Db => DBServerProvider.DB;

        /// <summary>
        /// Reads through here skip soft-deleted rows; when NotDeleted is null, WhereIF adds no
        /// filter.
        /// </summary>
        private static ISugarQueryable<TEntity> Query() => Db.Queryable<TEntity>().WhereIF(NotDeleted != null, NotDeleted);

        public async Task<TEntity> FirstOrDefaultByIdAsync(object id)
        {
            // Returns null both when no row has the key and when the row is soft-deleted.
            return (await Query().In(id).ToListAsync()).FirstOrDefault();
        }

        public Task<List<TEntity>> QueryAsync(Expression<Func<TEntity, bool>> whereExpression)
        {
            return Query().Where(whereExpression).ToListAsync();
        }

        public async Task<PageModel<TEntity>> QueryPageAsync(Expression<Func<TEntity, bool>> whereExpression, int pageIndex, int pageSize, string orderByFields)
        {
            // A null whereExpression means no extra filter.
            var query = Query().WhereIF(whereExpression != null, whereExpression);
            if (!string.IsNullOrEmpty(orderByFields))
            {
                query = query.OrderBy(orderByFields);
            }
            RefAsync<int> totalCount = 0;
            // totalCount receives the number of matching rows across all pages.
            var rows = await query.ToPageListAsync(pageIndex, pageSize, totalCount);
            return new PageModel<TEntity>
            {
                Page = pageIndex,
                PageSize = pageSize,
                DataCount = totalCount,
                PageCount = (int)Math.Ceiling(totalCount / (double)pageSize),
                Data = rows,
            };
        }

        public Task<int> InsertAsync(TEntity entity)
        {
            return Db.InsertAsync(new List<TEntity> { entity });
        }

        public Task<int> InsertAsync(IEnumerable<TEntity> entities)
        {
            return Db.InsertAsync(entities.ToList());
        }

        public Task<bool> UpdateAsync(TEntity entity)
        {
            // Null properties are left unwritten, so this call cannot set a column to null. The
            // result is false when no stored row has the entity's primary key.
            return Db.Updateable(entity).IgnoreColumns(ignoreAllNullColumns: true).ExecuteCommandHasChangeAsync();
        }

        public Task<int> DeleteAsync(Expression<Func<TEntity, bool>> whereExpression)
        {
            // This uses the raw queryable rather than Query(), so it deletes matching rows
            // outright, soft-deleted or not, instead of setting IsDeleted.
            return Db.DeleteAsync(Db.Queryable<TEntity>().Where(whereExpression));
        }
    }
}
