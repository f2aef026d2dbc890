namespace Fillwords.Utils
{
    public static class Utils
    {
        /// <summary>
        /// Zero-padded "hh:mm:ss"; hours do not wrap at 24, so 90000 seconds give 25:00:00.
        /// </summary>
        public static string TimeToStringFormat(int seconds)
        {
            return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
        }
    }
}
