using dralavel.Model.Entity;

namespace dralavel.Services.Sys.TasksQzs
{
    /// <summary>
    /// TasksQz
    /// </summary>
    public interface ITasksQzServices : IBaseServices<TasksQz>
    {
    }
}
