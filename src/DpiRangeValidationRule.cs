using System.Globalization;
using System.Windows.Controls;

namespace BraviRo
{
    /// <summary>
    /// Accepts a DPI text box's text when it is a whole number from 100 to 16000, the range of
    /// the DPI sliders, in the profile's steps of 50.
    /// </summary>
    public class DpiRangeValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int dpi;
            if (int.TryParse(value as string, NumberStyles.Integer, cultureInfo, out dpi) && dpi >= 100 && dpi <= 16000 && dpi % 50 == 0)
            {
                return ValidationResult.ValidResult;
            }
            return new ValidationResult(false, "DPI must be a multiple of 50 from 100 to 16000.");
        }
    }
}
