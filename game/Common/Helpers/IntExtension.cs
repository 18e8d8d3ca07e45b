using System.Globalization;

namespace Common.Helpers
{
    public static class IntExtension
    {
        /// <summary>
        /// Groups thousands with spaces, as the counting labels do: 1234567 gives "1 234 567".
        /// </summary>
        public static string SplitBy1000(this int value)
        {
            NumberFormatInfo format = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            format.NumberGroupSeparator = " ";
            return value.ToString("#,0", format);
        }
    }
}
