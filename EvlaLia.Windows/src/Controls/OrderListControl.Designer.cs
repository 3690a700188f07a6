using System.Drawing;
using System.Windows.Forms;

namespace EvlaLia.Windows.Controls
{
    partial class OrderListControl
    {
        private System.ComponentModel.IContainer components;
        private FlickerFreeMetroListView listView;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.listView = new FlickerFreeMetroListView();
            this.SuspendLayout();
            // 
            // listView
            // 
            this.listView.BackColor = Color.Black;
            this.listView.BorderStyle = BorderStyle.None;
            this.listView.Dock = DockStyle.Fill;
            this.listView.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.listView.ForeColor = Color.White;
            this.listView.FullRowSelect = true;
            this.listView.Location = new Point(0, 0);
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.OwnerDraw = true;
            this.listView.ShowGroups = false;
            this.listView.Size = new Size(971, 325);
            this.listView.TabIndex = 0;
            this.listView.Theme = MetroFramework.MetroThemeStyle.Dark;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.UseSelectable = true;
            this.listView.View = View.Details;
            this.listView.VirtualMode = true;
            this.listView.ColumnClick += new ColumnClickEventHandler(this.OnColumnClick);
            this.listView.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(this.OnDrawColumnHeader);
            this.listView.DrawItem += new DrawListViewItemEventHandler(this.OnDrawItem);
            this.listView.DrawSubItem += new DrawListViewSubItemEventHandler(this.OnDrawSubItem);
            this.listView.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(this.OnRetrieveVirtualItem);
            this.listView.DoubleClick += new System.EventHandler(this.OnDoubleClick);
            this.listView.MouseClick += new MouseEventHandler(this.OnMouseClick);
            this.listView.MouseDown += new MouseEventHandler(this.OnMouseDown);
            this.listView.MouseMove += new MouseEventHandler(this.OnMouseMove);
            // 
            // OrderListControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.Controls.Add(this.listView);
            this.ForeColor = Color.White;
            this.Name = "OrderListControl";
            this.Size = new Size(971, 325);
            this.Resize += new System.EventHandler(this.OrderListControl_Resize);
            this.ResumeLayout(false);
        }
    }
}
