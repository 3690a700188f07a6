using EvlaLia.Reflection;
using EvlaLia.Windows.Charts.Indicators;
using EvlaLia.Windows.Editors;
using System.Windows.Forms;

namespace EvlaLia.Windows.Forms.Charts
{
    /// <summary>
    /// The indicators of a chart: edit their properties or remove them.
    /// </summary>
    public class IndicatorsForm : ChartObjectsForm<Indicator>
    {
        public IndicatorsForm()
        {
            Text = "Indicators";
            if (Program.IsRunning)
                Text = Text.Translate();
        }

        protected override string GetName(Indicator item) => item.Name;

        protected override string GetTimeframes(Indicator item) => item.Timeframes;

        protected override bool EditProperties(Indicator item)
        {
            // Names and values are shown as the indicator gives them, as from its own menu.
            using (var form = new PropertiesForm { Translate = false })
            {
                form.Text = "{0} Properties".Translate().R(item.Name);
                form.Object = item;
                if (form.ShowDialog() != DialogResult.OK)
                    return false;

                item.Settings = ObjectProperties.Serialize(item);
                item.Reload();
                return true;
            }
        }

        protected override void Delete(Indicator[] items)
        {
            foreach (var item in items)
                MultiChart.Remove(item);
        }
    }
}
