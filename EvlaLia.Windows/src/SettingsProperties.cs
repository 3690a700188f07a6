/*
 * Exposes selected fields of one Settings object as properties, each tagged with an editor
 * attribute that carries a key, a readable caption and, for some numbers, MinValue and MaxValue
 * bounds. Every getter reads and every setter writes straight through to the wrapped Settings
 * instance, so this class has no copy, cache or state of its own to keep in sync. Attributes come
 * in Bool, Int, Double, String, Text, Password, Enum and Timeframes kinds. Each matches the
 * property's type, except Timeframes, which tags strings. No setter checks the bounds named in its
 * attribute, so an out-of-range value is stored unchanged.
 */
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows
{
	public class SettingsProperties
	{
		/// <summary>
		/// The one instance every property reads from and writes to. Because it is readonly, the
		/// wrapper stays bound to the object given to the constructor for its whole life.
		/// </summary>
		readonly Settings Settings;

		#region public

		/// <summary>
		/// Keeps a reference to settings, not a copy, so edits made through this wrapper are seen
		/// at once by every other holder of that object. A null argument is not rejected here; it
		/// fails only on the first property access.
		/// </summary>
		public SettingsProperties(Settings settings)
		{
			Settings = settings;
		}

		/// <summary>
		/// The first attribute argument is the key and the second the caption; the same pattern
		/// repeats for every property below.
		/// </summary>
		[BoolProperty("SlowDownOnOrders", "Slow Down On Orders")]
		public bool SlowDownOnOrders
		{
			get { return Settings.SlowDownOnOrders; }
			set { Settings.SlowDownOnOrders = value; }
		}

		/// <summary>
		/// Every IntProperty in this class passes true as its third argument. MinValue = 1 puts a
		/// value such as 0 below the attribute's bound, yet the setter would still store it.
		/// </summary>
		[IntProperty("PriceHighlightDistance", "Price highlight distance in order list", true, MinValue = 1)]
		public int PriceHighlightDistance
		{
			get { return Settings.PriceHighlightDistance; }
			set { Settings.PriceHighlightDistance = value; }
		}

		/// <summary>
		/// Kept as one free-form string. The caption asks for address:port, but nothing here splits
		/// or checks it.
		/// </summary>
		[StringProperty("ProxyServer", "Proxy Server (address:port)")]
		public string ProxyServer
		{
			get { return Settings.ProxyServer; }
			set { Settings.ProxyServer = value; }
		}

		[StringProperty("ProxyLogin", "Proxy Login")]
		public string ProxyLogin
		{
			get { return Settings.ProxyLogin; }
			set { Settings.ProxyLogin = value; }
		}

		/// <summary>
		/// Tagged as a password rather than a plain string, yet the getter returns the stored text
		/// as is.
		/// </summary>
		[PasswordProperty("ProxyPassword", "Proxy Password")]
		public string ProxyPassword
		{
			get { return Settings.ProxyPassword; }
			set { Settings.ProxyPassword = value; }
		}

		/// <summary>
		/// DownloadTimeout and DownloadRetry both carry MinValue = 10, so 5 is below the bound for
		/// either one.
		/// </summary>
		[IntProperty("DownloadTimeout", "Download Timeout", true, MinValue = 10)]
		public int DownloadTimeout
		{
			get { return Settings.DownloadTimeout; }
			set { Settings.DownloadTimeout = value; }
		}

		[IntProperty("DownloadRetry", "Download Retry", true, MinValue = 10)]
		public int DownloadRetry
		{
			get { return Settings.DownloadRetry; }
			set { Settings.DownloadRetry = value; }
		}

		[IntProperty("LargeSimulationStep", "Large Simulation Step", true, MinValue = 1)]
		public int LargeSimulationStep
		{
			get { return Settings.LargeSimulationStep; }
			set { Settings.LargeSimulationStep = value; }
		}

		/// <summary>
		/// Fibonacci levels are held as raw text; no parsing into numbers happens in this class.
		/// </summary>
		[StringProperty("FibonacciChannelLevels", "Fibonacci Channel Levels")]
		public string FibonacciChannelLevels
		{
			get { return Settings.FibonacciChannelLevels; }
			set { Settings.FibonacciChannelLevels = value; }
		}

		[StringProperty("FibonacciRetracementLevels", "Fibonacci Retracement Levels")]
		public string FibonacciRetracementLevels
		{
			get { return Settings.FibonacciRetracementLevels; }
			set { Settings.FibonacciRetracementLevels = value; }
		}

		/// <summary>
		/// Four properties share the Settings.WheelActions enum, one for the plain wheel and one
		/// per modifier key, and each can be set independently.
		/// </summary>
		[EnumProperty("Wheel", "Mouse wheel action")]
		public Settings.WheelActions Wheel
		{
			get { return Settings.Wheel; }
			set { Settings.Wheel = value; }
		}

		/// <summary>
		/// The attribute key here is spelled CtrllWheel while the property is CtrlWheel, so search
		/// by both spellings when tracing this entry.
		/// </summary>
		[EnumProperty("CtrllWheel", "Ctrl+mouse wheel action")]
		public Settings.WheelActions CtrlWheel
		{
			get { return Settings.CtrlWheel; }
			set { Settings.CtrlWheel = value; }
		}

		[EnumProperty("AltWheel", "Alt+mouse wheel action")]
		public Settings.WheelActions AltWheel
		{
			get { return Settings.AltWheel; }
			set { Settings.AltWheel = value; }
		}

		[EnumProperty("ShiftWheel", "Shift+mouse wheel action")]
		public Settings.WheelActions ShiftWheel
		{
			get { return Settings.ShiftWheel; }
			set { Settings.ShiftWheel = value; }
		}

		[StringProperty("Currency", "Account currency")]
		public string Currency
		{
			get { return Settings.Currency; }
			set { Settings.Currency = value; }
		}

		[StringProperty("CurrencyFormatting", "Account currency formatting")]
		public string CurrencyFormatting
		{
			get { return Settings.CurrencyFormatting; }
			set { Settings.CurrencyFormatting = value; }
		}

		[DoubleProperty("InitialBalance", "Initial account balance")]
		public double InitialBalance
		{
			get { return Settings.InitialBalance; }
			set { Settings.InitialBalance = value; }
		}

		/// <summary>
		/// Per the caption, a value of 100 reads as 1:100. The MinValue of 1 corresponds to 1:1.
		/// </summary>
		[IntProperty("Leverage", "Leverage (1:X)", true, MinValue = 1)]
		public int Leverage
		{
			get { return Settings.Leverage; }
			set { Settings.Leverage = value; }
		}

		[IntProperty("MinStopDistance", "Minimum stop distance from the current price, pps", true, MinValue = 1)]
		public int MinStopDistance
		{
			get { return Settings.MinStopDistance; }
			set { Settings.MinStopDistance = value; }
		}

		/// <summary>
		/// The bound here is 0.001, while DefaultLotSize below carries MinValue = 1. A default of
		/// 0.5 is therefore outside its own bound even though it exceeds this minimum.
		/// </summary>
		[DoubleProperty("MinLotSize", "Minimum lot size", MinValue = 0.001)]
		public double MinLotSize
		{
			get { return Settings.MinLotSize; }
			set { Settings.MinLotSize = value; }
		}

		[IntProperty("MinLimitOrderDistance", "Minimum limit/stop order distance from the current price, pps", true, MinValue = 1)]
		public int MinLimitOrderDistance
		{
			get { return Settings.MinLimitOrderDistance; }
			set { Settings.MinLimitOrderDistance = value; }
		}

		/// <summary>
		/// The value is a percentage bounded 1 to 100 by the attribute; for example, 50 means a
		/// margin call at 50%.
		/// </summary>
		[DoubleProperty("MarginCallLevel", "Margin call level, %", MinValue = 1, MaxValue = 100)]
		public double MarginCallLevel
		{
			get { return Settings.MarginCallLevel; }
			set { Settings.MarginCallLevel = value; }
		}

		/// <summary>
		/// Nothing here compares this value with MinLotSize; each bound is checked, if at all, on
		/// its own.
		/// </summary>
		[DoubleProperty("DefaultLotSize", "Default lot size", MinValue = 1)]
		public double DefaultLotSize
		{
			get { return Settings.DefaultLotSize; }
			set { Settings.DefaultLotSize = value; }
		}

		/// <summary>
		/// A Text property, so the string may hold several lines; per the caption, each line is one
		/// lot size.
		/// </summary>
		[TextProperty("CustomLotSizes", "Custom lot sizes (one per line)")]
		public string CustomLotSizes
		{
			get { return Settings.CustomLotSizes; }
			set { Settings.CustomLotSizes = value; }
		}

		[TextProperty("Swaps", "Swaps, pps")]
		public string Swaps
		{
			get { return Settings.Swaps; }
			set { Settings.Swaps = value; }
		}

		[DoubleProperty("CommissionPerMillion", "Commission per 1,000,000 units")]
		public double CommissionPerMillion
		{
			get { return Settings.CommissionPerMillion; }
			set { Settings.CommissionPerMillion = value; }
		}

		/// <summary>
		/// MinSlippage and MaxSlippage carry no bounds and no ordering between them, so a minimum
		/// above the maximum is stored as given.
		/// </summary>
		[IntProperty("MinSlippage", "Slippage min, pps", true)]
		public int MinSlippage
		{
			get { return Settings.MinSlippage; }
			set { Settings.MinSlippage = value; }
		}

		[IntProperty("MaxSlippage", "Slippage max, pps", true)]
		public int MaxSlippage
		{
			get { return Settings.MaxSlippage; }
			set { Settings.MaxSlippage = value; }
		}

		/// <summary>
		/// The property is named DynamicSlippage, but both the key and the backing field use
		/// DynamicSlippageRatio.
		/// </summary>
		[IntProperty("DynamicSlippageRatio", "Dynamic slippage ratio, %", true)]
		public int DynamicSlippage
		{
			get { return Settings.DynamicSlippageRatio; }
			set { Settings.DynamicSlippageRatio = value; }
		}

		/// <summary>
		/// Maps to Settings.SimulationSpeedsText rather than a field of the same name. It is a
		/// single-line String property, while SimulationSteps below uses the multi-line Text kind.
		/// </summary>
		[StringProperty("SimulationSpeeds", "Simulation Speeds")]
		public string SimulationSpeeds
		{
			get { return Settings.SimulationSpeedsText; }
			set { Settings.SimulationSpeedsText = value; }
		}

		[TextProperty("SimulationSteps", "Simulation Steps")]
		public string SimulationSteps
		{
			get { return Settings.SimulationSteps; }
			set { Settings.SimulationSteps = value; }
		}

		[IntProperty("BreakevenStopLoss", "Breakeven Stop Loss, pps", true)]
		public int BreakevenStopLoss
		{
			get { return Settings.BreakevenStopLoss; }
			set { Settings.BreakevenStopLoss = value; }
		}

		/// <summary>
		/// The property name OrderVolumes and the key differ from the backing field,
		/// Settings.Volumes.
		/// </summary>
		[StringProperty("OrderVolumes", "Order Volumes")]
		public string OrderVolumes
		{
			get { return Settings.Volumes; }
			set { Settings.Volumes = value; }
		}

		[TextProperty("CloseVolumes", "Close Volumes")]
		public string CloseVolumes
		{
			get { return Settings.CloseVolumes; }
			set { Settings.CloseVolumes = value; }
		}

		/// <summary>
		/// Backed by Settings.DrawingColorsText. Per the caption, a list with one entry avoids
		/// random selection.
		/// </summary>
		[TextProperty("DrawingColors", "Drawing Colors (leave one to avoid random selection)")]
		public string DrawingColors
		{
			get { return Settings.DrawingColorsText; }
			set { Settings.DrawingColorsText = value; }
		}

		[TextProperty("MarketHours", "Market Hours")]
		public string MarketHours
		{
			get { return Settings.MarketHours; }
			set { Settings.MarketHours = value; }
		}

		[IntProperty("ChartFontSize", "Chart Font Size", true)]
		public int ChartFontSize
		{
			get { return Settings.ChartFontSize; }
			set { Settings.ChartFontSize = value; }
		}

		[IntProperty("TradingWindowStep", "Trading Window Step, pps", true, MinValue = 1)]
		public int TradingWindowStep
		{
			get { return Settings.TradingWindowStep; }
			set { Settings.TradingWindowStep = value; }
		}

		[IntProperty("ChartBarSpacing", "Chart Bar Spacing, %", true)]
		public int ChartBarSpacing
		{
			get { return Settings.ChartBarSpacing; }
			set { Settings.ChartBarSpacing = value; }
		}

		/// <summary>
		/// The default, maximum and minimum horizontal zooms are bounded separately (1, 10 and 1),
		/// and nothing here keeps the default between the minimum and maximum.
		/// </summary>
		[IntProperty("DefaultHorizontalZoom", "Chart Default Horizontal Zoom", true, MinValue = 1)]
		public int DefaultHorizontalZoom
		{
			get { return Settings.DefaultHorizontalZoom; }
			set { Settings.DefaultHorizontalZoom = value; }
		}

		[IntProperty("MaxHorizontalZoom", "Chart Max Horizontal Zoom", true, MinValue = 10)]
		public int MaxHorizontalZoom
		{
			get { return Settings.MaxHorizontalZoom; }
			set { Settings.MaxHorizontalZoom = value; }
		}

		[IntProperty("MinHorizontalZoom", "Chart Min Horizontal Zoom", true, MinValue = 1)]
		public int MinHorizontalZoom
		{
			get { return Settings.MinHorizontalZoom; }
			set { Settings.MinHorizontalZoom = value; }
		}

		[IntProperty("HorizontalZoomSpeed", "Chart Horizontal Zoom Speed", true, MinValue = 1)]
		public int HorizontalZoomSpeed
		{
			get { return Settings.HorizontalZoomSpeed; }
			set { Settings.HorizontalZoomSpeed = value; }
		}

		/// <summary>
		/// The vertical zoom limits are doubles with no bounds in their attributes, unlike the
		/// integer horizontal ones.
		/// </summary>
		[DoubleProperty("MaxVerticalZoom", "Chart Max Vertical Zoom")]
		public double MaxVerticalZoom
		{
			get { return Settings.MaxVerticalZoom; }
			set { Settings.MaxVerticalZoom = value; }
		}

		[DoubleProperty("MinVerticalZoom", "Chart Min Vertical Zoom")]
		public double MinVerticalZoom
		{
			get { return Settings.MinVerticalZoom; }
			set { Settings.MinVerticalZoom = value; }
		}

		[IntProperty("VerticalZoomSpeed", "Chart Vertical Zoom Speed", true)]
		public int VerticalZoomSpeed
		{
			get { return Settings.VerticalZoomSpeed; }
			set { Settings.VerticalZoomSpeed = value; }
		}

		[EnumProperty("ObjectCtrlClickAction", "Object Ctrl+Click Action")]
		public Settings.ObjectClickActions ObjectCtrlClickAction
		{
			get { return Settings.ObjectCtrlClickAction; }
			set { Settings.ObjectCtrlClickAction = value; }
		}

		[EnumProperty("ObjectShiftClickAction", "Object Shift+Click Action")]
		public Settings.ObjectClickActions ObjectShiftClickAction
		{
			get { return Settings.ObjectShiftClickAction; }
			set { Settings.ObjectShiftClickAction = value; }
		}

		[EnumProperty("ObjectAltClickAction", "Object Alt+Click Action")]
		public Settings.ObjectClickActions ObjectAltClickAction
		{
			get { return Settings.ObjectAltClickAction; }
			set { Settings.ObjectAltClickAction = value; }
		}

		/// <summary>
		/// A string tagged with TimeframesProperty. It is stored exactly as the editor supplies it,
		/// with no parsing here.
		/// </summary>
		[TimeframesProperty("ShowOrderTriangles", "Show Order Triangles")]
		public string ShowOrderTriangles
		{
			get { return Settings.ShowOrderTriangles; }
			set { Settings.ShowOrderTriangles = value; }
		}

		[TimeframesProperty("ShowOrderLines", "Show Order Lines")]
		public string ShowOrderLines
		{
			get { return Settings.ShowOrderLines; }
			set { Settings.ShowOrderLines = value; }
		}

		/// <summary>
		/// Bounded 0.01 to 1 by the attribute; a tension of 0.5 lies inside that range.
		/// </summary>
		[DoubleProperty("CurveTension", "Default Curve Tension", MinValue = 0.01, MaxValue = 1)]
		public double CurveTension
		{
			get { return Settings.CurveTension; }
			set { Settings.CurveTension = value; }
		}

		/// <summary>
		/// WeakMagnet and StrongMagnet are each bounded 1 to 100, but nothing makes the strong
		/// value exceed the weak one.
		/// </summary>
		[IntProperty("WeakMagnet", "Weak Magnet Strength", true, MinValue = 1, MaxValue = 100)]
		public int WeakMagnet
		{
			get { return Settings.WeakMagnet; }
			set { Settings.WeakMagnet = value; }
		}

		[IntProperty("StrongMagnet", "Strong Magnet Strength", true, MinValue = 1, MaxValue = 100)]
		public int StrongMagnet
		{
			get { return Settings.StrongMagnet; }
			set { Settings.StrongMagnet = value; }
		}

		[BoolProperty("UseHTTPS", "Use HTTPS connection")]
		public bool UseHTTPS
		{
			get { return Settings.UseHTTPS; }
			set { Settings.UseHTTPS = value; }
		}

		[BoolProperty("ShowFPS", "Show FPS")]
		public bool ShowFPS
		{
			get { return Settings.ShowFPS; }
			set { Settings.ShowFPS = value; }
		}

		[BoolProperty("GradientBackgrounds", "Paint gradient backgrounds")]
		public bool GradientBackgrounds
		{
			get { return Settings.GradientBackgrounds; }
			set { Settings.GradientBackgrounds = value; }
		}

		[BoolProperty("MultiThreadedDrawing", "Multi-Threaded Drawing")]
		public bool MultiThreadedDrawing
		{
			get { return Settings.MultiThreadedDrawing; }
			set { Settings.MultiThreadedDrawing = value; }
		}

		/// <summary>
		/// The horizontal and vertical drag flags are separate booleans, so either, both or neither
		/// can be on.
		/// </summary>
		[BoolProperty("DragChartsHorizontally", "Drag Charts Horizontally")]
		public bool DragChartsHorizontally
		{
			get { return Settings.DragChartsHorizontally; }
			set { Settings.DragChartsHorizontally = value; }
		}

		[BoolProperty("DragChartsVertically", "Drag Charts Vertically")]
		public bool DragChartsVertically
		{
			get { return Settings.DragChartsVertically; }
			set { Settings.DragChartsVertically = value; }
		}

		#endregion
	}
}
