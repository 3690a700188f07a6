/*
 * Supplies the expert-specific parts of ChartObjectsForm: each expert's name and time frames, a
 * properties editor and removal. Editing opens a PropertiesForm on the expert itself. On OK the
 * expert's Settings are serialized again from its properties and the expert is reloaded. Deleting
 * removes each chosen expert from MultiChart.
 */
using EvlaLia.Reflection;
using EvlaLia.Windows.Charts.Experts;
using EvlaLia.Windows.Editors;
using System.Windows.Forms;

namespace EvlaLia.Windows.Forms.Charts
{
    /// <summary>
    /// The experts of a chart: edit their properties or remove them.
    /// </summary>
    public class ExpertsForm : ChartObjectsForm<Expert>
    {
        public ExpertsForm()
        {
            // Outside a running program the title stays in English.
            Text = "Experts";
            if (Program.IsRunning)
                Text = Text.Translate();
        }

        protected override string GetName(Expert item) => item.Name;

        protected override string GetTimeframes(Expert item) => item.Timeframes;

        protected override bool EditProperties(Expert item)
        {
            // Property names and values are shown as the expert gives them, untranslated.
            using (var form = new PropertiesForm { Translate = false })
            {
                form.Text = "{0} Properties".Translate().R(item.Name);
                form.Object = item;
                if (form.ShowDialog() != DialogResult.OK)
                    return false;

                // Settings is refreshed from the edited properties before Reload runs, so by the
                // time of the reload it already holds the new values.
                item.Settings = ObjectProperties.Serialize(item);
                item.Reload();
                return true;
            }
        }

        protected override void Delete(Expert[] items)
        {
            foreach (var item in items)
                MultiChart.Remove(item);
        }
    }
}
