namespace dralavel.Model.Entity
{
    /// <summary>
    /// Stored definition of a scheduled job; the value columns are nullable so that a soft delete keeps them.
    /// </summary>
    public class TasksQz : RootEntityTkey<long>
    {
        public string Name { get; set; }
        public string JobGroup { get; set; }
        public string Cron { get; set; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string Remark { get; set; }
        public int? RunTimes { get; set; }
        public DateTime? BeginTime { get; set; }
        public DateTime? EndTime { get; set; }
        public int? TriggerType { get; set; }
        public int? IntervalSecond { get; set; }
        public int? CycleRunTimes { get; set; }
        public bool? IsStart { get; set; }
    }
}
