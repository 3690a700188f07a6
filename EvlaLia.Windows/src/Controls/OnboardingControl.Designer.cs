using System.Drawing;
using System.Windows.Forms;

namespace EvlaLia.Windows.Controls
{
    partial class OnboardingControl
    {
        private System.ComponentModel.IContainer components;
        private Label messageLabel;
        private LinkLabel learnMoreLink;
        private Button closeButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.messageLabel = new Label();
            this.learnMoreLink = new LinkLabel();
            this.closeButton = new Button();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            this.messageLabel.BackColor = Color.FromArgb(0, 174, 219);
            this.messageLabel.Dock = DockStyle.Fill;
            this.messageLabel.Font = new Font("Segoe UI", 9.5F, FontStyle.Italic);
            this.messageLabel.ForeColor = Color.White;
            this.messageLabel.Location = new Point(0, 0);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new Size(355, 100);
            this.messageLabel.TabIndex = 0;
            this.messageLabel.Text = "Onboarding text";
            this.messageLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.messageLabel.Click += new System.EventHandler(this.messageLabel_Click);
            // 
            // learnMoreLink
            // 
            this.learnMoreLink.AutoSize = true;
            this.learnMoreLink.BackColor = Color.FromArgb(0, 174, 219);
            this.learnMoreLink.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.learnMoreLink.LinkColor = Color.White;
            this.learnMoreLink.Location = new Point(271, 80);
            this.learnMoreLink.Name = "learnMoreLink";
            this.learnMoreLink.Size = new Size(76, 15);
            this.learnMoreLink.TabIndex = 1;
            this.learnMoreLink.TabStop = true;
            this.learnMoreLink.Text = "Learn more...";
            this.learnMoreLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnLearnMoreClicked);
            // 
            // closeButton
            // 
            this.closeButton.BackColor = Color.FromArgb(0, 174, 219);
            this.closeButton.FlatAppearance.BorderSize = 0;
            this.closeButton.FlatStyle = FlatStyle.Flat;
            this.closeButton.ForeColor = Color.Transparent;
            this.closeButton.Location = new Point(331, 1);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(23, 23);
            this.closeButton.TabIndex = 2;
            this.closeButton.UseVisualStyleBackColor = false;
            this.closeButton.Click += new System.EventHandler(this.OnClose);
            // 
            // OnboardingControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Info;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.learnMoreLink);
            this.Controls.Add(this.messageLabel);
            this.Name = "OnboardingControl";
            this.Size = new Size(355, 100);
            this.Load += new System.EventHandler(this.OnboardingControl_Load);
            this.Resize += new System.EventHandler(this.OnResize);
            this.ParentChanged += new System.EventHandler(this.OnParentChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
