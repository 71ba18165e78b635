/*
 * Owns a GDI brush handle and deletes it with Win32.DeleteObject on Dispose or finalization.
 */
using System;

namespace WinCE
{
  public class BrushGdi
  {
    public static BrushGdi Empty = new BrushGdi(IntPtr.Zero);

    public BrushGdi(IntPtr hbrush)
    {
      m_hbrush = hbrush;
    }

    ~BrushGdi()
    {
      Release();
    }

    public void Dispose()
    {
      Release();
      GC.SuppressFinalize(this);
    }

    public static implicit operator BrushGdi(IntPtr hbrush)
    {
      return new BrushGdi(hbrush);
    }

    public static explicit operator IntPtr(BrushGdi brush)
    {
      return brush.m_hbrush;
    }

    private void Release()
    {
      // Zeroing the handle after the delete means Release deletes at most once. The shared Empty
      // instance, which holds a zero handle, is never deleted.
      if (m_hbrush != IntPtr.Zero)
      {
        Win32.DeleteObject(m_hbrush);
        m_hbrush = IntPtr.Zero;
      }
    }

    private System.IntPtr m_hbrush;
  }
}
