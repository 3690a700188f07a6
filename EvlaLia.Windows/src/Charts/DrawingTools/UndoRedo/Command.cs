/*
 * An undoable edit of a drawing tool collection: Do applies the edit, and Undo reverts it.
 */
namespace EvlaLia.Windows.Charts.DrawingTools.UndoRedo
{
    public abstract class Command
    {
        #region Abstract_Methods

        public abstract void Do(DrawingToolCollection collection);
        public abstract void Undo(DrawingToolCollection collection);

        #endregion
    }
}
