using System.Reflection;

namespace EvlaLia.Windows.Reports
{
    /// <summary>
    /// Functions that templates call. ReportTemplate imports every public static method here under
    /// Scriban's snake_case name, e.g. FormatMoney as format_money.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class ReportFunctions
    {
        /// <summary>
        /// The text in the program's current language.
        /// </summary>
        public static string Translate(string text)
        {
            return (text ?? "").Translate();
        }

        /// <summary>
        /// An amount in the account's currency formatting, e.g. -12.5 with "${0}" gives "-$12.50".
        /// </summary>
        public static string FormatMoney(double value, string currencyFormatting)
        {
            return Format.FormatMoney(value, currencyFormatting.DefaultValue("{0}"));
        }

        /// <summary>
        /// A ratio as percents: 0.1234 gives "12.34%".
        /// </summary>
        public static string FormatPercents(double ratio)
        {
            return Format.FormatPercents(ratio);
        }
    }
}
