using EvlaLia.Data.Simulations.Reports;
using EvlaLia.Windows.Reports;
using Format = EvlaLia.Format;
using static EvlaLia.Extentions;

namespace EvlaLia.Windows.Windows
{
    partial class Window_Orders
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Window_Orders));
            this.listControl = new Controls.OrderListControl();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItem_Columns = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // listControl
            // 
            this.listControl.BackColor = System.Drawing.Color.Black;
            this.listControl.Columns = new ReportColumn[] {};
            this.listControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listControl.ForeColor = System.Drawing.Color.White;
            this.listControl.Location = new System.Drawing.Point(0, 0);
            this.listControl.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.listControl.Name = "listControl";
            this.listControl.Orders = new EvlaLia.Data.Simulations.Accounts.Order[] {};
            this.listControl.Size = new System.Drawing.Size(1100, 269);
            this.listControl.TabIndex = 0;
            // 
            // contextMenu
            // 
            this.contextMenu.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItem_Columns});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(127, 26);
            // 
            // menuItem_Columns
            // 
            this.menuItem_Columns.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator1});
            this.menuItem_Columns.Name = "menuItem_Columns";
            this.menuItem_Columns.Size = new System.Drawing.Size(126, 22);
            this.menuItem_Columns.Text = "Columns";
            this.menuItem_Columns.DropDownOpening += new System.EventHandler(this.menuItem_Columns_DropDownOpening);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(57, 6);
            // 
            // Window_Orders
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(1100, 269);
            this.Controls.Add(this.listControl);
            this.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ForeColor = System.Drawing.Color.White;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "Window_Orders";
            this.Tag = "Window.Orders.Open";
            this.Text = "Orders";
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private Controls.OrderListControl listControl;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem menuItem_Columns;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;

        #endregion
    }
}
