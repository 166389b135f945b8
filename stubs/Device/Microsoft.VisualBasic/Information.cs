// Stand-in for Microsoft.VisualBasic.Information (the Visual Basic runtime, which Mono here does not have and the
// project does not reference).
using System;
using System.Globalization;

namespace Microsoft.VisualBasic
{
    /// <summary>
    /// Information about values.
    /// </summary>
    public static class Information
    {
        /// <summary>
        /// True when the value is a number, or a string (or char) that reads as a number (invariant culture, blanks
        /// around it allowed).
        /// </summary>
        public static bool IsNumeric(object expression)
        {
            if (expression == null)
                return false;
            if (expression is string || expression is char)
            {
                double number;
                return double.TryParse(expression.ToString().Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out number);
            }
            IConvertible convertible = expression as IConvertible;
            if (convertible == null)
                return false;
            switch (convertible.GetTypeCode())
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
