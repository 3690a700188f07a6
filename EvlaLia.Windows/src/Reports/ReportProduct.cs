using System.Reflection;

namespace EvlaLia.Windows.Reports
{
    /// <summary>
    /// The program's name, version and copyright line for templates, read from Settings.Product
    /// when the report is made.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ReportProduct : NoObfuscation
    {
        public readonly string Name;
        public readonly string Version;
        public readonly string Copyright;

        public ReportProduct()
        {
            Name = Settings.Product.Name;
            Version = Settings.Product.Version;
            Copyright = Settings.Product.Copyright;
        }
    }
}
