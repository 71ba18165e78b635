/*
 * Loads a UI theme from a resource DLL through a ResLoader: sizes, positions, fonts, colors and
 * bitmaps. It then registers, through AddElement, the theme elements built from them (text,
 * bitmap, keypad and checkbox buttons, list items, headers, status text), each tagged with a
 * render-style id and often a tap-type id. The work is split into two calls that must run in
 * order. TellyThemePreLoad fills the shared point, size, font and color caches and the ringing
 * frame count, loads the preload master image and registers a first set of elements.
 * TellyThemePostLoad then reads those caches to size two more master images, a series of
 * standalone PNGs and the ringing frames, and registers the rest. Changing ThemeDLL swaps the
 * reader but reloads nothing until the load methods run again.
 */
using System;
using JalbeVan;
using WinCE;
using System.Drawing;

namespace TellyPlugin
{
    public class DefaultTellyTheme : DefaultTheme
    {
        /// <summary>
        /// Window handle passed to every bitmap load and to each keypad element; each load method
        /// copies it into a local before use.
        /// </summary>
        IntPtr m_hwnd;
        /// <summary>
        /// Pages manager, used here only to get the default language so text buttons can be given a
        /// language object and a string id.
        /// </summary>
        PelrorenPagesManager m_ppm;
        /// <summary>
        /// Source image for the preload bitmaps; each TellyThemePreLoad call disposes the previous
        /// one before loading its replacement.
        /// </summary>
        Win32Bitmap MasterPreloadBitmap;
        /// <summary>
        /// Opaque and transparent source images for the postload bitmaps. Both are disposed and
        /// reloaded on each TellyThemePostLoad call, and only the transparent one is loaded with
        /// the 255, 0, 255 arguments.
        /// </summary>
        Win32Bitmap MasterOpaqueBitmap;
        Win32Bitmap MasterTransparentBitmap;
        /// <summary>
        /// Path of the resource DLL; the ThemeDLL setter keeps it in step with m_resloader.
        /// </summary>
        string m_themeDLL;
        /// <summary>
        /// Reader over the DLL for every integer, location, size, font, color and bitmap lookup in
        /// this class.
        /// </summary>
        ResLoader m_resloader;
        /// <summary>
        /// Number of ringing animation frames. It is set by LoadSizesAndPositionsAndFontsAndColors,
        /// so it stays zero until TellyThemePreLoad runs, and TellyThemePostLoad loads one bitmap
        /// per frame.
        /// </summary>
        int m_numberofRingingPages;
        /// <summary>
        /// Opens the reader at once but loads nothing. Caches, masters and elements stay empty
        /// until TellyThemePreLoad and then TellyThemePostLoad are called.
        /// </summary>
        public DefaultTellyTheme(IntPtr hwnd, PelrorenPagesManager srm, string themeDLL)
        {
            m_themeDLL = themeDLL;
            m_hwnd = hwnd;
            m_ppm = srm;
            m_resloader = new ResLoader(themeDLL);
        }
        /// <summary>
        /// Disposes whichever ResLoader is current when the object is finalized, which after a
        /// ThemeDLL change is the one for the new path.
        /// </summary>
        ~DefaultTellyTheme()
        {
            m_resloader.Dispose();
        }

        /// <summary>
        /// The setter disposes the old reader before opening one on the new path. Caches, master
        /// bitmaps and registered elements keep what the old DLL gave them until the load methods
        /// run again.
        /// </summary>
        public string ThemeDLL
        {
            get { return m_themeDLL; }
            set
            {
                m_themeDLL = value;
                m_resloader.Dispose();
                m_resloader = new ResLoader(m_themeDLL);
            }
        }

        /// <summary>
        /// Meaningful only after TellyThemePreLoad has run; before that it reads zero.
        /// </summary>
        public int NumberOfRingingPages { get { return m_numberofRingingPages; } }

        /// <summary>
        /// Fills the shared point, size, font and color caches from the DLL and reads the ringing
        /// frame count. Only TellyThemePreLoad calls it, and every SizeCache, PointCache,
        /// CachedFonts or CachedColors lookup in TellyThemePostLoad depends on it having run.
        /// </summary>
        private void LoadSizesAndPositionsAndFontsAndColors()
        {
            //Load all the sizes and positions

            m_numberofRingingPages = m_resloader.GetInteger((int)TellyBitmaps.PhoneRingingAnimationFrameCount);


            // Walks every id from Start up to but not including Finish, asking the reader for both
            // a location and a size under the same id. So one id can yield a point, a size, both
            // or neither.
            for (TellySizesAndPositions id = TellySizesAndPositions.Start; id < TellySizesAndPositions.Finish; id++)
            {

                Point p = m_resloader.GetLocation((int)id);
                // An X of -1 marks a missing location, and that id gets no point. For example,
                // (-1, 40) is skipped even though its Y is set.
                if (p.X != -1)
                {
                    PointCache.AddPoint(p, (int)id);
                }

                // The size is checked on its own and only by Height. A size of (120, -1) is
                // skipped, while (-1, 30) is cached.
                Size s = m_resloader.GetSize((int)id);
                if (s.Height != -1)
                {
                    SizeCache.AddSize(s, (int)id);
                }
            }

            // Unlike the loop above, this one includes Finish. Every id in range gets both a font
            // and a color added, with no check for a missing resource, and the color is read under
            // the same number as its font.
            for (int i = (int)TellyFonts.Start; i <= (int)TellyFonts.Finish; i++)
            {
                FontGdi fg = m_resloader.GetFont(i);
                Color c = m_resloader.GetColor(i);

                CachedFonts.AddFont(fg, i);
                CachedColors.AddColor(c, i);
            }
        }
        //  ALL REGISTER AND LOAD METHODS SHOULD ONLY CALL AddElement() not Elements.Add()!!!!!

        // Initialises and registers all TellyThemeElements
        // 2 - PreLoad
        public void TellyThemePreLoad()
        {

            //backup hwnd and m_ppm incase they get messed
            IntPtr hwndmain = m_hwnd;
            // Loads the preload strings, builds an element template, refills the caches, loads the
            // preload master and its bitmaps, then registers buttons and speed dial elements. The
            // cache refill has to come before the first SizeCache read, which sizes the master.
            PelrorenPagesManager ppmmain = m_ppm;
            Language lang = ppmmain.Language(ppmmain.DefaultLangauge);
            // Strings are loaded before any text button is created, because each AddTextButton
            // call hands lang to its ButtonThemeElement together with a string id.
            lang.LoadStrings("preload.txt");
            ThemeElementCreate w;
            // Template with white and black colors, Tahoma 8 regular for both states and the
            // default render type. Its fields are changed between AddElement calls, and each
            // element is built from whatever w holds at that moment.
            w = new ThemeElementCreate(this, hwndmain, 0, 0, (int)RenderTypes.Default, false,
             Color.White, Color.Black, Color.White, Color.Black,
             "Tahoma", 8, FontStyle.Regular, "Tahoma", 8, FontStyle.Regular,
             null, null, false, null);

            // Disposing here means a repeated preload releases the image it is about to overwrite.
            if (MasterPreloadBitmap != null)
            {
                MasterPreloadBitmap.Dispose();
            }
            // Must come before any SizeCache, CachedFonts or CachedColors lookup below, since
            // those caches are filled by this call.
            LoadSizesAndPositionsAndFontsAndColors();

            Size sz = SizeCache.GetSize((int)TellySizesAndPositions.MasterPreloadSize);
            // The trailing 255, 0, 255 arguments are the same triple given to the transparent
            // postload master and to three of the standalone PNGs; the opaque master is loaded
            // without them.
            MasterPreloadBitmap = m_resloader.GetBitmap((int)TellyFixedBitmaps.Preload, hwndmain, 0, 0, sz.Width, sz.Height, 255, 0, 255);

            // Each call passes the reader, the master and one TellyBitmaps id. The two tab-button
            // ids registered here are the ones read back from BitmapCache when the speed dial tab
            // button is built at the end of this method.
            AddBitmapToCache(m_resloader, MasterPreloadBitmap, (int)TellyBitmaps.TabButtonSpeedDial);
            AddBitmapToCache(m_resloader, MasterPreloadBitmap, (int)TellyBitmaps.TabButtonSpeedDialPressed);
            AddBitmapToCache(m_resloader, MasterPreloadBitmap, (int)TellyBitmaps.TabButtonBackground);
            AddBitmapToCache(m_resloader, MasterPreloadBitmap, (int)TellyBitmaps.ItemFrame);


            // ItemFrame, registered just above, is the item bitmap named by the speed dial and
            // call history elements later on.
            AddBitmapToCache(m_resloader, MasterPreloadBitmap, (int)TellyBitmaps.ItemFrameSelected);
            AddBitmapToCache(m_resloader, MasterPreloadBitmap, (int)TellyBitmaps.HeaderFrame);


            // The button font is taken straight from the reader rather than from CachedFonts. The
            // same fg is reused for the speed dial tab button.
            FontGdi fg = m_resloader.GetFont((int)TellyFonts.ButtonFont);
            Color col = Color.White;
            // Text buttons start at (0, 0) with fixed sizes: 110x25 for the two registration
            // buttons and 96x36 for OK. None of these sizes come from the DLL.
            AddTextButton(lang, TellyStrings.Register, 0, 0, 110, 25, TellyRenderStyles.RegisterButton, TellyTapTypes.RegisterButton, fg, col);
            AddTextButton(lang, TellyStrings.RegsiterLater, 0, 0, 110, 25, TellyRenderStyles.RegsiterLaterButton, TellyTapTypes.RegsiterLaterButton, fg, col);
            AddTextButton(lang, TellyStrings.OK, 0, 0, 96, 36, TellyRenderStyles.SpeedDialStandardOKButton, TellyTapTypes.OKButton, fg, col);
            // Standalone PNG resource loaded as its own Win32Bitmap, sized from its SizeCache
            // entry and stored under SpeedDialBackground, which the header template points at
            // next.
            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, (uint)TellyDisposableBitmaps.SpeedDial, "PNG", 0, 0, SizeCache.GetSize((int)TellySizesAndPositions.BitmapSpeedDial).Width, SizeCache.GetSize((int)TellySizesAndPositions.BitmapSpeedDial).Height), (int)TellyBitmaps.SpeedDialBackground);

            // Header element: the speed dial PNG is the background, and ItemFrame serves both the
            // normal and selected item states. Font and color use the same TellyFonts id, so one
            // id selects both.
            w.RenderType = (int)TellyRenderStyles.SpeedDialCategoryHeader;
            w.idBackground = (int)TellyBitmaps.SpeedDialBackground;
            w.idItemBitmap = (int)TellyBitmaps.ItemFrame;
            w.idItemBitmapSelected = (int)TellyBitmaps.ItemFrame;
            // The value -2 is passed through to the elements unchanged. The item element built
            // next keeps it, because w is not reset in between.
            w.Width = -2; w.Height = -2;

            w.FontGdi_Normal = CachedFonts.GetFont((int)TellyFonts.SpeedDialCategoryHeader);
            w.FontGdi_Selected = CachedFonts.GetFont((int)TellyFonts.SpeedDialCategoryHeaderSel);
            w.ForeNormal = CachedColors.GetColor((int)TellyFonts.SpeedDialCategoryHeader);
            w.ForeSelected = CachedColors.GetColor((int)TellyFonts.SpeedDialCategoryHeaderSel);
            AddElement(new SpeedDialHeaderThemeElement(w));
            // The item element reuses w, so background, width and height stay as the header left
            // them. Only the render type, frames, fonts and colors change.
            w.RenderType = (int)TellyRenderStyles.SpeedDialCategoryItem;
            w.idItemBitmap = (int)TellyBitmaps.ItemFrame;
            w.idItemBitmapSelected = (int)TellyBitmaps.ItemFrame;
            w.FontGdi_Normal = CachedFonts.GetFont((int)TellyFonts.SpeedDialCategoryItem);
            w.FontGdi_Selected = CachedFonts.GetFont((int)TellyFonts.SpeedDialCategoryItemSel);
            w.ForeNormal = CachedColors.GetColor((int)TellyFonts.SpeedDialCategoryItem);
            w.ForeSelected = CachedColors.GetColor((int)TellyFonts.SpeedDialCategoryItemSel);
            AddElement(new SpeedDialItemThemeElement(w));

            // The normal and pressed bitmaps come from BitmapCache under the ids registered from
            // the preload master above, so those calls must stay ahead of this one.
            AddElement(new ButtonThemeElement(BitmapCache.GetBitmap((int)TellyBitmaps.TabButtonSpeedDial), BitmapCache.GetBitmap((int)TellyBitmaps.TabButtonSpeedDialPressed),
                fg, Color.White, "", (int)TellyRenderStyles.TabButtonSpeedDial, 0, 0, 0));
        }
        /// <summary>
        /// Bitmap-only button: the bitmap id, render type and tap type are passed as ints together
        /// with the given rectangle.
        /// </summary>
        private void AddBitmapButton(TellyBitmaps id, int x, int y, int dx, int dy, TellyRenderStyles rendertype, TellyTapTypes taptype)
        {
            AddElement(new ButtonThemeElement((int)id, (int)rendertype, (int)taptype, x, y, dx, dy));
        }
        /// <summary>
        /// Creates the button with -1 width and height, then sets its normal and pressed bitmaps
        /// from BitmapCache after AddElement. The lookups happen at call time, so both ids need to
        /// have been cached first.
        /// </summary>
        private void AddBitmapButton(TellyBitmaps id, int normalbuttonid, int pressedbuttonid, int x, int y, int dx, int dy, TellyRenderStyles rendertype, TellyTapTypes taptype)
        {
            ButtonThemeElement be;
            AddElement(be = new ButtonThemeElement((int)id, (int)rendertype, (int)taptype, x, y, -1, -1));
            be.BitmapNormal = BitmapCache.GetBitmap(normalbuttonid);
            be.BitmapPressed = BitmapCache.GetBitmap(pressedbuttonid);
        }

        /// <summary>
        /// The language and string id supply the label, and the font and color are the caller's.
        /// </summary>
        private void AddTextButton(Language language, TellyStrings id, int x, int y, int dx, int dy, TellyRenderStyles rendertype, 
            TellyTapTypes taptype, FontGdi font, Color color)
        {
            AddElement(new ButtonThemeElement(language, (int)id, (int)rendertype, (int)taptype, x, y, dx, dy, font, color));
        }
        /// <summary>
        /// Same as the plain text button, but also forwards explicit normal and pressed bitmap ids
        /// as ints.
        /// </summary>
        private void AddTextButton(Language language,int normalbuttonid, int pressedbuttonid, TellyStrings id, int x, int y, int dx, int dy, TellyRenderStyles rendertype,
            TellyTapTypes taptype, FontGdi font, Color color)
        {
            AddElement(new ButtonThemeElement(language,normalbuttonid,pressedbuttonid, (int)id, (int)rendertype, (int)taptype, x, y, dx, dy, font, color));
        }
        /// <summary>
        /// Keypad keys also get a second, smaller font and the window handle, which no other button
        /// built here receives.
        /// </summary>
        private void AddKeypadButton(Language language, int normalbuttonid, int pressedbuttonid, TellyStrings id, int x, int y, int dx, int dy, 
            TellyRenderStyles rendertype,
            TellyTapTypes taptype, FontGdi font, Color color, FontGdi fontlittle)
        {
            AddElement(new KeypadButtonThemeElement(language, normalbuttonid, pressedbuttonid, (int)id, (int)rendertype, (int)taptype, x, y, dx, dy, font, color,fontlittle,m_hwnd));
        }
        /// <summary>
        /// Differs from a text button by a leading true argument and a fixed -1 width and height;
        /// the caller gives a position but no size.
        /// </summary>
        private void AddCheckBoxButton(Language language,TellyStrings id, int x, int y, TellyRenderStyles rendertype
            , TellyTapTypes taptype, FontGdi font, Color color)
        {
            AddElement(new ButtonThemeElement(true,language,(int)id, (int)rendertype, (int)taptype, x, y, -1, -1, font, color));
        }
        //3 Register after PostLoad()
        // all Telly Element Create Methods
        public void TellyThemePostLoad()
        {
            // Depends on TellyThemePreLoad having filled SizeCache, PointCache, CachedFonts,
            // CachedColors and m_numberofRingingPages, and on ItemFrame already being cached. It
            // loads the postload strings, two masters, standalone PNGs and ringing frames, then
            // registers the remaining elements.
            IntPtr hwndmain = m_hwnd;
            PelrorenPagesManager ppmmain = m_ppm;
            Language lang = ppmmain.Language(ppmmain.DefaultLangauge);
            // Same language object as in preload, now given the postload string table before any
            // label below is created.
            lang.LoadStrings("postload.txt");

            // Both masters are disposed before reloading, so a repeated call releases the images
            // it overwrites.
            if (MasterOpaqueBitmap != null)
            {
                MasterOpaqueBitmap.Dispose();
            }
            if (MasterTransparentBitmap != null)
            {
                MasterTransparentBitmap.Dispose();
            }

            // The opaque master is sized from its own SizeCache entry and loaded without the 255,
            // 0, 255 triple that the transparent one below receives.
            MasterOpaqueBitmap = m_resloader.GetBitmap((int)TellyFixedBitmaps.PostloadOpaque, hwndmain, 0, 0,
                SizeCache.GetSize((int)TellySizesAndPositions.MasterPostLoadOpaqueSize).Width, SizeCache.GetSize((int)TellySizesAndPositions.MasterPostLoadOpaqueSize).Height);
            MasterTransparentBitmap = m_resloader.GetBitmap((int)TellyFixedBitmaps.PostloadTransparent, hwndmain, 0, 0,
            SizeCache.GetSize((int)TellySizesAndPositions.MasterPostLoadTransparentSize).Width, SizeCache.GetSize((int)TellySizesAndPositions.MasterPostLoadTransparentSize).Height,255,0,255);


            // Each standalone PNG is a separate DLL resource, sized from its own SizeCache entry
            // and stored under a TellyBitmaps id that later elements name. For example,
            // ContactBackGround becomes the large scroll contact background.
            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                (uint)TellyDisposableBitmaps.Talking, "PNG", 0, 0, SizeCache.GetSize((int)TellySizesAndPositions.BitmapTalking).Width,
                    SizeCache.GetSize((int)TellySizesAndPositions.BitmapTalking).Height), (int)TellyBitmaps.Talking);
            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                (uint)TellyDisposableBitmaps.ConnectAndConfirm, "PNG", 0, 0, SizeCache.GetSize((int)TellySizesAndPositions.BitmapConnectAndConfirm).Width,
                    SizeCache.GetSize((int)TellySizesAndPositions.BitmapConnectAndConfirm).Height), (int)TellyBitmaps.ConfirmAndConnectBackground);
            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                (uint)TellyDisposableBitmaps.VoieceMailPane, "PNG", 0, 0, SizeCache.GetSize((int)TellySizesAndPositions.BitmapVoieceMailPane).Width,
                    SizeCache.GetSize((int)TellySizesAndPositions.BitmapVoieceMailPane).Height), (int)TellyBitmaps.VoiceMail);
            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                (uint)TellyDisposableBitmaps.Contacts, "PNG", 0, 0, SizeCache.GetSize((int)TellySizesAndPositions.BitmapContacts).Width,
                    SizeCache.GetSize((int)TellySizesAndPositions.BitmapContacts).Height), (int)TellyBitmaps.ContactBackGround);
            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                (uint)TellyDisposableBitmaps.History, "PNG", 0, 0, SizeCache.GetSize((int)TellySizesAndPositions.BitmapHistory).Width,
                    SizeCache.GetSize((int)TellySizesAndPositions.BitmapHistory).Height), (int)TellyBitmaps.CallHistoryBackGround);

            // Among these standalone loads, only the big letter, on-hold and missed call PNGs get
            // the 255, 0, 255 triple.
            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                (uint)TellyDisposableBitmaps.BigLetter, "PNG", 0, 0, SizeCache.GetSize((int)TellySizesAndPositions.BitmapBigLetter).Width,
                    SizeCache.GetSize((int)TellySizesAndPositions.BitmapBigLetter).Height,255,0,255), (int)TellyBitmaps.HintBox);

            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                (uint)TellyDisposableBitmaps.Settings, "PNG", 0, 0, SizeCache.GetSize((int)TellySizesAndPositions.BitmapSettings).Width,
                    SizeCache.GetSize((int)TellySizesAndPositions.BitmapSettings).Height), (int)TellyBitmaps.SettingsBackground);

            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                (uint)TellyDisposableBitmaps.RingingBackground, "PNG", 0, 0, SizeCache.GetSize((int)TellySizesAndPositions.RingingScreenPage).Width,
                    SizeCache.GetSize((int)TellySizesAndPositions.RingingScreenPage).Height), (int)TellyBitmaps.Ringing);

            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain,
                (uint)TellyDisposableBitmaps.RingtonesBackground, "PNG", 0, 0, SizeCache.GetSize((int)TellySizesAndPositions.RingtonesBackground).Width,
                    SizeCache.GetSize((int)TellySizesAndPositions.RingtonesBackground).Height), (int)TellyBitmaps.RingtonesBackground);

            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain,
                (uint)TellyDisposableBitmaps.KeypadBackground, "PNG", 0, 0, SizeCache.GetSize((int)TellySizesAndPositions.KeypadBackground).Width,
                    SizeCache.GetSize((int)TellySizesAndPositions.KeypadBackground).Height), (int)TellyBitmaps.KeypadBackground);


            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                (uint)TellyDisposableBitmaps.OnHoldCallBackground, "PNG", 0, 0, SizeCache.GetSize((int)TellySizesAndPositions.TalkingScreenOnCallHoldBk).Width,
                    SizeCache.GetSize((int)TellySizesAndPositions.TalkingScreenOnCallHoldBk).Height,255,0,255), (int)TellyBitmaps.OnHoldCallBackground);
            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                (uint)TellyDisposableBitmaps.KeyguardBitmap, "PNG", 0, 0, SizeCache.GetSize((int)TellySizesAndPositions.KeygaurdScreenSize).Width,
                    SizeCache.GetSize((int)TellySizesAndPositions.KeygaurdScreenSize).Height), (int)TellyBitmaps.KeyguardBackground);

            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                (uint)TellyDisposableBitmaps.MissedCallIcon, "PNG", 0, 0, SizeCache.GetSize((int)TellySizesAndPositions.MissedCallIcon).Width,
                    SizeCache.GetSize((int)TellySizesAndPositions.MissedCallIcon).Height,255,0,255), (int)TellyBitmaps.MissedCallIcon);

            // This resource id is not a fixed enum value: the DLL supplies an integer under the
            // EditSpeedDialBackground id, and that number is used as the PNG resource to load.
            uint contactitembg = (uint)m_resloader.GetInteger((int)TellyDisposableBitmaps.EditSpeedDialBackground);
            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain,
                contactitembg, "PNG", 0, 0, SizeCache.GetSize((int)TellySizesAndPositions.EditSpeedDialBackground).Width,
                    SizeCache.GetSize((int)TellySizesAndPositions.EditSpeedDialBackground).Height), (int)TellyBitmaps.EditSpeedDialBackground);
            // One bitmap per ringing frame, numbered from 1 to the count read in preload. With a
            // count of 3 this loads resources 401, 402 and 403 and caches each under the same
            // number; a count of 0 loads none. Every frame uses the same cached size.
            for (int i = 1; i <= m_numberofRingingPages; i++)
            {
                BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain,
                    (uint)(400 + i), "PNG", 0, 0, SizeCache.GetSize((int)TellySizesAndPositions.RingingScreenAnimationBitmapSize).Width,
                        SizeCache.GetSize((int)TellySizesAndPositions.RingingScreenAnimationBitmapSize).Height), 400 + i);
            }
            //add bitmaps to cache that only mainwindow registers

            AddBitmapToCache(m_resloader, MasterOpaqueBitmap, (int)TellyBitmaps.TabButtonBrowser);
            // The opaque master supplies the tab buttons and ThermometerFull; every id from
            // ThermometerThumb on is taken with the transparent master.
            AddBitmapToCache(m_resloader, MasterOpaqueBitmap, (int)TellyBitmaps.TabButtonBrowserPressed);
            AddBitmapToCache(m_resloader, MasterOpaqueBitmap, (int)TellyBitmaps.TabButtonCallHistory);
            AddBitmapToCache(m_resloader, MasterOpaqueBitmap, (int)TellyBitmaps.TabButtonCallHistoryPressed);
            AddBitmapToCache(m_resloader, MasterOpaqueBitmap, (int)TellyBitmaps.TabButtonVM);
            AddBitmapToCache(m_resloader, MasterOpaqueBitmap, (int)TellyBitmaps.TabButtonVMPressed);
            AddBitmapToCache(m_resloader, MasterOpaqueBitmap, (int)TellyBitmaps.TabButtonKeypad);
            AddBitmapToCache(m_resloader, MasterOpaqueBitmap, (int)TellyBitmaps.TabButtonKeypadPressed);
            AddBitmapToCache(m_resloader, MasterOpaqueBitmap, (int)TellyBitmaps.ThermometerFull);

            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.ThermometerThumb);

            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.ThermometerEmpty);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.StopSign);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.AnsweringMachine);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.VMStartOverButton);

            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.VMMoveBackwardsInMessageButton);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.VMPauseButton);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.VMResumeButton);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.VMMoveForwardInMessageButton);

            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.VMSkipMessageButton);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.VMSaveMessageButton);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.VMDeleteMessageButton);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.VMCallSenderButton);

            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.VMReplyToMessageButton);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.KeyPadScreenBackSpaceButton);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.KeyPadScreenClearButton);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.KeyPadScreenTalkButton);

            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.GearsButton);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.GearsButtonPressed);

            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.RingtonePlayButton);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.RingtoneUpButton);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.RingtoneDownButton);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.RingToneLittleButtonUp);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.RingToneLittleButtonDown);
            // The keypad number, talk and backspace bitmaps are cached here because the keypad
            // keys and keypad-screen buttons below look them up by these ids.
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.Keypad_number_up);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.Keypad_number_down);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.Keypad_talk_up);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.Keypad_talk_down);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.Keypad_backspace_up);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, (int)TellyBitmaps.Keypad_backspace_down);

            // The speed dial edit arrows share the little up/down bitmaps and differ only in arrow
            // id and render/tap types. The ringtone arrows further down follow the same pattern
            // with 0 in place of -1.
            AddElement(new ButtonThemeElement((int)TellyBitmaps.RingToneLittleButtonUp, (int)TellyBitmaps.RingToneLittleButtonDown, (int)TellyBitmaps.RingtoneUpButton, (int)TellyRenderStyles.EditSpeedDialUpButton, (int)TellyTapTypes.EditSpeedDialUpButton,-1,0,false));
            AddElement(new ButtonThemeElement((int)TellyBitmaps.RingToneLittleButtonUp, (int)TellyBitmaps.RingToneLittleButtonDown, (int)TellyBitmaps.RingtoneDownButton,(int)TellyRenderStyles.EditSpeedDialDownButton, (int)TellyTapTypes.EditSpeedDialDownButton,-1,0,false));

            // Fresh template for the postload elements, with the same defaults as the preload one.
            ThemeElementCreate w;
            w = new ThemeElementCreate(this, hwndmain, 0, 0, (int)RenderTypes.Default, false,
                     Color.White, Color.Black, Color.White, Color.Black,
                     "Tahoma", 8, FontStyle.Regular, "Tahoma", 8, FontStyle.Regular,
                     null, null, false, null);

            // The large scroll contact item takes the contacts PNG as background; the small one
            // then switches to the edit speed dial PNG for both states.
            w.idBackground = (int)TellyBitmaps.ContactBackGround;
            w.RenderType = (int)RenderTypes.ScrollContactLarge;
            AddElement(new ScrollContactItemThemeElement(w));
            w.idBackground = (int)TellyBitmaps.EditSpeedDialBackground;
            w.idBackgroundSelected = (int)TellyBitmaps.EditSpeedDialBackground;
            w.RenderType = (int)RenderTypes.ScrollContactSmall;
            AddElement(new ScrollContactItemThemeElement(w));

            // Call history entry: BackgroundFileName is cleared, the history PNG is the
            // background, text is black and bold 22 in both states, and width and height are -2 as
            // in preload.
            w.BackgroundFileName = null;
            w.idBackground = (int)TellyBitmaps.CallHistoryBackGround;
            w.RenderType = (int)TellyRenderStyles.CallHistoryEntry;
            w.idItemBitmap = (int)TellyBitmaps.ItemFrame;
            w.idItemBitmapSelected = (int)TellyBitmaps.ItemFrame;
            w.Width = -2;
            w.Height = -2;
            w.FontNormalStyle = FontStyle.Bold;
            w.FontNormalSize = 22;

            w.ForeNormal = w.ForeSelected = Color.Black;

            w.FontSelectedStyle = FontStyle.Bold;
            w.FontSelectedSize = 22;

            AddElement(new CallHistoryItemThemeElement(w));

            // The header keeps every entry setting except color and normal font, which switch to
            // the cached CallHistoryHeader pair. FontGdi_Selected is left as it was.
            w.ForeNormal = w.ForeSelected = CachedColors.GetColor((int)TellyFonts.CallHistoryHeader);

            w.FontGdi_Normal = CachedFonts.GetFont((int)TellyFonts.CallHistoryHeader);
            
            w.RenderType = (int)TellyRenderStyles.CallHistoryHeader;
            AddElement(new CallHistoryHeaderThemeElement(w));


            // The connecting screen is a plain ThemeElement with black text; everything else is
            // still carried over from the header setup.
            w.RenderType = (int)TellyRenderStyles.VMConnectingScreen;

            w.ForeNormal = w.ForeSelected = Color.Black;
            AddElement(new ThemeElement(w));
            // Each of the three call status text elements takes its font and color from the caches
            // and its render point from a ConnectConfirm entry loaded in preload.
            w.RenderType = (int)TellyRenderStyles.CallStatusInstructions;
            w.ForeNormal = CachedColors.GetColor((int)TellyFonts.CallStatusInstructions);
            w.FontGdi_Normal = CachedFonts.GetFont((int)TellyFonts.CallStatusInstructions);
            w.RenderX = PointCache.GetPoint((int)TellySizesAndPositions.ConnectConfirmInstructions).X;
            w.RenderY = PointCache.GetPoint((int)TellySizesAndPositions.ConnectConfirmInstructions).Y;
            // AddElement must follow the assignments in each block. Moving it up would register an
            // element with the previous block's render type, font and position.
            AddElement(new ThemeElement(w));
            w.RenderType = (int)TellyRenderStyles.CallStatusName;
            w.ForeNormal = CachedColors.GetColor((int)TellyFonts.CallStatusName);
            w.FontGdi_Normal = CachedFonts.GetFont((int)TellyFonts.CallStatusName);
            w.RenderX = PointCache.GetPoint((int)TellySizesAndPositions.ConnectConfirmName).X;
            w.RenderY = PointCache.GetPoint((int)TellySizesAndPositions.ConnectConfirmName).Y;
            AddElement(new ThemeElement(w));
            w.RenderType = (int)TellyRenderStyles.CallStatusNumber;
            w.ForeNormal = CachedColors.GetColor((int)TellyFonts.CallStatusNumber);
            w.FontGdi_Normal = CachedFonts.GetFont((int)TellyFonts.CallStatusNumber);
            w.RenderX = PointCache.GetPoint((int)TellySizesAndPositions.ConnectConfirmNumber).X;
            w.RenderY = PointCache.GetPoint((int)TellySizesAndPositions.ConnectConfirmNumber).Y;
            AddElement(new ThemeElement(w));

            // The settings screen clears both background ids to -1 and sets a dark blue back
            // color, with its font and color from the settings instructions entry.
            w.RenderType = (int)TellyRenderStyles.MainSettingsScreen;
            w.idBackground = -1;
            w.idBackgroundSelected=-1;
            w.BackNormal=Color.DarkBlue;
            w.ForeNormal = CachedColors.GetColor((int)TellyFonts.SettingsInstructionsFont);
            w.FontGdi_Normal = CachedFonts.GetFont((int)TellyFonts.SettingsInstructionsFont);
            AddElement(new ThemeElement(w));

            // The hint box uses a render type from RenderTypes rather than TellyRenderStyles, a
            // white back color, and the big letter PNG both as its size and, through the HintBox
            // id, as its background.
            w.RenderType = (int)RenderTypes.HintBox;
            
            w.BackNormal = Color.White;
            w.FontGdi_Normal = CachedFonts.GetFont((int)TellyFonts.BigLetterHintFont);
            w.ForeNormal = CachedColors.GetColor((int)TellyFonts.BigLetterHintFont);
            w.Width = SizeCache.GetSize((int)TellySizesAndPositions.BitmapBigLetter).Width;
            w.Height = SizeCache.GetSize((int)TellySizesAndPositions.BitmapBigLetter).Height;
            w.idBackground = (int)TellyBitmaps.HintBox;
            AddElement(new HintBoxThemeElement(w));
            // The speed dial category choice and contact elements keep the hint box width and
            // height still on w, and use the edit speed dial PNG as background in both states.
            w.RenderType = (int)TellyRenderStyles.SpeedDialCategoryChoiceItem;
            w.FontGdi_Normal = CachedFonts.GetFont((int)TellyFonts.SpeedDialCategoryChoiceItem);
            w.FontGdi_Selected = CachedFonts.GetFont((int)TellyFonts.SpeedDialCategoryChoiceItemSel);
            w.ForeNormal = CachedColors.GetColor((int)TellyFonts.SpeedDialCategoryChoiceItem);
            w.ForeSelected = CachedColors.GetColor((int)TellyFonts.SpeedDialCategoryChoiceItemSel);

            w.idBackground = (int)TellyBitmaps.EditSpeedDialBackground;
            w.idBackgroundSelected = (int)TellyBitmaps.EditSpeedDialBackground;
            AddElement(new SpeedDialCategoryThemeElement(w));
            w.RenderType = (int)TellyRenderStyles.SpeedDialContactItem;
            w.FontGdi_Normal = CachedFonts.GetFont((int)TellyFonts.SpeedDialContactItem);
            w.FontGdi_Selected = CachedFonts.GetFont((int)TellyFonts.SpeedDialContactItemSel);
            w.ForeNormal = CachedColors.GetColor((int)TellyFonts.SpeedDialContactItem);
            w.ForeSelected = CachedColors.GetColor((int)TellyFonts.SpeedDialContactItemSel);

            w.idBackground = (int)TellyBitmaps.EditSpeedDialBackground;
            w.idBackgroundSelected = (int)TellyBitmaps.EditSpeedDialBackground;
            AddElement(new SpeedDialContactThemeElement(w));



            // From here the buttons use fonts created by name, size and style through FontCache
            // instead of fonts read from the DLL.
            FontGdi fg = (FontGdi)FontCache.CreateFont("Tahoma", 12, FontStyle.Bold);
            Color col = Color.White;
            AddTextButton(lang, TellyStrings.Cancel, 0, 0, 96, 36, TellyRenderStyles.SpeedDialStandardCancelButton,
                TellyTapTypes.CancelButton, fg, col);
            AddTextButton(lang, TellyStrings.Done, 0, 0, 96, 36, TellyRenderStyles.SpeedDialStandardDoneButton,
                TellyTapTypes.DoneButton, fg, col);
            AddTextButton(lang, TellyStrings.Add_elipses, 0, 0, 96, 36, TellyRenderStyles.SpeedDialStandardAddButton,
                TellyTapTypes.AddButton, fg, col);
            AddTextButton(lang, TellyStrings.Delete_elipses, 0, 0, 96, 36, TellyRenderStyles.SpeedDialStandardDeleteButton,
                TellyTapTypes.DeleteButton, fg, col);
            AddTextButton(lang, TellyStrings.Answer, 0, 0, 96, 36, TellyRenderStyles.AnswerButton,
                TellyTapTypes.AnswerButton, fg, col);
            AddTextButton(lang, TellyStrings.Ignore, 0, 0, 96, 36, TellyRenderStyles.IgnoreButton,
                TellyTapTypes.IgnoreButton, fg, col);

            AddTextButton(lang, TellyStrings.Enter, 0, 0, 96, 36, TellyRenderStyles.VMEnterButton,
                TellyTapTypes.VMEnterButton, fg, col);
            // Exit, New and Edit start at (5, 250) and the big exit at (10, 249); the other text
            // buttons in this group start at (0, 0).
            AddTextButton(lang, TellyStrings.Exit, 5, 250, 96, 36, TellyRenderStyles.VMExitButton,
                TellyTapTypes.VMExitButton, fg, col);
            AddTextButton(lang, TellyStrings.New_elipses, 5, 250, 96, 36, TellyRenderStyles.SpeedDialStadnardNewButton,
                TellyTapTypes.NewButton, fg, col);
            AddTextButton(lang, TellyStrings.Edit_elipses, 5, 250, 96, 36, TellyRenderStyles.SpeedDialStandardEditButton,
                TellyTapTypes.EditButton, fg, col);
            // The four voicemail menu buttons and the big exit are 192 wide, against 96 for the
            // buttons above.
            AddTextButton(lang, TellyStrings.Listen_to_msgs, 0, 0, 192, 36, TellyRenderStyles.VMListenButton,
                TellyTapTypes.VMListenButton, fg, col);
            AddTextButton(lang, TellyStrings.Record_Message, 0, 0, 192, 36, TellyRenderStyles.VMRecordButton,
                TellyTapTypes.VMRecordButton, fg, col);
            AddTextButton(lang, TellyStrings.Change_Greetings, 0, 0, 192, 36, TellyRenderStyles.VMGreetingsButton,
                TellyTapTypes.VMGreetingsButton, fg, col);
            AddTextButton(lang, TellyStrings.Personal_Options, 0, 0, 192, 36, TellyRenderStyles.VMPersonalOptionsButton,
                TellyTapTypes.VMPersonalOptionsButton, fg, col);
            AddTextButton(lang, TellyStrings.Exit, 10, 249, 192, 36, TellyRenderStyles.VMBigExitButton,
                TellyTapTypes.VMBigExitButton, fg, col);



            // Every keypad key shares the number up/down bitmaps, Tahoma 14 bold for its label and
            // Tahoma 8 regular as its second font, at 50x50.
            fg = (FontGdi)FontCache.CreateFont("Tahoma", 14, FontStyle.Bold);
            col = Color.White;
            FontGdi fgkeypadlittlefont = (FontGdi)FontCache.CreateFont("Tahoma", 8, FontStyle.Regular);


            int normalbuttonid = (int)TellyBitmaps.Keypad_number_up;
            int pressedbuttonid = (int)TellyBitmaps.Keypad_number_down;
            AddKeypadButton(lang, normalbuttonid, pressedbuttonid, TellyStrings.Digit_1, 0, 0, 50, 50, TellyRenderStyles.KeyPad_1, TellyTapTypes.KeyPad_1, fg, col, fgkeypadlittlefont);
            AddKeypadButton(lang, normalbuttonid, pressedbuttonid, TellyStrings.Digit_2, 0, 0, 50, 50, TellyRenderStyles.KeyPad_2,
                TellyTapTypes.KeyPad_2, fg, col, fgkeypadlittlefont);
            AddKeypadButton(lang, normalbuttonid, pressedbuttonid, TellyStrings.Digit_3, 0, 0, 50, 50, TellyRenderStyles.KeyPad_3,
                TellyTapTypes.KeyPad_3, fg, col, fgkeypadlittlefont);
            AddKeypadButton(lang, normalbuttonid, pressedbuttonid, TellyStrings.Digit_4, 0, 0, 50, 50, TellyRenderStyles.KeyPad_4,
                TellyTapTypes.KeyPad_4, fg, col, fgkeypadlittlefont);
            AddKeypadButton(lang, normalbuttonid, pressedbuttonid, TellyStrings.Digit_5, 0, 0, 50, 50, TellyRenderStyles.KeyPad_5,
                TellyTapTypes.KeyPad_5, fg, col, fgkeypadlittlefont);
            AddKeypadButton(lang, normalbuttonid, pressedbuttonid, TellyStrings.Digit_6, 0, 0, 50, 50, TellyRenderStyles.KeyPad_6,
                TellyTapTypes.KeyPad_6, fg, col, fgkeypadlittlefont);
            AddKeypadButton(lang, normalbuttonid, pressedbuttonid, TellyStrings.Digit_7, 0, 0, 50, 50, TellyRenderStyles.KeyPad_7,
                TellyTapTypes.KeyPad_7, fg, col, fgkeypadlittlefont);
            AddKeypadButton(lang, normalbuttonid, pressedbuttonid, TellyStrings.Digit_8, 0, 0, 50, 50, TellyRenderStyles.KeyPad_8,
                TellyTapTypes.KeyPad_8, fg, col, fgkeypadlittlefont);
            AddKeypadButton(lang, normalbuttonid, pressedbuttonid, TellyStrings.Digit_9, 0, 0, 50, 50, TellyRenderStyles.KeyPad_9,
                TellyTapTypes.KeyPad_9, fg, col, fgkeypadlittlefont);

            AddKeypadButton(lang, normalbuttonid, pressedbuttonid, TellyStrings.Digit_0, 0, 0, 50, 50, TellyRenderStyles.KeyPad_0,
                TellyTapTypes.KeyPad_0, fg, col, fgkeypadlittlefont);
            AddKeypadButton(lang, normalbuttonid, pressedbuttonid, TellyStrings.Digit_Star, 0, 0, 50, 50, TellyRenderStyles.KeyPad_Star,
                TellyTapTypes.KeyPad_Star, fg, col, fgkeypadlittlefont);
            AddKeypadButton(lang, normalbuttonid, pressedbuttonid, TellyStrings.Digit_Pound, 0, 0, 50, 50, TellyRenderStyles.KeyPad_Pound,
                TellyTapTypes.KeyPad_Pound, fg, col, fgkeypadlittlefont);


            // Back to Tahoma 12 bold for the settings buttons. This fg is also the font handed to
            // the stop sign button.
            fg = (FontGdi)FontCache.CreateFont("Tahoma", 12, FontStyle.Bold);
            col = Color.White;
            AddTextButton(lang, TellyStrings.KeyGuard, 0, 0, 96, 36, TellyRenderStyles.Settings_KeyGaurd,
                TellyTapTypes.Settings_KeyGaurd, fg, col);
            AddTextButton(lang, TellyStrings.Theme, 0, 0, 110, 25, TellyRenderStyles.Settings_Theme,
                TellyTapTypes.Settings_Theme, fg, col);
            AddTextButton(lang, TellyStrings.Ringtones, 0, 0, 110, 25, TellyRenderStyles.Settings_Ringtones,
                TellyTapTypes.Settings_Ringtones, fg, col);
            AddTextButton(lang, TellyStrings.Dial, 0, 0, 110, 25, TellyRenderStyles.CallStatusForceDialButton,
                TellyTapTypes.CallStatusForceDialButton, fg, col);
            AddTextButton(lang, TellyStrings.Contact_Browser, 0, 0, 110, 25, TellyRenderStyles.Settings_SettingsContactBrowser,
                TellyTapTypes.Settings_SettingsContactBrowser, fg, col);
            AddTextButton(lang, TellyStrings.Speed_Dial, 0, 0, 110, 25, TellyRenderStyles.Settings_SettingsSpeedDial,
                TellyTapTypes.Settings_SettingsSpeedDial, fg, col);
            AddTextButton(lang, TellyStrings.Beam, 0, 0, 110, 25, TellyRenderStyles.Settings_TellAFriend,
                TellyTapTypes.Settings_TellAFriend, fg, col);

            AddTextButton(lang, TellyStrings.Register, 0, 0, 110, 25, TellyRenderStyles.Settings_Register,
                TellyTapTypes.Settings_Register, fg, col);

            // The stop button's form depends on whether StopSign is in BitmapCache. If it is, the
            // button uses that bitmap for both states; otherwise a Cancel text button of zero
            // width and height is registered under the same render and tap types.
            if (BitmapCache.GetBitmap((int)TellyBitmaps.StopSign) != null)
            {
                AddElement(new ButtonThemeElement(
                     (int)TellyBitmaps.StopSign,
                     (int)TellyBitmaps.StopSign, -1, fg, Color.White, "",
                     (int)TellyRenderStyles.CallStatusStopButton, (int)TellyTapTypes.StopSignButton, 0, 0, -1, -1));
            }
            else
            {
                AddTextButton(lang, TellyStrings.Cancel, 0, 0, 0, 0, TellyRenderStyles.CallStatusStopButton,
                    TellyTapTypes.StopSignButton, fg, col);
            }
            // Ringtone up and down buttons reuse the little up/down pair with their own arrow ids,
            // passing 0 where the speed dial arrows pass -1.
            AddElement(new ButtonThemeElement((int)TellyBitmaps.RingToneLittleButtonUp, (int)TellyBitmaps.RingToneLittleButtonDown, (int)TellyBitmaps.RingtoneUpButton, (int)TellyRenderStyles.RingtoneUpButton, (int)TellyTapTypes.RingtoneUpButton, 0, 0,
                                false));
            AddElement(new ButtonThemeElement((int)TellyBitmaps.RingToneLittleButtonUp, (int)TellyBitmaps.RingToneLittleButtonDown, (int)TellyBitmaps.RingtoneDownButton, (int)TellyRenderStyles.RingtoneDownButton, (int)TellyTapTypes.RingtoneDownButton, 0, 0,
                                false));

            // The play button is a fixed 28x28 bitmap button at (0, 0).
            AddBitmapButton(TellyBitmaps.RingtonePlayButton, 0, 0, 28, 28, TellyRenderStyles.RingtonePlayButton, TellyTapTypes.RingtonePlayButton);

            // The checkbox font and color are read straight from the reader under one id. fg then
            // stays this font for the gears and tab buttons that follow.
            fg = (FontGdi)m_resloader.GetFont((int)TellyFonts.SettingsCheckboxFont);
            col = m_resloader.GetColor((int)TellyFonts.SettingsCheckboxFont);

            // Each checkbox pairs a string id with matching render and tap types at (0, 0). The
            // Contact_Browser and Speed_Dial strings also label earlier text buttons that have
            // different render types.
            AddCheckBoxButton(lang, TellyStrings.Show_Tabs_on_Top, 0, 0, TellyRenderStyles.Settings_ShowTabsOnTop, TellyTapTypes.Settings_ShowTabsOnTop, fg, col);
            AddCheckBoxButton(lang, TellyStrings.Make_Noises, 0, 0, TellyRenderStyles.Settings_MakeSounds, TellyTapTypes.Settings_MakeSounds, fg, col);
            AddCheckBoxButton(lang, TellyStrings.Confirm_Outgoing, 0, 0, TellyRenderStyles.Settings_ConfirmOutgoing, TellyTapTypes.Settings_ConfirmOutgoing, fg, col);

            AddCheckBoxButton(lang, TellyStrings.Alphabar_on_Left, 0, 0, TellyRenderStyles.Contacts_AlphabarLeft, TellyTapTypes.Contacts_AlphabarLeft, fg, col);
            AddCheckBoxButton(lang, TellyStrings.Alphabar_on_Right, 0, 0, TellyRenderStyles.Contacts_AlphabarRight, TellyTapTypes.Contacts_AlphabarRight, fg, col);
            AddCheckBoxButton(lang, TellyStrings.Read_Names, 0, 0, TellyRenderStyles.Contacts_ReadNames, TellyTapTypes.Contacts_ReadNames, fg, col);
            AddCheckBoxButton(lang, TellyStrings.Read_Hints, 0, 0, TellyRenderStyles.Contacts_ReadHints, TellyTapTypes.Contacts_ReadHints, fg, col);
            AddCheckBoxButton(lang, TellyStrings.HorizontalScrollBar, 0, 0, TellyRenderStyles.Contacts_HorizontalScroll, TellyTapTypes.Contacts_HorizontalScroll, fg, col);
            AddCheckBoxButton(lang, TellyStrings.XY_Navigation, 0, 0, TellyRenderStyles.Contacts_XYNav, TellyTapTypes.Contacts_XYNav, fg, col);

            AddCheckBoxButton(lang, TellyStrings.Call_History, 0, 0, TellyRenderStyles.Settings_ShowCallHistory, TellyTapTypes.Settings_ShowCallHistory, fg, col);
            AddCheckBoxButton(lang, TellyStrings.Contact_Browser, 0, 0, TellyRenderStyles.Settings_ShowContactBrowser, TellyTapTypes.Settings_ShowContactBrowser, fg, col);
            AddCheckBoxButton(lang, TellyStrings.Manual_Keypad, 0, 0, TellyRenderStyles.Settings_ShowKeypad, TellyTapTypes.Settings_ShowKeypad, fg, col);
            AddCheckBoxButton(lang, TellyStrings.Voicemail, 0, 0, TellyRenderStyles.Settings_ShowVoiceMail, TellyTapTypes.Settings_ShowVoiceMail, fg, col);
            AddCheckBoxButton(lang, TellyStrings.Speed_Dial, 0, 0, TellyRenderStyles.Settings_ShowSpeedDial, TellyTapTypes.Settings_ShowSpeedDial, fg, col);
            AddElement(new ButtonThemeElement((int)TellyBitmaps.GearsButton, (int)TellyBitmaps.GearsButtonPressed,
                -1, fg, Color.White, "", (int)TellyRenderStyles.SpeedDialStandardGearsButton,
                (int)TellyTapTypes.GearsButton, 0, 0, -1, -1));

            // The voicemail control buttons are bitmap-only with a 0x0 rectangle, and each bitmap
            // id matches its render and tap type names.
            AddBitmapButton(TellyBitmaps.VMStartOverButton, 0, 0, 0, 0, TellyRenderStyles.VMStartOverButton, TellyTapTypes.VMStartOverButton);
            AddBitmapButton(TellyBitmaps.VMMoveBackwardsInMessageButton, 0, 0, 0, 0, TellyRenderStyles.VMMoveBackwardsInMessageButton, TellyTapTypes.VMMoveBackwardsInMessageButton);
            AddBitmapButton(TellyBitmaps.VMPauseButton, 0, 0, 0, 0, TellyRenderStyles.VMPauseButton, TellyTapTypes.VMPauseButton);
            AddBitmapButton(TellyBitmaps.VMResumeButton, 0, 0, 0, 0, TellyRenderStyles.VMResumeButton, TellyTapTypes.VMResumeButton);
            AddBitmapButton(TellyBitmaps.VMMoveForwardInMessageButton, 0, 0, 0, 0, TellyRenderStyles.VMMoveForwardInMessageButton, TellyTapTypes.VMMoveForwardInMessageButton);
            AddBitmapButton(TellyBitmaps.VMSkipMessageButton, 0, 0, 0, 0, TellyRenderStyles.VMSkipMessageButton, TellyTapTypes.VMSkipMessageButton);
            AddBitmapButton(TellyBitmaps.VMSaveMessageButton, 0, 0, 0, 0, TellyRenderStyles.VMSaveMessageButton, TellyTapTypes.VMSaveMessageButton);
            AddBitmapButton(TellyBitmaps.VMDeleteMessageButton, 0, 0, 0, 0, TellyRenderStyles.VMDeleteMessageButton, TellyTapTypes.VMDeleteMessageButton);
            AddBitmapButton(TellyBitmaps.VMCallSenderButton, 0, 0, 0, 0, TellyRenderStyles.VMCallSenderButton, TellyTapTypes.VMCallSenderButton);
            AddBitmapButton(TellyBitmaps.VMReplyToMessageButton, 0, 0, 0, 0, TellyRenderStyles.VMReplyToMessageButton, TellyTapTypes.VMReplyToMessageButton);

           
            // The keypad screen buttons use tap type 0 and get their normal and pressed bitmaps
            // through the overload that sets them after AddElement. Backspace and clear share the
            // backspace up/down pair.
            AddBitmapButton(TellyBitmaps.VMCallSenderButton, (int)TellyBitmaps.Keypad_talk_up,
                (int)TellyBitmaps.Keypad_talk_down, 0, 0,
                0, 0, TellyRenderStyles.KeyPadScreenTalkButton, (TellyTapTypes)0);
            normalbuttonid = (int)TellyBitmaps.Keypad_backspace_up;
            pressedbuttonid = (int)TellyBitmaps.Keypad_backspace_down;
            AddBitmapButton(TellyBitmaps.KeyPadScreenBackSpaceButton, normalbuttonid, pressedbuttonid, 0, 0,
                0, 0, TellyRenderStyles.KeyPadScreenBackSpaceButton, (TellyTapTypes)0);
            AddBitmapButton(TellyBitmaps.KeyPadScreenClearButton, normalbuttonid, pressedbuttonid, 0, 0,
                0, 0, TellyRenderStyles.KeyPadScreenClearButton, (TellyTapTypes)0);
            // Tab buttons take their normal and pressed bitmaps from the opaque master ids, with
            // fg as set by the checkbox step.
            AddElement(new ButtonThemeElement((int)TellyBitmaps.TabButtonCallHistory, (int)TellyBitmaps.TabButtonCallHistoryPressed,
                -1, fg, Color.White, "", (int)TellyRenderStyles.TabButtonCallHistory,
                0, 0, 0, -1, -1));
            AddElement(new ButtonThemeElement((int)TellyBitmaps.TabButtonBrowser, (int)TellyBitmaps.TabButtonBrowserPressed,
                -1, fg, Color.White, "", (int)TellyRenderStyles.TabButtonBrowser,
                0, 0, 0, -1, -1));
            AddElement(new ButtonThemeElement((int)TellyBitmaps.TabButtonVM, (int)TellyBitmaps.TabButtonVMPressed,
               -1, fg, Color.White, "", (int)TellyRenderStyles.TabButtonVM,
               0, 0, 0, -1, -1));

            AddElement(new ButtonThemeElement((int)TellyBitmaps.TabButtonKeypad, (int)TellyBitmaps.TabButtonKeypadPressed,
                -1, fg, Color.White, "", (int)TellyRenderStyles.TabButtonKeypad,
                0, 0, 0, -1, -1));
            BitmapCache.GetBitmap((int)TellyBitmaps.SpeedDialBackground);

            // Ringtone list item: the ringtones PNG is the background in both states with a dark
            // blue back color. The white assignment comes after the cached color, so white is the
            // foreground w holds when the element is built.
            w.RenderType = (int)TellyRenderStyles.RingtoneContactItem;
            w.idBackground = (int)TellyBitmaps.RingtonesBackground;
            w.idBackgroundSelected = (int)TellyBitmaps.RingtonesBackground;
            w.BackNormal = Color.DarkBlue;
            w.ForeNormal = CachedColors.GetColor((int)TellyFonts.SettingsInstructionsFont);
            w.ForeNormal = Color.White;
            w.FontGdi_Normal = CachedFonts.GetFont((int)TellyFonts.SettingsInstructionsFont);

            AddElement(new RingtoneContactItemThemeElement(w));

        }

    }


}
