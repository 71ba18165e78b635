using System;
using System.Drawing;
using WinCE;

#if WindowsCE
using Microsoft.WindowsCE.Forms;
#endif

#if PocketPC
using Microsoft.WindowsCE.Forms;
#endif

namespace JalbeVan
{
	/// <summary>
	/// Summary description for Button.
	/// </summary>
	public class Button : View
	{
		private int m_buttonRenderType;
		private bool m_showDepressed;
		private int m_ID;
		private bool m_checked = false;
		private bool m_checkable = false;
		private bool m_showAsCheckbox = false;
		private bool m_resized = false;
		private bool m_grayed = false;

		public event ButtonClickDelegate ButtonClickEvent;
		public event ButtonClickReturnRenderTypeDelegate ButtonClickReturnRenderTypeEvent;

		public Button(int id, int ButtonRenderType, ViewCreate vc): base(vc)
		{
			m_ID = id;
			m_showDepressed = false;
			m_buttonRenderType = ButtonRenderType;
			ConstructorComplete();
			FigureSize();
		}

		public Button(int id, bool ischecked, int ButtonRenderType, ViewCreate vc): base(vc)
		{
			m_ID = id;
			m_showDepressed = false;
			m_buttonRenderType = ButtonRenderType;
			ConstructorComplete();
			m_showAsCheckbox = true;
			m_checkable = true;
			m_checked = ischecked;

			FigureSize();

		}

		//Get the ID of the thing we are clicking
		public int ID
		{
			get{ return m_ID;}
			set{ m_ID = value;}
		}

		//Gray ourselves out, and stop responding to button clicks
		public bool Grayed
		{
			get{ return m_grayed;}
			set{ m_grayed = value; Refresh();}
		}
			
		protected override void OnProgramResized()
		{
			ButtonThemeElement button = Theme.ButtonThemeElement(m_buttonRenderType);
				button.RenderX = X;
				button.RenderY = Y;
				button.Size = new Size(DX, DY);
		}

		private void FigureSize()
		{
			if(Theme.ButtonThemeElement(m_buttonRenderType).Width > 0 &&
				!m_showAsCheckbox) //added so tapping anywhere on a button causes recalc on button
			{
				DX = Theme.ButtonThemeElement(m_buttonRenderType).Width;
				DY = Theme.ButtonThemeElement(m_buttonRenderType).Height;
			}
			else if(m_showAsCheckbox)
			{
				int WDX, WDY;
				WDX = Theme.ButtonThemeElement(m_buttonRenderType).Width;
				WDY = Theme.ButtonThemeElement(m_buttonRenderType).Height;
				IntPtr hdc = Win32.GetDC(PelrorenPagesManager.hWnd);
				using(Gdi gdi = Gdi.FromHdc(hdc))
				{
					gdi.Font = Theme.ButtonThemeElement(m_buttonRenderType).Font;
					Size size = gdi.GetTextExtent(Theme.ButtonThemeElement(m_buttonRenderType).Text);
					WDX += 2+size.Width;
					WDY = Math.Max(WDY, size.Height);
				}
				Win32.ReleaseDC(PelrorenPagesManager.hWnd, hdc);
					
				DX = WDX;
				DY = WDY;
			}
			else
			{
				DX = Theme.ButtonThemeElement(m_buttonRenderType).Width;
				DY = Theme.ButtonThemeElement(m_buttonRenderType).Height;
			}
			X += Theme.ButtonThemeElement(m_buttonRenderType).RenderX;
			Y += Theme.ButtonThemeElement(m_buttonRenderType).RenderY;

		}

		public Button(int ButtonRenderType, ViewCreate vc): base(vc)
		{
			m_showDepressed = false;
			m_buttonRenderType = ButtonRenderType;
			ConstructorComplete();
			m_ID = Theme.ButtonThemeElement(m_buttonRenderType).ButtonTapType;
			FigureSize();
		
		}

		public override void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
		{
			if(m_buttonRenderType != 1)
			{
				try{
                    int xOffset = 0;

                    if(m_showAsCheckbox){
                         xOffset = -3;
                    }

					Theme.ButtonThemeElement(m_buttonRenderType).RenderButton(hdc,ref xOffset,ref xOffset, StartX,StartY,
						ClipRect.Width, ClipRect.Height, m_showDepressed || m_checked, m_grayed);
				}
				catch
				{
				}
			}else{
				
				Win32Bitmap.Fill(hdc, Color.White, StartX, StartY, ClientDX, ClientDY);
			}
		}

		public override void OnNewTheme()
		{
			//If the themes are loaded through the IL, we need to refresh the device resources
			//this is ugly because it's the device resources that are really loading from the IL.
			Theme.ButtonThemeElement(m_buttonRenderType).ThemeChanged();
		}

		public bool Checked
		{
			get{ return m_checked;}
			set{ m_checked = value;}
		}

		public bool Checkable
		{
			get{ return m_checkable;}
			set{ m_checkable = value;}
		}

		public bool ShowAsCheckBox
		{
			get{ return m_showAsCheckbox;}
			set{ m_showAsCheckbox = value; if(value == true) m_checkable = true;}
		}

		public override bool OnGestureEvent(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)
		{
			bool InvalidateMe = false;
			switch(type)
			{
				case(GestureTypes.MOUSEDOWN):
					if(m_grayed)
						return true;
					m_showDepressed = true;
					Refresh();
					return true;
				case(GestureTypes.MOUSEUP):
					if(m_grayed)
						return true;
	
					if(m_showDepressed == true)
					{
						if(m_showAsCheckbox)
						{
							m_checked = !m_checked;
						}
						else if(m_checkable == true)
							m_checked = true;
							
						
						if(!HasStyle(StyleType.NoSounds))
						{
							PelrorenPagesManager.TapSound();	//Beep beep!
						}
						if(ButtonClickEvent != null)
						{
							ButtonClickEvent(m_ID);
						}
						if(ButtonClickReturnRenderTypeEvent != null)
						{
							ButtonClickReturnRenderTypeEvent(m_buttonRenderType);
						}
					}
					m_showDepressed = false;
					if(m_showAsCheckbox)
						Parent.Refresh();
					else
						Refresh();

					return true;

				case(GestureTypes.MOUSEMOVE):
					if(m_grayed)
						return true;
					
					if(   x < 0
					|| x > DX
					|| y < 0
					|| y > DY)
					{
						
						if(m_showDepressed == true)
						{
							InvalidateMe = true;
						}
						m_showDepressed = false;
					}
					else
					{
						if(m_showDepressed == false)
						{
							InvalidateMe = true;
						}
						m_showDepressed = true;
					}
					if(InvalidateMe)
					{
						Refresh();
					}
					return true;
			}
			return false;
		}
	}
}
