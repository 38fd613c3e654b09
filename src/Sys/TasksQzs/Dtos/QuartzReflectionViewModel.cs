namespace dralavel.Services.Sys.TasksQzs.Dtos
{
    /// <summary>
    /// QuartzReflectionViewModel
    /// </summary>
    public class QuartzReflectionViewModel
    {
        /// <summary>
        /// namespace
        /// </summary>
        public string nameSpace { get; set; }

        /// <summary>
        /// class
        /// </summary>
        public string nameClass { get; set; }

        /// <summary>
        /// remark
        /// </summary>
        public string remark { get; set; }
    }
}
