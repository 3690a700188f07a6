// A stand-in for the outside library MetroFramework (MetroModernUI), written from the program's calls.
namespace MetroFramework.Controls
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A drop-down list that shows its prompt text, greyed, while nothing is selected.
    /// </summary>
    public class MetroComboBox : ComboBox
    {
        private string promptText = "";

        /// <summary>
        /// Creates an empty drop-down list.
        /// </summary>
        public MetroComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        /// <summary>
        /// Text shown while no item is selected.
        /// </summary>
        public string PromptText
        {
            get { return promptText; }
            set { promptText = value ?? ""; Invalidate(); }
        }

        /// <summary>
        /// Whether the list takes the focus.
        /// </summary>
        public bool UseSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            var flags = TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix;
            if (e.Index >= 0)
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : e.ForeColor, flags);
            else
                TextRenderer.DrawText(e.Graphics, promptText, e.Font, e.Bounds, SystemColors.GrayText, flags);
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}
