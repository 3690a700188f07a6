/*
 * Split button that groups drawing-tool commands: its main part reruns the command last chosen
 * under this button's ID, and its arrow opens a menu rebuilt from Commands and ExtraCommands each
 * time it opens. Add<T> wraps a drawing-tool type in a command that creates a new tool and raises
 * DrawingToolSelected. Setup runs when the owner changes, so ID, IsLightTheme, DefaultIcon and at
 * least one command should be in place before the button joins a strip, since the icon is resolved
 * through ActiveCommand, which reads Commands[0]. The icon switches to its black variant while
 * hovered or open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Collections;
using EvlaLia.Windows.Charts.DrawingTools;

namespace EvlaLia.Windows.Controls
{
    public class DrawingToolsButton : ToolStripSplitButton
    {
        public string ID;
        public bool IsLightTheme;
        public string DefaultIcon;
        /// <summary>
        /// Evaluated on each menu rebuild, so the extra commands can change between openings.
        /// </summary>
        public Func<IEnumerable<Command>> ExtraCommands;

        private readonly ToolStripDropDownMenu DropDown2 = new ToolStripDropDownMenu();
        public readonly ThreadSafeList<Command> Commands = new ThreadSafeList<Command>();

        public DrawingToolsButton()
        {
            this.ButtonClick += OnButtonClick;
            this.OwnerChanged += OnOwnerChanged;
        }

        private void OnOwnerChanged(object sender, EventArgs eventArgs)
        {
            DisplayStyle = ToolStripItemDisplayStyle.Image;
            Image = GetIcon(ActiveIcon, IsLightTheme);
            ImageTransparentColor = Color.Magenta;

            Name = "DrawingTools." + ID;
            AutoSize = false;
            // Scale is capped at 1.5 for the button: scale 1 gives 43x32, scale 2 gives 64x48.
            // Menu icons below use the uncapped scale, 40x40 at scale 2.
            var scale = Math.Min(Program.Icons.Scale, 1.5);
            Size = new Size((int) (43*scale), (int) (32*scale));

            UpdateCommands();
            MouseEnter += (o, args) => Image = GetIcon(ActiveIcon, true);
            MouseLeave += (o, args) =>
            {
                if (!DropDown.Visible)
                    Image = GetIcon(ActiveIcon, IsLightTheme);
            };
            DropDown = DropDown2;
            DropDownOpening += (o, args) => UpdateCommands();
            DropDownOpened += (o, args) => Image = GetIcon(ActiveIcon, true);
            DropDownClosed += (o, args) => Image = GetIcon(ActiveIcon, IsLightTheme);
            DropDown2.SetStyle();
            DropDown2.ImageScalingSize = new Size((int) (20*Program.Icons.Scale), (int) (20*Program.Icons.Scale));
        }

        /// <summary>
        /// Falls back to DefaultIcon when the active command's icon is empty or "blank".
        /// </summary>
        private string ActiveIcon
        {
            get { return (ActiveCommand.Icon.HasValue() && ActiveCommand.Icon != "blank") ? ActiveCommand.Icon : DefaultIcon; }
        }

        public event EventHandler<EventArgs<DrawingTool>> DrawingToolSelected;

        public void UpdateCommands()
        {
            // Clears and refills the menu; the separator is added only when ExtraCommands yields
            // at least one command.
            DropDownItems.Clear();
            foreach (var command in Commands)
                AddCommand(command);

            if (ExtraCommands != null)
            {
                var extraCommands = ExtraCommands().ToArray();
                if (extraCommands.Length > 0)
                    DropDownItems.Add(new ToolStripSeparator());
                foreach (var command in extraCommands)
                    AddCommand(command);
            }
        }

        private void AddCommand(Command command)
        {
            // Menu icons always use the black variant, whatever the theme.
            var item = new ToolStripMenuItem
            {
                Text = command.Title,
                Image = GetIcon(command.Icon, true),
            };
            item.Click += (o, args) =>
            {
                command.Action();
                // Only commands with CanBeActive become the remembered command and change the
                // button's icon; others just run.
                if (command.CanBeActive)
                {
                    Program.Settings.SetRecentDrawingCommand(ID, command.ID);
                    Image = GetIcon(ActiveIcon, IsLightTheme);
                }
            };
            // Checked is read when the menu is built; UpdateUI refreshes it later through Item.
            item.Checked = command.Checked != null && command.Checked();

            command.Item = item;
            DropDownItems.Add(item);
        }

        private Command ActiveCommand
        {
            get
            {
                // The remembered ID defaults to the first command's; if it matches no command the
                // first one is used, so Commands must not be empty.
                var commandID = Program.Settings.GetRecentDrawingCommand(ID, Commands[0].ID);
                return Commands.FirstOrDefault(x => x.ID == commandID) ?? Commands[0];
            }
        }

        private Image GetIcon(string name, bool isLightTheme)
        {
            // A name that is an existing file path is loaded as is with no theme suffix; other
            // names get _black or _white, e.g. "line" with isLightTheme true becomes "line_black".
            if (!name.HasValue())
                return null;
            if (name.FileExists())
                return Image.FromFile(name);
            return Program.Icons.GetDrawingToolIcon(name + "_" + (isLightTheme ? "black" : "white"));
        }

        private void OnButtonClick(object sender, EventArgs eventArgs)
        {
            ActiveCommand.Action();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Mono tests the arrow part from y = 0 rather than from the button's top, so in the
            // vertical strip only the top button's arrow opened its drop-down.
            if (Common.Win.IsMono && e.X >= DropDownButtonBounds.Left && !DropDown.Visible)
                ShowDropDown();
            else
                base.OnMouseDown(e);
        }

        public void Add(Command command)
        {
            Commands.Add(command);
        }

        /// <summary>
        /// ID defaults to the factory name of T and the title to its translation; each run of
        /// Action creates a new tool, applies initialize, then raises DrawingToolSelected if anyone
        /// listens.
        /// </summary>
        public void Add<T>(string icon, string name, Action<T> initialize = null, string id = null) where T : DrawingTool
        {
            var type = DrawingTool.Factory.GetName<T>();
            name = name ?? type.Translate();
            Add(new Command
            {
                ID = id ?? type,
                Title = name,
                Icon = icon,
                Action = () =>
                {
                    var tool = DrawingTool.Factory.CreateInstance(type);
                    if (initialize != null)
                        initialize((T) tool);
                    if (DrawingToolSelected != null)
                        DrawingToolSelected(this, new EventArgs<DrawingTool>(tool));
                },
            });
        }

        public void UpdateUI()
        {
            // Only commands with a Checked function are refreshed, and their Item must already
            // exist, so UpdateCommands has to have run before.
            foreach (var command in Commands)
            {
                if (command.Checked != null)
                {
                    command.Item.Checked = command.Checked();
                    command.Item.Text = command.Title;
                }
            }
        }

        public class Command
        {
            public string ID;
            private string _title;
            public Func<string> DynamicTitle;
            public string Icon;
            public Action Action;
            public Func<bool> Checked;
            public ToolStripMenuItem Item;
            public bool CanBeActive = true;
            public bool CanHaveShortcuts = true;

            /// <summary>
            /// While DynamicTitle is set it supplies the title on every read, and assigned values
            /// are only stored.
            /// </summary>
            public string Title
            {
                get { return DynamicTitle == null ? _title : DynamicTitle(); }
                set { _title = value; }
            }
        }
    }
}
