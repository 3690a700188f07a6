/*
 * Extension methods that localise, theme and size WinForms menus, forms and controls, marshal UI
 * work onto the owning thread, and convert between this application's chart and timeframe types
 * and their MQL enum counterparts. The Translate overloads walk a control or menu tree and pass
 * each Tag to a string Translate extension to produce new text. The SetStyle overloads read
 * Program.Settings.DayOrNightStyle on every call and apply a light or dark palette, so calling
 * them again after the setting changes restyles the control. The remaining helpers are independent
 * geometry, colour and enum conversions.
 */
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Wrappers.MQL;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.Data;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Controls;
using EvlaLia.Windows.Forms;
using EvlaLia.Windows.Windows;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace EvlaLia.Windows
{
    /// <summary>
    /// Every member is a stateless extension method; shared state comes only from Program
    /// (settings, icons, running flag) and MainForm.Current.
    /// </summary>
    public static class Extentions
    {
        /// <summary>
        /// Only top-level ToolStripMenuItem entries are visited; each one recurses into its own
        /// drop-down. Separators and other item types are skipped.
        /// </summary>
        public static void Translate(this MenuStrip menu)
        {
            foreach (var menuItem in menu.Items.OfType<ToolStripMenuItem>())
            {
                menuItem.Translate();
            }
        }
        public static void Translate(this ToolStripMenuItem menu)
        {
            // A null or non-string Tag returns before the drop-down loop, so none of this item's
            // children are translated either.
            if (!(menu.Tag is string tag))
            {
                return;
            }
            // The tag, when HasValue accepts it, is handed to the string Translate extension
            // together with the current text, and the result replaces Text.
            if (tag.HasValue())
            {
                menu.Text = menu.Text.Translate(tag);
            }
            foreach (var menuItem in menu.DropDownItems.OfType<ToolStripMenuItem>())
            {
                menuItem.Translate();
            }
        }
        /// <summary>
        /// Unlike the menu-item overload, the Tag is cast directly, so a Tag holding a non-string
        /// object throws InvalidCastException here.
        /// </summary>
        public static void Translate(this ToolStripButton menu)
        {
            var tag = (string) menu.Tag;
            if (tag.HasValue())
            {
                menu.Text = menu.Text.Translate(tag);
            }
        }
        /// <summary>
        /// Translates the button's own text, then its menu items; any other item types in the
        /// drop-down are left unchanged.
        /// </summary>
        public static void Translate(this ToolStripDropDownButton menu)
        {
            var tag = (string)menu.Tag;
            if (tag.HasValue())
            {
                menu.Text = menu.Text.Translate(tag);
            }
            foreach (var menuItem in menu.DropDownItems.OfType<ToolStripMenuItem>())
            {
                menuItem.Translate();
            }
        }
        public static void Translate(this ToolStripSplitButton menu)
        {
            var tag = (string)menu.Tag;
            if (tag.HasValue())
            {
                menu.Text = menu.Text.Translate(tag);
            }
        }
        /// <summary>
        /// Each item type gets its own pass, so every item is dispatched to the overload matching
        /// its declared filter type.
        /// </summary>
        public static void Translate(this ToolStrip menu)
        {
            var tag = (string)menu.Tag;
            if (tag.HasValue())
            {
                menu.Text = menu.Text.Translate(tag);
            }
            foreach (var menuItem in menu.Items.OfType<ToolStripMenuItem>())
            {
                menuItem.Translate();
            }
            foreach (var menuItem in menu.Items.OfType<ToolStripButton>())
            {
                menuItem.Translate();
            }
            foreach (var menuItem in menu.Items.OfType<ToolStripSplitButton>())
            {
                menuItem.Translate();
            }
            // ToolStripSplitButton derives from ToolStripDropDownButton, so split buttons match
            // this filter as well and pass through this loop after the previous one; only this
            // pass visits their drop-down items.
            foreach (var menuItem in menu.Items.OfType<ToolStripDropDownButton>())
            {
                menuItem.Translate();
            }
        }
        /// <summary>
        /// Does nothing unless Program.IsRunning is true. ToolStrip and MenuStrip children reach
        /// the Control overload below, which walks Controls rather than Items, so their items need
        /// the ToolStrip overloads called separately.
        /// </summary>
        public static void Translate(this Form form)
        {
            if (!Program.IsRunning)
            {
                return;
            }

            var tag = (string)form.Tag;
            if (tag.HasValue())
            {
                form.Text = form.Text.Translate(tag);
            }
            foreach (var control in form.Controls.OfType<Control>())
            {
                control.Translate();
            }
        }
        /// <summary>
        /// Any exception inside is swallowed, so a failure on one control silently stops
        /// translation of that control and its remaining subtree but not of its siblings.
        /// </summary>
        public static void Translate(this Control control)
        {
            try
            {
                // For Metro text boxes the watermark, not Text, is translated, and child controls
                // are not visited.
                if (control is MetroFramework.Controls.MetroTextBox textBox)
                {
                    if (((string)textBox.Tag).HasValue())
                    {
                        textBox.WaterMark = textBox.WaterMark.Translate((string)textBox.Tag);
                    }
                    return;
                }
                // A ListView's Tag is ignored; each column's own Tag drives its header text, and
                // child controls are not visited.
                if (control is ListView listView)
                {
                    for (int i = 0; i < listView.Columns.Count; i++)
                    {
                        var column = listView.Columns[i];
                        if (((string)column.Tag).HasValue())
                        {
                            column.Text = column.Text.Translate((string)column.Tag);
                        }
                    }
                    return;
                }
                var tag = (string)control.Tag;
                if (tag.HasValue())
                {
                    control.Text = control.Text.Translate(tag);
                }
                // Depth-first recursion: a container's text is translated before its children.
                foreach (var subControl in control.Controls.OfType<Control>())
                {
                    subControl.Translate();
                }
            }
            catch { }
        }

        /// <summary>
        /// Translation runs after Owner is set and before the dialog is shown, so the dialog opens
        /// already localised. ShowDialog blocks until the dialog closes.
        /// </summary>
        public static DialogResult ShowModal(this Form dialog, Form parent)
        {
            dialog.Owner = parent;
            dialog.Translate();
            return dialog.ShowDialog();
        }
        public static void SafeInvoke<T>(this T @this, Action<T> action) where T: ISynchronizeInvoke
        {
            if (@this.InvokeRequired)
            {
                try
                {
                    if (@this is Form form)
                    {
                        // The cross-thread path also skips forms that are not visible; the
                        // same-thread path below does not check visibility.
                        if (form.IsDisposed || form.Disposing || !form.Visible) { return; }
                    }
                    if (@this is IFormClosing formClosing)
                    {
                        if (formClosing.IsFormClosing) { return; }
                    }
                    // Invoke receives the delegate plus a single-element argument array, so the
                    // action is called with @this as its parameter.
                    @this.Invoke(action, new object[] { @this });
                }
                catch (ObjectDisposedException) { }
                catch (InvalidAsynchronousStateException) { }
                catch (Exception exception)
                {
                    Program.OnException(exception);
                    if (exception.InnerException != null)
                    {
                        Program.OnException(exception.InnerException);
                    }
                }
            }
            else
            {
                try
                {
                    if (@this is Form form)
                    {
                        if (form.IsDisposed || form.Disposing) { return; }
                    }
                    if (@this is IFormClosing formClosing)
                    {
                        if (formClosing.IsFormClosing) { return; }
                    }
                    action(@this);
                }
                catch (ObjectDisposedException) { }
                catch (InvalidAsynchronousStateException) { }
                catch (Exception exception)
                {
                    Program.OnException(exception);
                }
            }
        }

        /// <summary>
        /// Appends a folder-iconed item to the context menu and returns it so the caller can add
        /// children to it.
        /// </summary>
        public static ToolStripMenuItem AddSubMenu(this ContextMenuStrip menu, string text)
        {
            var subMenu = new ToolStripMenuItem(text) { Image = Program.Icons["Folder"] };
            menu.Items.Add(subMenu);
            return subMenu;
        }

        /// <summary>
        /// Items are copied into an array first because Clear empties the live collection. The
        /// order comes from string.CompareTo, which uses the current culture. Returns the same
        /// drop-down for chaining.
        /// </summary>
        public static ToolStripDropDown Sort(this ToolStripDropDown dropDown)
        {
            var items = dropDown.Items.Cast<ToolStripItem>().ToArray();
            Array.Sort(items, (item1, item2) => item1.Text.CompareTo(item2.Text));
            dropDown.Items.Clear();
            dropDown.Items.AddRange(items);
            return dropDown;
        }

        /// <summary>
        /// A null ticker returns null without touching MainForm.Current.
        /// </summary>
        public static Window_BarChart ShowBarChart(this Ticker ticker, bool activate = true, bool unique = true, bool loadTemplate = true)
        {
            if (ticker == null) { return null; }
            return MainForm.Current.ShowBarChart(ticker, activate, unique, loadTemplate);
        }

        /// <summary>
        /// Only Text and Image are copied; checked state, shortcut keys and drop-down items are
        /// not. Clicking the clone clicks the original and then calls Update on the main form,
        /// which repaints its invalidated regions.
        /// </summary>
        public static ToolStripMenuItem Copy(this ToolStripMenuItem menuItem)
        {
            var clone = new ToolStripMenuItem(menuItem.Text) { Image = menuItem.Image };
            clone.Click += (sender, args) =>
            {
                menuItem.PerformClick();
                MainForm.Current.Update();
            };
            return clone;
        }

        /// <summary>
        /// Climbs from a nested item through each drop-down's OwnerItem. ContextMenuStrip is itself
        /// a ToolStripDropDown, so the context-menu test must come first to stop the climb there.
        /// Returns null when the chain ends at a MenuStrip, a ToolStrip or no parent.
        /// </summary>
        public static ContextMenuStrip GetContextMenuStrip(this ToolStripItem item)
        {
            var parentItem = item;
            while (!(parentItem.GetCurrentParent() is ContextMenuStrip) && parentItem.GetCurrentParent() is ToolStripDropDown)
            {
                if (parentItem.GetCurrentParent() is ToolStripDropDown dropDown)
                {
                    parentItem = dropDown.OwnerItem;
                }
            }
            return parentItem.GetCurrentParent() as ContextMenuStrip;
        }

        /// <summary>
        /// Null or empty text yields defaultValue. Otherwise ColorConverter parses the text, which
        /// accepts forms such as named colours ("Red") or hex ("#FF0000").
        /// </summary>
        public static Color ToColor(this string text, Color defaultValue)
        {
            if (!text.HasValue()) { return defaultValue; }
            return (Color)(new ColorConverter().ConvertFromString(text) ?? defaultValue);
        }

        /// <summary>
        /// DayOrNightStyle true means day: Light theme on white; false means Dark theme on black.
        /// </summary>
        public static void SetStyle(this MetroFramework.Forms.MetroForm form)
        {
            form.Theme = Program.Settings.DayOrNightStyle ? MetroFramework.MetroThemeStyle.Light : MetroFramework.MetroThemeStyle.Dark;
            form.BackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
        }
        public static void SetStyle(this MenuStrip menu)
        {
            // A new renderer instance is created on every call.
            menu.Renderer = new MetroMenuRenderer();
            menu.BackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
            menu.ForeColor = Program.Settings.DayOrNightStyle ? Color.Black : Color.White;
        }
        public static void SetStyle(this ContextMenuStrip menu)
        {
            menu.Renderer = new MetroMenuRenderer();
        }
        public static void SetStyle(this ToolStripDropDownMenu menu)
        {
            menu.Renderer = new MetroMenuRenderer();
        }
        public static void SetStyle(this ToolStripDropDown menu)
        {
            menu.Renderer = new MetroMenuRenderer();
        }
        public static void SetStyle(this ToolStrip toolstrip)
        {
            toolstrip.Renderer = new MetroToolbarRenderer();
            toolstrip.BackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
            toolstrip.ForeColor = Program.Settings.DayOrNightStyle ? Color.Black : Color.White;
        }
        /// <summary>
        /// Bar and elapsed fills are transparent, leaving only gray outlines, which are Silver by
        /// day and DimGray by night. The thumb interior stays white in both modes.
        /// </summary>
        public static void SetStyle(this ColorSlider slider)
        {
            slider.BackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
            slider.ForeColor = Program.Settings.DayOrNightStyle ? Color.Black : Color.White;
            var color = Program.Settings.DayOrNightStyle ? Color.Silver : Color.DimGray;
            slider.BarInnerColor = Color.Transparent;
            slider.BarPenColorBottom = color;
            slider.BarPenColorTop = color;
            slider.ElapsedInnerColor = Color.Transparent;
            slider.ElapsedPenColorBottom = color;
            slider.ElapsedPenColorTop = color;
            slider.ThumbPenColor = color;
            slider.ThumbInnerColor = Color.White;
            slider.ThumbOuterColor = color;
        }
        /// <summary>
        /// The container and each of its four edge panels and its content panel all get the same
        /// background/foreground pair.
        /// </summary>
        public static void SetStyle(this ToolStripContainer container)
        {
            container.BackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
            container.ForeColor = Program.Settings.DayOrNightStyle ? Color.Black : Color.White;
            container.TopToolStripPanel.BackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
            container.TopToolStripPanel.ForeColor = Program.Settings.DayOrNightStyle ? Color.Black : Color.White;
            container.LeftToolStripPanel.BackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
            container.LeftToolStripPanel.ForeColor = Program.Settings.DayOrNightStyle ? Color.Black : Color.White;
            container.RightToolStripPanel.BackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
            container.RightToolStripPanel.ForeColor = Program.Settings.DayOrNightStyle ? Color.Black : Color.White;
            container.BottomToolStripPanel.BackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
            container.BottomToolStripPanel.ForeColor = Program.Settings.DayOrNightStyle ? Color.Black : Color.White;
            container.ContentPanel.BackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
            container.ContentPanel.ForeColor = Program.Settings.DayOrNightStyle ? Color.Black : Color.White;
        }
        public static void SetStyle(this ListView listView)
        {
            listView.BackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
            listView.ForeColor = Program.Settings.DayOrNightStyle ? Color.Black : Color.White;
            // Only MetroListViewCustom has a Theme; plain ListViews just get colours.
            if (listView is MetroListViewCustom textBox)
            {
                textBox.Theme = Program.Settings.DayOrNightStyle ? MetroFramework.MetroThemeStyle.Light : MetroFramework.MetroThemeStyle.Dark;
            }
        }
        /// <summary>
        /// Forces the light palette whatever DayOrNightStyle holds.
        /// </summary>
        public static void SetLightStyle(this ListView listView)
        {
            listView.BackColor = Color.White;
            listView.ForeColor = Color.Black;
            if (listView is MetroListViewCustom textBox)
            {
                textBox.Theme = MetroFramework.MetroThemeStyle.Light;
            }
        }
        public static void SetStyle(this MetroFramework.Controls.MetroTextBox textBox)
        {
            textBox.Theme = Program.Settings.DayOrNightStyle ? MetroFramework.MetroThemeStyle.Light : MetroFramework.MetroThemeStyle.Dark;
            textBox.BackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
            textBox.ForeColor = Program.Settings.DayOrNightStyle ? Color.Black : Color.White;
        }
        public static void SetStyle(this Panel panel)
        {
            panel.BackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
            panel.ForeColor = Program.Settings.DayOrNightStyle ? Color.Black : Color.White;
        }
        public static void SetStyle(this Label label)
        {
            label.BackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
            label.ForeColor = Program.Settings.DayOrNightStyle ? Color.Black : Color.White;
        }
        public static void SetStyle(this Button button)
        {
            button.BackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
            button.ForeColor = Program.Settings.DayOrNightStyle ? Color.Black : Color.White;
            // Border and hover colours match the background, so the flat border and the hover
            // highlight disappear; FlatAppearance only takes effect when the button's FlatStyle is
            // Flat.
            button.FlatAppearance.BorderColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
            button.FlatAppearance.MouseOverBackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
        }
        public static void SetStyle(this MetroFramework.Controls.MetroProgressSpinner spinner)
        {
            spinner.Theme = Program.Settings.DayOrNightStyle ? MetroFramework.MetroThemeStyle.Light : MetroFramework.MetroThemeStyle.Dark;
        }

        /// <summary>
        /// Produces six uppercase hex digits without alpha or '#': R=255, G=128, B=0 gives
        /// "FF8000".
        /// </summary>
        public static string ToHex(this Color color)
        {
            return color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }

        public static void SetStyle(this MetroFramework.Controls.MetroTrackBar trackBar)
        {
            trackBar.Theme = Program.Settings.DayOrNightStyle ? MetroFramework.MetroThemeStyle.Light : MetroFramework.MetroThemeStyle.Dark;
        }
        public static void SetStyle(this MetroFramework.Controls.MetroProgressBar progressBar)
        {
            progressBar.Theme = Program.Settings.DayOrNightStyle ? MetroFramework.MetroThemeStyle.Light : MetroFramework.MetroThemeStyle.Dark;
        }

        /// <summary>
        /// Menu images are scaled to the icon set's size, so menus follow whatever size
        /// Program.Icons was built for.
        /// </summary>
        public static void SetDPI(this MenuStrip menu)
        {
            menu.ImageScalingSize = Program.Icons.Size;
        }
        public static void SetDPI(this ContextMenuStrip menu)
        {
            menu.ImageScalingSize = Program.Icons.Size;
        }
        public static void SetDPI(this ToolStrip menu)
        {
            menu.ImageScalingSize = Program.Icons.Size;
        }
        /// <summary>
        /// Colour-grid cells take the same size as the icons.
        /// </summary>
        public static void SetDPI(this Cyotek.Windows.Forms.ColorGrid grid)
        {
            grid.CellSize = Program.Icons.Size;
        }

        /// <summary>
        /// Width and height are signed, so point2 above or left of point1 gives a negative size;
        /// for example (10,20) to (4,5) gives X=10, Y=20, Width=-6, Height=-15. Pass the result to
        /// Normalize before drawing or hit-testing.
        /// </summary>
        public static Rectangle Rectangle(this Point point1, Point point2)
        {
            return new Rectangle(point1.X, point1.Y, (point2.X - point1.X), (point2.Y - point1.Y));
        }
        /// <summary>
        /// Continuing the example, Right=4 and Bottom=5, so this gives X=min(10,4)=4,
        /// Y=min(20,5)=5, Width=6, Height=15. Already positive rectangles come back unchanged.
        /// </summary>
        public static Rectangle Normalize(this Rectangle rectangle)
        {
            return new Rectangle(Math.Min(rectangle.Left, rectangle.Right), Math.Min(rectangle.Top, rectangle.Bottom), Math.Abs(rectangle.Width), Math.Abs(rectangle.Height));
        }
        /// <summary>
        /// The casts truncate toward zero, not round: (2.7, -1.5) becomes (2, -1).
        /// </summary>
        public static Point ToPoint(this PointF point)
        {
            return new Point((int)point.X, (int)point.Y);
        }
        /// <summary>
        /// Yields the four edges lazily in the order left, bottom, right, top, each starting where
        /// the previous one ends. Right and Bottom are X+Width and Y+Height, so the corners lie one
        /// unit past the last interior pixel.
        /// </summary>
        public static IEnumerable<Line> Lines(this Rectangle rectangle)
        {
            var lt = new Point(rectangle.Left, rectangle.Top);
            var lb = new Point(rectangle.Left, rectangle.Bottom);
            var rb = new Point(rectangle.Right, rectangle.Bottom);
            var rt = new Point(rectangle.Right, rectangle.Top);
            yield return new Line { Point1 = lt, Point2 = lb };
            yield return new Line { Point1 = lb, Point2 = rb };
            yield return new Line { Point1 = rb, Point2 = rt };
            yield return new Line { Point1 = rt, Point2 = lt };
        }
        /// <summary>
        /// Dash-dot-dot has no GDI+ equivalent chosen here and is drawn as dash-dot; unknown styles
        /// fall back to solid.
        /// </summary>
        public static DashStyle FromMqlStyle(this ENUM_LINE_STYLE style)
        {
            switch (style)
            {
                case ENUM_LINE_STYLE.STYLE_SOLID:
                    return DashStyle.Solid;
                case ENUM_LINE_STYLE.STYLE_DOT:
                    return DashStyle.Dot;
                case ENUM_LINE_STYLE.STYLE_DASH:
                    return DashStyle.Dash;
                case ENUM_LINE_STYLE.STYLE_DASHDOT:
                case ENUM_LINE_STYLE.STYLE_DASHDOTDOT:
                    return DashStyle.DashDot;
                default: return DashStyle.Solid;
            }
        }

        /// <summary>
        /// Matches on the text returned by Timeframe.ToString. A name not listed falls back to
        /// PERIOD_M1 without error, whereas FromMqlTimeframe throws on unknown input.
        /// </summary>
        public static ENUM_TIMEFRAMES ToMqlTimeframe(this Timeframe timeframe)
        {
            switch (timeframe.ToString())
            {
                case "M1":
                    return ENUM_TIMEFRAMES.PERIOD_M1;
                case "M5":
                    return ENUM_TIMEFRAMES.PERIOD_M5;
                case "M15":
                    return ENUM_TIMEFRAMES.PERIOD_M15;
                case "M30":
                    return ENUM_TIMEFRAMES.PERIOD_M30;
                case "H1":
                    return ENUM_TIMEFRAMES.PERIOD_H1;
                case "H4":
                    return ENUM_TIMEFRAMES.PERIOD_H4;
                case "D1":
                    return ENUM_TIMEFRAMES.PERIOD_D1;
                case "W1":
                    return ENUM_TIMEFRAMES.PERIOD_W1;
                // The monthly name here is "MN" while the MQL constant is PERIOD_MN1.
                case "MN":
                    return ENUM_TIMEFRAMES.PERIOD_MN1;
                case "M2":
                    return ENUM_TIMEFRAMES.PERIOD_M2;
                case "M3":
                    return ENUM_TIMEFRAMES.PERIOD_M3;
                case "M4":
                    return ENUM_TIMEFRAMES.PERIOD_M4;
                case "M6":
                    return ENUM_TIMEFRAMES.PERIOD_M6;
                case "M10":
                    return ENUM_TIMEFRAMES.PERIOD_M10;
                case "M12":
                    return ENUM_TIMEFRAMES.PERIOD_M12;
                case "M20":
                    return ENUM_TIMEFRAMES.PERIOD_M20;
                case "H2":
                    return ENUM_TIMEFRAMES.PERIOD_H2;
                case "H3":
                    return ENUM_TIMEFRAMES.PERIOD_H3;
                case "H6":
                    return ENUM_TIMEFRAMES.PERIOD_H6;
                case "H8":
                    return ENUM_TIMEFRAMES.PERIOD_H8;
                case "H12":
                    return ENUM_TIMEFRAMES.PERIOD_H12;
                default:
                    return ENUM_TIMEFRAMES.PERIOD_M1;
            }
        }
        /// <summary>
        /// The nine standard periods map to Timeframe's static members. The other periods are
        /// looked up by name through Timeframe.Get, and those names must match the ones
        /// ToMqlTimeframe recognises for the round trip to hold.
        /// </summary>
        public static Timeframe FromMqlTimeframe(this ENUM_TIMEFRAMES timeframe)
        {
            switch (timeframe)
            {
                case ENUM_TIMEFRAMES.PERIOD_M1:
                    return Timeframe.M1;
                case ENUM_TIMEFRAMES.PERIOD_M5:
                    return Timeframe.M5;
                case ENUM_TIMEFRAMES.PERIOD_M15:
                    return Timeframe.M15;
                case ENUM_TIMEFRAMES.PERIOD_M30:
                    return Timeframe.M30;
                case ENUM_TIMEFRAMES.PERIOD_H1:
                    return Timeframe.H1;
                case ENUM_TIMEFRAMES.PERIOD_H4:
                    return Timeframe.H4;
                case ENUM_TIMEFRAMES.PERIOD_D1:
                    return Timeframe.D1;
                case ENUM_TIMEFRAMES.PERIOD_W1:
                    return Timeframe.W1;
                case ENUM_TIMEFRAMES.PERIOD_MN1:
                    return Timeframe.MN;
                case ENUM_TIMEFRAMES.PERIOD_M2:
                    return Timeframe.Get("M2");
                case ENUM_TIMEFRAMES.PERIOD_M3:
                    return Timeframe.Get("M3");
                case ENUM_TIMEFRAMES.PERIOD_M4:
                    return Timeframe.Get("M4");
                case ENUM_TIMEFRAMES.PERIOD_M6:
                    return Timeframe.Get("M6");
                case ENUM_TIMEFRAMES.PERIOD_M10:
                    return Timeframe.Get("M10");
                case ENUM_TIMEFRAMES.PERIOD_M12:
                    return Timeframe.Get("M12");
                case ENUM_TIMEFRAMES.PERIOD_M20:
                    return Timeframe.Get("M20");
                case ENUM_TIMEFRAMES.PERIOD_H2:
                    return Timeframe.Get("H2");
                case ENUM_TIMEFRAMES.PERIOD_H3:
                    return Timeframe.Get("H3");
                case ENUM_TIMEFRAMES.PERIOD_H6:
                    return Timeframe.Get("H6");
                case ENUM_TIMEFRAMES.PERIOD_H8:
                    return Timeframe.Get("H8");
                case ENUM_TIMEFRAMES.PERIOD_H12:
                    return Timeframe.Get("H12");
                // Any MQL period not listed above throws NotSupportedException naming the value.
                default: throw new NotSupportedException("Unsupported timeframe: " + timeframe.ToString());
            }
        }

        /// <summary>
        /// The horizontal mapping is mirrored: the three left anchors give Right and the three
        /// right anchors give Left, so the upper or lower part of a corner anchor is dropped.
        /// ANCHOR_UPPER gives Above and ANCHOR_LOWER gives Below. Other values throw
        /// NotSupportedException.
        /// </summary>
        public static Locations FromMqlType(this ENUM_ANCHOR_POINT value)
        {
            switch (value)
            {
                case ENUM_ANCHOR_POINT.ANCHOR_CENTER:
                    return Locations.Middle;
                case ENUM_ANCHOR_POINT.ANCHOR_LEFT_UPPER:
                case ENUM_ANCHOR_POINT.ANCHOR_LEFT:
                case ENUM_ANCHOR_POINT.ANCHOR_LEFT_LOWER:
                    return Locations.Right;
                case ENUM_ANCHOR_POINT.ANCHOR_LOWER:
                    return Locations.Below;
                case ENUM_ANCHOR_POINT.ANCHOR_RIGHT_LOWER:
                case ENUM_ANCHOR_POINT.ANCHOR_RIGHT:
                case ENUM_ANCHOR_POINT.ANCHOR_RIGHT_UPPER:
                    return Locations.Left;
                case ENUM_ANCHOR_POINT.ANCHOR_UPPER:
                    return Locations.Above;
                default: throw new NotSupportedException("Unsupported anchor: " + value.ToString());
            }
        }

        /// <summary>
        /// Only spaces are encoded, and other characters pass through unchanged: "C:\My
        /// Files\a.mq4" becomes "C:\My%20Files\a.mq4".
        /// </summary>
        public static string ToCompilerFilePath(this string value)
        {
            return value.Replace(" ", "%20");
        }
    }
}
