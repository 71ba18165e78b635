/*
 * Builds a phone keypad from a run of themed buttons laid out three per row. Each press is
 * reported as a KeyPadArgs digit taken from the first character of the pressed button's theme
 * text. Callers can cut the keypad down to its first row.
 */
using System.Collections;
using JalbeVan;
using System.Drawing;

namespace TellyPlugin
{
	public class KeyPadArgs
	{
		public char Digit;

		public KeyPadArgs(char digit) { Digit = digit; }
	}

	public class KeyPad : View
	{
		PhoneCalls		m_phoneCalls;
		ArrayList		m_buttons;

		public event KeyPadEventDelegate KeyPadEvent;


		public KeyPad(ViewCreate vc, PhoneCalls pc) : base(vc)
		{

			ViewCreate vc2	= vc.MakeCopy;
			vc2.Visible		= true;
			vc2.Style		|= StyleType.NoSounds;

			m_phoneCalls = pc;
			
			m_buttons = new ArrayList();


			
			// One button per render style from KeyPad_1 through KeyPad_Pound, added in order, so a
			// button's index in the list gives its place in the grid.
			for(int i = (int)TellyRenderStyles.KeyPad_1; i <= (int)TellyRenderStyles.KeyPad_Pound; i++)
			{
				Button b = new Button(i, vc2);			// 10022 to 10033, in order on ztelly.bmp, is 1,2,3,4,5,6,7,8,9,*,0,#
				m_buttons.Add(b);
				AddChildView(b);
				b.ButtonClickReturnRenderTypeEvent += new ButtonClickReturnRenderTypeDelegate(button_ButtonClickReturnRenderTypeEvent);
			}

			ConstructorComplete();
		}

		public bool ShowFirstThreeButtonsOnly
		{
			set
			{
				// Removes buttons from the end back to index 3, leaving the first three. Nothing
				// here adds the removed buttons back.
				for(int i = m_buttons.Count - 1; i >= 3; i--)
				{
					RemoveChildView((Button)m_buttons[i]);
					m_buttons.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Sized for a full 3-by-4 grid even when fewer buttons remain.
		/// </summary>
		public int DefaultWidth
		{
			get
			{
				ButtonThemeElement bte = Theme.ButtonThemeElement((int)ITheme.ThemeIndex.ThemeIndexKeyPadButton1);
				return (bte.Width + SizeCache.GetSize((int)TellySizesAndPositions.KeyPadSpacing).Width) * 3;
			}
		}

		public int DefaultHeight
		{
			get
			{
				ButtonThemeElement bte = Theme.ButtonThemeElement((int)ITheme.ThemeIndex.ThemeIndexKeyPadButton1);
				return (bte.Height + SizeCache.GetSize((int)TellySizesAndPositions.KeyPadSpacing).Height) * 4;
			}
		}

		public override void RecalcSizes()
		{
			ButtonThemeElement bte	= Theme.ButtonThemeElement((int)ITheme.ThemeIndex.ThemeIndexKeyPadButton1);
			int xdist				= bte.Width + SizeCache.GetSize((int)TellySizesAndPositions.KeyPadSpacing).Width;
			int ydist				= bte.Height + SizeCache.GetSize((int)TellySizesAndPositions.KeyPadSpacing).Height;
			// Index i goes to column i%3 and row i/3. Example: i = 4 lands at column 1, row 1, at
			// (xdist, ydist).
			for(int i = 0; i < m_buttons.Count; i++)
				((Button)m_buttons[i]).Size = new Rectangle(xdist * (i%3), ydist * (i/3), bte.Width, bte.Height);
		}


		private void button_ButtonClickReturnRenderTypeEvent(int RenderType)
		{
			ButtonThemeElement bte = Theme.ButtonThemeElement(RenderType);

			
			if(KeyPadEvent != null)
				KeyPadEvent(new KeyPadArgs(bte.Text[0]));
		}


	}
}
