/*
 * Stand-in for the SqlSugar package and the database behind it (SqlSugar is not served here).
 * It holds only the members this project calls. One SqlSugarScope is the database: its tables are
 * kept in memory for the life of the process, keyed by entity type and guarded by one lock. Rows
 * are stored as copies and handed out as copies, so a caller's object changes nothing stored until
 * it is written.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar
{
    /// <summary>
    /// Marks a primary key column, and an identity one that the database numbers on insert.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SugarColumnAttribute : Attribute
    {
        public bool IsPrimaryKey { get; set; }
        public bool IsIdentity { get; set; }
    }

    /// <summary>
    /// A value that an async call fills in, such as the total of a page query.
    /// </summary>
    public class RefAsync<T>
    {
        public T Value { get; set; }

        public static implicit operator RefAsync<T>(T value) => new RefAsync<T> { Value = value };
        public static implicit operator T(RefAsync<T> value) => value.Value;
    }

    public class SqlSugarScope
    {
        private static readonly MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        private readonly Dictionary<Type, List<object>> _tables = new Dictionary<Type, List<object>>();
        internal readonly object Sync = new object();

        public ISugarQueryable<T> Queryable<T>() where T : class => new SugarQueryable<T>(this);

        public Task<int> InsertAsync<T>(List<T> rows) where T : class
        {
            lock (Sync)
            {
                var table = Table(typeof(T));
                rows.ForEach(row => Insert(table, row));
            }
            return Task.FromResult(rows.Count);
        }

        public Task<int> DeleteAsync<T>(ISugarQueryable<T> query) where T : class
        {
            var selected = (SugarQueryable<T>)query;
            lock (Sync)
            {
                return Task.FromResult(Table(typeof(T)).RemoveAll(row => selected.Matches((T)row)));
            }
        }

        public StorageableCommand<T> Storageable<T>(T row) where T : class => Storageable(new List<T> { row });

        public StorageableCommand<T> Storageable<T>(List<T> rows) where T : class => new StorageableCommand<T>(this, rows);

        public UpdateableCommand<T> Updateable<T>(T row) where T : class => new UpdateableCommand<T>(this, row);

        /// <summary>The rows of one table; call it under Sync.</summary>
        internal List<object> Table(Type type)
        {
            if (!_tables.TryGetValue(type, out var table))
            {
                _tables[type] = table = new List<object>();
            }
            return table;
        }

        /// <summary>Stores a copy of the row, numbering an identity key that is still 0; call it under Sync.</summary>
        internal static void Insert(List<object> table, object row)
        {
            var copy = Copy(row);
            var key = Key(row.GetType());
            if (key != null && key.GetCustomAttribute<SugarColumnAttribute>().IsIdentity && Convert.ToInt64(key.GetValue(copy)) == 0)
            {
                long next = table.Select(r => Convert.ToInt64(key.GetValue(r))).DefaultIfEmpty(0).Max() + 1;
                key.SetValue(copy, Convert.ChangeType(next, key.PropertyType));
            }
            table.Add(copy);
        }

        internal static T Copy<T>(T row) => (T)CloneMethod.Invoke(row, null);

        internal static PropertyInfo Key(Type type) => type.GetProperties().FirstOrDefault(p => p.GetCustomAttribute<SugarColumnAttribute>()?.IsPrimaryKey == true);
    }

    /// <summary>
    /// Writes rows: one that matches a stored row (on the WhereColumns, else on the primary key)
    /// replaces it whole, the others are inserted. Matches are decided against the rows stored
    /// before the call.
    /// </summary>
    public class StorageableCommand<T> where T : class
    {
        private readonly SqlSugarScope _db;
        private readonly List<T> _rows;
        private PropertyInfo[] _columns;

        internal StorageableCommand(SqlSugarScope db, List<T> rows)
        {
            _db = db;
            _rows = rows;
            _columns = new[] { SqlSugarScope.Key(typeof(T)) }.Where(p => p != null).ToArray();
        }

        public StorageableCommand<T> WhereColumns(Expression<Func<T, object>> columns)
        {
            var body = columns.Body is UnaryExpression convert ? convert.Operand : columns.Body;
            IEnumerable<Expression> members = body is NewExpression anonymous ? anonymous.Arguments : new[] { body };
            _columns = members.Select(m => (PropertyInfo)((MemberExpression)m).Member).ToArray();
            return this;
        }

        public Task<int> ExecuteCommandAsync()
        {
            lock (_db.Sync)
            {
                var table = _db.Table(typeof(T));
                int stored = table.Count;
                foreach (var row in _rows)
                {
                    int i = _columns.Length == 0 ? -1 : Enumerable.Range(0, stored).FirstOrDefault(j => _columns.All(c => Equals(c.GetValue(table[j]), c.GetValue(row))), -1);
                    if (i >= 0)
                    {
                        table[i] = SqlSugarScope.Copy(row);
                    }
                    else
                    {
                        SqlSugarScope.Insert(table, row);
                    }
                }
            }
            return Task.FromResult(_rows.Count);
        }
    }

    /// <summary>
    /// Writes a row's columns onto the stored row with the same primary key.
    /// </summary>
    public class UpdateableCommand<T> where T : class
    {
        private readonly SqlSugarScope _db;
        private readonly T _row;
        private bool _ignoreNullColumns;

        internal UpdateableCommand(SqlSugarScope db, T row)
        {
            _db = db;
            _row = row;
        }

        public UpdateableCommand<T> IgnoreColumns(bool ignoreAllNullColumns)
        {
            _ignoreNullColumns = ignoreAllNullColumns;
            return this;
        }

        /// <summary>True when a stored row has the row's primary key.</summary>
        public Task<bool> ExecuteCommandHasChangeAsync()
        {
            var key = SqlSugarScope.Key(typeof(T));
            lock (_db.Sync)
            {
                var stored = _db.Table(typeof(T)).FirstOrDefault(r => Equals(key.GetValue(r), key.GetValue(_row)));
                if (stored == null)
                {
                    return Task.FromResult(false);
                }
                foreach (var column in typeof(T).GetProperties().Where(p => p.CanWrite))
                {
                    var value = column.GetValue(_row);
                    if (value != null || !_ignoreNullColumns)
                    {
                        column.SetValue(stored, value);
                    }
                }
            }
            return Task.FromResult(true);
        }
    }
}
