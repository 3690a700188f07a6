using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using EvlaLia.Windows.Common;

namespace EvlaLia.Windows.Reports
{
    /// <summary>
    /// The REPORTS menu of the main window and of the History window: one item per template in
    /// Settings.ReportTemplatesFolder. Choosing one renders it over the open simulation and opens
    /// the result, written to Settings.ReportsFolder (by default "Reports" in the user's data
    /// folder) under the simulation's name and the template's name and extension.
    /// </summary>
    public static class ReportMenu
    {
        /// <summary>
        /// Template files, in natural order of their names.
        /// </summary>
        private static string[] Templates => Directory.GetFiles(Program.Settings.ReportTemplatesFolder)
                                                      .OrderByNatural(x => x.FileNameWithoutExtention())
                                                      .ToArray();

        private static string ShortcutID(string template) => "Reports/" + template.FileNameWithoutExtention(); // NO tr

        /// <summary>
        /// Rebuilds the items on each opening, so templates added to the folder show at once.
        /// </summary>
        public static void OnOpening(ToolStripItemCollection items)
        {
            items.Clear();

            foreach (var template in Templates)
            {
                var item = new ToolStripMenuItem(template.FileNameWithoutExtention().Translate());
                item.Click += (sender, e) => Generate(template);
                item.ShortcutKeyDisplayString = Program.Shortcuts[ShortcutID(template)];
                items.Add(item);
            }

            items.Add(new ToolStripSeparator());

            var folder = new ToolStripMenuItem("Open Reports Folder".Translate(), Program.Icons["Folder"]);
            folder.Click += (sender, e) => Win.OpenBrowser(ReportsFolder);
            items.Add(folder);

            var help = new ToolStripMenuItem("How to design reports".Translate(), Program.Icons["Help"]);
            help.Click += (sender, e) => Win.OpenBrowser(Program.Settings.Help.ReportsHelpUrl);
            items.Add(help);
        }

        /// <summary>
        /// One command per template, "Reports/&lt;template name&gt;".
        /// </summary>
        public static void AddShortcuts()
        {
            foreach (var template in Templates)
            {
                Program.Shortcuts.Add(new Shortcuts.Command
                {
                    ID = ShortcutID(template),
                    Name = "REPORTS".Translate() + "/" + template.FileNameWithoutExtention(),
                    Action = () => Generate(template),
                });
            }
        }

        private static string ReportsFolder => Program.Settings.ReportsFolder.DefaultValue(Settings.DynamicDataFolder.CombinePath("Reports")).CreateDirectory(); // NO tr

        /// <summary>
        /// Renders the template over the open simulation, its orders and the trading progress,
        /// writes the report and opens it.
        /// </summary>
        private static void Generate(string templatePath)
        {
            var simulation = Program.SDI.Simulation;
            if (simulation == null)
            {
                Win.WarningDialog("Open a simulation first".Translate());
                return;
            }

            try
            {
                var template = new ReportTemplate(templatePath.ReadAllText())
                {
                    SimulationName = Program.SDI.SimulationName,
                };
                template.Simulation = simulation;
                template.Orders = simulation.Account.Orders.All.ToArray();
                template.Progress = Program.Settings.TradingProgress;

                var reportPath = ReportsFolder.CombinePath((Program.SDI.SimulationName + " - " + templatePath.FileNameWithoutExtention()).ToSafeFileName() + Path.GetExtension(templatePath));
                reportPath.WriteAllText(template.Render());

                Win.OpenBrowser(reportPath);
            }
            catch (Exception ex)
            {
                Win.ErrorDialog(ex.Message, "Can't create report".Translate());
            }
        }
    }
}
