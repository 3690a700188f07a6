/*
 * Builds the right-click menu for one drawing tool on a chart and carries out the chosen action
 * against that chart's drawing-tool collection. The item list is rebuilt on every Opening event,
 * and each item getter creates a fresh ToolStripMenuItem, so labels, checked state and shortcut
 * text match the tool and settings at the moment the menu opens. Every action handler except Learn
 * More first checks IsValid and does nothing when the tool or the chart's DrawingTools collection
 * is missing. Properties saves the edited tool's serialized state as settings for its type, and
 * Draw later reads those settings back to seed a new tool of that type.
 */
using EvlaLia.Reflection;
using EvlaLia.Windows.Charts.DrawingTools;
using EvlaLia.Windows.Common;
using System;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace EvlaLia.Windows.Controls
{
    public sealed class DrawingToolMenu : ContextMenuStrip
    {
        /// <summary>
        /// The chart and tool are fixed at construction, and every handler acts on this one pair.
        /// </summary>
        private readonly Charts.MultiChart MultiChart;
        private readonly Charts.DrawingTools.DrawingTool Tool;

        public DrawingToolMenu(EvlaLia.Windows.Charts.MultiChart multiChart, EvlaLia.Windows.Charts.DrawingTools.DrawingTool tool)
        {
            MultiChart = multiChart;
            Tool = tool;

            this.SetStyle();
            this.SetDPI();
            this.Opening += OnOpening;
            // A placeholder so the menu holds an item before the first Opening; OnOpening clears
            // it along with everything else.
            this.Items.Add(new ToolStripSeparator());
        }

        /// <summary>
        /// False when there is no tool or the chart has no DrawingTools collection; the handlers
        /// check it before using either.
        /// </summary>
        private bool IsValid
        {
            get
            {
                if (Tool == null)
                    return false;
                if (MultiChart.DrawingTools == null)
                    return false;
                return true;
            }
        }

        private void OnOpening(object sender, System.ComponentModel.CancelEventArgs cancelEventArgs)
        {
            // Clearing first keeps items from piling up across openings, and because each getter
            // builds a new item, the lock label and checked state follow the current Tool.Locked.
            Items.Clear();
            Items.Add(CloneItem);
            Items.Add(DrawItem);
            Items.Add(LockItem);
            Items.Add(DeleteItem);
            Items.Add(new ToolStripSeparator());
            Items.Add(PropertiesItem);
            Items.Add(LearnMoreItem);
        }

        private ToolStripMenuItem CloneItem
        {
            get
            {
                ToolStripMenuItem mnuItem = new ToolStripMenuItem()
                {
                    Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204))),
                    ImageTransparentColor = System.Drawing.Color.Magenta,
                    Size = new System.Drawing.Size(23, 4),
                    Text = "Clone".Translate(),
                    Image = Program.Icons["Copy"],
                    ShortcutKeyDisplayString = Program.Settings.GetKey(Settings.ObjectClickActions.Clone)
                };
                mnuItem.Click += OnClone;
                return mnuItem;
            }
        }

        public void OnClone(object sender, EventArgs eventArgs)
        {
            if (!IsValid)
                return;

            // The copy is created from the tool's runtime type, so a subclass yields a subclass
            // instance; that type needs a parameterless constructor or CreateInstance throws.
            Charts.DrawingTools.DrawingTool copiedTool = (Charts.DrawingTools.DrawingTool)Activator.CreateInstance(Tool.GetType());
            ObjectProperties.Copy(Tool, copiedTool);

            MultiChart.DrawingTools.Add(copiedTool, true);
            // Only the copy is marked Selected, in this chart's context; the original tool's mode
            // is left as it was.
            copiedTool.GetContext(MultiChart).Mode = DrawingTool.Modes.Selected;
        }

        private ToolStripMenuItem DrawItem
        {
            get
            {
                ToolStripMenuItem mnuItem = new ToolStripMenuItem()
                {
                    Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204))),
                    ImageTransparentColor = System.Drawing.Color.Magenta,
                    Size = new System.Drawing.Size(23, 4),
                    Text = "Draw".Translate(),
                    Image = Program.Icons["Edit"],
                    ShortcutKeyDisplayString = Program.Settings.GetKey(Settings.ObjectClickActions.Draw)
                };
                mnuItem.Click += OnDraw;
                return mnuItem;
            }
        }

        public void OnDraw(object sender, EventArgs eventArgs)
        {
            if (!IsValid)
                return;


            // Starts a new tool of the clicked tool's type instead of moving the existing one, and
            // hands the fresh instance to the clicked tool's Clone.
            Charts.DrawingTools.DrawingTool tool = (Charts.DrawingTools.DrawingTool)Activator.CreateInstance(Tool.GetType());
            Tool.Clone(tool);

            // A second blank instance is filled with the settings last stored for this type, which
            // OnProperties writes; its Clone into the new tool runs after the clicked tool's, so
            // the stored settings are applied last.
            Charts.DrawingTools.DrawingTool lastSettings = (EvlaLia.Windows.Charts.DrawingTools.DrawingTool)Activator.CreateInstance(tool.GetType());
            ObjectProperties.Deserialize(lastSettings, Program.Settings.GetDrawingToolSettings(tool.GetType()));

            lastSettings.Clone(tool);
            // When the inherited timeframe set does not contain the chart's current timeframe, the
            // set is reset to null instead of being kept.
            if (!EvlaLia.Data.Quotes.Timeframes.TimeframeSet.Contains(tool.Timeframes, MultiChart.Timeframe))
                tool.Timeframes = null;

            // The new tool is put in Drawing mode and made the chart's active tool; it is not
            // added to DrawingTools here.
            tool.GetContext(MultiChart).Mode = DrawingTool.Modes.Drawing;
            MultiChart.ActiveDrawingTool = tool;
        }

        private ToolStripMenuItem LockItem
        {
            get
            {
                ToolStripMenuItem mnuItem = new ToolStripMenuItem()
                {
                    Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204))),
                    ImageTransparentColor = System.Drawing.Color.Magenta,
                    Size = new System.Drawing.Size(23, 4),
                    Image = Program.Icons["Lock"],
                    Checked = Tool.Locked
                };
                // The text names the action a click will take, Unlock for a locked tool and Lock
                // otherwise, while Checked shows the current state.
                mnuItem.Text = (Tool.Locked ? "&Unlock".Translate() : "&Lock".Translate());
                mnuItem.ShortcutKeyDisplayString = Program.Settings.GetKey(Settings.ObjectClickActions.Lock);
                mnuItem.Click += OnLock;
                return mnuItem;
            }
        }

        public void OnLock(object sender, EventArgs eventArgs)
        {
            if (!IsValid)
                return;

            // The flag is toggled on the existing tool, which is then passed back to the
            // collection's Update.
            Tool.Locked = !Tool.Locked;
            MultiChart.DrawingTools.Update(Tool, false);
        }

        private ToolStripMenuItem DeleteItem
        {
            get
            {
                ToolStripMenuItem mnuItem = new ToolStripMenuItem()
                {
                    Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204))),
                    ImageTransparentColor = System.Drawing.Color.Magenta,
                    Size = new System.Drawing.Size(23, 4),
                    Text = "Delete".Translate(),
                    Image = Program.Icons["Delete"],
                    ShortcutKeyDisplayString = Program.Settings.GetKey(Settings.ObjectClickActions.Delete)
                };
                mnuItem.Click += OnDelete;
                return mnuItem;
            }
        }

        public void OnDelete(object sender, EventArgs eventArgs)
        {
            if (!IsValid)
                return;

            // RemoveDrawingTools takes a collection, so the single tool is wrapped in a
            // one-element array.
            MultiChart.RemoveDrawingTools(new[] { Tool });
        }

        private ToolStripMenuItem PropertiesItem
        {
            get
            {
                ToolStripMenuItem mnuItem = new ToolStripMenuItem()
                {
                    Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204))),
                    ImageTransparentColor = System.Drawing.Color.Magenta,
                    Size = new System.Drawing.Size(23, 4),
                    Text = "Properties".Translate(),
                    Image = Program.Icons["Menu"]
                };
                mnuItem.Click += OnProperties;
                return mnuItem;
            }
        }

        public void OnProperties(object sender, EventArgs eventArgs)
        {
            if (!IsValid)
                return;

            using (EvlaLia.Windows.Editors.PropertiesForm dlg = new EvlaLia.Windows.Editors.PropertiesForm())
            {
                dlg.Text = "{0} Properties".Translate().R(Tool.Name);

                dlg.Object = Tool;
                // The before-snapshot is taken ahead of ShowDialog, and the after-snapshot is read
                // from Tool itself once the dialog closes, so together they span whatever the
                // dialog changed on the tool.
                var preChanges = ObjectProperties.Serialize(Tool);

                // On cancel nothing is recorded: no undo command and no stored settings.
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;

                var postChanges = ObjectProperties.Serialize(Tool);
                var command = new Charts.DrawingTools.UndoRedo.Command_Update()
                {
                    Tool = Tool,
                    BeforeState = preChanges,
                    AfterState = postChanges
                };

                // When the collection is null the command is neither applied nor recorded, but the
                // settings below are still saved.
                if (MultiChart.DrawingTools != null)
                {
                    // Do applies the command through the collection, and only then is it pushed
                    // onto the undo history, so the first undo returns to the state before the
                    // dialog.
                    command.Do(MultiChart.DrawingTools);
                    MultiChart.DrawingTools.UndoRedo.Add(command);
                }

                // Stores the edited state as the defaults for this tool type; OnDraw reads them
                // when it starts the next tool of the same type.
                Program.Settings.SetDrawingToolSettings(Tool.GetType(), ObjectProperties.Serialize(Tool));
            }
        }

        private ToolStripMenuItem LearnMoreItem
        {
            get
            {
                ToolStripMenuItem mnuItem = new ToolStripMenuItem()
                {
                    Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204))),
                    ImageTransparentColor = System.Drawing.Color.Magenta,
                    Size = new System.Drawing.Size(23, 4),
                    Text = "Learn More...".Translate(),
                    Image = Program.Icons["Help"]
                };
                mnuItem.Click += OnLearnMore;
                return mnuItem;
            }
        }

        /// <summary>
        /// No IsValid check here, since opening the help address uses neither the tool nor the
        /// chart.
        /// </summary>
        public void OnLearnMore(object sender, EventArgs eventArgs)
        {
            Win.OpenBrowser(Program.Settings.Help.DrawingHelpUrl);
        }
    }
}
