/*
 * Shows a bitmap loaded from the resource folder as a view that consumes every gesture. A native
 * loader decodes the image against a DC of the manager window, the result is wrapped at the given
 * size, and painting blits it at the paint origin.
 */
using System;
using System.Runtime.InteropServices;
using WinCE;

namespace JalbeVan
{
    /// <summary>
    /// Summary description for SplashScreen.
    /// </summary>
    public class SplashScreen : View
    {
        Win32Bitmap m_splash;

        public SplashScreen(ViewCreate vc, string bitmap, int width, int height)
            : base(vc)
        {
            // The file name is resolved under res in the manager's directory.
            bitmap = vc.PelrorenPagesManager.FullDir(@"res\" + bitmap);
            IntPtr hdc = Win32.GetDC(vc.PelrorenPagesManager.hWnd);
            IntPtr hbitmap = LoadBitmapFromFilename(hdc, bitmap);
            Win32.ReleaseDC(vc.PelrorenPagesManager.hWnd, hdc);
            m_splash = new Win32Bitmap(hbitmap, vc.PelrorenPagesManager.hWnd, 0, 0, width, height);
            ConstructorComplete();
        }
        [DllImport("ImageLoader.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr LoadBitmapFromFilename(IntPtr hdc, String szFileName);
        public override void OnPaintClientArea(IntPtr hdc, System.Drawing.Rectangle ClipRect, int StartX, int StartY)
        {
            m_splash.BitBlt(hdc, StartX, StartY);
        }
        public override bool OnGestureEvent(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)
        {
            // Returning true marks every gesture as handled, so taps do nothing.
            return true;
        }
        public void Dispose()
        {
            m_splash.Dispose();
        }
    }
}
