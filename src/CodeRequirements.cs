/*
 * Guard helpers that check arguments and throw ArgumentException with the fixed message
 * "Requirement Violation" when a check fails. Every public check funnels into the private
 * Requires(bool, string). The obligatory-string variants reject null or empty before testing
 * length. The numeric checks format the value to text and try to parse it back.
 */
using System;
using System.Globalization;


namespace Infrastructure
{
    public static class CodeRequirements
    {
        /// <summary>
        /// Every failed check uses this same message, so failures are told apart only by the
        /// exception's ParamName.
        /// </summary>
        private const string REQUIREMENT_VIOLATION = "Requirement Violation";
        /// <summary>
        /// Fixed parameter names reported by RequiresRequestNotNull and RequiresResponseNotNull.
        /// </summary>
        private const string REQUEST = "req";
        private const string RESPONSE = "resp";


        private static void Requires(bool assertExpression, string paramName)
        {
            if (!assertExpression)
            {
                // A null or empty name gives an ArgumentException without a ParamName; any other
                // name is attached to it.
                throw string.IsNullOrEmpty(paramName) ? new ArgumentException(REQUIREMENT_VIOLATION) : new ArgumentException(REQUIREMENT_VIOLATION, paramName);
            }
        }

        public static void Requires(bool assertExpression)
        {
            // Passes an empty name, so a failure from this overload carries no parameter name.
            Requires(assertExpression, string.Empty);
        }

        public static void RequiresNotNull(object value, string paramName)
        {
            Requires(null != value, paramName);
        }

        public static void RequiresRequestNotNull(object value)
        {
            RequiresNotNull(value, REQUEST);
        }

        public static void RequiresResponseNotNull(object value)
        {
            RequiresNotNull(value, RESPONSE);
        }

        public static void RequiresObligatoryString(string value, string paramName)
        {
            Requires(!string.IsNullOrEmpty(value), paramName);
        }

        public static void RequiresStringLength(string value, int minInclusiveLength, int maxInclusiveLength, string paramName)
        {
            // Both bounds are inclusive: with 2 and 4, "ab" and "abcd" pass while "a" and "abcde"
            // fail. The value must not be null, because its Length is read directly.
            Requires(minInclusiveLength <= value.Length && value.Length <= maxInclusiveLength, paramName);
        }

        public static void RequiresStringLength(string value, int length, string paramName)
        {
            Requires(length == value.Length, paramName);
        }

        public static void RequiresObligatoryStringWithLength(string value, int length, string paramName)
        {
            // Null and empty are rejected first, so the length check below never reads Length on a
            // null string.
            RequiresObligatoryString(value, paramName);
            RequiresStringLength(value, length, paramName);
        }

        public static void RequiresObligatoryStringWithLength(string value, int minInclusiveLength, int maxInclusiveLength, string paramName)
        {
            RequiresObligatoryString(value, paramName);
            RequiresStringLength(value, minInclusiveLength, maxInclusiveLength, paramName);
        }

        /// <summary>
        /// Check whether a provided int is valid to an operation.
        /// </summary>
        /// <param name="value">Parameter value to be evaluated.</param>
        /// <param name="paramName">Parameter name.</param>
        public static void RequiresObligatoryInt(int value, string paramName)
        {
            int valueParsed;
            // Formats the value with the current culture and parses it back; the check fails only
            // if that text does not parse as an Int32.
            Requires(Int32.TryParse(value.ToString(), out valueParsed), paramName);
        }

        /// <summary>
        /// Check whether a provided long is valid to an operation.
        /// </summary>
        /// <param name="value">Parameter value to be evaluated.</param>
        /// <param name="paramName">Parameter name.</param>
        public static void RequiresObligatoryInt64(long value, string paramName)
        {
            long valueParsed;
            Requires(Int64.TryParse(value.ToString(), out valueParsed), paramName);
        }

        public static void RequiresObligatoryLong(long value, string paramName)
        {
            long valueParsed;
            Requires(Int64.TryParse(value.ToString(), out valueParsed), paramName);
        }

        public static void RequiresObligatoryDecimal(decimal value, string paramName)
        {
            RequiresDecimal(value, paramName);
        }

        public static void RequiresObligatoryDouble(double value, string paramName)
        {
            double valueParsed;
            Requires(double.TryParse(value.ToString(), out valueParsed), paramName);
        }

        /// <summary>
        /// Determines whether a parameter is decimal.
        /// </summary>
        /// <remarks>
        /// When converting decimal into string, the current culture should be the used.
        /// Although invariant pattern for the culture could be used, it is not the case 
        /// for Brazilian systems.
        /// </remarks>
        /// <param name="value">Value to be evaluated.</param>
        /// <param name="paramName">Parameter name.</param>
        public static void RequiresDecimal(decimal value, string paramName)
        {
            // Accepts surrounding spaces, a sign on either side, a decimal point, group separators
            // and a currency symbol.
            const NumberStyles decimalUsingCurrencyStyles = NumberStyles.AllowLeadingWhite |
                                                            NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign |
                                                            NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint |
                                                            NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol;

            // Parsing uses Brazilian Portuguese rules, where ',' is the decimal separator and '.'
            // groups thousands, while ToString below formats with the current culture.
            var culture = CultureInfo.CreateSpecificCulture("pt-BR");

            decimal decimalValue;

            // With a pt-BR current culture, 1234.5m formats as "1234,5", which parses back under
            // these rules, so the check passes.
            Requires(decimal.TryParse(value.ToString(), decimalUsingCurrencyStyles, culture, out decimalValue), paramName);
        }
    }
}
