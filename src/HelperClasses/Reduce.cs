/*
 * Strips a string down to ASCII letters and digits, optionally cutting the result to a maximum
 * length.
 */
using System.Linq;
using System.Text;


namespace Infrastructure.HelperClasses
{
    public static class Reduce
    {
        public static string ReduceString(string value)
        {
            var strBuilder = new StringBuilder(value.Length);

            foreach (var ch in value)
            {
                // Only the ASCII ranges are kept, so accented letters such as 'é', spaces and
                // punctuation are dropped.
                if (!(ch >= 'a' && ch <= 'z' || ch >= 'A' && ch <= 'Z' || ch >= '0' && ch <= '9'))
                {
                    continue;
                }

                strBuilder.Append(ch);
            }

            return strBuilder.ToString();
        }

        public static string ReduceString(string value, int maxSize)
        {
            var newStr = ReduceString(value);
            // A maxSize of zero or less means no limit; for example, "a-b c!" with maxSize 2
            // reduces to "abc" and returns "ab".
            return maxSize <= 0 || newStr.Length <= maxSize ? newStr : newStr.Substring(0, maxSize);
        }
    }
}
