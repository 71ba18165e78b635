using System;
using JalbeVan;
using WinCE;
using System.Drawing;

namespace TellyPlugin
{
    public class DefaultTellyTheme : DefaultTheme
    {
        nint m_hwnd;
        PelrorenPagesManager m_ppm;
        Win32Bitmap MasterPreloadBitmap;
        Win32Bitmap MasterOpaqueBitmap;
        Win32Bitmap MasterTransparentBitmap;
        string m_themeDLL;
        ResLoader m_resloader;
        int m_numberofRingingPages;
        public DefaultTellyTheme(nint hwnd, PelrorenPagesManager srm, string themeDLL)
        {
            m_themeDLL = themeDLL;
            m_hwnd = hwnd;
            m_ppm = srm;
            m_resloader = new ResLoader(themeDLL);
        }
        ~DefaultTellyTheme()
        {
            m_resloader.Dispose();
        }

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

        public int NumberOfRingingPages { get { return m_numberofRingingPages; } }

        private void LoadSizesAndPositionsAndFontsAndColors()
        {
            //Load all the sizes and positions

            m_numberofRingingPages = m_resloader.GetInteger(400);


            for (TellySizesAndPositions id = TellySizesAndPositions.Start; (int)id < 307; id++)
            {

                Point p = m_resloader.GetLocation((int)id);
                if (p.X != -1)
                {
                    PointCache.AddPoint(p, (int)id);
                }

                Size s = m_resloader.GetSize((int)id);
                if (s.Height != -1)
                {
                    SizeCache.AddSize(s, (int)id);
                }
            }

            for (int i = 1; i <= 59; i++)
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
            nint hwndmain = m_hwnd;
            PelrorenPagesManager ppmmain = m_ppm;
            Language lang = ppmmain.Language(ppmmain.DefaultLangauge);
            lang.LoadStrings("preload.txt");
            ThemeElementCreate w;
            w = new ThemeElementCreate(this, hwndmain, 0, 0, 1, false,
             Color.White, Color.Black, Color.White, Color.Black,
             "Tahoma", 8, FontStyle.Regular, "Tahoma", 8, FontStyle.Regular,
             null, null, false, null);

            if (MasterPreloadBitmap != null)
            {
                MasterPreloadBitmap.Dispose();
            }
            LoadSizesAndPositionsAndFontsAndColors();

            Size sz = SizeCache.GetSize(280);
            MasterPreloadBitmap = m_resloader.GetBitmap(101, hwndmain, 0, 0, sz.Width, sz.Height, 255, 0, 255);

            AddBitmapToCache(m_resloader, MasterPreloadBitmap, 100);
            AddBitmapToCache(m_resloader, MasterPreloadBitmap, 101);
            AddBitmapToCache(m_resloader, MasterPreloadBitmap, 102);
            AddBitmapToCache(m_resloader, MasterPreloadBitmap, 103);


            AddBitmapToCache(m_resloader, MasterPreloadBitmap, 147);
            AddBitmapToCache(m_resloader, MasterPreloadBitmap, 135);


            FontGdi fg = m_resloader.GetFont(9);
            Color col = Color.White;
            AddTextButton(lang, TellyStrings.Register, 0, 0, 110, 25, TellyRenderStyles.RegisterButton, TellyTapTypes.RegisterButton, fg, col);
            AddTextButton(lang, TellyStrings.RegsiterLater, 0, 0, 110, 25, TellyRenderStyles.RegsiterLaterButton, TellyTapTypes.RegsiterLaterButton, fg, col);
            AddTextButton(lang, TellyStrings.OK, 0, 0, 96, 36, TellyRenderStyles.SpeedDialStandardOKButton, TellyTapTypes.OKButton, fg, col);
            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 297, "PNG", 0, 0, SizeCache.GetSize(297).Width, SizeCache.GetSize(297).Height), 153);

            w.RenderType = 10010;
            w.idBackground = 153;
            w.idItemBitmap = 103;
            w.idItemBitmapSelected = 103;
            w.Width = -2; w.Height = -2;

            w.FontGdi_Normal = CachedFonts.GetFont(1);
            w.FontGdi_Selected = CachedFonts.GetFont(2);
            w.ForeNormal = CachedColors.GetColor(1);
            w.ForeSelected = CachedColors.GetColor(2);
            AddElement(new SpeedDialHeaderThemeElement(w));
            w.RenderType = 10011;
            w.idItemBitmap = 103;
            w.idItemBitmapSelected = 103;
            w.FontGdi_Normal = CachedFonts.GetFont(3);
            w.FontGdi_Selected = CachedFonts.GetFont(4);
            w.ForeNormal = CachedColors.GetColor(3);
            w.ForeSelected = CachedColors.GetColor(4);
            AddElement(new SpeedDialItemThemeElement(w));

            AddElement(new ButtonThemeElement(BitmapCache.GetBitmap(100), BitmapCache.GetBitmap(101),
                fg, Color.White, "", 10036, 0, 0, 0));
        }
        private void AddBitmapButton(TellyBitmaps id, int x, int y, int dx, int dy, TellyRenderStyles rendertype, TellyTapTypes taptype)
        {
            AddElement(new ButtonThemeElement((int)id, (int)rendertype, (int)taptype, x, y, dx, dy));
        }
        private void AddBitmapButton(TellyBitmaps id, int normalbuttonid, int pressedbuttonid, int x, int y, int dx, int dy, TellyRenderStyles rendertype, TellyTapTypes taptype)
        {
            ButtonThemeElement be;
            AddElement(be = new ButtonThemeElement((int)id, (int)rendertype, (int)taptype, x, y, -1, -1));
            be.BitmapNormal = BitmapCache.GetBitmap(normalbuttonid);
            be.BitmapPressed = BitmapCache.GetBitmap(pressedbuttonid);
        }

        private void AddTextButton(Language language, TellyStrings id, int x, int y, int dx, int dy, TellyRenderStyles rendertype, 
            TellyTapTypes taptype, FontGdi font, Color color)
        {
            AddElement(new ButtonThemeElement(language, (int)id, (int)rendertype, (int)taptype, x, y, dx, dy, font, color));
        }
        private void AddTextButton(Language language,int normalbuttonid, int pressedbuttonid, TellyStrings id, int x, int y, int dx, int dy, TellyRenderStyles rendertype,
            TellyTapTypes taptype, FontGdi font, Color color)
        {
            AddElement(new ButtonThemeElement(language,normalbuttonid,pressedbuttonid, (int)id, (int)rendertype, (int)taptype, x, y, dx, dy, font, color));
        }
        private void AddKeypadButton(Language language, int normalbuttonid, int pressedbuttonid, TellyStrings id, int x, int y, int dx, int dy, 
            TellyRenderStyles rendertype,
            TellyTapTypes taptype, FontGdi font, Color color, FontGdi fontlittle)
        {
            AddElement(new KeypadButtonThemeElement(language, normalbuttonid, pressedbuttonid, (int)id, (int)rendertype, (int)taptype, x, y, dx, dy, font, color,fontlittle,m_hwnd));
        }
        private void AddCheckBoxButton(Language language,TellyStrings id, int x, int y, TellyRenderStyles rendertype
            , TellyTapTypes taptype, FontGdi font, Color color)
        {
            AddElement(new ButtonThemeElement(true,language,(int)id, (int)rendertype, (int)taptype, x, y, -1, -1, font, color));
        }
        //3 Register after PostLoad()
        // all Telly Element Create Methods
        public void TellyThemePostLoad()
        {
            nint hwndmain = m_hwnd;
            PelrorenPagesManager ppmmain = m_ppm;
            Language lang = ppmmain.Language(ppmmain.DefaultLangauge);
            lang.LoadStrings("postload.txt");

            if (MasterOpaqueBitmap != null)
            {
                MasterOpaqueBitmap.Dispose();
            }
            if (MasterTransparentBitmap != null)
            {
                MasterTransparentBitmap.Dispose();
            }

            MasterOpaqueBitmap = m_resloader.GetBitmap(102, hwndmain, 0, 0,
                SizeCache.GetSize(281).Width, SizeCache.GetSize(281).Height);
            MasterTransparentBitmap = m_resloader.GetBitmap(103, hwndmain, 0, 0,
            SizeCache.GetSize(282).Width, SizeCache.GetSize(282).Height,255,0,255);


            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                290, "PNG", 0, 0, SizeCache.GetSize(290).Width,
                    SizeCache.GetSize(290).Height), 152);
            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                291, "PNG", 0, 0, SizeCache.GetSize(291).Width,
                    SizeCache.GetSize(291).Height), 151);
            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                292, "PNG", 0, 0, SizeCache.GetSize(292).Width,
                    SizeCache.GetSize(292).Height), 154);
            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                295, "PNG", 0, 0, SizeCache.GetSize(295).Width,
                    SizeCache.GetSize(295).Height), 149);
            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                296, "PNG", 0, 0, SizeCache.GetSize(296).Width,
                    SizeCache.GetSize(296).Height), 150);

            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                298, "PNG", 0, 0, SizeCache.GetSize(298).Width,
                    SizeCache.GetSize(298).Height,255,0,255), 155);

            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                299, "PNG", 0, 0, SizeCache.GetSize(299).Width,
                    SizeCache.GetSize(299).Height), 156);

            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                300, "PNG", 0, 0, SizeCache.GetSize(293).Width,
                    SizeCache.GetSize(293).Height), 157);

            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain,
                301, "PNG", 0, 0, SizeCache.GetSize(300).Width,
                    SizeCache.GetSize(300).Height), 158);

            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain,
                302, "PNG", 0, 0, SizeCache.GetSize(301).Width,
                    SizeCache.GetSize(301).Height), 159);


            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                303, "PNG", 0, 0, SizeCache.GetSize(302).Width,
                    SizeCache.GetSize(302).Height,255,0,255), 160);
            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                305, "PNG", 0, 0, SizeCache.GetSize(305).Width,
                    SizeCache.GetSize(305).Height), 162);

            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain, 
                306, "PNG", 0, 0, SizeCache.GetSize(306).Width,
                    SizeCache.GetSize(306).Height,255,0,255), 163);

            uint contactitembg = (uint)m_resloader.GetInteger(304);
            BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain,
                contactitembg, "PNG", 0, 0, SizeCache.GetSize(304).Width,
                    SizeCache.GetSize(304).Height), 161);
            for (int i = 1; i <= m_numberofRingingPages; i++)
            {
                BitmapCache.AddBitmap(new Win32Bitmap(m_resloader.DLLName, hwndmain,
                    (uint)(400 + i), "PNG", 0, 0, SizeCache.GetSize(294).Width,
                        SizeCache.GetSize(294).Height), 400 + i);
            }
            //add bitmaps to cache that only mainwindow registers

            AddBitmapToCache(m_resloader, MasterOpaqueBitmap, 108);
            AddBitmapToCache(m_resloader, MasterOpaqueBitmap, 109);
            AddBitmapToCache(m_resloader, MasterOpaqueBitmap, 110);
            AddBitmapToCache(m_resloader, MasterOpaqueBitmap, 111);
            AddBitmapToCache(m_resloader, MasterOpaqueBitmap, 112);
            AddBitmapToCache(m_resloader, MasterOpaqueBitmap, 113);
            AddBitmapToCache(m_resloader, MasterOpaqueBitmap, 114);
            AddBitmapToCache(m_resloader, MasterOpaqueBitmap, 115);
            AddBitmapToCache(m_resloader, MasterOpaqueBitmap, 116);

            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 148);

            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 117);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 118);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 119);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 120);

            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 121);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 122);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 123);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 124);

            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 125);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 126);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 127);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 128);

            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 129);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 130);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 131);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 132);

            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 133);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 134);

            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 136);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 137);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 138);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 139);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 140);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 141);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 142);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 143);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 144);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 145);
            AddBitmapToCache(m_resloader, MasterTransparentBitmap, 146);

            AddElement(new ButtonThemeElement(139, 140, 137, 10092, 10073,-1,0,false));
            AddElement(new ButtonThemeElement(139, 140, 138,10093, 10074,-1,0,false));

            ThemeElementCreate w;
            w = new ThemeElementCreate(this, hwndmain, 0, 0, 1, false,
                     Color.White, Color.Black, Color.White, Color.Black,
                     "Tahoma", 8, FontStyle.Regular, "Tahoma", 8, FontStyle.Regular,
                     null, null, false, null);

            w.idBackground = 149;
            w.RenderType = 20;
            AddElement(new ScrollContactItemThemeElement(w));
            w.idBackground = 161;
            w.idBackgroundSelected = 161;
            w.RenderType = 21;
            AddElement(new ScrollContactItemThemeElement(w));

            w.BackgroundFileName = null;
            w.idBackground = 150;
            w.RenderType = 10015;
            w.idItemBitmap = 103;
            w.idItemBitmapSelected = 103;
            w.Width = -2;
            w.Height = -2;
            w.FontNormalStyle = FontStyle.Bold;
            w.FontNormalSize = 22;

            w.ForeNormal = w.ForeSelected = Color.Black;

            w.FontSelectedStyle = FontStyle.Bold;
            w.FontSelectedSize = 22;

            AddElement(new CallHistoryItemThemeElement(w));

            w.ForeNormal = w.ForeSelected = CachedColors.GetColor(14);

            w.FontGdi_Normal = CachedFonts.GetFont(14);
            
            w.RenderType = 10014;
            AddElement(new CallHistoryHeaderThemeElement(w));


            w.RenderType = 10058;

            w.ForeNormal = w.ForeSelected = Color.Black;
            AddElement(new ThemeElement(w));
            w.RenderType = 10016;
            w.ForeNormal = CachedColors.GetColor(29);
            w.FontGdi_Normal = CachedFonts.GetFont(29);
            w.RenderX = PointCache.GetPoint(102).X;
            w.RenderY = PointCache.GetPoint(102).Y;
            AddElement(new ThemeElement(w));
            w.RenderType = 10017;
            w.ForeNormal = CachedColors.GetColor(30);
            w.FontGdi_Normal = CachedFonts.GetFont(30);
            w.RenderX = PointCache.GetPoint(103).X;
            w.RenderY = PointCache.GetPoint(103).Y;
            AddElement(new ThemeElement(w));
            w.RenderType = 10018;
            w.ForeNormal = CachedColors.GetColor(31);
            w.FontGdi_Normal = CachedFonts.GetFont(31);
            w.RenderX = PointCache.GetPoint(104).X;
            w.RenderY = PointCache.GetPoint(104).Y;
            AddElement(new ThemeElement(w));

            w.RenderType = 10086;
            w.idBackground = -1;
            w.idBackgroundSelected=-1;
            w.BackNormal=Color.DarkBlue;
            w.ForeNormal = CachedColors.GetColor(12);
            w.FontGdi_Normal = CachedFonts.GetFont(12);
            AddElement(new ThemeElement(w));

            w.RenderType = 11;
            
            w.BackNormal = Color.White;
            w.FontGdi_Normal = CachedFonts.GetFont(13);
            w.ForeNormal = CachedColors.GetColor(13);
            w.Width = SizeCache.GetSize(298).Width;
            w.Height = SizeCache.GetSize(298).Height;
            w.idBackground = 155;
            AddElement(new HintBoxThemeElement(w));
            w.RenderType = 10012;
            w.FontGdi_Normal = CachedFonts.GetFont(5);
            w.FontGdi_Selected = CachedFonts.GetFont(6);
            w.ForeNormal = CachedColors.GetColor(5);
            w.ForeSelected = CachedColors.GetColor(6);

            w.idBackground = 161;
            w.idBackgroundSelected = 161;
            AddElement(new SpeedDialCategoryThemeElement(w));
            w.RenderType = 10013;
            w.FontGdi_Normal = CachedFonts.GetFont(7);
            w.FontGdi_Selected = CachedFonts.GetFont(8);
            w.ForeNormal = CachedColors.GetColor(7);
            w.ForeSelected = CachedColors.GetColor(8);

            w.idBackground = 161;
            w.idBackgroundSelected = 161;
            AddElement(new SpeedDialContactThemeElement(w));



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
            AddTextButton(lang, TellyStrings.Exit, 5, 250, 96, 36, TellyRenderStyles.VMExitButton,
                TellyTapTypes.VMExitButton, fg, col);
            AddTextButton(lang, TellyStrings.New_elipses, 5, 250, 96, 36, TellyRenderStyles.SpeedDialStadnardNewButton,
                TellyTapTypes.NewButton, fg, col);
            AddTextButton(lang, TellyStrings.Edit_elipses, 5, 250, 96, 36, TellyRenderStyles.SpeedDialStandardEditButton,
                TellyTapTypes.EditButton, fg, col);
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



            fg = (FontGdi)FontCache.CreateFont("Tahoma", 14, FontStyle.Bold);
            col = Color.White;
            FontGdi fgkeypadlittlefont = (FontGdi)FontCache.CreateFont("Tahoma", 8, FontStyle.Regular);


            int normalbuttonid = 141;
            int pressedbuttonid = 142;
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

            if (BitmapCache.GetBitmap(118) != null)
            {
                AddElement(new ButtonThemeElement(
                     118,
                     118, -1, fg, Color.White, "",
                     10020, 10008, 0, 0, -1, -1));
            }
            else
            {
                AddTextButton(lang, TellyStrings.Cancel, 0, 0, 0, 0, TellyRenderStyles.CallStatusStopButton,
                    TellyTapTypes.StopSignButton, fg, col);
            }
            AddElement(new ButtonThemeElement(139, 140, 137, 10088, 10071, 0, 0,
                                false));
            AddElement(new ButtonThemeElement(139, 140, 138, 10089, 10072, 0, 0,
                                false));

            AddBitmapButton(TellyBitmaps.RingtonePlayButton, 0, 0, 28, 28, TellyRenderStyles.RingtonePlayButton, TellyTapTypes.RingtonePlayButton);

            fg = (FontGdi)m_resloader.GetFont(10);
            col = m_resloader.GetColor(10);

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
            AddElement(new ButtonThemeElement(133, 134,
                -1, fg, Color.White, "", 10005,
                10007, 0, 0, -1, -1));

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

           
            AddBitmapButton(TellyBitmaps.VMCallSenderButton, 143,
                144, 0, 0,
                0, 0, TellyRenderStyles.KeyPadScreenTalkButton, (TellyTapTypes)0);
            normalbuttonid = 145;
            pressedbuttonid = 146;
            AddBitmapButton(TellyBitmaps.KeyPadScreenBackSpaceButton, normalbuttonid, pressedbuttonid, 0, 0,
                0, 0, TellyRenderStyles.KeyPadScreenBackSpaceButton, (TellyTapTypes)0);
            AddBitmapButton(TellyBitmaps.KeyPadScreenClearButton, normalbuttonid, pressedbuttonid, 0, 0,
                0, 0, TellyRenderStyles.KeyPadScreenClearButton, (TellyTapTypes)0);
            AddElement(new ButtonThemeElement(110, 111,
                -1, fg, Color.White, "", 10037,
                0, 0, 0, -1, -1));
            AddElement(new ButtonThemeElement(108, 109,
                -1, fg, Color.White, "", 10038,
                0, 0, 0, -1, -1));
            AddElement(new ButtonThemeElement(112, 113,
               -1, fg, Color.White, "", 10039,
               0, 0, 0, -1, -1));

            AddElement(new ButtonThemeElement(114, 115,
                -1, fg, Color.White, "", 10040,
                0, 0, 0, -1, -1));
            BitmapCache.GetBitmap(153);

            w.RenderType = 10090;
            w.idBackground = 158;
            w.idBackgroundSelected = 158;
            w.BackNormal = Color.DarkBlue;
            w.ForeNormal = CachedColors.GetColor(12);
            w.ForeNormal = Color.White;
            w.FontGdi_Normal = CachedFonts.GetFont(12);

            AddElement(new RingtoneContactItemThemeElement(w));

        }

    }


}
