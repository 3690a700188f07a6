/*
 * Keeps undo and redo history for one drawing tool collection. Add only records a command that has
 * already been applied, since it does not call Do. Add also clears the redo history, so a new edit
 * discards anything undone before it. Undo and Redo move one command between the stacks, running
 * its Undo or Do against the collection, and do nothing when their stack is empty.
 */
#region Using

using System.Collections.Generic;

#endregion

// ReSharper disable once CheckNamespace
namespace EvlaLia.Windows.Charts.DrawingTools.UndoRedo
{
    public class UndoRedoStack
    {
        private readonly DrawingToolCollection Collection;
        private readonly Stack<Command> UndoStack = new Stack<Command>();
        private readonly Stack<Command> RedoStack = new Stack<Command>();

        public UndoRedoStack(DrawingToolCollection collection)
        {
            Collection = collection;
        }

        public void Add(Command command)
        {
            UndoStack.Push(command);
            RedoStack.Clear();
        }

        public bool CanUndo => UndoStack.Count > 0;

        public void Undo()
        {
            if (!CanUndo)
                return;
            var command = UndoStack.Pop();
            command.Undo(Collection);
            RedoStack.Push(command);
        }

        public bool CanRedo => RedoStack.Count > 0;

        public void Redo()
        {
            if (!CanRedo)
                return;
            var command = RedoStack.Pop();
            command.Do(Collection);
            UndoStack.Push(command);
        }
    }
}
