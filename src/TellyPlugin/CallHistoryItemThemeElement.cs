/*
 * Draws call-history list rows. Call entries show a trimmed name, the number below it and a
 * right-aligned time, while every other item type is drawn as a single category line. The
 * constructor fetches frame bitmaps, fonts and colors from the shared caches, with separate colors
 * for selected rows. DrawText first paints the frame and then dispatches on item type to DrawName
 * or DrawCategory. The frame is a bitmap chosen by WhichBitmap from item type and selection, or a
 * light yellow fill with a white border when none is cached. ItemHeight uses the same bitmap
 * choice and falls back to a height computed from two font heights.
 */
namespace TellyPlugin
{
    using System;
    using Microsoft.WindowsCE.Forms;
    using System.Drawing;
    using JalbeVan;
    using WinCE;
    using static WinCE.Win32;

    public class CallHistoryItemThemeElement : JalbeVan.ThemeElement
    {
        JalbeVan.Win32Bitmap m_bitmapContactItem;
        JalbeVan.Win32Bitmap m_bitmapListItem;
        JalbeVan.Win32Bitmap m_bitmapContactItemSelected;
        JalbeVan.Win32Bitmap m_bitmapListItemSelected;

        WinCE.PenGdi m_pen;
        int m_height;

        WinCE.FontGdi m_listFont;
        WinCE.FontGdi m_nameFont;
        WinCE.FontGdi m_phonenumberFont;
        WinCE.FontGdi m_phonenumberTypeFont;

        Color m_listColor;
        Color m_nameColor;
        Color m_phonenumberColor;
        Color m_phonenumberTypeColor;

        Color m_listColorSelected;
        Color m_nameColorSelected;
        Color m_phonenumberColorSelected;
        Color m_phonenumberTypeColorSelected;


        public CallHistoryItemThemeElement(JalbeVan.ThemeElementCreate tec) : base(tec)
        {
            // The entry and list frames are loaded from the same cache id, so both item kinds
            // share images while WhichBitmap keeps them in separate fields.
            m_bitmapListItem = JalbeVan.BitmapCache.GetBitmap((int)TellyBitmaps.ItemFrame);
            m_bitmapContactItem = JalbeVan.BitmapCache.GetBitmap((int)TellyBitmaps.ItemFrame);

            m_bitmapListItemSelected = JalbeVan.BitmapCache.GetBitmap((int)TellyBitmaps.ItemFrameSelected);
            m_bitmapContactItemSelected = JalbeVan.BitmapCache.GetBitmap((int)TellyBitmaps.ItemFrameSelected);

            m_nameFont = JalbeVan.CachedFonts.GetFont((int)TellyFonts.CallHistoryNameEntry);
            m_phonenumberFont = JalbeVan.CachedFonts.GetFont((int)TellyFonts.CallHistoryNunberEntry);
            m_phonenumberTypeFont = JalbeVan.CachedFonts.GetFont((int)TellyFonts.CallHistoryNumberTypeEntry);
            m_listFont = JalbeVan.CachedFonts.GetFont((int)TellyFonts.CallHistoryCategoryWhileInListBrowse);

            // Colors are looked up with the same TellyFonts ids as the fonts above, which pairs
            // each text role with one normal color and one selected color.
            m_nameColor = JalbeVan.CachedColors.GetColor((int)TellyFonts.CallHistoryNameEntry);
            m_phonenumberColor = JalbeVan.CachedColors.GetColor((int)TellyFonts.CallHistoryNunberEntry);
            m_phonenumberTypeColor = JalbeVan.CachedColors.GetColor((int)TellyFonts.CallHistoryNumberTypeEntry);
            m_listColor = JalbeVan.CachedColors.GetColor((int)TellyFonts.CallHistoryCategoryWhileInListBrowse);

            m_nameColorSelected = JalbeVan.CachedColors.GetColor((int)TellyFonts.CallHistoryNameEntrySelected);
            m_phonenumberColorSelected = JalbeVan.CachedColors.GetColor((int)TellyFonts.CallHistoryNunberEntrySelected);
            m_phonenumberTypeColorSelected = JalbeVan.CachedColors.GetColor((int)TellyFonts.CallHistoryNumberTypeEntrySelected);
            m_listColorSelected = JalbeVan.CachedColors.GetColor((int)TellyFonts.CallHistoryCategoryWhileInListBrowseSelected);

            // Fallback row height is the name line plus the number line plus 5 pixels; for
            // example, 16 + 14 + 5 = 35.
            m_height = JalbeVan.Win32Bitmap.FontHeight(this.m_nameFont, tec.hWnd) + JalbeVan.Win32Bitmap.FontHeight(this.m_phonenumberFont, tec.hWnd) + 5;
        }

        ~CallHistoryItemThemeElement()
        {
            if (m_pen != null)
                m_pen.Dispose();
        }

        public int ItemHeight(IItem item)
        {
            // Height always comes from the selected frame, whatever the row's current state, so a
            // row keeps the same height whether or not it is selected.
            JalbeVan.Win32Bitmap b = WhichBitmap(item, true);

            if (b != null)
            {
                return b.Height;
            }
            else
            {
                return m_height;
            }
        }

        private JalbeVan.Win32Bitmap WhichBitmap(IItem item, bool selected)
        {
            // Only CallHistoryEntry items get the entry frames; any other type, including
            // categories, gets the list frames.
            switch ((int)item.Type)
            {
                case (int)TellyTypes.CallHistoryEntry:
                    {
                        if (selected)
                        {
                            return m_bitmapContactItemSelected;
                        }
                        else
                        {
                            return m_bitmapContactItem;
                        }
                    }
                default:
                    {
                        if (selected)
                        {
                            return m_bitmapListItemSelected;
                        }
                        else
                        {
                            return m_bitmapListItem;
                        }
                    }
            }
        }

        public void DrawCategory(WinCE.Gdi gdi, int index, bool selected, JalbeVan.IItem item, Rectangle r)
        {
            // Category text is inset 5 pixels on the left and narrowed by 10, like the header row.
            RECT rd = new RECT(r.X + 5, r.Y, r.Width - 10, r.Height);
            gdi.Font = m_listFont;
            if (selected)
            {
                gdi.TextColor = m_listColorSelected;
            }
            else
            {
                gdi.TextColor = m_listColor;
            }
            gdi.DrawText(item.Name, rd, DT.TOP);
        }

        public void DrawName(WinCE.Gdi gdi, int index, bool selected, JalbeVan.IItem item, Rectangle r)
        {
            // Trimmed once, so the drawn text and the extent measured below match.
            var name = item.Name.Trim();

            // Entry text uses a 10-pixel left inset and a width 15 pixels narrower than the row.
            RECT rd = new RECT(r.X + 10, r.Y, r.Width - 15, r.Height);

            // Draw the contact name
            gdi.Font = m_nameFont;
            if (selected)
            {
                gdi.TextColor = m_nameColorSelected;
            }
            else
            {
                gdi.TextColor = m_nameColor;
            }
            gdi.DrawText(name, rd, DT.TOP);

            Size s = gdi.GetTextExtent(name);
            // The number line starts one name-line height lower, measured from the trimmed name in
            // the name font.
            rd.Y += s.Height;


            // Draw the phone number
            gdi.Font = m_phonenumberFont;
            if (selected)
            {
                gdi.TextColor = m_phonenumberColorSelected;
            }
            else
            {
                gdi.TextColor = m_phonenumberColor;
            }
            // The cast relies on DrawText routing only CallHistoryEntry items here.
            gdi.DrawText(((CallHistoryEntry)item).Number, rd, DT.TOP);

            // Draw the call time
            rd.Width = r.Width - 15;
            rd.X = r.X + 10;
            gdi.Font = m_phonenumberTypeFont;
            if (selected)
            {
                gdi.TextColor = m_phonenumberTypeColorSelected;
            }
            else
            {
                gdi.TextColor = m_phonenumberTypeColor;
            }

            var ce = (CallHistoryEntry)item;
            var t = ce.Time;
            // Time holds two variants separated by a NUL: the first is used when ShowTime is set
            // and the second otherwise. With no NUL, Split yields one element and reading times[1]
            // throws.
            var times = t.Split( '\0' );
            string time;

            if (ce.CallHistoryTimeMode.ShowTime)
                time = times[0];
            else
                time = times[1];
            
            // Drawn right-aligned on the same line as the number, because rd.Y was not advanced
            // again.
            gdi.DrawText(time, rd, DT.RIGHT);
        }

        public override void DrawText(WinCE.Gdi gdi, int index, bool selected, JalbeVan.IItem item, Rectangle r)
        {
            int extraX = 0;
            int leftOver = 0;

            JalbeVan.Win32Bitmap bitmap = WhichBitmap(item, selected);
            switch ((int)item.Type)
            {
                case (int)TellyTypes.CallHistoryEntry:
                    // Entry frames are shifted 5 pixels right. leftOver keeps that shift as the
                    // draw offset, while extraX may still grow.
                    extraX += 5;
                    break;
                default:
                    break;
            }

            leftOver = extraX;

            if (bitmap != null)
            {
                // A frame wider than the row adds its excess to extraX. An entry with a 250-pixel
                // frame in a 240-pixel row gets extraX = 5 + 10 = 15 and is drawn from r.X + 5.
                if (bitmap.Width > r.Width)
                {
                    extraX += (bitmap.Width - r.Width);
                }
                bitmap.BltWithVertSliceRemoved(gdi.hDC, r.X + leftOver, r.Y, extraX);
            }
            else
            {
                JalbeVan.Win32Bitmap.Fill(gdi.hDC, Color.LightYellow, r);
                // The pen is created on the first fallback draw, reused afterwards and disposed by
                // the finalizer.
                if (m_pen == null)
                    m_pen = gdi.CreatePen(Color.White, WinCE.Gdi.PenMode.Solid);
                gdi.Pen = m_pen;
                gdi.DrawRectangle(r);
            }

            switch ((int)item.Type)
            {
                case (int)TellyTypes.CallHistoryEntry:
                    DrawName(gdi, index, selected, item, r);
                    break;
                default:
                    DrawCategory(gdi, index, selected, item, r);
                    break;
            }
        }

        /// <summary>
        /// Does nothing, because DrawText paints the whole row background itself through the frame
        /// or the fill.
        /// </summary>
        public override void EraseBackground(WinCE.Gdi gdi, bool selected, Rectangle r)
        {
        }

        public override void Render(IItem item, int index, int tapindex, IntPtr hDC, Rectangle r, bool selected, int tappedButton, bool pressed)
        {
            // Forwards to RenderRawItem with every argument except tapindex.
            RenderRawItem(item, index, hDC, r, selected, tappedButton, pressed);
        }
    }
}
