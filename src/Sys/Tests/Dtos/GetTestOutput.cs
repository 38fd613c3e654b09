namespace dralavel.Services.Sys.Tests.Dtos
{
    public class GetTestOutput
    {
        /// <summary>
        /// Starts non-null, so GetTest always returns an Entity object.
        /// </summary>
        public DtoEditTest Entity { get; set; } = new DtoEditTest();
    }
}
