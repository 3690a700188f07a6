/*
 * Nested helpers for MainForm: a disposable scope that hides the dock panel behind an hourglass
 * while its layout is rebuilt, a holder for a chart index exposed through an IntProperty
 * attribute, and a toolstrip or status strip item hosting a trackbar.
 */
namespace EvlaLia.Windows.Forms;

using EvlaLia.Data;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Simulations;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Editors.Attributes;
using EvlaLia.Windows.Forms.Orders;
using EvlaLia.Windows.Windows;
using MetroFramework.Controls;
using MetroFramework.Forms;
using Scriban;
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using WeifenLuo.WinFormsUI.Docking;
using WeifenLuo.WinFormsUI.Docking.ThemeVS2013;

public partial class MainForm : MetroForm, IFormClosing
{
  #region Layout Progress

  /// <summary>
  /// Meant for a using block: construction shows the hourglass, hides and suspends the dock panel,
  /// and disposal undoes this.
  /// </summary>
  private class LayoutProgress : IDisposable
  {
    private readonly MainForm Form;
    public LayoutProgress(MainForm form)
    {
      Form = form;
      Form.hourglass.Visible = true;
      Form.DockPanel.Visible = false;
      // DoEvents processes pending messages so the hourglass and hidden panel repaint before
      // layout is suspended.
      Application.DoEvents();
      Form.DockPanel.SuspendLayout();
    }

    public void Dispose()
    {
      Form.DockPanel.ResumeLayout(true, true);
      // Every window is initialized only after layout has resumed, and before the panel is shown
      // again.
      foreach (var window in Form.Windows)
        window.Initialize();
      Form.DockPanel.Visible = true;
      Form.hourglass.Visible = false;
    }
  }

  #endregion

  #region Chart Index Class

  public class ChartIndexLoader
  {
    [IntProperty("ChartIndex", "Chart Index", true)]
    public int ChartIndex = -1;
  }

  #endregion

  #region Toolstrip Classes

  [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.StatusStrip)]
  public class ToolStripTrackBarItem : ToolStripControlHost
  {
    public ToolStripTrackBarItem()
        : base(new MetroTrackBar())
    {
    }
    public MetroTrackBar TrackBar
    {
      // Control is the MetroTrackBar passed to the base constructor, so this cast holds.
      get { return (MetroTrackBar)Control; }
    }
  }

  #endregion
}
