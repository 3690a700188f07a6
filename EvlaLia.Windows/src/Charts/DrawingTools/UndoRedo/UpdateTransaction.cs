/*
 * Snapshots a tool's serialized state when created, and on Commit raises Commited with an update
 * command holding that snapshot and the tool's current state. Dispose does nothing, so a
 * transaction disposed without Commit records no change.
 */
using System;
using EvlaLia.Reflection;

namespace EvlaLia.Windows.Charts.DrawingTools.UndoRedo
{
    public class UpdateTransaction : IDisposable
    {
        private readonly DrawingTool Tool;
        private readonly string InitialState;

        public event EventHandler<EventArgs<Command>> Commited;

        public UpdateTransaction(DrawingTool tool)
        {
            Tool = tool;
            InitialState = tool.Serialize();
        }

        public void Commit()
        {
            Commited?.Invoke(this, new EventArgs<Command>(new Command_Update
            {
                Tool = Tool,
                BeforeState = InitialState,
                AfterState = Tool.Serialize()
            }));
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
        }

        #endregion
    }
}
