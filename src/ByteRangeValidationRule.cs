using System.Globalization;
using System.Windows.Controls;

namespace BraviRo
{
    /// <summary>
    /// Accepts a colour text box's text when it is a whole number from 0 to 255.
    /// </summary>
    public class ByteRangeValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int n;
            if (int.TryParse(value as string, NumberStyles.Integer, cultureInfo, out n) && n >= 0 && n <= 255)
            {
                return ValidationResult.ValidResult;
            }
            return new ValidationResult(false, "The value must be a whole number from 0 to 255.");
        }
    }
}
