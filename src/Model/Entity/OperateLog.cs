namespace dralavel.Model.Entity
{
    /// <summary>
    /// Operation log
    /// </summary>
    public class OperateLog : RootEntityTkey<long>
    {
    }
}
