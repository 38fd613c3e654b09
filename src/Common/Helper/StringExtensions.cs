/*
 * True when the string has at least one character, and false for null or empty.
 */
namespace dralavel.Common.Helper
{
    public static class StringExtensions
    {
        public static bool IsNotEmptyOrNull(this string thisValue)
        {
            return !string.IsNullOrEmpty(thisValue);
        }
    }
}
