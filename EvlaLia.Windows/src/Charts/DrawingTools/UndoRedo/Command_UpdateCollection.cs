/*
 * Records a change to several tools at once. Tools, BeforeStates and AfterStates are parallel
 * arrays read by the same index, so each state array needs at least as many entries as Tools.
 * Every tool is restored from its snapshot before the collection receives a single update call for
 * the whole array.
 */
#region Using

using EvlaLia.Reflection;

#endregion

// ReSharper disable once CheckNamespace
namespace EvlaLia.Windows.Charts.DrawingTools.UndoRedo
{
    public class Command_UpdateCollection : Command
    {
        public DrawingTool[] Tools;
        public string[] BeforeStates;
        public string[] AfterStates;

        #region Overrides of Command<DrawingToolCollection>

        public override void Do(DrawingToolCollection collection)
        {
            for (var i = 0; i < Tools.Length; i++)
                Tools[i].Deserialize(AfterStates[i]);
            collection.Update(Tools, true);
        }

        public override void Undo(DrawingToolCollection collection)
        {
            for (var i = 0; i < Tools.Length; i++)
                Tools[i].Deserialize(BeforeStates[i]);
            collection.Update(Tools, true);
        }

        #endregion
    }
}
