namespace dralavel.Common
{
    public static class mHelper
    {
        /// <summary>
        /// The time cut to whole seconds.
        /// </summary>
        public static DateTime FormatTime(DateTime time)
        {
            return new DateTime(time.Ticks - time.Ticks % TimeSpan.TicksPerSecond, time.Kind);
        }
    }
}
