namespace EvlaLia.Windows.Windows
{
    partial class Window_Lessons
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Window_Lessons));
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.listView = new EvlaLia.Windows.Controls.FlickerFreeMetroListView();
            this.dateColumnHeader = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.durationColumnHeader = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.toolbar = new System.Windows.Forms.ToolStrip();
            this.lessonsButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.loadingLessonsItem = new System.Windows.Forms.ToolStripMenuItem();
            this.learnButton = new System.Windows.Forms.ToolStripButton();
            this.loadingButton = new System.Windows.Forms.ToolStripButton();
            this.practiceButton = new System.Windows.Forms.ToolStripButton();
            this.redrawTimer = new System.Windows.Forms.Timer(this.components);
            this.nextExerciseButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            this.toolbar.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer
            // 
            // 
            // toolStripContainer.ContentPanel
            // 
            this.toolStripContainer.ContentPanel.Controls.Add(this.listView);
            this.toolStripContainer.ContentPanel.Margin = new System.Windows.Forms.Padding(6);
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(684, 851);
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer.Margin = new System.Windows.Forms.Padding(6);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.Size = new System.Drawing.Size(684, 894);
            this.toolStripContainer.TabIndex = 0;
            this.toolStripContainer.Text = "toolStripContainer1";
            // 
            // toolStripContainer.TopToolStripPanel
            // 
            this.toolStripContainer.TopToolStripPanel.BackColor = System.Drawing.Color.Black;
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.toolbar);
            this.toolStripContainer.TopToolStripPanel.Font = new System.Drawing.Font("Segoe UI", 10.125F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            // 
            // listView
            // 
            this.listView.BackColor = System.Drawing.Color.Black;
            this.listView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.dateColumnHeader,
            this.durationColumnHeader});
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.listView.ForeColor = System.Drawing.Color.White;
            this.listView.FullRowSelect = true;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView.HideSelection = false;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.Margin = new System.Windows.Forms.Padding(6);
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.OwnerDraw = true;
            this.listView.Size = new System.Drawing.Size(684, 851);
            this.listView.TabIndex = 0;
            this.listView.Theme = MetroFramework.MetroThemeStyle.Dark;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.UseCustomBackColor = true;
            this.listView.UseCustomForeColor = true;
            this.listView.UseSelectable = true;
            this.listView.UseStyleColors = true;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.VirtualMode = true;
            this.listView.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.OnExercises_RetrieveVirtualItem);
            this.listView.SelectedIndexChanged += new System.EventHandler(this.OnSelectedExerciseChanged);
            this.listView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.OnExerciseDoubleClick);
            // 
            // dateColumnHeader
            // 
            this.dateColumnHeader.Tag = "Lessons.Exercises.Column.Date";
            this.dateColumnHeader.Text = "Date";
            this.dateColumnHeader.Width = 452;
            // 
            // durationColumnHeader
            // 
            this.durationColumnHeader.Tag = "Lessons.Exercises.Column.Duration";
            this.durationColumnHeader.Text = "Duration";
            this.durationColumnHeader.Width = 232;
            // 
            // toolbar
            // 
            this.toolbar.CanOverflow = false;
            this.toolbar.Dock = System.Windows.Forms.DockStyle.None;
            this.toolbar.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.toolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolbar.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lessonsButton,
            this.learnButton,
            this.loadingButton,
            this.practiceButton,
            this.nextExerciseButton});
            this.toolbar.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolbar.Location = new System.Drawing.Point(0, 0);
            this.toolbar.Name = "toolbar";
            this.toolbar.Size = new System.Drawing.Size(684, 43);
            this.toolbar.Stretch = true;
            this.toolbar.TabIndex = 0;
            // 
            // lessonsButton
            // 
            this.lessonsButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadingLessonsItem});
            this.lessonsButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lessonsButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.lessonsButton.Name = "lessonsButton";
            this.lessonsButton.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.lessonsButton.Size = new System.Drawing.Size(232, 40);
            this.lessonsButton.Tag = "Lessons.Open";
            this.lessonsButton.Text = "Open a lesson";
            this.lessonsButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lessonsButton.DropDownOpening += new System.EventHandler(this.OnLessonsButton_DropDownOpening);
            // 
            // loadingLessonsItem
            // 
            this.loadingLessonsItem.Name = "loadingLessonsItem";
            this.loadingLessonsItem.Size = new System.Drawing.Size(268, 40);
            this.loadingLessonsItem.Tag = "Loading";
            this.loadingLessonsItem.Text = "loading...";
            // 
            // learnButton
            // 
            this.learnButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.learnButton.Name = "learnButton";
            this.learnButton.Size = new System.Drawing.Size(114, 40);
            this.learnButton.Tag = "Lessons.Learn";
            this.learnButton.Text = "Learn";
            this.learnButton.Visible = false;
            this.learnButton.Click += new System.EventHandler(this.OnLearn);
            // 
            // loadingButton
            // 
            this.loadingButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.loadingButton.Name = "loadingButton";
            this.loadingButton.Size = new System.Drawing.Size(154, 40);
            this.loadingButton.Tag = "Loading";
            this.loadingButton.Text = "loading...";
            this.loadingButton.Visible = false;
            // 
            // practiceButton
            // 
            this.practiceButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.practiceButton.Name = "practiceButton";
            this.practiceButton.Size = new System.Drawing.Size(141, 40);
            this.practiceButton.Tag = "Lessons.Practice";
            this.practiceButton.Text = "Practice";
            this.practiceButton.Visible = false;
            this.practiceButton.Click += new System.EventHandler(this.OnPractice);
            // 
            // redrawTimer
            // 
            this.redrawTimer.Enabled = true;
            this.redrawTimer.Tick += new System.EventHandler(this.OnRedraw);
            // 
            // nextExerciseButton
            // 
            this.nextExerciseButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.nextExerciseButton.Name = "nextExerciseButton";
            this.nextExerciseButton.Size = new System.Drawing.Size(105, 40);
            this.nextExerciseButton.Tag = "Lessons.NextExercise";
            this.nextExerciseButton.Text = "Next";
            this.nextExerciseButton.Visible = false;
            this.nextExerciseButton.Click += new System.EventHandler(this.OnNextExercise);
            // 
            // Window_Lessons
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(684, 894);
            this.Controls.Add(this.toolStripContainer);
            this.ForeColor = System.Drawing.Color.White;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.Name = "Window_Lessons";
            this.Text = "Lessons";
            this.Load += new System.EventHandler(this.OnLoad);
            this.Resize += new System.EventHandler(this.OnResize);
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.PerformLayout();
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.toolbar.ResumeLayout(false);
            this.toolbar.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolStripContainer toolStripContainer;
        private System.Windows.Forms.ToolStrip toolbar;
        private System.Windows.Forms.ToolStripDropDownButton lessonsButton;
        private System.Windows.Forms.ToolStripButton learnButton;
        private System.Windows.Forms.ToolStripButton practiceButton;
        private System.Windows.Forms.ColumnHeader dateColumnHeader;
        private System.Windows.Forms.ColumnHeader durationColumnHeader;
        private System.Windows.Forms.ToolStripMenuItem loadingLessonsItem;
        private System.Windows.Forms.ToolStripButton loadingButton;
        private System.Windows.Forms.Timer redrawTimer;
        private EvlaLia.Windows.Controls.FlickerFreeMetroListView listView;
        private System.Windows.Forms.ToolStripButton nextExerciseButton;

    }
}
