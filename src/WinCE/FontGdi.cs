/*
 * A value wrapper for a GDI font handle that compares and hashes by the handle alone.
 */
using System;

namespace WinCE
{
	public struct FontGdi
	{
		private IntPtr m_hfont;
		public FontGdi(IntPtr hfont)
		{
			m_hfont = hfont;
		}
		/// <summary>
		/// An instance member, reached through any FontGdi value, that returns a wrapper of the
		/// zero handle, for which IsEmpty is true.
		/// </summary>
		public FontGdi Empty
		{
			get
			{
				return (FontGdi)IntPtr.Zero;
			}
		}
		public bool IsEmpty
		{
			get
			{
				return m_hfont == IntPtr.Zero;
			}
		}
		/// <summary>
		/// Also counts as equal to a boxed IntPtr holding the same handle.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is FontGdi)
				return m_hfont == ((FontGdi)obj).m_hfont;
			return obj is IntPtr && (IntPtr)this == (IntPtr)obj;
		}
		public override int GetHashCode()
		{
			return m_hfont.GetHashCode();
		}
		public static bool operator !=(FontGdi a, FontGdi b)
		{
			return a.m_hfont != b.m_hfont;
		}
		public static bool operator ==(FontGdi a, FontGdi b)
		{
			return a.m_hfont == b.m_hfont;
		}
		public static explicit operator IntPtr(FontGdi font)
		{
			return font.m_hfont;
		}
		public static implicit operator FontGdi(IntPtr hfont)
		{
			return new FontGdi(hfont);
		}
	}
}
