/*
 * Shows all contacts in a themed list browser and turns the list's events into calls and spoken
 * hints. A tap or Enter on a contact moves it to its next number and speaks that number's type.
 * Press-and-hold or F3 raises MakeACallEvent. Selecting a contact starts a countdown on the shared
 * 10-tick heartbeat, and the name is spelled aloud when it ends. Scrolling speaks a new first
 * letter, and hints from the list itself cancel the countdown and are passed on.
 */
using System;
using System.Collections;
using JalbeVan;
using System.Windows.Forms;
using System.Drawing;
using View = JalbeVan.View;

namespace TellyPlugin
{
	public class ContactBrowser : View
	{
		Rectangle			m_rectTB;
		ListBrowse			m_browser;
		Contacts			m_contacts;
		bool				m_alphaBarLeft;
		bool				m_alphaBarRight;
		/// <summary>
		/// Heartbeat ticks left before the selected name is spoken; 0 means no countdown is
		/// running.
		/// </summary>
		int					m_sayNameTimer;
		/// <summary>
		/// Set on every selection change. The next tap only clears it, so the first tap after a
		/// selection change does not move the contact to another number.
		/// </summary>
		bool				m_ignoreNextTapEvent	= false;
		SettingsPageHandler m_settings;
		ArrayList			m_hintString;
		Contact				m_currentContact;
		
		public event SayHintDelegate SayHintEvent;
		public event MakeACallDelegate MakeACallEvent;
		

		public ContactBrowser(ViewCreate vc, SettingsPageHandler sph, Contacts c) : base(vc)
		{
			m_hintString	= new ArrayList();
			m_contacts		= c;
			m_settings		= sph;
			m_sayNameTimer	= 0;

			ViewCreate vc2	= vc.MakeCopy;
			vc2.Visible		= true;
			vc2.RenderType	= (int)ITheme.ThemeIndex.ThemeIndexPageBrowserBtn;
			vc2.Style		|= (StyleType.ItemDividerLines | StyleType.AutoHighlightSelectedItem);
			
			if (sph.AlphabarOnLeft)		vc2.Style |= StyleType.AlphaBarLeft;
			if (sph.AlphabarOnRight)	vc2.Style |= StyleType.AlphaBarRight;
			
			m_alphaBarLeft = sph.AlphabarOnLeft;
			m_alphaBarRight = sph.AlphabarOnRight;
	
			m_browser = new ListBrowse(m_contacts.Everything,vc2);
			m_browser.ItemPressAndHoldEvent	+= new ItemPressAndHoldDelegate(m_browser_ItemPressAndHoldEvent);
			m_browser.SelChangedEvent		+= new SelChangedDelegate(m_browser_SelChangedEvent);
			m_browser.SelChangedViaScrollEvent += new SelChangedViaScrollDelegate(m_browser_SelChangedViaScrollEvent);
			m_browser.ItemTapEvent			+= new ItemTapDelegate(m_browser_ItemTapEvent);
			m_browser.SayHintEvent			+= new SayHintDelegate(m_browser_SayHintEvent);
			m_browser.EnterKeyPressedEvent	+= new EnterKeyPressedDelegate(m_browser_EnterKeyPressedEvent);
			m_browser.TextWhenEmpty			= PelrorenPagesManager.DefaultLangaugePostLoadedString((int)TellyStrings.NoContacts);
			
			// This heartbeat drives the name countdown in Heartbeat10_Tick.
			PelrorenPagesManager.Heartbeat10.Tick +=new EventHandler(Heartbeat10_Tick);
			AddChildView(m_browser);
			ConstructorComplete();

		}

		public bool AlphaBarOnLeft
		{
			get
			{
				return m_alphaBarLeft;
			}
			set
			{
				m_alphaBarLeft = value;
				m_browser.SetStyle(StyleType.AlphaBarLeft, value);
			}
		}
		
		public bool AlphaBarOnRight 
		{
			get
			{
				return m_alphaBarRight;
			}
			set
			{
				m_alphaBarRight = value;
				m_browser.SetStyle(StyleType.AlphaBarRight, value);
			}
		}

		public override void OnLosingVisibility()
		{
			// Cancels any pending name announcement and releases the cached background bitmap
			// while the view is hidden.
			m_sayNameTimer = 0;
			Win32Bitmap bm = BitmapCache.GetBitmap((int)TellyBitmaps.ContactBackGround);
			if(bm != null)
				bm.UnCache();
		}

		public override void OnGettingVisibility()
		{
			m_sayNameTimer = 0;
			PelrorenPagesManager.SetFocus(this);
			Win32Bitmap bm = BitmapCache.GetBitmap((int)TellyBitmaps.ContactBackGround);
			if(bm != null)
				bm.Cache();
		}


		public override void RecalcSizes()
		{
			m_rectTB.X		= 0;
			m_rectTB.Width	= DX;
			m_rectTB.Y		= 0;
			m_rectTB.Height = DY;
			m_browser.Size	= m_rectTB;
		}

		public void UnderlyingDataChanged()
		{
			Refresh();
		}


		public override bool OnGestureEvent(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)
		{
			// The list gets each gesture first, and only gestures it leaves unhandled reach the
			// keys below. Every key-down is consumed, even when no case matches.
			if(m_browser.OnGestureEvent(type, x, y, Param1, Param2, MouseAbsX, MouseAbsY))
				return true;

			switch(type)
			{
				case GestureTypes.KEYDOWN:
					switch(Param1)
					{
						// Key code 37 steps the alphabar back, 39 steps it forward, and 38 is
						// swallowed with no action.
						case 37:
							m_browser.AlphabarPrev();
							return true;
						case 39:
							m_browser.AlphabarNext();
							return true;
						case 38:
							return true;
						case (int)WinCE.Win32.VK.F3:
							// An exception while reading or calling the selection is ignored, and
							// the key still counts as handled.
							try
							{
								Item item	= (Item)m_browser.Items[m_browser.SelectedIndex];
								CallTheSelectedContact(item);
							}
							catch{}
							return true;
						default:
							break;
					}
					return true;
			}
			return base.OnGestureEvent(type, x, y, Param1, Param2, MouseAbsX, MouseAbsY);
		}


		private void m_browser_ItemPressAndHoldEvent(PushAndHoldArgs paha)
		{
			CallTheSelectedContact(paha.Item);
		}

		private void CallTheSelectedContact(Item item)
		{
			string number	= null;
			string name		= null;

			// Uses the decorated form of the number the contact currently has selected. When there
			// is no number nothing is raised, and a missing name becomes an empty string.
			number			= ((Contact)item).Number(((Contact)item).SelectedNumber,NumberFormats.Decorated);
			name			= ((Contact)item).Name;	
			if(number != null)
			{
				if(name == null)
					name = "";

				if(MakeACallEvent != null)
					MakeACallEvent(new MakeACallArgs(name, number));
			}
		}

		private void m_browser_ItemTapEvent(TapArgs ta)
		{
			if(m_ignoreNextTapEvent == true)
			{
				m_ignoreNextTapEvent = false;
				return;
			}
			Contact c = (Contact)ta.Item;
			c.NextNumber();

			m_browser.Refresh();
			SayPhoneType();
		}

		private void m_browser_EnterKeyPressedEvent(Item item)
		{
			Contact c = (Contact)item;
			c.NextNumber();

			m_browser.Refresh();
			SayPhoneType();
		}

		private void SayPhoneType()
		{
			// Runs only when the ReadNames setting is on. It queues silent.wav and then a sound
			// for the selected number's type; types not listed here get only the silent wave.
			if(m_settings.ReadNames == false)
				return;

			PelrorenPagesManager.AddWave("silent.wav");
			Contact c = (Contact)(m_browser.Items[m_browser.SelectedIndex]);

			switch(c.CurrentNumberType)
			{
				case NumberType.CarPhone:
				case NumberType.CellPhone:
				case NumberType.RadioPhone:
					PelrorenPagesManager.AddDefaultLanguageWave("cel.wav");
					break;
				case NumberType.HomePhone:
				case NumberType.HomePhone2:
					PelrorenPagesManager.AddDefaultLanguageWave("home.wav");
					break;
				case NumberType.WorkPhone:
				case NumberType.WorkPhone2:
					PelrorenPagesManager.AddDefaultLanguageWave("business.wav");
					break;
			}
		}

		private void m_browser_SelChangedEvent(Item item)
		{
			m_ignoreNextTapEvent	= true;
			m_currentContact		= (Contact)item;
			// Restarts the countdown at 15 heartbeat ticks, so the name is spoken only after the
			// selection has stayed put that long.
			m_sayNameTimer			= 15;
		}

		private void m_browser_SelChangedViaScrollEvent(Item item)
		{
			if(m_currentContact != null && !String.IsNullOrEmpty(item.Name))		// a contact may have no name
			{
				// Compares first letters without regard to case. A current contact with no name
				// compares as empty, so any named item differs. Example: current Anna and item bob
				// give A against B, so b is spoken.
				string current = String.IsNullOrEmpty(m_currentContact.Name) ? "" : m_currentContact.Name.Substring(0,1);
				if(current.ToUpper() != item.Name.Substring(0,1).ToUpper())
					SayName(item.Name.Substring(0,1));
			}
		}
		
		void Heartbeat10_Tick(object sender, EventArgs e)
		{
			// Counts down only while a countdown is running; when it reaches 0, the current
			// contact's full name is spelled out once.
			if(m_sayNameTimer != 0)
			{
				m_sayNameTimer--;
				if(m_sayNameTimer == 0)
					SayName(m_currentContact.Name);
			}
		}

		private void SayName(string name)
		{
			if(SayHintEvent != null && name != null)
			{
				m_hintString.Clear();
				// Each character is uppercased and mapped through FindSymbol into the reused
				// buffer, and the hint is followed by the number's type sound.
				for(int i = 0; i < name.Length; i++)
					m_hintString.Add(m_contacts.FindSymbol((name.Substring(i,1)).ToUpper()));

				SayHintEvent(new SayHintArgs(m_hintString,m_hintString.Count,false,SayHintTypes.Other));
				SayPhoneType();
			}
		}

		private void m_browser_SayHintEvent(SayHintArgs sha)
		{
			// A hint from the list itself cancels any pending name announcement before it is
			// forwarded.
			m_sayNameTimer = 0;
			if(SayHintEvent != null)
				SayHintEvent(sha);
		}

	}
}
