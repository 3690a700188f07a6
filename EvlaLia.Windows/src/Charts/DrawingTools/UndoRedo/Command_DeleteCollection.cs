/*
 * Records deleting several tools at once: redoing deletes the whole array and undoing restores it
 * through Undelete. Both calls pass false, unlike the true used by the single-tool commands.
 */
#region Using

#endregion

// ReSharper disable once CheckNamespace
namespace EvlaLia.Windows.Charts.DrawingTools.UndoRedo
{
    public class Command_DeleteCollection : Command
    {
        public DrawingTool[] Tools;

        #region Overrides of Command<DrawingToolCollection>

        public override void Do(DrawingToolCollection collection)
        {
            collection.Delete(Tools, false);
        }

        public override void Undo(DrawingToolCollection collection)
        {
            collection.Undelete(Tools, false);
        }

        #endregion
    }
}
