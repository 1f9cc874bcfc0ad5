using System;

namespace ixteria
{
    public class FormatMoney
    {
        public FormatMoney()
        {
        }

        public static string convert(object input)
        {
            // N0 groups digits by the current culture with no decimals, e.g. 1234567 gives
            // "1,234,567". The input must convert to Int64.
            return string.Format("{0:N0}", Convert.ToInt64(input));
        }
        public static int recover(string input)
        {
            // Only commas are stripped, so recover reverses convert only where the group separator
            // is a comma.
            input = input.Replace(",", string.Empty);
            return int.Parse(input);
        }
    }

}
