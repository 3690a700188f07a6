namespace EvlaLia.Windows.Forms.Orders;

using MetroFramework.Forms;
using System.Windows.Forms;
using System.ComponentModel;

public partial class FundsOrderForm : MetroForm
{
  private IContainer components = null;

  /// <summary>
  /// Constructor
  /// </summary>
  public FundsOrderForm()
  {
    InitializeComponent();
    // An owned form stays above its owner and closes with it.
    Owner = MainForm.Current;
  }

  /// <summary>
  /// Disposes the form.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    // components stays null unless the designer adds components.
    if (disposing && (components != null))
      components.Dispose();
    base.Dispose(disposing);
  }

  #region Windows Form Designer generated code

  /// <summary>
  /// Required method for Designer support - do not modify
  /// the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent()
  {
    SuspendLayout();
    AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
    AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
    ClientSize = new System.Drawing.Size(792, 554);
    Margin = new System.Windows.Forms.Padding(6);
    Name = "FundsOrderForm";
    Padding = new System.Windows.Forms.Padding(40, 120, 40, 40);
    ShadowType = MetroFormShadowType.None;
    Text = "FundsForm";
    ResumeLayout(false);
  }

  #endregion
}
