/*
 * Wraps a GDI bitmap on Windows CE together with a memory DC that keeps it selected, so it can be
 * copied, stretched, tiled or drawn with a transparent colour onto other DCs. An instance is built
 * from a blank size, an existing bitmap handle, a file in the res folder beside the assembly, a
 * rectangle of a master bitmap, or a DLL resource that LoadOnTheFly fetches when it is first
 * drawn. The drawing paths end in DoTheBlt or StretchBlt, which load the bitmap if needed and then
 * either copy it directly or combine it with the mask built by CreateBitmapMask. Sub-bitmaps share
 * the master's handles and release nothing on Dispose.
 */
using System;
using System.Drawing;
using System.IO;



using System.Runtime.InteropServices;

using WinCE;			// for the FontGdi



namespace JalbeVan
{
	/// <summary>
    /// Win32Bitmap is a managed wrapped of a Win32 bitmap
    /// and memory Device Context (DC) containing the bitmap
    /// </summary>
    public class Win32Bitmap
    {
	[DllImport ("coredll.dll")]
	public static extern IntPtr LoadImage(IntPtr hinst, string lpszName, UInt32 uType,
                              Int32 cxDesired, Int32 cyDesired, UInt32 fuLoad);

	[DllImport("coredll.dll")]
	public static extern IntPtr LoadLibrary(string libFileName);

	[DllImport("coredll.dll")]
	public static extern bool FreeLibrary(IntPtr hLibModule);

	[DllImport("coredll.dll")]
	public static extern IntPtr LoadString(IntPtr hInstance, UInt32 uID, byte[] name, Int32 stringsize);

	[DllImport("coredll.dll")]
	public static extern bool DrawIconEx(IntPtr hDC, Int32 X, Int32 Y, IntPtr hIcon, 
						Int32 dx, Int32 dy, UInt32 MakeZero, IntPtr MakeNull, UInt32 MakeThree);

	/// <summary>
	/// Used only by LoadOnTheFly to fetch resource m_ID of type m_type from the loaded DLL. A zero
	/// handle is treated as a failed load.
	/// </summary>
	[DllImport ("ImageLoader.dll", CharSet=CharSet.Unicode)]
	public static extern IntPtr LoadBitmapFromResource( IntPtr hdc, UInt32 dwResourceID, string pcszClass, IntPtr hModule );

	[DllImport ("coredll.dll")]
	public static extern IntPtr CreateBitmap(Int32 nWidth, Int32 nHeight, UInt32 cPlanes, 
						UInt32 cBitsPerPel, IntPtr leavenull);

	int m_x;
	int m_y;
	Int32 m_dx;
	Int32 m_dy;

	IntPtr m_hwnd;
	IntPtr m_hBmp;
	IntPtr m_hMemDC;
	IntPtr m_hOld;

	bool m_isIcon;
	public bool IconFound;

	/// <summary>
	/// Returns a new memory DC compatible with the window's DC. The window DC is released at once;
	/// the caller owns the returned DC, and Dispose deletes it.
	/// </summary>
	IntPtr DC(IntPtr hwnd)
	{
	    IntPtr hDC = Win32.GetDC(hwnd);
	    IntPtr mCompatibleDC = Win32.CreateCompatibleDC(hDC);
	    Win32.ReleaseDC(hwnd, hDC);
		return mCompatibleDC;
	}

	public IntPtr hMemDC
	{
	    get { return m_hMemDC; }
	}



	/// <summary>
	/// Resolves a name against the res folder beside the executing assembly and converts
	/// backslashes to the platform separator. HasSameFileName compares names through this method as
	/// well.
	/// </summary>
	public static string FullFileName(string filename)
	{
	    string AssemblyDirName = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
		return Path.Combine (AssemblyDirName,("res\\" + filename).Replace('\\', Path.DirectorySeparatorChar));
	}
	

	string m_filename;

	Win32Bitmap m_mask;
	bool m_skipthetransparent;

	/// <summary>
	/// Builds the mask that DoTheBlt uses and also turns the transparent colour in bmSrc black.
	/// With bmSrc's background colour set to rgbMask, copying the colour image into a monochrome DC
	/// turns pixels of that colour white and all others black, and an XOR against the white fill
	/// puts the inverse into memDcM. The white-where-transparent copy is returned as the mask, and
	/// ANDing bmSrc with the inverse blackens its transparent pixels.
	/// </summary>
	private Win32Bitmap CreateBitmapMask(Win32Bitmap bmSrc, int rgbMask, IntPtr hwnd)
	{
	    IntPtr memDcI;			// monochrome bitmap for images
	    IntPtr memDcM;			// monochrome bitmap for masks

	    IntPtr mask = CreateBitmap(bmSrc.Width, bmSrc.Height, 1, 1, IntPtr.Zero);		// monochrome,1 bpp
	    IntPtr mask2 = CreateBitmap(bmSrc.Width, bmSrc.Height, 1, 1, IntPtr.Zero);		// monochrome,1 bpp

	    IntPtr screen = Win32.GetDC( hwnd );

	    memDcI = Win32.CreateCompatibleDC( screen );
	    memDcM = Win32.CreateCompatibleDC( screen );

	    IntPtr oldDcI = Win32.SelectObject( memDcI, mask );
	    IntPtr oldDcM = Win32.SelectObject( memDcM, mask2 );

	    Win32.RECT bounds_rect = new Win32.RECT( 0, 0, bmSrc.Width, bmSrc.Height );

        const int rgbBlackColor = 0xFFFFFF;
	    IntPtr tmpbrush = Win32.CreateSolidBrush( rgbBlackColor );
	    Win32.FillRect( memDcI, ref bounds_rect, tmpbrush );
	    Win32.FillRect( memDcM, ref bounds_rect, tmpbrush );

	    // make mask bitmap
	    Win32.SetBkColor( memDcI, rgbMask );

	    // use this to make image bitmap's transparent areas black
	    Win32.SetBkColor (bmSrc.hMemDC,rgbMask); // convert transparent areas to black

	    // m_mask is assigned only after this method returns, so on a first call this copy is a
	    // plain SRCCOPY.
	    bmSrc.BitBlt(memDcI,0,0);

	    // make a bitmap mask that has the opposite effect of the image bitmap mask 
	    Win32.BitBlt( memDcM, 0, 0, bmSrc.Width, bmSrc.Height, memDcI, 0, 0, Win32.ERop.SRCINVERT);

	    // get image bitmap converted into a Win32Bitmap
	    Win32Bitmap saveImage = new Win32Bitmap(bmSrc.m_hwnd,bmSrc.Width,bmSrc.Height);
	    saveImage.BitBlt(0,0,memDcI,0,0,bmSrc.Width,bmSrc.Height);

	    // get mask bitmap converted into a Win32Bitmap
	    Win32Bitmap saveMask = new Win32Bitmap(bmSrc.m_hwnd,bmSrc.Width,bmSrc.Height);
	    saveMask.BitBlt(0,0,memDcM,0,0,bmSrc.Width,bmSrc.Height);

	    // make image bitmap transparent where the mask indicates
	    Win32.BitBlt(bmSrc.hMemDC,0,0,bmSrc.Width,bmSrc.Height,saveMask.hMemDC,0,0,Win32.ERop.SRCAND);

	    // tidy up
	    saveMask.Dispose();

	    Win32.SelectObject(memDcI,oldDcI);
	    Win32.DeleteDC(memDcI);
	    Win32.SelectObject(memDcM,oldDcM);
	    Win32.DeleteDC(memDcM);
	    Win32.DeleteObject(mask);
	    Win32.DeleteObject(mask2);
	    Win32.DeleteObject(tmpbrush);
	    Win32.ReleaseDC(hwnd,screen);

	    return saveImage;
	}


 	public Win32Bitmap Mask
 	{
 	    get {return m_mask;}
 	}
 
	int m_rgbxparent;

 	public void MakeTransparent(int rTransParent, int gTransParent, int bTransParent)
 	{
        // Packs the colour in COLORREF layout 0x00BBGGRR, so r=255, g=0, b=255 gives 0xFF00FF.
        int rgbTransparent = rTransParent | (gTransParent<<8) | (bTransParent<<16);

 	    m_rgbxparent = rgbTransparent;

	    // make mask
 	    m_mask = CreateBitmapMask(this,rgbTransparent,m_hwnd);
 	}

	bool m_discardable;
	bool m_loaded;

	/// <summary>
	/// Only a discardable (DLL-resource) bitmap that is currently loaded releases its handles.
	/// m_loaded is cleared first so that the next draw or Cache reloads it through LoadOnTheFly.
	/// </summary>
	public void UnCache()
	{
	    if (!m_discardable)
			return;

		if (!m_loaded)
			return;

	   	m_loaded=false;
		Dispose();
	}

	public void Cache()
	{
		LoadOnTheFly();
	}

	bool m_dontloadyet;
	Color m_usecolorinstead;
	/// <summary>
	/// Takes effect only before loading. While it is set, LoadOnTheFly returns at once and drawing
	/// fills the target area with the given colour instead. AllowLoading lifts the hold, and the
	/// bitmap loads on the next draw or Cache.
	/// </summary>
	public void DelayLoading(Color color)
	{
	    if (!m_loaded)
	    {
		    m_dontloadyet = true;
		    m_usecolorinstead = color;
	    }
	}
	
	public void AllowLoading()
	{
	    m_dontloadyet = false;
	}

	IntPtr m_hModule;
	string m_dll;
	UInt32 m_ID;
	string m_type;
	Int32 m_rt;
	Int32 m_gt;
	Int32 m_bt;
	bool m_transparent;
	bool m_isSubBitmap;
	Win32Bitmap m_subBitmap;
	/// <summary>
	/// Offset of a sub-bitmap inside its master, added to every source coordinate; it stays at zero
	/// for other bitmaps.
	/// </summary>
	Point m_positionInBigBitmap;
	bool m_isOpaque;

	/// <summary>
	/// Copies the DIB into a new width-by-height bitmap compatible with the window's DC, starting
	/// from the top-left corner. The caller owns the result and still owns hDib. Each DC gets its
	/// original object back before deletion, so neither bitmap is left selected.
	/// </summary>
	private IntPtr ConvertToCompatibleBitmap(IntPtr hwnd, IntPtr hDib, int width, int height)
	{
	    IntPtr hDC = Win32.GetDC(hwnd);

	    IntPtr hMemDCScreen = Win32.CreateCompatibleDC(hDC);
	    IntPtr hMemDCSource = Win32.CreateCompatibleDC(hDC);
	    IntPtr hScreenBitmap = Win32.CreateCompatibleBitmap(hDC, width, height);

	    IntPtr hOldBmp_MemDCScreen = Win32.SelectObject(hMemDCScreen, hScreenBitmap); 
	    IntPtr hOldBmp_hMemDCSource = Win32.SelectObject(hMemDCSource, hDib);

	    Win32.BitBlt( hMemDCScreen, 0, 0, width, height,  hMemDCSource, 
			    0, 0, Win32.ERop.SRCCOPY );

	    Win32.SelectObject(hMemDCScreen,hOldBmp_MemDCScreen);
	    Win32.SelectObject(hMemDCSource,hOldBmp_hMemDCSource);

	    Win32.DeleteDC(hMemDCScreen);
	    Win32.DeleteDC(hMemDCSource);
	    Win32.ReleaseDC(hwnd,hDC);

	    return hScreenBitmap;
	}

	private void LoadOnTheFly()
	{
	    if (m_loaded)
		    return;

	    if (m_dontloadyet)
		    return;

	    // Marked loaded before any work is done, so the BitBlt inside MakeTransparent, which calls
	    // back into this method, returns immediately instead of loading again.
	    m_loaded=true;

	      // try load image from library

	    IntPtr hLib = LoadLibrary(m_dll);
	    if (hLib != IntPtr.Zero)
	    {
	        // The memory DC is created before the resource is loaded because
	        // LoadBitmapFromResource takes it as its first argument.
	        m_hMemDC = DC(m_hwnd);

            IntPtr hDib = LoadBitmapFromResource( m_hMemDC, m_ID, m_type, hLib );

			if (hDib != IntPtr.Zero)
			{
				m_hBmp = ConvertToCompatibleBitmap(m_hwnd, hDib, m_dx, m_dy);
				Win32.DeleteObject(hDib);

				m_hOld = Win32.SelectObject(m_hMemDC, m_hBmp);

				if (m_transparent)
	        	{
	        		MakeTransparent(m_rt, m_gt, m_bt);
	        	}

				FreeLibrary(hLib);
			}
			else
			{
				m_hBmp = IntPtr.Zero;
				// A failed resource load leaves no bitmap and a size of -1 by -1.
				m_dx = -1;
				m_dy = -1;
				FreeLibrary(hLib);
			}

	    }
    }



	// an empty bitmap to draw on
	public Win32Bitmap(IntPtr hwnd, int dx, int dy)
	{
	    m_hwnd = hwnd;
	    m_dx = dx;
	    m_dy = dy;
	    IntPtr hDC = Win32.GetDC(hwnd);
	    m_hBmp = Win32.CreateCompatibleBitmap(hDC, dx, dy);
	    Win32.ReleaseDC(hwnd, hDC);
	    m_hMemDC = DC(hwnd);
	    m_hOld = Win32.SelectObject(m_hMemDC, m_hBmp);
	    m_loaded = true;
	}

	// wraps a bitmap that is already loaded
	public Win32Bitmap(IntPtr hbmp, IntPtr hwnd, int x, int y, int dx, int dy)
	{
	    // The handle is selected into a new DC and later deleted by Dispose, so this object takes
	    // ownership of it.
	    m_hwnd = hwnd;
	    m_x = x;
	    m_y = y;
	    m_dx = dx;
	    m_dy = dy;
	    m_hBmp = hbmp;
	    m_hMemDC = DC(hwnd);
	    m_hOld = Win32.SelectObject(m_hMemDC, m_hBmp);
	    m_loaded = true;
	}

	public Win32Bitmap(IntPtr hbmp, IntPtr hwnd, int x, int y, int dx, int dy, int r, int g, int b)
	    : this(hbmp, hwnd, x, y, dx, dy)
	{
	    m_transparent = true;
	    m_rt = r;
	    m_gt = g;
	    m_bt = b;
	    MakeTransparent(r, g, b);
	}

	// a part of a master bitmap, drawn from the master's DC
	public Win32Bitmap(Win32Bitmap master, int left, int top, int dx, int dy, bool horizOrVert)
	{
	    // Shares the master's bitmap, DC and mask without owning them, and Dispose returns early
	    // for sub-bitmaps. The master must outlive this object and must already be loaded, because
	    // its handles are copied here. DoTheBlt offsets source coordinates by (left, top).
	    m_isSubBitmap = true;
	    m_subBitmap = master;
	    m_hwnd = master.m_hwnd;
	    m_hBmp = master.m_hBmp;
	    m_hMemDC = master.m_hMemDC;
	    m_mask = master.m_mask;
	    m_positionInBigBitmap = new Point(left, top);
	    m_dx = dx;
	    m_dy = dy;
	    m_loaded = true;
	}

	// a bitmap file in the res folder
	public Win32Bitmap(string filename, IntPtr hwnd)
	{
	    m_hwnd = hwnd;
	    m_filename = FullFileName(filename);
	    // m_dx is still 0 here, so GetWin32Bitmap reads the size from the file. A missing file
	    // leaves a zero handle and a size of 0 by 0.
	    m_hBmp = GetWin32Bitmap(m_filename, hwnd, ref m_dx, ref m_dy);
	    m_hMemDC = DC(hwnd);
	    m_hOld = Win32.SelectObject(m_hMemDC, m_hBmp);
	    m_loaded = true;
	}

	// a resource of a DLL, loaded when first drawn
	public Win32Bitmap(string dll, IntPtr hwnd, UInt32 id, string type, int x, int y, int dx, int dy)
	{
	    m_dll = dll;
	    m_hwnd = hwnd;
	    m_ID = id;
	    m_type = type;
	    m_x = x;
	    m_y = y;
	    m_dx = dx;
	    m_dy = dy;
	    m_discardable = true;
	}

	public Win32Bitmap(string dll, IntPtr hwnd, UInt32 id, string type, int x, int y, int dx, int dy, int r, int g, int b)
	    : this(dll, hwnd, id, type, x, y, dx, dy)
	{
	    // The transparency colour is only stored here; LoadOnTheFly applies it once the resource
	    // has been loaded.
	    m_transparent = true;
	    m_rt = r;
	    m_gt = g;
	    m_bt = b;
	}

	~Win32Bitmap()
	{
	    // Dispose zeroes both handles, so a call here after an explicit Dispose finds nothing left
	    // to delete for this object.
	    Dispose();
	}
	public void Dispose()
	{
		if (m_isSubBitmap)
			return;

	    if (m_hBmp != IntPtr.Zero)
	    {
		// The original object is selected back before the bitmap is deleted, so GDI never deletes
		// a bitmap that is still selected into the DC.
		Win32.SelectObject(m_hMemDC,m_hOld);
		Win32.DeleteObject(m_hBmp);
		m_hOld = IntPtr.Zero;
	    }

		if (m_hMemDC != IntPtr.Zero)
		    Win32.DeleteDC(m_hMemDC);


		if (m_mask != null)
			m_mask.Dispose();

		m_hMemDC = IntPtr.Zero;
		m_hBmp = IntPtr.Zero;
	}

	public bool HasSameFileName(string filename)
	{
 		if (FullFileName(filename) == this.m_filename)
		    return true;
		return false;
	}

	private IntPtr GetWin32Bitmap(string filename, IntPtr hwnd, ref int dx, ref int dy)
	{
		if (File.Exists(filename))
		{
		    // The size is read from the file only when the caller passed none; an explicit size
		    // sets how much of the image is copied.
		    if (dx <= 0)
		    {
		        Bitmap bitmap = new Bitmap (filename);
		        dx = bitmap.Width;
		        dy = bitmap.Height;
    		    bitmap.Dispose();
		    }

		    IntPtr hDC = Win32.GetDC(hwnd);
		    IntPtr hMemDCScreen = Win32.CreateCompatibleDC(hDC);
		    IntPtr hMemDCSource = Win32.CreateCompatibleDC(hDC);
		    IntPtr hScreenBitmap = Win32.CreateCompatibleBitmap(hDC, dx, dy);
		    Win32.ReleaseDC(hwnd,hDC);

		    IntPtr hDIBitmap = Win32.SHLoadDIBitmap( filename );

		    IntPtr hOldBmp_MemDCScreen = Win32.SelectObject(hMemDCScreen, hScreenBitmap); 
		    IntPtr hOldBmp_hMemDCSource = Win32.SelectObject(hMemDCSource, hDIBitmap);

		    Win32.BitBlt(
			    hMemDCScreen, 
			    0, 0,
			    dx, dy,
			    hMemDCSource, 
			    0, 0, 
			    Win32.ERop.SRCCOPY );

		    Win32.SelectObject(hMemDCScreen,hOldBmp_MemDCScreen);
		    Win32.SelectObject(hMemDCSource,hOldBmp_hMemDCSource);

		    Win32.DeleteDC(hMemDCScreen);
		    Win32.DeleteDC(hMemDCSource);
		    Win32.DeleteObject(hDIBitmap);

		    return hScreenBitmap;
		}

		return IntPtr.Zero;
	}


	public IntPtr hBitmap
	{
	    get {return m_hBmp;}
	}


	public int RenderX
	{
	    get {return m_x;}
		set {m_x = value;}
	}

	public int RenderY
	{
	    get {return m_y;}
		set {m_y = value;}
	}

	public int Width
	{
	    get {return m_dx;}
	}

	public int Height
	{
	    get {return m_dy;}
	}

public void Fill(Color color, int x, int y, int dx, int dy)
{
	int r = color.R;
	int g = color.G;
	int b = color.B;
	
	this.Fill(r,g,b,x,y,dx,dy);
}

public void Fill(int r, int g, int b, int x, int y, int dx, int dy)
{
	int crColor = r | (g<<8) | (b<<16);
	IntPtr hBrush = Win32.CreateSolidBrush(crColor);

	Win32.RECT rect = new Win32.RECT(x,y,dx,dy);

    Win32.FillRect(m_hMemDC,ref rect,hBrush);
    Win32.DeleteObject(hBrush);
}

public static int FontHeight(FontGdi font, IntPtr hwnd)
{
	int cy;
	IntPtr hDC = Win32.GetDC(hwnd);
	using (Gdi gdiDC = Gdi.FromHdc(hDC))
	{

		gdiDC.Font = font;
		cy = gdiDC.GetTextExtent("HQ").Height;
	}
		
	Win32.ReleaseDC(hwnd,hDC);
	
	return cy;
}

	public static void Fill(IntPtr hDC, Color color, Rectangle r)
	{
	    Fill(hDC, color, r.X, r.Y, r.Width, r.Height);
	}

	public static void Fill(IntPtr hDC, Color color, int x, int y, int dx, int dy)
	{
		// A Color.Transparent fill is skipped entirely; the instance Fill overloads have no such
		// check.
		if (color == Color.Transparent)
			return;

		int r = color.R;
		int g = color.G;
		int b = color.B;
		Fill(hDC,r,g,b,x,y,dx,dy);
	}

	public static void Fill(IntPtr hDC, int r, int g, int b, int x, int y, int dx, int dy)
	{
	    int crColor = r | (g<<8) | (b<<16);
		IntPtr hBrush = Win32.CreateSolidBrush(crColor);

		Win32.RECT rect = new Win32.RECT(x,y,dx,dy);

	    Win32.FillRect(hDC,ref rect,hBrush);
	    Win32.DeleteObject(hBrush);
	}

	public void DrawText(int x, int y, int dx, int dy, string s, FontGdi font)
	{
		// select font
		IntPtr hGdiFontOld = Win32.SelectObject(m_hMemDC,(IntPtr)font);
		using (Gdi gdiBm = Gdi.FromHdc(m_hMemDC))
		{
		gdiBm.TextColor = Color.Black;

		int[] naPartial;
		int nFit;
		// The first measurement finds how many characters fit in dx. The text is cut to that count
		// and measured again so that centring uses the width actually drawn. For a 100-pixel box
		// and 60-pixel text, drawing starts at x + 50 - 30 = x + 20.
		Size size = gdiBm.GetTextExtent(s,dx,out naPartial, out nFit);
		// guarantee that only nFit characters are drawn
		s = s.Substring(0,nFit);
		
		size = gdiBm.GetTextExtent(s,dx,out naPartial, out nFit);

		gdiBm.ExtTextOut(x+dx/2-size.Width/2,y+dy/2-size.Height/2,s);
		}
		// finish up
		Win32.SelectObject(m_hMemDC,hGdiFontOld);
	}
/// <summary>
/// Draws the bitmap with slicewidth columns removed from the middle and the two halves joined. For
/// m_dx 11 and slicewidth 3, the halves of 5 and 6 lose 1 and 2 columns, so columns 0-3 go to x,
/// columns 7-10 go to x + 4, and columns 4-6 are dropped.
/// </summary>
public void BltWithVertSliceRemoved(IntPtr dstDC, int x, int y, int slicewidth)
{
	if (slicewidth == 0)
	{
		this.BitBlt(dstDC,x,y);
		return;
	}

	int dx1 = m_dx/2;
	int dx2 = m_dx-dx1;
	
	int sliceA = slicewidth/2;
	int sliceB = slicewidth-sliceA;
	
	dx1-=sliceA;
	dx2-=sliceB;

	this.BitBlt(dstDC,x,y,0,0,dx1,m_dy);
	this.BitBlt(dstDC,x+dx1,y,m_dx-dx2,0,dx2,m_dy);
}



public void BitBlt(IntPtr dstDC, int x, int y)
{
	LoadOnTheFly();
	this.BitBlt(dstDC, x, y, m_hMemDC, 0,0, m_dx, m_dy);
}

public void BitBlt(IntPtr dstDC)
{
	LoadOnTheFly();
	this.BitBlt(dstDC, m_x, m_y, m_hMemDC, 0,0, m_dx, m_dy);
}

	public void BitBlt(IntPtr dstDC, int destx, int desty, int srcx, int srcy, int dx, int dy)
	{
		LoadOnTheFly();
		this.BitBlt(dstDC, destx, desty, m_hMemDC, srcx, srcy, dx, dy);
	}


	public void BitBlt(IntPtr dstDC, int destx, int desty, IntPtr srcDC, int srcx, int srcy, int dx, int dy)
	{
		// A value of -1 for dx or dy means the full width or height of this bitmap.
		if (dx == -1)
			dx = m_dx;

		if (dy == -1)
			dy = m_dy;

		// A negative destx requests centring: (destx, desty) = (-50, -30) with a 20-by-10 area
		// draws at (40, 25). desty is negated only in this case.
		if (destx < 0)
		{
		    destx = -destx;
		    desty = -desty;
		    destx-=dx/2;
		    desty-=dy/2;
		}

		// For icons, srcDC is passed to DrawIconEx as the icon handle, drawn at natural size with
		// flags 3 (DI_NORMAL), so the source position and size are ignored.
		if (m_isIcon)
		{
		    if (srcDC != IntPtr.Zero)
		    {
		    if (!DrawIconEx(
			    dstDC, destx, desty,
			    srcDC, 
			    0, 0, 
			    0, IntPtr.Zero, 3))
			    return;
			}
		}
		else
		{
			DoTheBlt(dstDC, destx, desty, dx, dy, srcDC, srcx, srcy);
		}
	}

	public void TileBlt(IntPtr dstDC, int x, int y, int dx, int dy)
	{
		TileBltWithYOffset(dstDC, x, y, dx, dy, 0);
	}

	/// <summary>
	/// Fills the rectangle with copies of the bitmap and cuts the last column and row to fit, so
	/// 10-by-10 tiles in a 25-wide area give widths 10, 10 and 5. The loops run more passes than
	/// needed and skip those that start outside the area. yOffset shifts the source rows for the
	/// first row of tiles and drops by m_dy per row, clamped at 0.
	/// </summary>
	public void TileBltWithYOffset(IntPtr dstDC, int x, int y, int dx, int dy, int yOffset)
	{
	    if (m_dx == 0 || m_dy == 0)
			return;

		int ybottom = y + dy;
		int xright = x + dx;

		int thisDY = m_dy;
		int xstart = x;	// origin for x for each row


		for (int j =0;j<=dy/m_dy+1;j++)
		{
		    int thisY = y + m_dy;

			if (y < ybottom)
			{
				if (thisY > ybottom)
				{
					thisDY = ybottom - y;
				}

				int thisDX = m_dx;
				x = xstart;
				for (int i =0;i<=dx/m_dx+1;i++)
				{
					int thisX = x + m_dx;
					if (x < xright)
					{
					    if (thisX > xright)
						{
					        thisDX = xright - x;
						}

						BitBlt(dstDC, x, y, 0, yOffset, thisDX, thisDY);
					}
					x += m_dx;

				}
				y+= m_dy;
				yOffset -=m_dy;
				if (yOffset<0)
					yOffset=0;
			}
		}
	}

	/// <summary>
	/// Draws from srcDC into this bitmap's own DC. The call still goes through DoTheBlt, so this
	/// bitmap's sub-bitmap offset is added to srcx and srcy, and its mask is applied when one
	/// exists.
	/// </summary>
	public void BitBlt(int destx, int desty, IntPtr srcDC, int srcx, int srcy, int dx, int dy)
	{
		if (dx == -1)
			dx = m_dx;

		if (dy == -1)
			dy = m_dy;

        DoTheBlt(m_hMemDC, destx, desty, dx, dy, srcDC, srcx, srcy);
	}



/// <summary>
/// Uses the same copy-or-mask logic as DoTheBlt but scales the source rectangle to the destination
/// size. While loading is delayed, it fills the destination rectangle with the placeholder colour.
/// </summary>
public void StretchBlt(IntPtr dstDC, int destx, int desty, int srcx, int srcy, int dxdest, int dydest, int dxsrc, int dysrc)
{
    LoadOnTheFly();
    if (m_loaded)
    {
	if (m_mask == null || m_skipthetransparent || m_isOpaque)
	{
	    Win32.StretchBlt(dstDC,destx,desty,dxdest,dydest,m_hMemDC,m_positionInBigBitmap.X + srcx, m_positionInBigBitmap.Y + srcy,dxsrc,dysrc,Win32.ERop.SRCCOPY);
	    m_skipthetransparent = false;
	}
	else
	{
	    Win32.StretchBlt(dstDC,destx,desty,dxdest,dydest,m_mask.hMemDC,m_positionInBigBitmap.X + srcx, m_positionInBigBitmap.Y + srcy,dxsrc,dysrc,Win32.ERop.SRCAND);
	    Win32.StretchBlt(dstDC,destx,desty,dxdest,dydest,m_hMemDC,m_positionInBigBitmap.X + srcx, m_positionInBigBitmap.Y + srcy,dxsrc,dysrc,Win32.ERop.SRCPAINT);
	}
    }
    else
    {
	Fill(dstDC,m_usecolorinstead,destx,desty,dxdest,dydest);		// the placeholder goes where the bitmap would
    }
}

	/// <summary>
	/// One-shot: the next DoTheBlt or StretchBlt copies without the mask and then clears the flag.
	/// </summary>
	public void MakeNextBltSolid()
	{
		m_skipthetransparent = true;
	}


	/// <summary>
	/// On the mask path, SRCAND with the mask keeps the destination only where the colour was
	/// transparent, and SRCPAINT then ORs in the image, whose transparent pixels are black. The
	/// mask is read at the same offset as the image because sub-bitmaps share the master's mask.
	/// </summary>
	private void DoTheBlt(IntPtr hDCDest, int destx, int desty, int dx, int dy, IntPtr hDCSrc, int srcx, int srcy)
	{
	    LoadOnTheFly();
	    if (m_loaded)
	    {
		if (m_mask == null || m_skipthetransparent || m_isOpaque)
		{
		    Win32.BitBlt(hDCDest, destx, desty, dx, dy, hDCSrc, m_positionInBigBitmap.X + srcx, m_positionInBigBitmap.Y + srcy, Win32.ERop.SRCCOPY);
		    m_skipthetransparent = false;
		}
		else
		{
		    Win32.BitBlt(hDCDest, destx, desty, dx, dy, m_mask.hMemDC, m_positionInBigBitmap.X + srcx, m_positionInBigBitmap.Y + srcy, Win32.ERop.SRCAND);
		    Win32.BitBlt(hDCDest, destx, desty, dx, dy, hDCSrc, m_positionInBigBitmap.X + srcx, m_positionInBigBitmap.Y + srcy, Win32.ERop.SRCPAINT);
		}
	    }
	    else
	    {
		Fill(hDCDest,m_usecolorinstead,destx,desty,dx,dy);		// the placeholder goes where the bitmap would
	    }
	}
    }
}
