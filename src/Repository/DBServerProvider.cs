using SqlSugar;

namespace dralavel.Repository
{
    public static class DBServerProvider
    {
        /// <summary>
        /// The one database that the repositories and ReadPLCDataService share.
        /// </summary>
        public static SqlSugarScope DB { get; } = new SqlSugarScope();
    }
}
