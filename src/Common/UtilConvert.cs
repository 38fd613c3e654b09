namespace dralavel.Common
{
    public static class UtilConvert
    {
        /// <summary>
        /// The value as a decimal, or 0 when it is null or no number.
        /// </summary>
        public static decimal ObjToDecimal(object thisValue) => ObjToDecimal(thisValue, 0);

        /// <summary>
        /// The value as a decimal, or errorValue when it is null or no number.
        /// </summary>
        public static decimal ObjToDecimal(object thisValue, decimal errorValue)
        {
            return thisValue != null && decimal.TryParse(thisValue.ToString(), out decimal result) ? result : errorValue;
        }
    }
}
