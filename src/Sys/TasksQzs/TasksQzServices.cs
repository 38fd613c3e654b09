/*
 * Scheduled-job service that adds nothing to BaseServices, so TasksQz rows get the inherited
 * generic operations through the injected repository.
 */
using dralavel.Model.Entity;
using dralavel.Repository;

namespace dralavel.Services.Sys.TasksQzs
{
    /// <summary>
    /// TasksQz
    /// </summary>
    public class TasksQzServices : BaseServices<TasksQz>, ITasksQzServices
    {
        /// <summary>
        /// Hands the TasksQz repository to the base class, where it becomes _rep.
        /// </summary>
        public TasksQzServices(IBaseRepository<TasksQz> baseRepository) : base(baseRepository)
        {
        }
    }
}
