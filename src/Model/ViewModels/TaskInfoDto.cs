namespace dralavel.Model.ViewModels
{
    /// <summary>
    /// A trigger of a scheduled job, listed in DtoViewTaskQz.Triggers.
    /// </summary>
    public class TaskInfoDto
    {
    }
}
