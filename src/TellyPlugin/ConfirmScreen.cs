/*
 * Shows a question with OK and Cancel buttons and records which one was pressed. The host sets
 * Question before showing the screen. A button press first stores the result in Answer and then
 * raises SpeedDialScreenCloseEvent with that button, so a listener can read Answer inside its
 * handler.
 */
using System;
using System.Drawing;
using WinCE;

using JalbeVan;

namespace TellyPlugin
{
	//=============================================================================
	public class ConfirmScreen : View
	{
		private	Rectangle m_rectCancelButton;
		private	Rectangle m_rectOKButton;

		private	Button m_OKButton;
		private	Button m_CancelButton;

		private	string m_question;
        /// <summary>
        /// False until OK is pressed; each later press overwrites it.
        /// </summary>
        private	bool m_answer;

        /// <summary>
        /// Raised on either button press with the pressed button.
        /// </summary>
        public event SpeedDialScreenCloseEventDelegate SpeedDialScreenCloseEvent;

		//-------------------------------------------------------------------------
        public	ConfirmScreen(ViewCreate vc)
            : base(vc)
        {
            ViewCreate vc_copy = vc.MakeCopy;
			vc_copy.Visible = true;			
			
			// The tap type value serves as both the button id and its render style.
			m_CancelButton             = new Button((int)TellyTapTypes.CancelButton, (int)TellyTapTypes.CancelButton, vc_copy);
			AddChildView(m_CancelButton);
			
			m_OKButton                 = new Button((int)TellyTapTypes.OKButton, (int)TellyTapTypes.OKButton, vc_copy);
			AddChildView(m_OKButton);	
			
			//hook up events:
			m_CancelButton.ButtonClickEvent += new ButtonClickDelegate(m_CancelButton_ButtonClickEvent);
			m_OKButton.ButtonClickEvent += new ButtonClickDelegate(m_OKButton_ButtonClickEvent);
				                
		    ConstructorComplete();
		}
		
		public string Question
		{
			set{m_question = value;}
		}
		
		public bool Answer
		{
			get{return m_answer;}
		}
		
		//-------------------------------------------------------------------------
		public override void RecalcSizes()
		{
            //OKButton
            m_rectOKButton.X       = 16;
			m_rectOKButton.Width   = 96;
            
            m_rectOKButton.Y       = 245;
            m_rectOKButton.Height  = 36;
			m_OKButton.Size        = m_rectOKButton;

            //CancelButton
            m_rectCancelButton.X = 128;
			m_rectCancelButton.Width   = 96;
            
            m_rectCancelButton.Y       = 245;
            m_rectCancelButton.Height  = 36;
			m_CancelButton.Size        = m_rectCancelButton;
		}
		
		//-------------------------------------------------------------------------
		void FireButtonCloseEvent(TellyTapTypes tt)
		{			
			// With no listener attached, a press only updates Answer.
			if(SpeedDialScreenCloseEvent != null)
				SpeedDialScreenCloseEvent(new SpeedDialScreenCloseEventArgs(tt));
		}

		//-------------------------------------------------------------------------
		void m_CancelButton_ButtonClickEvent(int ID)
		{
			// The answer is stored before the event fires so handlers see the current choice.
			m_answer = false;
			FireButtonCloseEvent(TellyTapTypes.CancelButton);
		}
		//-------------------------------------------------------------------------
		void m_OKButton_ButtonClickEvent(int ID)
		{			
			m_answer = true;
			FireButtonCloseEvent(TellyTapTypes.OKButton);
		}
		//=============================================================================
		public override void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY) 
		{
			//draw basic background
			Win32Bitmap bckgnd = Theme.ThemeElement((int)RenderTypes.Default).Background;
			bckgnd.TileBlt(hdc, StartX, StartY, ClipRect.Width, ClipRect.Height);

			using(Gdi gdi = Gdi.FromHdc(hdc))
			{
				gdi.Font =  CachedFonts.GetFont((int)TellyFonts.SettingsInstructionsFont);
				gdi.TextColor = CachedColors.GetColor((int)TellyFonts.SettingsInstructionsFont);
				// The question is drawn 75 px below the top of the client area, word wrapped and
				// centred.
				WinCE.Win32.RECT rt = new WinCE.Win32.RECT(StartX, StartY + 75, ClipRect.Width, 75);
				gdi.DrawText(m_question, rt, WinCE.Win32.DT.WORDBREAK | WinCE.Win32.DT.CENTER );					
			}
		}
	}
}
