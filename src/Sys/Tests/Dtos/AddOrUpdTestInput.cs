namespace dralavel.Services.Sys.Tests.Dtos
{
    /// <summary>
    /// Input
    /// </summary>
    public class AddOrUpdTestInput
    {
        /// <summary>
        /// Read directly by both AddTest and UpdTest, so it must be set.
        /// </summary>
        public DtoEditTest Entity { get; set; }
    }
}
