namespace dralavel.Services
{
    public class KeyInput<T>
    {
        /// <summary>
        /// Single key that GetTest reads to load one Test row.
        /// </summary>
        public T Id { get; set; }
    }
}
