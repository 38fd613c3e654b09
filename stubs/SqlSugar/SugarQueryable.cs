/*
 * Stand-in for SqlSugar's query over the in-memory tables of SqlSugarScope. Each condition is
 * compiled and run on the stored rows; a condition that meets a null column matches nothing, as
 * NULL does in SQL.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar
{
    public interface ISugarQueryable<T>
    {
        ISugarQueryable<T> Where(Expression<Func<T, bool>> expression);
        ISugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
        /// <summary>The row whose primary key is the value, converted to the key's type.</summary>
        ISugarQueryable<T> In(object pkValue);
        /// <summary>Rows are stored whole, so there is nothing left to load.</summary>
        ISugarQueryable<T> Includes<TReturn>(Expression<Func<T, TReturn>> include);
        /// <summary>"Field" or "Field desc", a column of T.</summary>
        ISugarQueryable<T> OrderBy(string orderByFields);
        Task<List<T>> ToListAsync();
        Task<List<T>> ToPageListAsync(int pageIndex, int pageSize, RefAsync<int> totalNumber);
    }

    internal class SugarQueryable<T> : ISugarQueryable<T> where T : class
    {
        private readonly SqlSugarScope _db;
        private readonly List<Func<T, bool>> _conditions = new List<Func<T, bool>>();
        private string _orderBy;

        public SugarQueryable(SqlSugarScope db)
        {
            _db = db;
        }

        public ISugarQueryable<T> Where(Expression<Func<T, bool>> expression)
        {
            // The expression is compiled and run on the stored objects, not turned into SQL as
            // SqlSugar does.
            _conditions.Add(expression.Compile());
            return this;
        }

        public ISugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) => isWhere ? Where(expression) : this;

        public ISugarQueryable<T> In(object pkValue)
        {
            var key = SqlSugarScope.Key(typeof(T));
            var value = Convert.ChangeType(pkValue, key.PropertyType);
            _conditions.Add(row => Equals(key.GetValue(row), value));
            return this;
        }

        public ISugarQueryable<T> Includes<TReturn>(Expression<Func<T, TReturn>> include) => this;

        public ISugarQueryable<T> OrderBy(string orderByFields)
        {
            _orderBy = orderByFields;
            return this;
        }

        internal bool Matches(T row)
        {
            try
            {
                return _conditions.All(condition => condition(row));
            }
            catch (NullReferenceException)
            {
                return false;
            }
        }

        public Task<List<T>> ToListAsync()
        {
            List<T> rows;
            lock (_db.Sync)
            {
                rows = _db.Table(typeof(T)).Cast<T>().Where(Matches).Select(SqlSugarScope.Copy).ToList();
            }
            if (!string.IsNullOrWhiteSpace(_orderBy))
            {
                // A comma list such as "a,b desc" is not split here and throws as an unknown
                // column; SqlSugar puts the string into the SQL ORDER BY.
                var parts = _orderBy.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var column = typeof(T).GetProperty(parts[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                    ?? throw new ArgumentException($"Unknown column '{parts[0]}' of {typeof(T).Name}");
                bool descending = parts.Length > 1 && parts[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
                rows = (descending ? rows.OrderByDescending(column.GetValue, Comparer<object>.Default) : rows.OrderBy(column.GetValue, Comparer<object>.Default)).ToList();
            }
            return Task.FromResult(rows);
        }

        public async Task<List<T>> ToPageListAsync(int pageIndex, int pageSize, RefAsync<int> totalNumber)
        {
            var rows = await ToListAsync();
            totalNumber.Value = rows.Count;
            return rows.Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList();
        }
    }
}
