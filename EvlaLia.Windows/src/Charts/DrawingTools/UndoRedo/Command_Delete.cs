/*
 * Records the deletion of one tool: redoing deletes it again and undoing restores it through
 * Undelete, both calls passing true.
 */
namespace EvlaLia.Windows.Charts.DrawingTools.UndoRedo
{
    public class Command_Delete : Command
    {
        public DrawingTool Tool;

        #region Overrides of Command<DrawingToolCollection>

        public override void Do(DrawingToolCollection collection)
        {
            collection.Delete(Tool, true);
        }

        public override void Undo(DrawingToolCollection collection)
        {
            collection.Undelete(Tool, true);
        }

        #endregion
    }
}
