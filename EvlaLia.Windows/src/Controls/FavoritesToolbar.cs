/*
 * Builds a toolbar of favorite drawing commands from the IDs in Program.Settings.Favorites.
 * UpdateButtons clears and rebuilds every button from that array, resolving each ID through
 * Window.DrawingToolsToolbar.GetCommand, and ends with an Add button. Every edit replaces the
 * settings array with a changed copy and then calls UpdateButtons again. A mouse down on a
 * favorite stores its ID in ActiveCommand. The right-click menu's Move Up, Move Down and Delete
 * handlers read that field, so the menu acts on the last pressed button.
 */
namespace EvlaLia.Windows.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Forms.Dialogs;
    using Windows;

    /// <summary>
    /// Toolbar
    /// </summary>
    public class FavoritesToolbar : ToolStrip
    {
        /// <summary>
        /// Window
        /// </summary>
        private readonly Window_BarChart Window;

        /// <summary>
        /// Current operation
        /// </summary>
        private string ActiveCommand;

        /// <summary>
        /// Create toolbar
        /// </summary>
        /// <param name="window">Window</param>
        public FavoritesToolbar(Window_BarChart window)
        {
            Window = window;
            Initialize();
        }

        /// <summary>
        /// Initialize
        /// </summary>
        private void Initialize()
        {
            // Icon images use the uncapped icon scale, so Scale 2 gives 56×56, while the button
            // sizes below cap the scale at 1.5.
            ImageScalingSize = new Size((int)(28 * Program.Icons.Scale), (int)(28 * Program.Icons.Scale));

            AllowMerge = false;
            CanOverflow = false;
            Dock = DockStyle.None;
            Font = new Font("Segoe UI", 9.75F);
            GripMargin = new Padding(0);
            GripStyle = ToolStripGripStyle.Hidden;
            Location = new Point(0, 0);
            Name = "FavoritesToolbar";
            ShowItemToolTips = false;
            Size = new Size(26, 824);
            Stretch = true;
            TabIndex = 0;

            this.SetStyle();

            UpdateButtons();
        }

        /// <summary>
        /// Update buttons
        /// </summary>
        private void UpdateButtons()
        {
            // Every rebuild starts from an empty strip, so no button is reused across rebuilds.
            Items.Clear();

            // Button size is capped at scale 1.5: with Icons.Scale 2 a button is 51×48 pixels
            // instead of 68×64.
            var scale = Math.Min(Program.Icons.Scale, 1.5);

            foreach (var each in Program.Settings.Favorites)
            {
                // An ID with no matching command gets no button but is not removed from the
                // settings array.
                var command = Window.DrawingToolsToolbar.GetCommand(each);
                if (command == null)
                {
                    continue;
                }

                // The Tag keeps the favorite's ID, which OnButtonMouseDown reads back into
                // ActiveCommand.
                var button = new ToolStripButton(command.Title)
                {
                    Image = GetIcon(command.Icon, Program.Settings.DayOrNightStyle), DisplayStyle = ToolStripItemDisplayStyle.Image, AutoSize = false, Size = new Size((int)(34 * scale), (int)(32 * scale)), Tag = each,
                };

                // The lambda captures this iteration's command, so each button invokes its own
                // command's Action.
                button.Click += (sender, args) => command.Action();
                button.MouseDown += OnButtonMouseDown;

                Items.Add(button);
            }

            // The Add button is always last, has no Tag and no MouseDown handler, so it gets no
            // context menu and never changes ActiveCommand.
            var newButton = new ToolStripButton("Add".Translate())
            {
                Image = GetIcon("Add", Program.Settings.DayOrNightStyle), DisplayStyle = ToolStripItemDisplayStyle.Image, AutoSize = false, Size = new Size((int)(34 * scale), (int)(32 * scale)),
            };

            newButton.Click += OnNewButton;

            Items.Add(newButton);
        }

        /// <summary>
        /// Icon for name
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="isLightTheme">Is light theme</param>
        /// <returns>Image</returns>
        private Image GetIcon(string name, bool isLightTheme)
        {
            // A name without value yields null, leaving the button without an image.
            if (!name.HasValue())
            {
                return null;
            }

            // A name that is an existing file path is loaded from disk. Otherwise it is taken as a
            // drawing-tool icon name with a theme suffix: "Add" with the flag true becomes
            // "Add_black", and with false "Add_white".
            if (name.FileExists())
            {
                return Image.FromFile(name);
            }

            return Program.Icons.GetDrawingToolIcon($@"{name}_{(isLightTheme ? "black" : "white")}");
        }

        /// <summary>
        /// Button mouse down
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="mouseEventArgs">Mouse event arguments</param>
        private void OnButtonMouseDown(object sender, MouseEventArgs mouseEventArgs)
        {
            var button = sender as ToolStripButton;
            if (button == null)
            {
                return;
            }

            // Any mouse button, not only the right one, updates ActiveCommand, and MouseDown fires
            // before Click runs the command.
            ActiveCommand = (string)button.Tag;

            if (mouseEventArgs.Button == MouseButtons.Right)
            {
                var menu = new ContextMenuStrip();
                menu.SetStyle();
                menu.SetDPI();

                // Move Up and Move Down appear only when the pressed favorite is not already first
                // or last. Delete is always offered.
                if (CanMoveUp)
                {
                    menu.Items.Add(MoveUpItem);
                }

                if (CanMoveDown)
                {
                    menu.Items.Add(MoveDownItem);
                }

                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(DeleteItem);

                menu.Show(Cursor.Position);
            }
        }

        /// <summary>
        /// Can move up
        /// </summary>
        private bool CanMoveUp
        {
            get
            {
                if (ActiveCommand == null)
                {
                    return false;
                }

                // IndexOf finds the first occurrence, so with a duplicated ID the checks and moves
                // act on its first copy.
                return Program.Settings.Favorites.ToList().IndexOf(ActiveCommand) > 0;
            }
        }

        /// <summary>
        /// Move up item
        /// </summary>
        private ToolStripMenuItem MoveUpItem
        {
            // Each read builds a fresh menu item with its own Click handler, so every context menu
            // gets new items.
            get
            {
                var item = new ToolStripMenuItem
                {
                    Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204), ImageTransparentColor = Color.Magenta, Size = new Size(23, 4), Text = "Move Up".Translate(), Image = Program.Icons["Up"],
                };

                item.Click += OnMoveUp;

                return item;
            }
        }

        /// <summary>
        /// On move up
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="eventArgs">Event arguments</param>
        public void OnMoveUp(object sender, EventArgs eventArgs)
        {
            if (!CanMoveUp)
            {
                return;
            }

            // Example: Favorites ["A","B","C"] with ActiveCommand "C" gives index 2. Removal
            // leaves ["A","B"], and insertion at 1 yields ["A","C","B"].
            var items = Program.Settings.Favorites.ToList();
            var index = items.IndexOf(ActiveCommand);
            items.Remove(ActiveCommand);
            items.Insert(index - 1, ActiveCommand);
            // The whole array is replaced, then the buttons are rebuilt to match it.
            Program.Settings.Favorites = items.ToArray();

            UpdateButtons();
        }

        /// <summary>
        /// Can move down
        /// </summary>
        private bool CanMoveDown
        {
            get
            {
                if (ActiveCommand == null)
                {
                    return false;
                }

                // True while the pressed ID's index is below the last index, for example index 1
                // in a three-item array.
                return Program.Settings.Favorites.ToList().IndexOf(ActiveCommand) < Program.Settings.Favorites.Length - 1;
            }
        }

        /// <summary>
        /// Move down item
        /// </summary>
        private ToolStripMenuItem MoveDownItem
        {
            get
            {
                var item = new ToolStripMenuItem
                {
                    Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204), ImageTransparentColor = Color.Magenta, Size = new Size(23, 4), Text = "Move Down".Translate(), Image = Program.Icons["Down"],
                };

                item.Click += OnMoveDown;

                return item;
            }
        }

        /// <summary>
        /// On move down
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="eventArgs">Event arguments</param>
        public void OnMoveDown(object sender, EventArgs eventArgs)
        {
            if (!CanMoveDown)
            {
                return;
            }

            var items = Program.Settings.Favorites.ToList();
            var index = items.IndexOf(ActiveCommand);
            items.Remove(ActiveCommand);
            // Index + 1 is applied after removal has shifted later items down, so ["A","B","C"]
            // with "A" becomes ["B","C"] and then ["B","A","C"].
            items.Insert(index + 1, ActiveCommand);
            Program.Settings.Favorites = items.ToArray();

            UpdateButtons();
        }

        /// <summary>
        /// Delete item
        /// </summary>
        private ToolStripMenuItem DeleteItem
        {
            get
            {
                var item = new ToolStripMenuItem
                {
                    Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204), ImageTransparentColor = Color.Magenta, Size = new Size(23, 4), Text = "Delete".Translate(), Image = Program.Icons["Delete"],
                };

                item.Click += OnDelete;

                return item;
            }
        }

        /// <summary>
        /// On delete
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="eventArgs">Event arguments</param>
        public void OnDelete(object sender, EventArgs eventArgs)
        {
            if (!ActiveCommand.HasValue())
            {
                return;
            }

            var items = Program.Settings.Favorites.ToList();
            // List.Remove drops only the first matching ID, so other copies of a duplicated
            // favorite stay.
            items.Remove(ActiveCommand);
            Program.Settings.Favorites = items.ToArray();

            UpdateButtons();
        }

        /// <summary>
        /// On new button
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="eventArgs">Event arguments</param>
        private void OnNewButton(object sender, EventArgs eventArgs)
        {
            // Only commands with an ID, an icon, and an icon other than "blank" are offered, and
            // the dialog preselects the first one's title.
            var commands = Window.DrawingToolsToolbar.Commands
                .Where(x => x.ID.HasValue())
                .Where(x => x.Icon.HasValue())
                .Where(x => x.Icon != "blank").ToArray();

            using (var dialog = new ComboBoxDialog
            {
                Title = "New Button".Translate(), Options = commands.Select(x => x.Title).ToArray(), Value = commands.First().Title
            })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // The choice is mapped back by title, so if two offered commands share a title the
                // first one wins.
                var command = commands.FirstOrDefault(x => x.Title == dialog.Value);
                if (command == null)
                {
                    return;
                }

                var items = Program.Settings.Favorites.ToList();
                // The ID is appended at the end without checking whether it is already a favorite.
                items.Add(command.ID);
                Program.Settings.Favorites = items.ToArray();

                UpdateButtons();
            }
        }
    }
}
