namespace dralavel.Services
{
    /// <summary>
    /// Permission
    /// </summary>
    public class Permission
    {
        /// <summary>
        /// value
        /// </summary>
        public string value { get; set; }

        /// <summary>
        /// label
        /// </summary>
        public string label { get; set; }

        /// <summary>
        /// children
        /// </summary>
        public List<Permission> children { get; set; } = new List<Permission>();

        /// <summary>
        /// btns
        /// </summary>
        public List<Permission> btns { get; set; } = new List<Permission>();
    }
}
