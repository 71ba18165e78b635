/*
 * Renders one contact row of a ringtone list: a play button and an up/down arrow pair on the left,
 * then the contact name with its ringtone file name to their right. Render limits the pressed flag
 * to the tapped row. DrawButtons then paints the three buttons at fixed offsets and sizes.
 * DrawInfo writes the two text lines after the space the buttons take up.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WinCE;
using static WinCE.Win32;
using JalbeVan;

namespace TellyPlugin
{
	public class RingtoneContactItemThemeElement : ThemeElement
	{
		private int m_nameHeight;
		private int m_toneHeight;
		private int m_buttonSpaceRequired;
		private ButtonThemeElement m_playButton;
		private ButtonThemeElement m_upButton;
		private ButtonThemeElement m_downButton;

		public RingtoneContactItemThemeElement(ThemeElementCreate tec):base(tec)
		{
			m_upButton = AddButton(tec.Theme.ButtonThemeElement((int)TellyRenderStyles.RingtoneUpButton));
			m_downButton = AddButton(tec.Theme.ButtonThemeElement((int)TellyRenderStyles.RingtoneDownButton));
			m_playButton = AddButton(tec.Theme.ButtonThemeElement((int)TellyRenderStyles.RingtonePlayButton));
			this.Height = 41;
			m_playButton.RenderX = 3;
			// With Height fixed at 41, Height / 2 is 20, so the play and up buttons start at y 6
			// and the down button at y 21. This stacks the two 13-pixel arrows beside the 28-pixel
			// play button.
			m_playButton.RenderY = Height / 2 - 14;
			m_upButton.RenderX = 34;
			m_upButton.RenderY = Height / 2 - 14;
			m_downButton.RenderX = 34;
			m_downButton.RenderY = Height / 2 + 1;
			// Text is pushed right by the up button width plus the play button width plus a
			// 9-pixel margin.
			m_buttonSpaceRequired = tec.Theme.ButtonThemeElement((int)TellyRenderStyles.RingtoneUpButton).Width+tec.Theme.ButtonThemeElement((int)TellyRenderStyles.RingtonePlayButton).Width+9;
		}
		public void DrawButtons(IntPtr hdc,Rectangle r,int PressedButtonTapType,bool pressed,bool selected)
		{
			int x=0,y=0;
			// A button shows pressed only when its tap type equals the tapped one and the row is
			// pressed. The x and y arguments are passed by reference starting at zero.
			m_playButton.RenderButton(hdc,ref x,ref y,r.X+m_playButton.RenderX,r.Y+m_playButton.RenderY,28,28,m_playButton.ButtonTapType==PressedButtonTapType && pressed,false);
			m_upButton.RenderButton(hdc,ref x,ref y,r.X+m_upButton.RenderX,r.Y+m_upButton.RenderY,13,13,m_upButton.ButtonTapType==PressedButtonTapType && pressed,false);
			m_downButton.RenderButton(hdc,ref x,ref y,r.X+m_downButton.RenderX,r.Y+m_downButton.RenderY,13,13,m_downButton.ButtonTapType==PressedButtonTapType && pressed,false);
		}

		private void DrawInfo(Gdi gdi,Contact c, Rectangle r)
		{
			r.X+=m_buttonSpaceRequired;
			r.Width-=m_buttonSpaceRequired;
			gdi.Font = CachedFonts.GetFont((int)TellyFonts.Ringtone_Name);
			gdi.TextColor = CachedColors.GetColor((int)TellyFonts.Ringtone_Name);
			gdi.ExtTextOut(r.X,r.Y,c.Name);
			gdi.Font = CachedFonts.GetFont((int)TellyFonts.Ringtone_Tone);
			gdi.TextColor = CachedColors.GetColor((int)TellyFonts.Ringtone_Tone);

			if(c.RingTone != null)
			{
				// Drops the last four characters and any folder path, so "\Windows\ring.wav"
				// becomes "ring". A contact with no ringtone shows "Default" instead, 21 pixels
				// below the name.
				string only = c.RingTone.Substring(0,c.RingTone.Length -4);
				string[] dirs = only.Split(new char[]{'\\',System.IO.Path.DirectorySeparatorChar});
				only = dirs[dirs.Length -1];
				gdi.ExtTextOut(r.X,r.Y+21,only);
			}
			else
				gdi.ExtTextOut(r.X,r.Y+21,"Default");
		}
		public override void Render(JalbeVan.IItem item, int index, int tapindex, IntPtr hDC, Rectangle r, bool selected,int tappedButton,bool pressed)
		{
			using(Gdi gdi = Gdi.FromHdc(hDC))
			{
				SelectFontsAndColors(gdi,selected);
				// Only the row that was tapped keeps the pressed state; every other row draws its
				// buttons unpressed.
				if(pressed)pressed = index==tapindex;
				DrawButtons(hDC,r,tappedButton,pressed,selected);
				DrawInfo(gdi,(Contact)item,r);
			}
		}
	}
}
