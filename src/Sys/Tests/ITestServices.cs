using dralavel.Model.Entity;

namespace dralavel.Services.Sys.Tests
{
    /// <summary>
    /// Test
    /// </summary>
    public interface ITestServices : IBaseServices<Test>
    {

    }
}
