/*
 * Supplies the drawing-tool parts of ChartObjectsForm. Names are translated, and selecting rows
 * marks the tools as selected on the chart. Property edits and deletions run as commands against
 * Collection and are pushed onto its UndoRedo list. With Collection unset, an edit still changes
 * the tool but records no command, and deleting does nothing.
 */
using EvlaLia.Reflection;
using EvlaLia.Windows.Charts.DrawingTools;
using EvlaLia.Windows.Charts.DrawingTools.UndoRedo;
using EvlaLia.Windows.Editors;
using System.Windows.Forms;

namespace EvlaLia.Windows.Forms.Charts
{
    /// <summary>
    /// The drawing tools of a chart. Selecting rows selects the tools on the chart; property
    /// edits and deletions go through the Collection's undo stack.
    /// </summary>
    public class ObjectsForm : ChartObjectsForm<DrawingTool>
    {
        /// <summary>
        /// Must be set by the caller for edits to become undoable and for deletions to happen at
        /// all.
        /// </summary>
        public DrawingToolCollection Collection;

        public ObjectsForm()
        {
            Text = "Objects";
            if (Program.IsRunning)
                Text = Text.Translate();
        }

        protected override string GetName(DrawingTool item) => item.Name.Translate();

        protected override string GetTimeframes(DrawingTool item) => item.Timeframes;

        protected override bool EditProperties(DrawingTool item)
        {
            using (var form = new PropertiesForm())
            {
                form.Text = "{0} Properties".Translate().R(item.Name);
                form.Object = item;
                // Both states are kept so the change can be undone, as from the tool's own menu.
                var before = ObjectProperties.Serialize(item);

                if (form.ShowDialog() != DialogResult.OK)
                    return false;

                if (Collection != null)
                {
                    // BeforeState is captured before the dialog opens and AfterState after OK, so
                    // undo can restore the earlier properties.
                    var command = new Command_Update { Tool = item, BeforeState = before, AfterState = ObjectProperties.Serialize(item) };
                    command.Do(Collection);
                    Collection.UndoRedo.Add(command);
                }

                return true;
            }
        }

        protected override void Delete(DrawingTool[] items)
        {
            if (Collection == null)
                return;

            // All chosen tools go into one command, so a single undo brings every one of them
            // back.
            var command = new Command_DeleteCollection { Tools = items };
            command.Do(Collection);
            Collection.UndoRedo.Add(command);
        }

        protected override void ShowSelection(DrawingTool[] items)
        {
            // Each tool is marked Selected if it is among the rows chosen and Saved otherwise. The
            // chart is then told to redraw.
            foreach (var tool in AllObjects)
                tool.GetContext(MultiChart).Mode = System.Array.IndexOf(items, tool) >= 0 ? DrawingTool.Modes.Selected : DrawingTool.Modes.Saved;

            MultiChart.OnUpdated();
        }
    }
}
