/*
 * Carries the settings used to build a themed element: owning theme and window, size, render type,
 * normal and selected colours and fonts, background sources and a button list. All fields are
 * public and the constructors assign them directly, with no checks. There are three constructors:
 * one takes backgrounds as file names, one sets fixed defaults with no background, and one takes
 * backgrounds and item images as resource ids. Each constructor sets RenderX and RenderY to 0.
 */
using System;
using System.Collections;
using System.Drawing;
using WinCE;

namespace JalbeVan
{
    public class ThemeElementCreate
    {
        public Color ForeNormal;
        public Color BackNormal;
        public Color ForeSelected;
        public Color BackSelected;

        public string FontNormalFamily;
        public float FontNormalSize;
        public FontStyle FontNormalStyle;
        public string FontSelectedFamily;
        public float FontSelectedSize;
        public FontStyle FontSelectedStyle;

        /// <summary>
        /// Set only by the file-name constructor. The default constructor sets these to null, and
        /// the resource-id constructor leaves them null.
        /// </summary>
        public string BackgroundFileName;          // Background
        public string BackgroundSelectedFileName;  // Background Hover
        public int RenderX;
        public int RenderY;

        /// <summary>
        /// The initializer runs before every constructor body, so this stays -1 unless the
        /// resource-id constructor sets it. The other id fields default to 0.
        /// </summary>
        public int idBackground = -1;
        public int idBackgroundSelected;
        public int idItemBitmap;
        public int idItemBitmapSelected;

        public bool DrawBackground;
        public bool DrawBackgroundBitmap;
        public int Width;
        public int Height;

        /// <summary>
        /// Theme and window handle are stored as given by every constructor.
        /// </summary>
        public ITheme Theme;
        public int RenderType;

        public IntPtr hWnd;
        public ArrayList Buttons;

        /// <summary>
        /// No constructor assigns the FontGdi fields, so they stay null until other code sets them.
        /// </summary>
        public FontGdi FontGdi_Normal;
        public FontGdi FontGdi_Selected;

        /// <summary>
        /// The background comes from file names, so the resource-id fields keep their defaults.
        /// Font sizes arrive as int and are stored as float, so 9 becomes 9.0f.
        /// </summary>
        public ThemeElementCreate(ITheme theme, IntPtr hwnd, int w, int h, int rt,
            bool drawbackground, Color foreNormal, Color backNormal, Color foreSelected, Color backSelected,
            string fontNormalFamily, int fontNormalSize, FontStyle fontNormalStyle,
            string fontSelectedFamily, int fontSelectedSize, FontStyle fontSelectedStyle,
            string background, string backgroundselected, bool drawbackgroundbitmap, ArrayList buttons)
        {
            this.Theme = theme;
            this.hWnd = hwnd;
            this.Width = w;
            this.Height = h;
            this.RenderType = rt;
            this.DrawBackground = drawbackground;

            this.ForeNormal = foreNormal;
            this.BackNormal = backNormal;
            this.ForeSelected = foreSelected;
            this.BackSelected = backSelected;

            this.FontNormalFamily = fontNormalFamily;
            this.FontNormalSize = fontNormalSize;
            this.FontNormalStyle = fontNormalStyle;

            this.FontSelectedFamily = fontSelectedFamily;
            this.FontSelectedSize = fontSelectedSize;
            this.FontSelectedStyle = fontSelectedStyle;

            this.BackgroundFileName = background;
            this.BackgroundSelectedFileName = backgroundselected;
            this.DrawBackgroundBitmap = drawbackgroundbitmap;

            // The list is stored by reference, so later changes the caller makes to it are seen
            // through Buttons.
            this.Buttons = buttons;

            this.RenderX = 0;
            this.RenderY = 0;
        }

        /// <summary>
        /// Defaults are white text on black, inverted when selected, 10-point bold Tahoma, zero
        /// width and height, no background and no buttons.
        /// </summary>
        public ThemeElementCreate(ITheme theme, IntPtr hwnd)
        {
            this.Theme = theme;
            this.hWnd = hwnd;

            this.Width = 0;
            this.Height = 0;

            // RenderType holds the enum as an int, matching what the other constructors take.
            this.RenderType = (int)RenderTypes.Default;

            this.DrawBackground = false;

            this.ForeNormal = Color.White;
            this.BackNormal = Color.Black;
            this.ForeSelected = Color.Black;
            this.BackSelected = Color.White;

            this.FontNormalFamily = "Tahoma";
            this.FontNormalSize = 10.0f;
            this.FontNormalStyle = FontStyle.Bold;

            this.FontSelectedFamily = "Tahoma";
            this.FontSelectedSize = 10.0f;
            this.FontSelectedStyle = FontStyle.Bold;

            this.BackgroundFileName = null;
            this.BackgroundSelectedFileName = null;
            this.DrawBackgroundBitmap = false;

            this.Buttons = null;

            this.RenderX = 0;
            this.RenderY = 0;
        }

        /// <summary>
        /// Backgrounds and item images come from resource ids, and both background file names stay
        /// null.
        /// </summary>
        public ThemeElementCreate(ITheme theme, IntPtr hwnd, int w, int h, int rt,
            bool drawbackground, Color foreNormal, Color backNormal, Color foreSelected, Color backSelected,
            string fontNormalFamily, int fontNormalSize, FontStyle fontNormalStyle,
            string fontSelectedFamily, int fontSelectedSize, FontStyle fontSelectedStyle,
            int bitmapbackground, int bitmapbackgroundselected, int bitmapitem, int bitmapitemselected, bool drawbackgroundbitmap, ArrayList buttons)
        {
            this.Theme = theme;
            this.hWnd = hwnd;
            this.Width = w;
            this.Height = h;
            this.RenderType = rt;
            this.DrawBackground = drawbackground;

            this.ForeNormal = foreNormal;
            this.BackNormal = backNormal;
            this.ForeSelected = foreSelected;
            this.BackSelected = backSelected;

            this.FontNormalFamily = fontNormalFamily;
            this.FontNormalSize = fontNormalSize;
            this.FontNormalStyle = fontNormalStyle;

            this.FontSelectedFamily = fontSelectedFamily;
            this.FontSelectedSize = fontSelectedSize;
            this.FontSelectedStyle = fontSelectedStyle;

            this.RenderX = 0;
            this.RenderY = 0;

            // These ids hold exactly what the caller passed; any resource offset is applied by
            // whatever code later loads them.
            this.idBackground = bitmapbackground;
            this.idBackgroundSelected = bitmapbackgroundselected;
            this.idItemBitmap = bitmapitem;
            this.idItemBitmapSelected = bitmapitemselected;
            this.DrawBackgroundBitmap = drawbackgroundbitmap;

            this.Buttons = buttons;
        }
    }
}
