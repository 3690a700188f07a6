using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Forms;
using MetroFramework.Forms;

namespace EvlaLia.Windows.Data.Sets
{
	/// <summary>
	/// Offered after signing in: lists the data sets that can be downloaded and lets the user pick
	/// one. On OK the caller opens the chosen set's DownloadForm.
	/// </summary>
	public class DownloadWizard : MetroForm
	{
		private readonly Label hintLabel;
		private readonly ListBox listBox;
		private readonly Button okButton;
		private readonly Button cancelButton;

		public DownloadWizard()
		{
			hintLabel = new Label { Location = new Point(20, 64), Size = new Size(400, 40), Font = new Font("Segoe UI", 9.75F), Text = "Choose the quotes to practise on. You can download more later from the DATA menu." };
			listBox = new ListBox { Location = new Point(20, 108), Size = new Size(400, 180), Font = new Font("Segoe UI", 9.75F), IntegralHeight = false };
			okButton = new Button { Location = new Point(214, 300), Size = new Size(100, 28), Text = "Next", Tag = "Button.Next", DialogResult = DialogResult.OK, FlatStyle = FlatStyle.Flat };
			cancelButton = new Button { Location = new Point(320, 300), Size = new Size(100, 28), Text = "Skip", Tag = "Button.Skip", DialogResult = DialogResult.Cancel, FlatStyle = FlatStyle.Flat };

			listBox.SelectedIndexChanged += (sender, args) => okButton.Enabled = listBox.SelectedItem != null;
			listBox.DoubleClick += (sender, args) =>
			{
				if (listBox.SelectedItem == null)
					return;
				DialogResult = DialogResult.OK;
				Close();
			};
			Load += (sender, args) => LoadDataSets();

			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			ClientSize = new Size(440, 348);
			Controls.AddRange(new Control[] { hintLabel, listBox, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;
			Padding = new Padding(20, 60, 20, 20);
			ShadowType = MetroFormShadowType.None;
			Resizable = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Download Quotes";
			okButton.Enabled = false;

			if (!Program.IsRunning)
				return;

			Owner = MainForm.Current;
			Text = Text.Translate();
			hintLabel.Text = hintLabel.Text.Translate();
			this.Translate();
		}

		/// <summary>
		/// The chosen set, or null.
		/// </summary>
		public DataSet SelectedDataSet
		{
			get { return (listBox.SelectedItem as Item)?.DataSet; }
		}

		/// <summary>
		/// Lists the sets that have a download form and a download manager (demo sets have none).
		/// With none known yet, the data index is fetched first, as the DATA menu does.
		/// </summary>
		private void LoadDataSets()
		{
			if (!Program.DataManager.Any(IsDownloadable))
				Program.DataManager.UpdateIndex(() => { }, error => Win.ErrorDialog(error, "Can't load data sets".Translate()));

			listBox.Items.Clear();
			foreach (var set in Program.DataManager.Where(IsDownloadable))
				listBox.Items.Add(new Item(set));

			if (listBox.Items.Count > 0)
				listBox.SelectedIndex = 0;
			else
				hintLabel.Text = "No data sets are available for download now. You can try again later from the DATA menu.".Translate();
		}

		private static bool IsDownloadable(DataSet set)
		{
			return DownloadForm.Factory.Contains(DataSet.Factory.GetName(set)) && Program.DataManager.GetDownloadManager(set) != null;
		}

		/// <summary>
		/// A list entry: the translated set name and the size still to download.
		/// </summary>
		private class Item
		{
			public readonly DataSet DataSet;

			public Item(DataSet dataSet)
			{
				DataSet = dataSet;
			}

			public override string ToString()
			{
				var left = DataSet.TotalSize - DataSet.DownloadedSize;
				return left > 0 ? "{0} ({1})".R(DataSet.Name.Translate(), Format.FormatFileSize(left)) : DataSet.Name.Translate();
			}
		}
	}
}
