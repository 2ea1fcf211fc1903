/*
 * Reports whether text parses as a 32-bit integer under the current culture.
 */
namespace Infrastructure.HelperClasses
{
    public static class StringHelper
    {
        public static bool IsNumber(string value)
        {
            int number;
            return int.TryParse(value, out number);
        }
    }
}
