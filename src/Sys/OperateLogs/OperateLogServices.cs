/*
 * Operation-log service that adds nothing to BaseServices, so OperateLog rows get the inherited
 * generic operations through the injected repository.
 */
using dralavel.Model.Entity;
using dralavel.Repository;

namespace dralavel.Services.Sys.OperateLogs
{
    /// <summary>
    /// OperateLog
    /// </summary>
    public class OperateLogServices : BaseServices<OperateLog>, IOperateLogServices
    {
        public OperateLogServices(IBaseRepository<OperateLog> baseRepository) : base(baseRepository)
        {
        }
    }
}
