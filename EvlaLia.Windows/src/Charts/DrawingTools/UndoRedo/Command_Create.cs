/*
 * Records the creation of one tool: redoing adds it to the collection and undoing deletes it, both
 * calls passing true.
 */
namespace EvlaLia.Windows.Charts.DrawingTools.UndoRedo
{
    public class Command_Create : Command
    {
        public DrawingTool Tool;

        #region Overrides of Command<DrawingToolCollection>

        public override void Do(DrawingToolCollection collection)
        {
            collection.Add(Tool, true);
        }

        public override void Undo(DrawingToolCollection collection)
        {
            collection.Delete(Tool, true);
        }

        #endregion
    }
}
