/*
 * Holds the display options for one chart: visibility toggles, margins, bar geometry, zoom and
 * mouse settings. Toggles and a few values carry property attributes with a key and a display
 * label. Most numeric setters silently ignore out-of-range input and keep the previous value.
 * HorizontalZoom is the driver for bar width, bar spacing and grid spacing, which it recomputes on
 * each set. Colours, magnet strength, font size and zoom limits come from the global
 * Program.Settings.
 */
using System;
using System.Drawing;
using System.Reflection;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts {
    public class ChartSettings {
        [BoolProperty("ShowMarketHours", "Show Market Hours")]
        public bool ShowMarketHours;

        [BoolProperty("ShowBid", "Show Bid")]
        public bool ShowBid = true;

        [BoolProperty("ShowAsk", "Show Ask")]
        public bool ShowAsk = true;

        [BoolProperty("ShowGrid", "Show Grid")]
        public bool ShowGrid = true;

        [BoolProperty("ShowPeriodSeparators", "Show Period Separators")]
        public bool ShowPeriodSeparators = true;

        [BoolProperty("ShowLegend", "Show Legend")]
        public bool ShowLegend = true;

        [BoolProperty("ShowBarLegend", "Show Bar Legend")]
        public bool ShowBarLegend = true;

        [BoolProperty("ShowDrawingToolbar", "Show Drawing Tools Toolbar")]
        public bool ShowDrawingToolbar = true;

        [IntProperty("Shift", "Chart shift", isEditable: true, MinValue = 0)]
        public int Shift;

        [BoolProperty("ShowFavoritesToolbar", "Show Favorites Toolbar")]
        public bool ShowFavoritesToolbar;

        public int MinChartHeight {
            get { return _minChartHeight; }
            set {
                // Values of 10 or less are ignored, so the height stays above 10.
                if (value > 10) {
                    _minChartHeight = value;
                }
            }
        }
        private int _minChartHeight = 50;

        public int TopMargin {
            get { return _topMargin; }
            set {
                if (value > 0) {
                    _topMargin = value;
                }
            }
        }
        private int _topMargin = 3;

        public int LeftMargin {
            get { return _leftMargin; }
            set {
                if (value > 0) {
                    _leftMargin = value;
                }
            }
        }
        private int _leftMargin = 2;

        public int ChartSpacing {
            get { return _chartSpacing; }
            set {
                if (value > 0) {
                    _chartSpacing = value;
                }
            }
        }
        private int _chartSpacing = 3;
        /// <summary>
        /// Created once per instance from the font size set at that moment.
        /// </summary>
        public Font ChartFont { get; set; } = new Font("Segoe UI", Program.Settings.ChartFontSize);
        public int BarWidth {
            get {
                // HorizontalZoom writes _barWidth directly, so the getter still guarantees at
                // least 1.
                return _barWidth < 1 ? 1 : _barWidth;
            }
            set {
                if (value > 0) {
                    _barWidth = value;
                }
            }
        }
        private int _barWidth = 5;

        public int BarSpacing {
            get { return _barSpacing; }
            set {
                if (value > 0) {
                    _barSpacing = value;
                }
            }
        }
        private int _barSpacing = 3;

        public int VerticalGridSpacing {
            get { return _verticalGridSpacing; }
            set {
                // Values of 10 or less are ignored, although the default and HorizontalZoom can
                // leave it at 10.
                if (value > 10) {
                    _verticalGridSpacing = value;
                }
            }
        }
        private int _verticalGridSpacing = 10;

        [DoubleProperty("HorizontalZoom", "HorizontalZoom")]
        public double HorizontalZoom {
            get { return _horizontalZoom; }
            set {
                // A zoom of 0 falls back to the default zoom.
                if (value == 0) value = Program.Settings.DefaultHorizontalZoom;
                _horizontalZoom = value;
                // For example, zoom 10 with ChartBarSpacing 30 gives a width of max(1, 10 × 70 /
                // 100) = 7 and a spacing of 10 × 30 / 100 = 3. Spacing may become 0, because the
                // BarSpacing check is bypassed.
                _barWidth = (int)Math.Max(1, value * (100 - Program.Settings.ChartBarSpacing) / 100);
                _barSpacing = (int)(value * Program.Settings.ChartBarSpacing / 100);
                // Integer division rounds down to a multiple of 10: a width of 1 gives 50, a width
                // of 2 gives 20, and a width of 7 gives 0, which becomes 10.
                _verticalGridSpacing = Math.Max(10, 50 / _barWidth / 10 * 10);
            }
        }
        private double _horizontalZoom = Program.Settings.DefaultHorizontalZoom;
        public bool CanZoomInHorizontally => HorizontalZoom < Program.Settings.MaxHorizontalZoom;
        public bool CanZoomOutHorizontally => HorizontalZoom > Program.Settings.MinHorizontalZoom;

        [EnumProperty("Cursor", "Cursor")]
        public CursorTypes Cursor;

        [Obfuscation(ApplyToMembers = true, Exclude = true)]
        public enum CursorTypes {
            Arrow,
            ArrowAxis,
            Cross
        }
        
        public void ZoomIn() {
            // The limit is checked before the step of 1, not after.
            if (CanZoomInHorizontally) {
                HorizontalZoom += 1;
            }
        }

        public void ZoomOut() {
            if (CanZoomOutHorizontally) {
                HorizontalZoom -= 1;
            }
        }

        public ColorScheme Colors => Program.Settings.ColorScheme;

        [IntProperty("MouseSensitivity", "Mouse sensitivity, pixels", isEditable: true, MinValue = 1)]
        public int MouseSensitivity {
            get { return _mouseSensitivity; }
            set {
                // Values below 1 are ignored, which matches the editor's MinValue of 1.
                if (value > 0) {
                    _mouseSensitivity = value;
                }
            }
        }
        private int _mouseSensitivity = 4;

        public int MagnetStrength => Program.Settings.Magnet;
    }
}
