/*
 * Draws the header row of the call-history list. It paints a cached header frame bitmap, or a
 * light gray box with a white border when that bitmap is missing, then draws the item name and a
 * back-button image at the right. The constructor loads both bitmaps and a font-based fallback
 * height. ItemHeight and DrawText choose between bitmap and fallback in the same way.
 */
namespace TellyPlugin
{
    using System;
    using Microsoft.WindowsCE.Forms;
    using System.Drawing;
    using JalbeVan;
    using WinCE;
    using static WinCE.Win32;

    public class CallHistoryHeaderThemeElement : JalbeVan.ThemeElement
    {
        JalbeVan.Win32Bitmap m_bitmapCategoryHeader;
        JalbeVan.Win32Bitmap m_backButton;

        WinCE.PenGdi m_pen;
        /// <summary>
        /// Normal-font line height, used as the row height only when no header bitmap exists.
        /// </summary>
        int m_height;

        public CallHistoryHeaderThemeElement(JalbeVan.ThemeElementCreate tec) : base(tec)
        {
            m_bitmapCategoryHeader = JalbeVan.BitmapCache.GetBitmap((int)TellyBitmaps.HeaderFrame);
            m_backButton = JalbeVan.BitmapCache.GetBitmap((int)PelrorenSubBitmaps.BackButton);

            m_height = JalbeVan.Win32Bitmap.FontHeight(this.FontNormal, tec.hWnd);
        }

        ~CallHistoryHeaderThemeElement()
        {
            if (m_pen != null)
                m_pen.Dispose();
        }

        public int ItemHeight(IItem item)
        {
            if (m_bitmapCategoryHeader != null)
            {
                return m_bitmapCategoryHeader.Height;
            }
            else
            {
                return m_height;
            }
        }

        public override void DrawText(WinCE.Gdi gdi, int index, bool selected, JalbeVan.IItem item, Rectangle r)
        {
            if (m_bitmapCategoryHeader != null)
            {
                m_bitmapCategoryHeader.BitBlt(gdi.hDC, r.X, r.Y);
            }
            else
            {
                JalbeVan.Win32Bitmap.Fill(gdi.hDC, Color.LightGray, r);
                // The pen is created on the first fallback draw and then reused; the finalizer
                // disposes it.
                if (m_pen == null)
                    m_pen = gdi.CreatePen(Color.White, WinCE.Gdi.PenMode.Solid);
                gdi.Pen = m_pen;
                gdi.DrawRectangle(r);
            }

            RECT rd = new RECT(r.X + 5, r.Y, r.Width - 10, r.Height);
            gdi.Font = this.FontNormal;
            gdi.TextColor = this.ForeNormal;
            gdi.DrawText(item.Name, rd, DT.TOP);

            if (m_backButton != null)
            {
                // Placed 8 pixels in from the right edge and 8 pixels down. With r.X at 0, a width
                // of 240 and a 32-pixel button, x is 200.
                m_backButton.BitBlt(gdi.hDC, r.X + r.Width - m_backButton.Width - 8, r.Y + 8);
            }
        }

        public override void EraseBackground(WinCE.Gdi gdi, bool selected, Rectangle r)
        {
            // Only a selected row is filled; an unselected one keeps whatever is underneath.
            if (selected)
            {
                JalbeVan.Win32Bitmap.Fill(gdi.hDC, this.BackSelected, r.X, r.Y, r.Width, r.Height);
            }
        }

        public override void Render(IItem item, int index, int tapindex, IntPtr hDC, Rectangle r, bool selected, int tappedButton, bool pressed)
        {
            // Forwards to RenderRawItem with every argument except tapindex.
            RenderRawItem(item, index, hDC, r, selected, tappedButton, pressed);
        }
    }

}
