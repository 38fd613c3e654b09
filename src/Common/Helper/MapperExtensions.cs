using Mapster;

namespace dralavel.Common.Helper
{
    public static class MapperExtensions
    {
        /// <summary>
        /// A new TDest with the source's values.
        /// </summary>
        public static TDest MapTo<TSource, TDest>(this TSource source)
        {
            return source.Adapt<TSource, TDest>();
        }

        /// <summary>
        /// Copies the source's values onto target and returns it.
        /// </summary>
        public static TDest MapTo<TSource, TDest>(this TSource source, TDest target)
        {
            return source.Adapt(target);
        }
    }
}
