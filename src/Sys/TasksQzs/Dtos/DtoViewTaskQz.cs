/*
 * Output shape for a scheduled job. It combines the stored definition with JobParams and a
 * Triggers list of TaskInfoDto. The definition holds the name, group, target assembly and fully
 * qualified class, interval or cron schedule, run counters, time window and start flag.
 */
using dralavel.Model.ViewModels;

namespace dralavel.Services.Sys.TasksQzs.Dtos
{
    /// <summary>
    /// Cron, AssemblyName, Remark and JobParams are annotated as nullable, while Name, JobGroup and
    /// ClassName are declared non-nullable. Triggers has no initializer, so it stays null until a
    /// caller fills it.
    /// </summary>
    public class DtoViewTaskQz
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 分组
        /// </summary>
        public string JobGroup { get; set; }

        /// <summary>
        /// cron表达式
        /// </summary>
        public string? Cron { get; set; }

        /// <summary>
        /// 程序集名称
        /// </summary>
        public string? AssemblyName { get; set; }

        /// <summary>
        /// 类名称
        /// 包含完整的命名空间
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string? Remark { get; set; }

        /// <summary>
        /// 执行次数
        /// </summary>
        public int RunTimes { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? BeginTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// 任务的触发类型
        /// 1：基于简单时间间隔，2：基于Cron表达式
        /// </summary>
        public int TriggerType { get; set; }

        /// <summary>
        /// 间隔秒数
        /// </summary>
        public int IntervalSecond { get; set; }

        /// <summary>
        /// 循环执行次数
        /// </summary>
        public int CycleRunTimes { get; set; }

        /// <summary>
        /// 是否启动
        /// </summary>
        public bool IsStart { get; set; }

        //////////////////////////////////额外
        /// <summary>
        /// 参数
        /// </summary>
        public string? JobParams { get; set; }

        /// <summary>
        /// TriggerList
        /// </summary>
        public List<TaskInfoDto> Triggers { get; set; }
    }
}
