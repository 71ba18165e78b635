/*
 * Draws a keypad button label made of a digit with an optional line of letters beneath it, adding
 * a second font to ButtonThemeElement. The constructor measures both fonts once against the
 * window, so DrawLabel can centre the two-line block on each paint without measuring again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WinCE;
using static WinCE.Win32;
using JalbeVan;

namespace TellyPlugin
{
	public class KeypadButtonThemeElement : ButtonThemeElement
	{
		FontGdi m_fontLetters;
		int m_totalHeight;
		int m_digitHeight;
		public KeypadButtonThemeElement(Language langauge,int normalid,int pressedid ,int textid ,int RenderType ,int TapType ,int x ,int y ,int dx ,int dy,FontGdi fontDigit,Color color,FontGdi fontLetters,IntPtr hwnd)
			:base( langauge,normalid ,pressedid ,textid ,RenderType ,TapType ,x ,y ,dx ,dy,fontDigit,color)
		{
			m_fontLetters = fontLetters;
			// The digit line counts as four fifths of its font height, which pulls the letters up
			// under it: a 20-pixel digit font gives 16.
			m_digitHeight = Win32Bitmap.FontHeight(fontDigit,hwnd)*4/5;
			m_totalHeight = m_digitHeight + Win32Bitmap.FontHeight(fontLetters,hwnd);
		}

		protected override void DrawLabel(IntPtr hDC, int x, int y, int dx, int dy, bool center, bool pressed)
		{
			string all = Text;
			// Label text has the form "digit,letters". For example, "2,ABC" gives digit "2" and
			// letters "ABC". Text without a comma draws only the digit, centred both ways.
			string[] split = all.Split(new char[]{','});
			if(split.Length < 1)return;
			string digit = split[0];
			string letters;
			
			
			if(split.Length >1) letters = split[1];
			else letters = null;

			// A pressed button shifts its label 2 pixels right and down.
			if(pressed)
			{
				x += 2;
				y += 2;
			}
			using(Gdi gdi = Gdi.FromHdc(hDC))
			{
				gdi.Font = Font;
				gdi.TextColor = Color;
				if(letters== null)
				{
					RECT r = new RECT(x,y,dx,dy);
					gdi.DrawText(digit,r,Win32.DT.VCENTER|Win32.DT.CENTER);
				}
				else
				{
					int ycentre = y+ dy/2;
					// This is the top of the two-line block. With y 0, dy 40 and a total height of
					// 30, the centre is 20 and the block starts at 5.
					int ytotal = ycentre - m_totalHeight/2;
					RECT r = new RECT(x,ytotal,dx,m_totalHeight);
					gdi.DrawText(digit,r,Win32.DT.CENTER);

					r = new RECT(x,ytotal+m_digitHeight,dx,m_totalHeight);
					gdi.Font = m_fontLetters;
					gdi.DrawText(letters,r,Win32.DT.CENTER);
				}


			}
		}

	}
}
