using dralavel.Model.Entity;

namespace dralavel.Services.Sys.OperateLogs
{
    /// <summary>
    /// OperateLog
    /// </summary>
    public interface IOperateLogServices : IBaseServices<OperateLog>
    {
    }
}
