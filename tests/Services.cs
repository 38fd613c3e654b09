/*
 * Builds one dependency-injection container for the tests and offers shortcuts over it. Tests
 * resolve services, query rows by predicate and insert rows through the generic repository for
 * each entity type.
 */
using System.Linq.Expressions;
using dralavel.Repository;
using dralavel.Services.ReadPLC;
using dralavel.Services.Sys.OperateLogs;
using dralavel.Services.Sys.TasksQzs;
using dralavel.Services.Sys.Tests;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

// One in-memory database per process, which all tests share.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The real classes joined as the example joins them.
    /// </summary>
    public static class Services
    {
        /// <summary>
        /// Built once for the process. Loggers discard output, and every other registration is
        /// transient, so each resolve yields a new instance. The open generic maps any
        /// IBaseRepository&lt;T&gt; to BaseRepository&lt;T&gt;.
        /// </summary>
        private static readonly ServiceProvider Provider = new ServiceCollection()
            .AddSingleton(typeof(ILogger<>), typeof(NullLogger<>))
            .AddTransient(typeof(IBaseRepository<>), typeof(BaseRepository<>))
            .AddTransient<IReadPLCDataService, ReadPLCDataService>()
            .AddTransient<ITestServices, TestServices>()
            .AddTransient<ITasksQzServices, TasksQzServices>()
            .AddTransient<IOperateLogServices, OperateLogServices>()
            .BuildServiceProvider();

        /// <summary>
        /// Throws InvalidOperationException when T has no registration.
        /// </summary>
        public static T Get<T>() => Provider.GetRequiredService<T>();

        /// <summary>
        /// A fresh transient instance on each access.
        /// </summary>
        public static IReadPLCDataService Plc => Get<IReadPLCDataService>();

        public static Task<List<T>> Rows<T>(Expression<Func<T, bool>> where) where T : class => Get<IBaseRepository<T>>().QueryAsync(where);

        /// <summary>
        /// The whole params array goes to InsertAsync in one call; Store() with no arguments passes
        /// an empty array.
        /// </summary>
        public static Task Store<T>(params T[] rows) where T : class => Get<IBaseRepository<T>>().InsertAsync(rows);
    }
}
