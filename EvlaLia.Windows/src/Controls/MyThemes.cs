/*
 * Defines light and dark docking themes on top of the WinFormsUI VS2013 themes. Each one replaces
 * its ImageService with a private wrapper around a stock ImageService created for the same theme.
 * The wrapper forwards every image to that stock service except close buttons. Every close image,
 * for panes and tabs in all states, resolves to DockPane_Close, which loads an icon from
 * Program.Icons. That icon is black for the light theme and white for the dark one, and 24 px when
 * the icon scale exceeds 1, otherwise 16 px.
 */
namespace EvlaLia.Windows.Controls
{
    using System.Drawing;
    using WeifenLuo.WinFormsUI.Docking;
    using WeifenLuo.WinFormsUI.ThemeVS2012;

    /// <summary>
    /// Light theme
    /// </summary>
    public class MyLightTheme : VS2013LightTheme
    {
        /// <summary>
        /// Create light
        /// </summary>
        public MyLightTheme()
        {
            // The stock service is built from this theme, so forwarded images keep the light look.
            // The wrapper then becomes the theme's image service.
            ImageService = new MyImageService(new ImageService(this));
        }

        /// <summary>
        /// Image service
        /// </summary>
        private class MyImageService : IImageService
        {
            /// <summary>
            /// Service
            /// </summary>
            private readonly IImageService Service;

            /// <summary>
            /// Create
            /// </summary>
            /// <param name="service">Service</param>
            public MyImageService(IImageService service)
            {
                // Service holds the stock images to which every non-close member delegates.
                Service = service;
            }

            /// <summary>
            /// Dock indicator and diamond images pass through unchanged.
            /// </summary>
            public Bitmap Dockindicator_PaneDiamond => Service.Dockindicator_PaneDiamond;

            public Bitmap Dockindicator_PaneDiamond_Fill => Service.Dockindicator_PaneDiamond_Fill;

            public Bitmap Dockindicator_PaneDiamond_Hotspot => Service.Dockindicator_PaneDiamond_Hotspot;

            public Bitmap DockIndicator_PaneDiamond_HotspotIndex => Service.DockIndicator_PaneDiamond_HotspotIndex;

            public Image DockIndicator_PanelBottom => Service.DockIndicator_PanelBottom;

            public Image DockIndicator_PanelFill => Service.DockIndicator_PanelFill;

            public Image DockIndicator_PanelLeft => Service.DockIndicator_PanelLeft;

            public Image DockIndicator_PanelRight => Service.DockIndicator_PanelRight;

            public Image DockIndicator_PanelTop => Service.DockIndicator_PanelTop;

            /// <summary>
            /// Each read constructs a new Bitmap from the icon returned by GetByFullName, so
            /// callers get separate instances. Scale 1.25 picks the 24 px file, and Scale 1.0 picks
            /// the 16 px one.
            /// </summary>
            public Bitmap DockPane_Close => Program.Icons.Scale > 1 ? new Bitmap(Program.Icons.GetByFullName("Close_Black_24px.png")) : new Bitmap(Program.Icons.GetByFullName("Close_Black_16px.png"));

            public Bitmap DockPane_List => Service.DockPane_List;

            public Bitmap DockPane_Dock => Service.DockPane_Dock;

            public Bitmap DockPaneActive_AutoHide => Service.DockPaneActive_AutoHide;

            public Bitmap DockPane_Option => Service.DockPane_Option;

            public Bitmap DockPane_OptionOverflow => Service.DockPane_OptionOverflow;

            /// <summary>
            /// Active, hover, pressed and active-hover pane close images all reuse DockPane_Close,
            /// so every state shows the same icon.
            /// </summary>
            public Bitmap DockPaneActive_Close => DockPane_Close;

            public Bitmap DockPaneActive_Dock => Service.DockPaneActive_Dock;

            public Bitmap DockPaneActive_Option => Service.DockPaneActive_Option;

            public Bitmap DockPaneHover_Close => DockPane_Close;

            public Bitmap DockPaneHover_List => Service.DockPaneHover_List;

            public Bitmap DockPaneHover_Dock => Service.DockPaneHover_Dock;

            public Bitmap DockPaneActiveHover_AutoHide => Service.DockPaneActiveHover_AutoHide;

            public Bitmap DockPaneHover_Option => Service.DockPaneHover_Option;

            public Bitmap DockPaneHover_OptionOverflow => Service.DockPaneHover_OptionOverflow;

            public Bitmap DockPanePress_Close => DockPane_Close;

            public Bitmap DockPanePress_List => Service.DockPanePress_List;

            public Bitmap DockPanePress_Dock => Service.DockPanePress_Dock;

            public Bitmap DockPanePress_AutoHide => Service.DockPanePress_AutoHide;

            public Bitmap DockPanePress_Option => Service.DockPanePress_Option;

            public Bitmap DockPanePress_OptionOverflow => Service.DockPanePress_OptionOverflow;

            public Bitmap DockPaneActiveHover_Close => DockPane_Close;

            public Bitmap DockPaneActiveHover_Dock => Service.DockPaneActiveHover_Dock;

            public Bitmap DockPaneActiveHover_Option => Service.DockPaneActiveHover_Option;

            /// <summary>
            /// Tab close images in every state also resolve to DockPane_Close, giving tabs and
            /// panes one close icon.
            /// </summary>
            public Image TabActive_Close => DockPane_Close;

            public Image TabInactive_Close => DockPane_Close;

            public Image TabLostFocus_Close => DockPane_Close;

            public Image TabHoverActive_Close => DockPane_Close;

            public Image TabHoverInactive_Close => DockPane_Close;

            public Image TabHoverLostFocus_Close => DockPane_Close;

            public Image TabPressActive_Close => DockPane_Close;

            public Image TabPressInactive_Close => DockPane_Close;

            public Image TabPressLostFocus_Close => DockPane_Close;
        }
    }

    /// <summary>
    /// Dark theme
    /// </summary>
    public class MyDarkTheme : VS2013DarkTheme
    {
        /// <summary>
        /// Create dark
        /// </summary>
        public MyDarkTheme()
        {
            // As in the light theme, the stock service built from this dark theme supplies all
            // non-close images.
            ImageService = new MyImageService(new ImageService(this));
        }

        /// <summary>
        /// Image service
        /// </summary>
        private class MyImageService : IImageService
        {
            /// <summary>
            /// Service
            /// </summary>
            private readonly IImageService Service;

            /// <summary>
            /// Create
            /// </summary>
            /// <param name="service">Service</param>
            public MyImageService(IImageService service)
            {
                Service = service;
            }

            public Bitmap Dockindicator_PaneDiamond => Service.Dockindicator_PaneDiamond;

            public Bitmap Dockindicator_PaneDiamond_Fill => Service.Dockindicator_PaneDiamond_Fill;

            public Bitmap Dockindicator_PaneDiamond_Hotspot => Service.Dockindicator_PaneDiamond_Hotspot;

            public Bitmap DockIndicator_PaneDiamond_HotspotIndex => Service.DockIndicator_PaneDiamond_HotspotIndex;

            public Image DockIndicator_PanelBottom => Service.DockIndicator_PanelBottom;

            public Image DockIndicator_PanelFill => Service.DockIndicator_PanelFill;

            public Image DockIndicator_PanelLeft => Service.DockIndicator_PanelLeft;

            public Image DockIndicator_PanelRight => Service.DockIndicator_PanelRight;

            public Image DockIndicator_PanelTop => Service.DockIndicator_PanelTop;

            /// <summary>
            /// Same selection as the light theme but with white icons, so Scale 2 loads
            /// "Close_White_24px.png".
            /// </summary>
            public Bitmap DockPane_Close => Program.Icons.Scale > 1 ? new Bitmap(Program.Icons.GetByFullName("Close_White_24px.png")) : new Bitmap(Program.Icons.GetByFullName("Close_White_16px.png"));

            public Bitmap DockPane_List => Service.DockPane_List;

            public Bitmap DockPane_Dock => Service.DockPane_Dock;

            public Bitmap DockPaneActive_AutoHide => Service.DockPaneActive_AutoHide;

            public Bitmap DockPane_Option => Service.DockPane_Option;

            public Bitmap DockPane_OptionOverflow => Service.DockPane_OptionOverflow;

            /// <summary>
            /// The pane close states alias DockPane_Close here too, so the dark close icon is
            /// changed in that one property.
            /// </summary>
            public Bitmap DockPaneActive_Close => DockPane_Close;

            public Bitmap DockPaneActive_Dock => Service.DockPaneActive_Dock;

            public Bitmap DockPaneActive_Option => Service.DockPaneActive_Option;

            public Bitmap DockPaneHover_Close => DockPane_Close;

            public Bitmap DockPaneHover_List => Service.DockPaneHover_List;

            public Bitmap DockPaneHover_Dock => Service.DockPaneHover_Dock;

            public Bitmap DockPaneActiveHover_AutoHide => Service.DockPaneActiveHover_AutoHide;

            public Bitmap DockPaneHover_Option => Service.DockPaneHover_Option;

            public Bitmap DockPaneHover_OptionOverflow => Service.DockPaneHover_OptionOverflow;

            public Bitmap DockPanePress_Close => DockPane_Close;

            public Bitmap DockPanePress_List => Service.DockPanePress_List;

            public Bitmap DockPanePress_Dock => Service.DockPanePress_Dock;

            public Bitmap DockPanePress_AutoHide => Service.DockPanePress_AutoHide;

            public Bitmap DockPanePress_Option => Service.DockPanePress_Option;

            public Bitmap DockPanePress_OptionOverflow => Service.DockPanePress_OptionOverflow;

            public Bitmap DockPaneActiveHover_Close => DockPane_Close;

            public Bitmap DockPaneActiveHover_Dock => Service.DockPaneActiveHover_Dock;

            public Bitmap DockPaneActiveHover_Option => Service.DockPaneActiveHover_Option;

            /// <summary>
            /// Tab close images in all states share the white pane close icon.
            /// </summary>
            public Image TabActive_Close => DockPane_Close;

            public Image TabInactive_Close => DockPane_Close;

            public Image TabLostFocus_Close => DockPane_Close;

            public Image TabHoverActive_Close => DockPane_Close;

            public Image TabHoverInactive_Close => DockPane_Close;

            public Image TabHoverLostFocus_Close => DockPane_Close;

            public Image TabPressActive_Close => DockPane_Close;

            public Image TabPressInactive_Close => DockPane_Close;

            public Image TabPressLostFocus_Close => DockPane_Close;
        }
    }
}
