/*
 * Lets the user pick quote tickers and a date range, shows each ticker's download size, and yields
 * the downloads for the checked tickers. OnLoad fills both date combos from Quotes.Dates and adds
 * one checked list item per ticker, tagged with its TickerInfo. UpdateList then refreshes the size
 * column. OnItemChecked recomputes the checked total, the OK button caption and the master
 * checkbox, and also checks USD pairs for a newly checked ticker. The bulk-selection handlers
 * detach OnItemChecked while they toggle items, then call it once.
 */
using System;
using System.Windows.Forms;
using EvlaLia.Windows.Common;
using System.Linq;
using System.Collections.Generic;
using EvlaLia.Windows.Data.Sets;
using EvlaLia.Data.Quotes;
using EvlaLia.Data;
using EvlaLia.Windows.Controls;
using MetroFramework;
using static MetroFramework.MetroColors;
using System.Drawing;
using static EvlaLia.Extentions;

namespace EvlaLia.Windows.Forms.Data
{
  [DownloadForm("Quotes")]
    public partial class DownloadForm_Quotes : DownloadForm
  {
    /// <summary>
    /// Sum of in-range download sizes over checked tickers, rebuilt by OnItemChecked; OnOK closes
    /// the dialog only when it is above zero.
    /// </summary>
    long TotalSize;

    public DownloadForm_Quotes()
    {
      InitializeComponent();
      Owner = MainForm.Current;
      listView.SetLightStyle();
      folderLabel.Image = Program.Icons["Folder"];
      selectAllToolStripMenuItem.Image = Program.Icons["Blank"];
    }

    DataSet_Quotes Quotes => (DataSet_Quotes)DataSet;

    /// <summary>
    /// Lazy iterator: check states and the date range are read when the caller enumerates, not when
    /// the property is read.
    /// </summary>
    public override IEnumerable<global::EvlaLia.Windows.Data.Download> Downloads
    {
      get
      {
        foreach (ListViewItem item in listView.Items.Cast<ListViewItem>())
        {
          var info = (DataSet_Quotes.TickerInfo)item.Tag;
          if (item.Checked)
            foreach (var download in info.DownloadsInRange(StartDate, EndDate))
              yield return download;
        }
      }
    }

    void OnLoad(object sender, EventArgs e)
    {
      this.Translate();
      // Ends the list half a button height above the OK button, e.g. 456 - 105 - 24 / 2 = 339.
      listView.Height = okButton.Top - listView.Top - okButton.Height / 2;
      Text = "Download {0}".Translate().R(DataSet.Name.Translate());
      folderLabel.Text = "     " + Program.Settings.DataFolder;
      contextMenu.Translate();

      // Runs after this.Translate(), so the indent is added to whatever text that call leaves in
      // the header.
      tickerHeader.Text = "    " + tickerHeader.Text;
      foreach (string date in Quotes.Dates)
      {
        startDateComboBox.Items.Add(date);
        endDateComboBox.Items.Add(date);
      }
      // By default the range covers every date, from the first entry to the last.
      startDateComboBox.SelectedIndex = 0;
      endDateComboBox.SelectedIndex = endDateComboBox.Items.Count - 1;

      // Detached while items are added as checked, so each addition does not trigger a full
      // recompute; UpdateList calls it once at the end.
      listView.ItemChecked -= OnItemChecked;
      foreach (var info in Quotes.Tickers)
      {
        var item = listView.Items.Add(info.Name);
        // Sub-item index 1 receives the size text written by UpdateList.
        item.SubItems.Add("");
        item.SubItems.Add("");
        item.Checked = true;
        item.Tag = info;
      }
      listView.ItemChecked += OnItemChecked;
      listView.UpdateScrollbars();
      UpdateList();
    }

    string StartDate
    {
      get
      {
        // With no selection the property yields "", and that is what DownloadsInRange then
        // receives.
        if (startDateComboBox.SelectedIndex < 0 || startDateComboBox.SelectedIndex >= startDateComboBox.Items.Count)
          return "";
        return startDateComboBox.Items[startDateComboBox.SelectedIndex].ToString();
      }
    }

    string EndDate
    {
      get
      {
        if (endDateComboBox.SelectedIndex < 0 || endDateComboBox.SelectedIndex >= endDateComboBox.Items.Count)
          return "";
        return endDateComboBox.Items[endDateComboBox.SelectedIndex].ToString();
      }
    }

    void OnDateRangeChanged(object sender, EventArgs e)
    {
      UpdateList();
    }

    void UpdateList()
    {
      foreach (ListViewItem item in listView.Items.Cast<ListViewItem>())
      {
        var info = (DataSet_Quotes.TickerInfo)item.Tag;
        // The size column counts every ticker whether checked or not; the checked total is left to
        // OnItemChecked, called below.
        var downloads = info.DownloadsInRange(StartDate, EndDate).ToArray();
        item.SubItems[1].Text = Format.FormatFileSize(downloads.Sum(x => x.Size));
      }
      OnItemChecked(this, null);
    }

    void OnItemChecked(object sender, ItemCheckedEventArgs e)
    {
      // Direct calls pass null for e, so only the recompute and the checkbox sync run; the USD-leg
      // check runs only for a single item checked through the list.
      TotalSize = 0;
      foreach (ListViewItem item in listView.Items.Cast<ListViewItem>())
      {
        var info = (DataSet_Quotes.TickerInfo)item.Tag;
        var downloads = info.DownloadsInRange(StartDate, EndDate).ToArray();
        if (item.Checked)
          TotalSize += downloads.Sum(x => x.Size);
      }
      okButton.Text = "DOWNLOAD {0}".Translate().R(Format.FormatFileSize(TotalSize));
      // Detached so that syncing the master box does not run checkBox_CheckedChanged, which would
      // overwrite every item's check state.
      checkBox.CheckedChanged -= checkBox_CheckedChanged;
      // All() returns true on an empty list, so with no items the master box ends up checked.
      checkBox.Checked = listView.Items.Cast<ListViewItem>().All(x => x.Checked);
      checkBox.CheckedChanged += checkBox_CheckedChanged;
      if (e != null && e.Item != null && e.Item.Checked)
      {
        var info = (DataSet_Quotes.TickerInfo)e.Item.Tag;
        // Checking a leg here fires this handler again for that item. The recursion stops because
        // Check skips items that are already checked and returns early for USD.
        Check(info.DirectName);
        Check(info.CrossName);
      }
    }

    /// <summary>
    /// Checks every unchecked ticker pairing the currency with USD in either order, e.g. "EUR"
    /// matches "EURUSD" and "USDEUR".
    /// </summary>
    void Check(string currency)
    {
      if (currency == "USD")
        return;
      foreach (ListViewItem item in listView.Items.Cast<ListViewItem>())
      {
        var info = (DataSet_Quotes.TickerInfo)item.Tag;
        if (info.Name == "USD" + currency || info.Name == currency + "USD")
          if (!item.Checked)
            item.Checked = true;
      }
    }

    void OnMouseDown(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Right)
        contextMenu.Show(listView, e.Location);
    }

    void OnSelectAll(object sender, EventArgs e)
    {
      listView.ItemChecked -= OnItemChecked;
      foreach (ListViewItem item in listView.Items.Cast<ListViewItem>())
        item.Checked = true;
      listView.ItemChecked += OnItemChecked;
      OnItemChecked(this, null);
    }

    void OnDeselectAll(object sender, EventArgs e)
    {
      listView.ItemChecked -= OnItemChecked;
      foreach (ListViewItem item in listView.Items.Cast<ListViewItem>())
        item.Checked = false;
      listView.ItemChecked += OnItemChecked;
      OnItemChecked(this, null);
    }

    void OnSelectMajors(object sender, EventArgs e)
    {
      listView.ItemChecked -= OnItemChecked;
      foreach (ListViewItem item in listView.Items.Cast<ListViewItem>())
        item.Checked = Currency.MajorPairs.Contains(item.Text);
      listView.ItemChecked += OnItemChecked;
      OnItemChecked(this, null);
    }

    void OnSelectMinors(object sender, EventArgs e)
    {
      listView.ItemChecked -= OnItemChecked;
      foreach (ListViewItem item in listView.Items.Cast<ListViewItem>())
        item.Checked = Currency.MinorPairs.Contains(item.Text);
      listView.ItemChecked += OnItemChecked;
      OnItemChecked(this, null);
    }

    void OnSelectExotic(object sender, EventArgs e)
    {
      listView.ItemChecked -= OnItemChecked;
      foreach (ListViewItem item in listView.Items.Cast<ListViewItem>())
        item.Checked = !Currency.MajorPairs.Contains(item.Text) && !Currency.MinorPairs.Contains(item.Text);
      listView.ItemChecked += OnItemChecked;
      OnItemChecked(this, null);
    }

    void checkBox_CheckedChanged(object sender, EventArgs e)
    {
      listView.ItemChecked -= OnItemChecked;
      foreach (ListViewItem item in listView.Items.Cast<ListViewItem>())
        item.Checked = checkBox.Checked;
      listView.ItemChecked += OnItemChecked;
      OnItemChecked(this, null);
    }

    void OnColumnClick(object sender, ColumnClickEventArgs e)
    {
      // checkbox column
      if (e.Column == 0)
        contextMenu.Show(listView, new Point(checkBox.Right - listView.Left, listView.Items[0].Bounds.Top));
    }

    void OnOK(object sender, EventArgs e)
    {
      // Bulk handlers set check states with the handler detached, so USD legs are added here for
      // six-character names. Each leg checked this way fires OnItemChecked, which updates
      // TotalSize before the test below.
      foreach (var item in listView.Items.Cast<ListViewItem>().Where(x => x.Checked))
      {
        var info = (DataSet_Quotes.TickerInfo)item.Tag;
        if (info.Name.Length == 6)
        {
          Check(info.DirectName);
          Check(info.CrossName);
        }
      }
      // With nothing to download the dialog stays open.
      if (TotalSize > 0)
      {
        DialogResult = DialogResult.OK;
        Close();
      }
    }

    void OnFolderLabelClick(object sender, EventArgs e)
    {
      using (var dialog = new FolderBrowserDialog())
      {
        dialog.Description = "Move data to another folder".Translate();
        dialog.SelectedPath = Program.DataManager.Folder;
        if (dialog.ShowDialog() != DialogResult.OK)
          return;
        if (dialog.SelectedPath == Program.DataManager.Folder)
          return;
        // Keeps the current folder's own name under the chosen parent, e.g. choosing D:\Store
        // gives D:\Store\ followed by that name.
        var newFolder = dialog.SelectedPath.CombinePath(Program.DataManager.Folder.FileName());
        if (!Program.DataManager.Folder.CanMoveDirectory(newFolder))
        {
          global::EvlaLia.Windows.Common.Win.ErrorDialog("Not enough free space at {0}".Translate().R(newFolder));
          return;
        }
        // Confirmation is asked only when the data exceeds 100 megabytes.
        if (Program.DataManager.Folder.DirectorySize() > Megabytes(100))
        {
          if (!global::EvlaLia.Windows.Common.Win.ConfirmDialog("Moving data may take some time. Proceed?".Translate(), "Move all data?".Translate()))
            return;
        }
        global::EvlaLia.Windows.Common.Win.InfoDialog("The application will be restarted to move the data".Translate(), "Restarting...".Translate());
        // Only the target is stored here; the data is not moved in this method, and
        // Program.Restart() is called right after.
        Program.Settings.NewDataFolder = newFolder;
        Program.Restart();
      }
    }
  }
}
