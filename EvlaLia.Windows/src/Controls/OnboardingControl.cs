/*
 * Shows a dismissible help banner that positions itself inside its parent and follows the parent's
 * resizes. On Load the text and link caption are passed through Translate, with keys built from
 * ID, and the banner hides itself if the OnboardingHidden setting for that ID has a value. Closing
 * it, or clicking the message, stores "true" under the ID, so later loads keep it hidden.
 */
using System;
using System.Windows.Forms;

namespace EvlaLia.Windows.Controls
{
    public partial class OnboardingControl : UserControl
    {
        public enum Positions
        {
            Middle,
            Top,
            Bottom,
            LeftTopCorner,
            RightTopCorner,
            LeftBottomCorner,
            RightBottomCorner,
        }

        public Positions Position = Positions.Bottom;
        public int CornerMargin = 10;
        private Control resizeParent;
        public readonly string ID;
        public readonly string HelpText;
        public readonly string HelpUrl;

        protected OnboardingControl()
        {
            InitializeComponent();
            closeButton.Image = Program.Icons["Delete"];
        }

        /// <summary>
        /// Chains to the parameterless constructor so the child controls exist before the readonly
        /// fields are set; ID is also the key into the OnboardingHidden setting.
        /// </summary>
        public OnboardingControl(string id, string text, string url) : this()
        {
            ID = id;
            HelpText = text;
            HelpUrl = url;
        }

        private void OnboardingControl_Load(object sender, EventArgs e)
        {
            messageLabel.Text = HelpText.Translate("Onboarding." + ID + ".Text");
            learnMoreLink.Text = "Learn more...".Translate();

            if (Program.Settings.OnboardingHidden[ID].HasValue())
                Visible = false;
        }

        private void OnLearnMoreClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Common.Win.OpenBrowser(HelpUrl.Translate("Onboarding." + ID + ".Url"));
        }

        private void OnClose(object sender, EventArgs e)
        {
            Program.Settings.OnboardingHidden[ID] = "true";
            Hide();
        }

        private void OnParentChanged(object sender, EventArgs e)
        {
            // Detaches from the previous parent first; otherwise that parent's resizes would keep
            // calling OnParentResize, which reads Parent and fails once it is null.
            if (resizeParent != null)
                resizeParent.Resize -= OnParentResize;
            resizeParent = Parent;
            if (Parent != null)
            {
                Parent.Resize += OnParentResize;
                // Positions the banner at once instead of waiting for the parent's first resize,
                // and raises it above its sibling controls.
                OnParentResize(this, new EventArgs());
                BringToFront();
            }
        }

        private void OnParentResize(object sender, EventArgs eventArgs)
        {
            // Example: a parent client area of 800x600 and a 355x100 banner give Middle at (222,
            // 250) after integer division, and RightBottomCorner with margin 10 at (435, 490). Top
            // and Bottom also stretch the width, which raises this control's own Resize.
            switch (Position)
            {
                case Positions.Middle:
                    Left = (Parent.ClientSize.Width - Width) / 2;
                    Top = (Parent.ClientSize.Height - Height) / 2;
                    break;

                case Positions.Top:
                    Left = 0;
                    Width = Parent.ClientSize.Width;
                    Top = 0;
                    break;

                case Positions.Bottom:
                    Left = 0;
                    Width = Parent.ClientSize.Width;
                    Top = Parent.ClientSize.Height - Height;
                    break;

                case Positions.LeftTopCorner:
                    Left = 10;
                    Top = 10;
                    break;

                case Positions.RightTopCorner:
                    Left = Parent.ClientSize.Width - Width - CornerMargin;
                    Top = 10;
                    break;

                case Positions.LeftBottomCorner:
                    Left = 10;
                    Top = Parent.ClientSize.Height - Height - CornerMargin;
                    break;

                case Positions.RightBottomCorner:
                    Left = Parent.ClientSize.Width - Width - CornerMargin;
                    Top = Parent.ClientSize.Height - Height - CornerMargin;
                    break;
            }
        }

        private void OnResize(object sender, EventArgs e)
        {
            if (IsDisposed)
                return;

            // Keeps the close button flush with the top-right corner and the link 5 pixels in from
            // the bottom-right; a width of 355 puts the 23-pixel button at Left 332.
            closeButton.Left = Width - closeButton.Width;
            closeButton.Top = 0;
            learnMoreLink.Left = Width - learnMoreLink.Width - 5;
            learnMoreLink.Top = Height - learnMoreLink.Height - 5;
        }

        private void messageLabel_Click(object sender, EventArgs e)
        {
            // A click on the message opens the help link and then dismisses the banner
            // permanently, as the close button does.
            OnLearnMoreClicked(this, null);
            OnClose(this, new EventArgs());
        }

        public void ShowIfNotHiddenByUser()
        {
            // Only ever shows the banner; it never hides one that is already visible.
            if (!Program.Settings.OnboardingHidden[ID].HasValue())
                Visible = true;
        }
    }
}
