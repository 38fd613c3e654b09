using System.Collections.Generic;

namespace dralavel.Services
{
    public class KeysInput<T>
    {
        /// <summary>
        /// List of key values grouped under one Ids property.
        /// </summary>
        public List<T> Ids { get; set; }
    }
}
