/*
 * Builds a toolbar of editors for the editable properties of the selected drawing tool and places
 * it over the chart near the mouse. Assigning Tool moves the tool context's Updated subscription
 * to the new tool, rebuilds the editor items and shows the strip; assigning null hides it. Each
 * editor writes to a Property, commits it, asks MultiChart.DrawingTools to update the tool and
 * then rebuilds every editor, while Updated only refreshes the captions of plain button editors.
 * Every commit also saves the serialized tool to settings. MultiChart must be set before Tool,
 * since the setter and the editors use it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Reflection;
using EvlaLia.Reflection.Properties;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.DrawingTools;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Controls
{
    public class DrawingToolToolbar : ToolStrip
    {
        /// <summary>
        /// Chart the tool belongs to; used to get the tool's context, to position the strip and to
        /// push edits back through DrawingTools.Update.
        /// </summary>
        public MultiChart MultiChart;
        /// <summary>
        /// Limit passed to MaxSubstring for button captions built from display values.
        /// </summary>
        private const int MaxValueLength = 20;

        private DrawingTool _tool;
        public DrawingTool Tool
        {
            get { return _tool; }
            set
            {
                var oldTool = _tool;
                // Subscriptions change only when a different instance arrives, so assigning the
                // same tool again does not add a second Updated handler.
                if (!ReferenceEquals(oldTool, value))
                {
                    if (oldTool != null)
                        oldTool.GetContext(MultiChart).Updated -= OnPropertiesUpdated;
                    if (value != null)
                        value.GetContext(MultiChart).Updated += OnPropertiesUpdated;
                }
                _tool = value;

                if (Visible)
                {
                    if (value == null)
                        Visible = false;
                    // A visible toolbar rebuilds and moves only for a different tool; reassigning
                    // the same tool leaves its items and position alone.
                    if (value != null && !ReferenceEquals(value, oldTool))
                    {
                        // Rebuilding comes before positioning because CalculatedLeft uses Width,
                        // which depends on the items just inserted.
                        UpdateProperties();
                        Left = CalculatedLeft;
                    }
                }
                else if (value != null)
                {
                    // A hidden toolbar is rebuilt and shown for any non-null tool, including the
                    // one it already held.
                    UpdateProperties();
                    Visible = true;
                    Left = CalculatedLeft;
                }
            }
        }

        private int CalculatedLeft
        {
            get
            {
                // Centres the strip on the mouse X in parent coordinates, then clamps it 3 pixels
                // inside the chart's left edge and 2 inside its right. Example: mouse at 100,
                // Width 300, client rect 0..800 gives -50, raised to 3, and min(498, 3) keeps 3.
                // The right clamp runs last, so with a rect of 0..200 it wins and returns -102.
                var newLeft = Parent.PointToClient(Control.MousePosition).X - Width/2;
                newLeft = Math.Max(MultiChart.ClientRect.Left + 3, newLeft);
                newLeft = Math.Min(MultiChart.ClientRect.Right - Width - 2, newLeft);
                return newLeft;
            }
        }

        public void UpdateProperties()
        {
            // Removes from the front until two items remain, so the two trailing items outlive
            // every rebuild while all older editors are dropped.
            while (Items.Count > 2)
                Items.RemoveAt(0);

            // Properties are read anew on each call, so editors start from current values; a
            // non-editable property gets no item.
            var properties = new ObjectProperties(Tool).Where(x => x.Attribute.IsEditable);
            foreach (var property in properties)
            {
                // The checks are not chained with else, so if several apply the later one decides;
                // a property matching none falls back to the default button.
                ToolStripItem item = null;
                if (property.Attribute is ColorPropertyAttribute)
                    item = GetColorEditor(property);
                if (property.Attribute is EnumPropertyAttribute)
                {
                    // LineEnds and LineStyles get image drop-downs; any other enum gets a text
                    // drop-down with one entry per name.
                    if (property.Attribute.Type == typeof (LineEnds))
                        item = GetLineEndsEditor(property);
                    else if (property.Attribute.Type == typeof (LineStyles))
                        item = GetLineStylesEditor(property);
                    else
                        item = GetEnumEditor(property);
                }
                if (property.Attribute is BoolPropertyAttribute)
                    item = GetBoolEditor(property);
                item = item ?? GetDefaultEditor(property);

                // The Tag lets OnPropertiesUpdated find the Property behind each item and skip the
                // two fixed items, which carry none.
                item.Tag = property;
                // Each commit stores the whole serialized tool in settings under the tool's type.
                property.Committed += (sender, args) => Program.Settings.SetDrawingToolSettings(Tool.GetType(), ObjectProperties.Serialize(Tool));
                // Inserting at Count - 2 keeps the editors in property order ahead of the two
                // fixed items.
                Items.Insert(Items.Count - 2, item);
            }
        }

        private void OnPropertiesUpdated(object sender, EventArgs eventArgs)
        {
            // Colour, enum and bool editors are left as they are here and only change when
            // UpdateProperties rebuilds them.
            var items = Items.OfType<ToolStripItem>();
            foreach (var item in items)
            {
                var property = item.Tag as Property;
                if (property != null)
                    if (!(property.Attribute is ColorPropertyAttribute) && !(property.Attribute is EnumPropertyAttribute) && !(property.Attribute is BoolPropertyAttribute))
                        item.Text = property.DisplayValue.MaxSubstring(0, MaxValueLength);
            }
        }

        private ToolStripItem GetDefaultEditor(Property property)
        {
            // The caption is taken from the display value at build time; OnPropertiesUpdated keeps
            // it current afterwards.
            var button = new ToolStripButton(property.DisplayValue.DefaultValue("").MaxSubstring(0, MaxValueLength))
            {
                Font = Font,
                ForeColor = Color.Black,
                ToolTipText = property.Description.Translate(),
            };
            button.Click += (sender, args) =>
            {
                // Nothing is committed or rebuilt when TryEdit returns false.
                if (property.TryEdit())
                {
                    property.Commit();
                    MultiChart.DrawingTools.Update(Tool);
                    // The rebuild removes this very button and creates a new one from the fresh
                    // values.
                    UpdateProperties();
                }
            };
            return button;
        }

        private ToolStripItem GetColorEditor(Property property)
        {
            object color;
            // The parsed value is cast to Color for BackColor; the swatch shows the value, so the
            // caption is only spaces that give the button its width.
            property.Attribute.TryParse(property.Value, out color);
            var button = new ToolStripButton("     ")
            {
                Font = Font,
                BackColor = (Color) color,
                ToolTipText = property.Description.Translate(),
            };
            button.Click += (sender, args) =>
            {
                if (property.TryEdit())
                {
                    property.Commit();

                    // After a successful edit the tool's DefaultColor also follows the new colour,
                    // besides the committed property.
                    if (property.Attribute.TryParse(property.Value, out color))
                        Tool.DefaultColor = (Color) color;
                    MultiChart.DrawingTools.Update(Tool);
                    UpdateProperties();
                }
            };
            return button;
        }

        private ToolStripItem GetEnumEditor(Property property)
        {
            var dropDown = new ToolStripDropDownButton(property.DisplayValue)
            {
                Font = Font,
                ForeColor = Color.Black,
                ToolTipText = property.Description.Translate(),
            };
            foreach (var value in Enum.GetNames(property.Attribute.Type))
            {
                // The translation key is the enum type's full name, a dot and the member name.
                var item = new ToolStripMenuItem(value.Translate(property.Attribute.Type?.ToString() + "." + value));
                // The loop variable is captured per iteration, so each entry writes its own name
                // as the new string Value before commit, update and rebuild.
                item.Click += (sender, args) =>
                {
                    property.Value = value;
                    property.Commit();
                    MultiChart.DrawingTools.Update(Tool);
                    UpdateProperties();
                };
                dropDown.DropDownItems.Add(item);
            }
            return dropDown;
        }

        private ToolStripItem GetLineEndsEditor(Property property)
        {
            // The strip icon uses the black variant unless the toolbar background is black, while
            // menu entries always use black; a property name containing "right" in any case picks
            // right-facing icons, any other name the left ones.
            var dropDown = new ToolStripDropDownButton
            {
                Font = Font,
                ForeColor = Color.Black,
                ToolTipText = property.Description.Translate(),
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Image = GetLineEndsImage((LineEnds) property.ObjValue, property.Name.ToLower().Contains("right"), BackColor != Color.Black),
            };
            foreach (var value in Enum.GetNames(property.Attribute.Type))
            {
                var item = new ToolStripMenuItem(value.Translate(property.Attribute.Type?.ToString() + "." + value))
                {
                    Image = GetLineEndsImage(value.ToEnum(LineEnds.Dot), property.Name.ToLower().Contains("right"), true),
                };
                item.Click += (sender, args) =>
                {
                    property.Value = value;
                    property.Commit();
                    MultiChart.DrawingTools.Update(Tool);
                    UpdateProperties();
                };
                dropDown.DropDownItems.Add(item);
            }
            return dropDown;
        }

        private Image GetLineEndsImage(LineEnds end, bool right, bool dark)
        {
            // Only the Dot icon depends on the side.
            var horiz = right ? "right" : "left";
            var theme = dark ? "black" : "white";
            // Dot maps to a ray icon facing the side, Ray maps to a plain line icon and Segment to
            // the trend line tool's segment icon. Any other member throws, so a new LineEnds member
            // needs a case here.
            switch (end)
            {
                case LineEnds.Dot: return Program.Icons.GetDrawingToolIcon("horizontal_ray_{0}_{1}".R(horiz, theme));
                case LineEnds.Ray: return Program.Icons.GetDrawingToolIcon("horizontal_line_{0}".R(theme));
                case LineEnds.Segment: return Program.Icons.GetDrawingToolIcon("line_{0}".R(theme));
                default: throw new NotSupportedException("Invalid line end: " + end);
            }
        }

        private ToolStripItem GetLineStylesEditor(Property property)
        {
            // Same layout as the line-ends editor: image only, black icons in the menu, and white
            // ones on the strip only when its background is black.
            var dropDown = new ToolStripDropDownButton
            {
                Font = Font,
                ForeColor = Color.Black,
                ToolTipText = property.Description.Translate(),
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Image = GetLineStyleImage((LineStyles) property.ObjValue, BackColor != Color.Black),
            };
            foreach (var value in Enum.GetNames(property.Attribute.Type))
            {
                var item = new ToolStripMenuItem(value.Translate(property.Attribute.Type?.ToString() + "." + value))
                {
                    Image = GetLineStyleImage(value.ToEnum(LineStyles.Solid), true),
                };
                item.Click += (sender, args) =>
                {
                    property.Value = value;
                    property.Commit();
                    MultiChart.DrawingTools.Update(Tool);
                    UpdateProperties();
                };
                dropDown.DropDownItems.Add(item);
            }
            return dropDown;
        }

        private Image GetLineStyleImage(LineStyles style, bool dark)
        {
            var theme = dark ? "black" : "white";
            // Each of the four styles maps to its own icon; any other value throws, so a new
            // LineStyles member needs a case here.
            switch (style)
            {
                case LineStyles.Solid: return Program.Icons.GetDrawingToolIcon("line_solid_{0}".R(theme));
                case LineStyles.Dot: return Program.Icons.GetDrawingToolIcon("line_dot_{0}".R(theme));
                case LineStyles.Dash: return Program.Icons.GetDrawingToolIcon("line_dash_{0}".R(theme));
                case LineStyles.DashDot: return Program.Icons.GetDrawingToolIcon("line_dash_dot_{0}".R(theme));
                default: throw new NotSupportedException("Invalid line style: " + style);
            }
        }

        private ToolStripItem GetBoolEditor(Property property)
        {
            object value;
            // The parsed value is cast to bool for the check state and for choosing the icon.
            property.Attribute.TryParse(property.Value, out value);
            var attribute = (BoolPropertyAttribute) property.Attribute;
            var button = new ToolStripButton(property.Name)
            {
                Font = Font,
                ToolTipText = property.Description.Translate(),
                Checked = (bool) value,
                DisplayStyle = attribute.HasIcons ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.Text,
            };
            // With HasIcons the button shows only an image picked from the attribute's icon names
            // by the current value; otherwise it shows the property name as text.
            if (attribute.HasIcons)
                button.Image = Program.Icons[(bool) value ? attribute.FalseIcon : attribute.TrueIcon];
            button.Click += (sender, args) =>
            {
                // Toggles the stored value directly without a dialog; the rebuild then creates a
                // button with the new check state and icon.
                property.ObjValue = !(bool) property.ObjValue;
                property.Commit();
                MultiChart.DrawingTools.Update(Tool);
                UpdateProperties();
            };
            return button;
        }
    }
}
