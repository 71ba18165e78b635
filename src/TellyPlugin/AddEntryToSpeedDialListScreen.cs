/*
 * Lets the user pick a contact from the full contact list and add it to one speed dial list. The
 * host must assign CurrentSpeedDialList before the screen paints or OK is pressed, because
 * painting reads the list's name and OK adds to the list. Tapping an already selected contact
 * cycles which of its numbers is shown. OK adds the selected contact and Cancel adds nothing. Both
 * release the cached contact background bitmap and then raise SpeedDialScreenCloseEvent with the
 * pressed button. OnGettingVisibility caches that bitmap again when the screen is shown.
 */
using System;
using System.Drawing;
using WinCE;

using JalbeVan;

namespace TellyPlugin
{
	//=============================================================================
	public class AddEntryToSpeedDialListScreen : View
	{
        /// <summary>
        /// Raised after OK or Cancel and carries which of the two was pressed; the listener decides
        /// where to go next.
        /// </summary>
        public event SpeedDialScreenCloseEventDelegate SpeedDialScreenCloseEvent;

		private	SpeedDialLists m_lists;

		private	ListBrowse m_listBrowse;
		private	Rectangle m_rectListBrowse;

		private	Rectangle m_rectOKButton;
		private	Rectangle m_rectCancelButton;

		private	Button m_OKButton;
		private	Button m_CancelButton;

		private	SpeedDialList m_sdl;
		private Contacts m_contacts;

		/// <summary>
		/// Last item delivered by the list's selection change, exposed through CurrentContact.
		/// </summary>
		private	Contact m_currentContact;

		private	string m_help;

		/// <summary>
		/// Set by a selection change so the next tap only selects; that tap clears it again.
		/// </summary>
		private	bool m_ignoreNextTapEvent;

		public AddEntryToSpeedDialListScreen(ViewCreate vc, Contacts contacts) : base(vc)
		{
			m_contacts = contacts;
			m_help = vc.PelrorenPagesManager.DefaultLangaugePostLoadedString((int)TellyStrings.Pick_a_number_to_add_to);

			ViewCreate vc2 = vc.MakeCopy;
			vc2.Visible = true;
			vc2.RenderType = (int)RenderTypes.ScrollContactLarge;
			// Browses every contact rather than a filtered set, using the large contact scroll
			// rendering.
			m_listBrowse = new ListBrowse(contacts.Everything, vc2);
			m_listBrowse.ItemTapEvent += new ItemTapDelegate(m_listBrowse_ItemTapEvent);
			m_listBrowse.SelChangedEvent += new SelChangedDelegate(m_listBrowse_SelChangedEvent);
			AddChildView(m_listBrowse);

			ViewCreate vc3 = vc.MakeCopy;
			vc3.Visible = true;
			m_OKButton = new Button((int)TellyTapTypes.OKButton, (int)TellyRenderStyles.SpeedDialStandardOKButton, vc3);
			m_OKButton.ButtonClickEvent += new ButtonClickDelegate(m_OKButton_ButtonClickEvent);
			AddChildView(m_OKButton);
			m_CancelButton = new Button((int)TellyTapTypes.CancelButton, (int)TellyRenderStyles.SpeedDialStandardCancelButton, vc3);
			m_CancelButton.ButtonClickEvent += new ButtonClickDelegate(m_CancelButton_ButtonClickEvent);
			AddChildView(m_CancelButton);

			ConstructorComplete();
		}

		//-------------------------------------------------------------------------
        public	SpeedDialList CurrentSpeedDialList
		{
			get{return m_sdl;}
			set{ m_sdl = value;}
		}

		//-------------------------------------------------------------------------
		public override void RecalcSizes()
		{
			//listbrowse:
			m_rectListBrowse.X = 5;
			// Insets the list 5 px on each side, so a 240 px client gives a width of 230. The 50
			// px band above is where OnPaintClientArea draws the prompt, and the list ends at y
			// 240, just above the buttons.
			m_rectListBrowse.Width = ClientDX - (5*2);
			m_rectListBrowse.Y = 50;
			m_rectListBrowse.Height = 190;
			m_listBrowse.Size = m_rectListBrowse;

			//OKButton
			m_rectOKButton.X       = 16;
			m_rectOKButton.Width   = 96;
			m_rectOKButton.Y       = 245;
			m_rectOKButton.Height  = 36;
			m_OKButton.Size        = m_rectOKButton;

			//CancelButton
			m_rectCancelButton.X       = 128;
			m_rectCancelButton.Width   = 96;
			m_rectCancelButton.Y       = 245;
			m_rectCancelButton.Height  = 36;
			m_CancelButton.Size        = m_rectCancelButton;
		}
		
		//-------------------------------------------------------------------------
		void FireButtonCloseEvent(TellyTapTypes tt)
		{
			// Drops the background bitmap from the cache before closing, pairing with the Cache
			// call in OnGettingVisibility; if the bitmap is missing, this step is skipped.
			Win32Bitmap contactBackground = BitmapCache.GetBitmap((int)TellyBitmaps.ContactBackGround);
			if(contactBackground != null)
				contactBackground.UnCache();

            if (SpeedDialScreenCloseEvent != null)
            {
                SpeedDialScreenCloseEvent(new SpeedDialScreenCloseEventArgs(tt));
            }
		}
		
		//-------------------------------------------------------------------------
		public override void OnGettingVisibility()
		{
			Win32Bitmap contactBackground = BitmapCache.GetBitmap((int)TellyBitmaps.ContactBackGround);
			if(contactBackground != null)
				contactBackground.Cache();
		}


		//-------------------------------------------------------------------------
		void m_OKButton_ButtonClickEvent(int ID)
		{			
			// Looks up the contact from the list's current selection, not from m_currentContact.
			int selectedIndex = m_listBrowse.SelectedIndex;
			Contact contact = (Contact)m_listBrowse.Items[selectedIndex];
			
			// The entry is labelled with the first name, a space, then the last name.
			m_sdl.AddEntry(contact.FirstName + " " + contact.LastName, contact);
				
			FireButtonCloseEvent(TellyTapTypes.OKButton);
		}
		//-------------------------------------------------------------------------
		void m_CancelButton_ButtonClickEvent(int ID)
		{
			FireButtonCloseEvent(TellyTapTypes.CancelButton);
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
				WinCE.Win32.RECT rt = new WinCE.Win32.RECT(StartX, StartY, ClipRect.Width, 50);
				// The prompt is the help string followed by the list name in double quotes, word
				// wrapped and centred in the top band.
				gdi.DrawText(m_help + " \"" + m_sdl.Name + "\"", rt, WinCE.Win32.DT.WORDBREAK | WinCE.Win32.DT.CENTER );					
			}
		}
		//-------------------------------------------------------------------------
		void m_listBrowse_ItemTapEvent(TapArgs ta)
		{
			// A tap that follows a selection change is swallowed here. So the first tap on a new
			// contact only selects it, and a further tap on the same contact advances its number.
			if(m_ignoreNextTapEvent)
			{
				m_ignoreNextTapEvent = false;
				return;
			}
			
			//toggle to the next phone number:
			Contact contact = (Contact)(Object)ta.Item;//removes compiler warning
			// Cycles the contact's shown number, then refreshes so the list redraws it.
			contact.NextNumber();
			m_listBrowse.Refresh();
		}
		//-------------------------------------------------------------------------
		void m_listBrowse_SelChangedEvent(Item item)
		{
			m_ignoreNextTapEvent = true;
			m_currentContact = (Contact)(Object)item;//removes compiler warning
		}


		//-------------------------------------------------------------------------
		public	Contact CurrentContact
		{
			get{return m_currentContact;}
		}
	}
}
