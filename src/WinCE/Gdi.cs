/*
 * Thin wrappers over a Windows CE device context. Gdi sets up a DC for transparent text and
 * outline-only rectangles, remembers the objects it displaced, and puts them back in Dispose.
 * PenGdi owns one pen handle and deletes it. FontCache creates fonts from a face, point size and
 * style and keeps every handle for reuse. A typical sequence is FromHdc, then setting Font, Pen
 * and TextColor, drawing, and disposing the Gdi, which reselects the original pen, before
 * disposing any PenGdi that was selected into it.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace WinCE
{
	/// <summary>
	/// A device context with the font, text colour and pen the views draw with.
	/// </summary>
	public class Gdi : IDisposable
	{
		public enum PenMode : int
		{
			Solid = 0,
			Dash = 1,
			Null = 5,
		}

		[DllImport("coredll.dll")]
		static extern int SetTextColor(IntPtr hdc, int crColor);
		[DllImport("coredll.dll")]
		static extern int SetBkMode(IntPtr hdc, int mode);
		[DllImport("coredll.dll")]
		static extern IntPtr CreatePen(PenMode style, int width, int crColor);
		[DllImport("coredll.dll")]
		static extern IntPtr GetStockObject(int obj);
		[DllImport("coredll.dll")]
		static extern bool Rectangle(IntPtr hdc, int left, int top, int right, int bottom);
		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		static extern int DrawText(IntPtr hdc, string text, int count, ref Win32.RECT rect, Win32.DT format);
		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		static extern bool ExtTextOut(IntPtr hdc, int x, int y, uint options, IntPtr rect, string text, uint count, IntPtr dx);
		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		static extern bool GetTextExtentExPoint(IntPtr hdc, string text, int count, int maxExtent, out int fit, int[] dx, out Size size);

		const int TRANSPARENT = 1;
		const int NULL_BRUSH = 5;

		IntPtr m_hdc;
		IntPtr m_oldFont = IntPtr.Zero;
		IntPtr m_oldPen = IntPtr.Zero;
		IntPtr m_oldBrush;

		Gdi(IntPtr hdc)
		{
			m_hdc = hdc;
			// Transparent mode keeps text from painting a background box behind its glyphs.
			SetBkMode(hdc, TRANSPARENT);
			// The null brush makes Rectangle draw only an outline. The displaced brush is restored
			// in Dispose.
			m_oldBrush = Win32.SelectObject(hdc, GetStockObject(NULL_BRUSH));
		}

		public static Gdi FromHdc(IntPtr hdc)
		{
			return new Gdi(hdc);
		}

		public IntPtr hDC { get { return m_hdc; } }

		public FontGdi Font
		{
			set
			{
				IntPtr old = Win32.SelectObject(m_hdc, (IntPtr)value);
				// Only the first displaced font is kept, so Dispose restores the DC's original
				// font rather than one set between calls.
				if (m_oldFont == IntPtr.Zero) m_oldFont = old;
			}
		}

		public Color TextColor
		{
			set { SetTextColor(m_hdc, ColorTranslator.ToWin32(value)); }
		}

		public PenGdi Pen
		{
			set
			{
				IntPtr old = Win32.SelectObject(m_hdc, (IntPtr)value);
				// Same rule as Font: Dispose puts back the pen the DC had before the first
				// assignment.
				if (m_oldPen == IntPtr.Zero) m_oldPen = old;
			}
		}

		public PenGdi CreatePen(Color color, PenMode mode)
		{
			// Pens are always one pixel wide. The caller owns the returned PenGdi and disposes it.
			return new PenGdi(CreatePen(mode, 1, ColorTranslator.ToWin32(color)));
		}

		public void DrawRectangle(Rectangle r)
		{
			// Rectangle takes right and bottom edges, which System.Drawing.Rectangle gives as
			// X+Width and Y+Height.
			Rectangle(m_hdc, r.Left, r.Top, r.Right, r.Bottom);
		}

		public int DrawText(string text, Win32.RECT rect, Win32.DT format)
		{
			// Null text is drawn as an empty string. The return value is DrawText's text height.
			text = text ?? "";
			return DrawText(m_hdc, text, text.Length, ref rect, format);
		}

		public void ExtTextOut(int x, int y, string text)
		{
			text = text ?? "";
			ExtTextOut(m_hdc, x, y, 0, IntPtr.Zero, text, (uint)text.Length, IntPtr.Zero);
		}

		public Size GetTextExtent(string text)
		{
			int fit;
			Size size;
			text = text ?? "";
			// Only the size of the whole string is used; fit is discarded.
			GetTextExtentExPoint(m_hdc, text, text.Length, 0, out fit, null, out size);
			return size;
		}

		public Size GetTextExtent(string text, int maxWidth, out int[] partial, out int fit)
		{
			Size size;
			text = text ?? "";
			partial = new int[text.Length];
			// fit receives how many characters fit within maxWidth pixels, and partial[i] receives
			// the width of the first i+1 characters for the characters that fit.
			GetTextExtentExPoint(m_hdc, text, text.Length, maxWidth, out fit, partial, out size);
			return size;
		}

		public void Dispose()
		{
			if (m_oldFont != IntPtr.Zero) Win32.SelectObject(m_hdc, m_oldFont);
			if (m_oldPen != IntPtr.Zero) Win32.SelectObject(m_hdc, m_oldPen);
			Win32.SelectObject(m_hdc, m_oldBrush);
			// The saved font and pen are cleared so a second Dispose skips them; the brush is
			// reselected on every call.
			m_oldFont = m_oldPen = IntPtr.Zero;
		}
	}

	public class PenGdi : IDisposable
	{
		IntPtr m_hpen;

		public PenGdi(IntPtr hpen)
		{
			m_hpen = hpen;
		}

		public static explicit operator IntPtr(PenGdi pen)
		{
			return pen.m_hpen;
		}

		public void Dispose()
		{
			// Zeroing the handle makes a second Dispose do nothing.
			if (m_hpen != IntPtr.Zero) Win32.DeleteObject(m_hpen);
			m_hpen = IntPtr.Zero;
		}
	}

	/// <summary>
	/// Creates each font once and hands out the same handle after.
	/// </summary>
	public class FontCache
	{
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		class LOGFONT
		{
			public int lfHeight;
			public int lfWidth;
			public int lfEscapement;
			public int lfOrientation;
			public int lfWeight;
			public byte lfItalic;
			public byte lfUnderline;
			public byte lfStrikeOut;
			public byte lfCharSet;
			public byte lfOutPrecision;
			public byte lfClipPrecision;
			public byte lfQuality;
			public byte lfPitchAndFamily;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string lfFaceName;
		}

		[DllImport("coredll.dll")]
		static extern IntPtr CreateFontIndirect(LOGFONT lf);

		/// <summary>
		/// Keyed by face, size and style. Handles are never deleted here, so callers share them and
		/// must not delete one.
		/// </summary>
		static System.Collections.Hashtable m_fonts = new System.Collections.Hashtable();

		public static IntPtr CreateFont(string face, float size)
		{
			return CreateFont(face, size, FontStyle.Regular);
		}

		public static IntPtr CreateFont(string face, float size, FontStyle style)
		{
			// For example, Tahoma at 8 points, regular, gives the key "Tahoma|8|0".
			string key = face + "|" + size + "|" + (int)style;
			if (m_fonts.Contains(key))
				return (IntPtr)m_fonts[key];
			// A negative lfHeight asks for a character height in pixels: 8 points gives
			// -round(10.67) = -11.
			LOGFONT lf = new LOGFONT();
			// points to pixels at the Pocket PC's 96 dpi
			lf.lfHeight = -(int)Math.Round(size * 96 / 72);
			// 700 and 400 are the standard bold and normal weights.
			lf.lfWeight = (style & FontStyle.Bold) != 0 ? 700 : 400;
			lf.lfItalic = (byte)((style & FontStyle.Italic) != 0 ? 1 : 0);
			lf.lfUnderline = (byte)((style & FontStyle.Underline) != 0 ? 1 : 0);
			lf.lfStrikeOut = (byte)((style & FontStyle.Strikeout) != 0 ? 1 : 0);
			// The marshaller copies at most 31 characters plus a terminator into the 32-character
			// field.
			lf.lfFaceName = face;
			IntPtr hfont = CreateFontIndirect(lf);
			m_fonts[key] = hfont;
			return hfont;
		}
	}
}
