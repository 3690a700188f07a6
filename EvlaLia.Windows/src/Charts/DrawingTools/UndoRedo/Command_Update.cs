/*
 * Records a change to one tool as two serialized snapshots. Redoing loads the after state into the
 * tool and undoing loads the before state. Either way, the collection is then told the tool was
 * updated.
 */
using EvlaLia.Reflection;

namespace EvlaLia.Windows.Charts.DrawingTools.UndoRedo
{
    public class Command_Update : Command
    {
        public DrawingTool Tool;
        public string BeforeState;
        public string AfterState;

        #region Overrides of Command<DrawingToolCollection>

        public override void Do(DrawingToolCollection collection)
        {
            Tool.Deserialize(AfterState);
            collection.Update(Tool, true);
        }

        public override void Undo(DrawingToolCollection collection)
        {
            Tool.Deserialize(BeforeState);
            collection.Update(Tool, true);
        }

        #endregion
    }
}
