/*
 * Loads a native module by name and reads theme data from its resources. The data comes back as
 * PNG bitmaps copied into device-compatible bitmaps, or as strings parsed into integers, fonts,
 * points, sizes, colours and sub-bitmap rectangles. Each lookup adds a per-kind offset from
 * ResourceOffsets to the caller's id. Every text-based lookup reads through GetString. The module
 * handle is the shared state: loading a new module frees the old one, and while the handle is zero
 * most getters return fixed fallback values instead of calling into the module.
 */
using System;
using System.Text;
using System.Drawing;

using System.Runtime.InteropServices;

using WinCE;

namespace JalbeVan
{
    public class ResLoader
    {
        /// <summary>
        /// Name last passed to Load; Unload resets it to an empty string.
        /// </summary>
        private String m_dllName;
        /// <summary>
        /// Handle from LoadLibrary. Zero means no module is held, because none was loaded,
        /// LoadLibrary failed, or Unload ran.
        /// </summary>
        private IntPtr m_hInstance;
        /// <summary>
        /// Decodes the UTF-16 bytes that LoadString writes into GetString's buffer.
        /// </summary>
        private UnicodeEncoding m_encoding;

        public ResLoader(String dllname)
        {
            m_encoding = new UnicodeEncoding();
            Load(dllname);
        }

        [DllImport("coredll.dll")]
        public static extern IntPtr LoadLibrary(String libFileName);

        [DllImport("coredll.dll")]
        public static extern bool FreeLibrary(IntPtr hLibModule);

        [DllImport("coredll.dll")]
        public static extern IntPtr LoadString(IntPtr hInstance, UInt32 uID, byte[] name, int stringsize);

        [DllImport("coredll.dll")]
        public static extern IntPtr LoadBitmap(IntPtr hInstance, Int32 id);

        [DllImport("coredll.dll")]
        public static extern IntPtr LoadImage(IntPtr hinst, string lpszName, uint uType, int cxDesired, int cyDesired, uint fuLoad);

        [DllImport("jpegdll.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr LoadResJpeg(IntPtr hLibModule, int id, string szType);

        [DllImport("ImageLoader.dll", CharSet = CharSet.Unicode)]
        public extern static IntPtr LoadBitmapFromResource(IntPtr hdc, UInt32 dwResourceID, string pcszClass, IntPtr hModule);

        /// <summary>
        /// Frees the module if Dispose was never called. Unload's zero check makes a second call
        /// after an explicit Dispose do nothing.
        /// </summary>
        ~ResLoader()
        {
            Dispose();
        }

        private void Load(String dllname)
        {
            // Frees any module already held, so reassigning DLLName does not leave the earlier
            // module loaded.
            if (m_hInstance != IntPtr.Zero)
            {
                Unload();
            }

            m_dllName = dllname;
            // On failure LoadLibrary returns zero, which the getters treat as no module, while
            // m_dllName still keeps the requested name.
            m_hInstance = LoadLibrary(dllname);
        }

        private void Unload()
        {
            if (m_hInstance != IntPtr.Zero)
            {
                FreeLibrary(m_hInstance);
                // Zeroing the handle keeps a later Unload or finalizer from freeing it a second
                // time.
                m_hInstance = IntPtr.Zero;
            }
            m_dllName = "";
        }

        public String DLLName
        {
            get { return m_dllName; }
            // Assigning a name loads that module at once and frees the previous one.
            set { Load(value); }
        }

        public IntPtr hModule
        {
            // The caller does not own this handle, and it is no longer valid once Dispose runs.
            get { return m_hInstance; }
        }

        public void Dispose()
        {
            Unload();
        }

        /// <summary>
        /// Copies width by height pixels from the top-left of hDib into a new bitmap compatible
        /// with hwnd's device context. The caller owns the returned bitmap and must still delete
        /// hDib.
        /// </summary>
        private IntPtr ConvertToCompatibleBitmap(IntPtr hwnd, IntPtr hDib, int width, int height)
        {
            IntPtr hdc = Win32.GetDC(hwnd);
            IntPtr memdc = Win32.CreateCompatibleDC(hdc);
            IntPtr memdc2 = Win32.CreateCompatibleDC(hdc);

            IntPtr canvas = Win32.CreateCompatibleBitmap(hdc, width, height);

            IntPtr op1 = Win32.SelectObject(memdc, canvas);
            IntPtr op2 = Win32.SelectObject(memdc2, hDib);

            Win32.BitBlt(memdc, 0, 0, width, height, memdc2, 0, 0, Win32.ERop.SRCCOPY);
            // Restoring the original objects before DeleteDC leaves neither bitmap selected into a
            // context, so canvas can be returned and hDib deleted.
            Win32.SelectObject(memdc, op1);
            Win32.SelectObject(memdc2, op2);

            Win32.DeleteDC(memdc);
            Win32.DeleteDC(memdc2);
            Win32.ReleaseDC(hwnd, hdc);

            return canvas;

        }

        public Win32Bitmap GetBitmap(int id, IntPtr hwnd, int RenderX, int RenderY, int Width, int Height, int rTransparent, int gTransparent, int bTransparent)
        {
            if (m_hInstance != IntPtr.Zero)
            {
                // The bitmap resource id is the caller's id shifted by the Bitmaps offset.
                int nId = id + (int)ResourceOffsets.Bitmaps;
                IntPtr p;

                IntPtr condc = Win32.GetDC(hwnd);
                // The screen device context is only needed for this load, so it is released
                // straight after.
                p = LoadBitmapFromResource(condc, (uint)nId, "PNG", m_hInstance);
                Win32.ReleaseDC(hwnd, condc);

                IntPtr r = ConvertToCompatibleBitmap(hwnd, p, Width, Height);

                // The loaded image is not needed once it has been copied into the compatible
                // bitmap.
                Win32.DeleteObject(p);

                // This overload passes the transparent colour's red, green and blue components on
                // to Win32Bitmap.
                return new Win32Bitmap(r, hwnd, RenderX, RenderY, Width, Height, rTransparent, gTransparent, bTransparent);
            }
            else
            {
                return null;
            }
        }

        public Win32Bitmap GetBitmap(int id, IntPtr hwnd, int RenderX, int RenderY, int Width, int Height)
        {
            if (m_hInstance != IntPtr.Zero)
            {
                int nId = id + (int)ResourceOffsets.Bitmaps;
                IntPtr p;

                IntPtr condc = Win32.GetDC(hwnd);
                p = LoadBitmapFromResource(condc, (uint)nId, "PNG", m_hInstance);
                Win32.ReleaseDC(hwnd, condc);

                IntPtr r = ConvertToCompatibleBitmap(hwnd, p, Width, Height);

                Win32.DeleteObject(p);

                // Same as the overload above, but without a transparent colour.
                return new Win32Bitmap(r, hwnd, RenderX, RenderY, Width, Height);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads string resource id, up to maxlen characters. For maxlen 16 the buffer is 34 bytes
        /// and LoadString is told 17 characters, which leaves room for the terminator. Any
        /// exception gives an empty string, and the callers treat that as a missing resource.
        /// </summary>
        public String GetString(int id, int maxlen)
        {
            try
            {
                byte[] buffer = new byte[2 + maxlen * 2];

                LoadString(m_hInstance, (uint)id, buffer, buffer.Length / 2);		// its size in characters

                string result = m_encoding.GetString(buffer, 0, buffer.Length - 1);

                // Cutting at the first NUL drops the zero-filled tail of the buffer.
                return result.Split(new char[] { '\0' })[0];
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Parses the string resource as an Int32. A missing or non-numeric string makes Convert
        /// throw and gives -1, which cannot be told apart from a stored -1.
        /// </summary>
        public int GetInteger(int id)
        {
            try
            {
                string v = GetString(id, 16);

                return Convert.ToInt32(v);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// The resource string holds five comma-separated fields. For example, "10,20,32,16,true"
        /// gives left 10, top 20, a 32 by 16 area and the flag passed to Win32Bitmap. Too few
        /// fields, non-numeric values or a flag other than true or false throw, and the catch turns
        /// that into null.
        /// </summary>
        public Win32Bitmap GetSubBitmap(Win32Bitmap master, int id) // Gets a Bitmap from: (Left,Top,Width,Height)
        {
            if (m_hInstance == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                string name = GetString(id + (int)ResourceOffsets.SubBitmaps, 40);
                String[] data = name.Split(new char[] { ',' });
                int left = Convert.ToInt32(data[0]);
                int top = Convert.ToInt32(data[1]);
                int width = Convert.ToInt32(data[2]);
                int height = Convert.ToInt32(data[3]);
                bool horizOrVert = Convert.ToBoolean(data[4]);

                return new Win32Bitmap(master, left, top, width, height, horizOrVert);
            }
            catch
            {
                return null;
            }
        }

        public FontGdi GetFont(int id)
        {
            if (m_hInstance == IntPtr.Zero)
            {
                return (FontGdi)FontCache.CreateFont("tahoma", 10.0f, FontStyle.Strikeout);
            }

            // Font strings sit 100 ids above the caller's id, on top of the Fonts offset.
            id = id + 100;                               // Different font id

            string name = GetString(id + (int)ResourceOffsets.Fonts, 64);

            // A missing font string falls back to 8-point Tahoma with strikeout, unlike the
            // 10-point fallback used when no module is loaded.
            if (name == "")
            {
                return (FontGdi)FontCache.CreateFont("Tahoma", 8.0f, FontStyle.Strikeout);
            }

            // Expects "family,size,styles", so "Tahoma,9,bi" gives Tahoma 9.0 Bold|Italic. There
            // is no try here, so fewer than three fields or a non-integer size throws to the
            // caller.
            String[] data = name.Split(new char[] { ',' });
            int intsize = Convert.ToInt32(data[1]);
            FontStyle style = FontStyle.Regular;

            for (int i = 0; i < data[2].Length; i++)
            {
                // Letters other than B, I, U and S, in either case, are ignored; a repeated letter
                // sets the same flag again.
                switch (data[2][i])
                {
                    case 'B':
                    case 'b':
                        style |= FontStyle.Bold;
                        break;
                    case 'I':
                    case 'i':
                        style |= FontStyle.Italic;
                        break;
                    case 'U':
                    case 'u':
                        style |= FontStyle.Underline;
                        break;
                    case 'S':
                    case 's':
                        style |= FontStyle.Strikeout;
                        break;

                }
            }

            return (FontGdi)FontCache.CreateFont(data[0], (float)intsize, style);
        }

        public Point GetLocation(int id)
        {
            if (m_hInstance == IntPtr.Zero)
            {
                return new Point(-1, -1);
            }

            String name = GetString(id + (int)ResourceOffsets.Locations, 20);

            if (name == "")
            {
                return new Point(-1, -1);
            }

            // Expects "x,y", so "12,40" gives Point(12, 40). Malformed text throws to the caller,
            // as there is no try.
            String[] data = name.Split(new char[] { ',' });
            int p1 = Convert.ToInt32(data[0]);
            int p2 = Convert.ToInt32(data[1]);

            return new Point(p1, p2);
        }

        public Size GetSize(int id)
        {
            if (m_hInstance == IntPtr.Zero)
            {
                return new Size(-1, -1);
            }

            String name = GetString(id + (int)ResourceOffsets.Sizes, 20);

            if (name == "")
            {
                return new Size(-1, -1);
            }

            // Same two-field format as GetLocation, so "100,20" gives width 100 and height 20.
            String[] data = name.Split(new char[] { ',' });
            int p1 = Convert.ToInt32(data[0]);
            int p2 = Convert.ToInt32(data[1]);

            return new Size(p1, p2);
        }

        public Color GetColor(int id)
        {
            if (m_hInstance == IntPtr.Zero)
            {
                // Pink is returned when no module is loaded; Black is returned when the string is
                // missing.
                return Color.Pink;
            }

            // Colour strings, like font strings, sit 100 ids above the caller's id.
            id = id + 100;                               // Different color id

            // Thirteen characters fit the longest value, "255,255,255".
            string name = GetString(id + (int)ResourceOffsets.Colors, 13);

            if (name == "")
            {
                return Color.Black;
            }

            // Expects "r,g,b", so "255,128,0" gives orange. Color.FromArgb throws for a component
            // outside 0 to 255, and malformed text throws too, as there is no try.
            string[] data = name.Split(new char[] { ',' });
            int pR = Convert.ToInt32(data[0]);
            int pG = Convert.ToInt32(data[1]);
            int pB = Convert.ToInt32(data[2]);

            Color c = Color.FromArgb(pR, pG, pB);

            return c;
        }
    }
}
