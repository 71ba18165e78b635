/*
 * Settings page for the contact browser, with six checkbox buttons and an exit button. The buttons
 * are created the first time the view gains visibility. Until then, the properties store values in
 * backing bools, which BuildButtons then copies into the buttons. Each checkbox click raises
 * SettingsChangedEvent with its tap ID. The exit button releases the cached background and asks
 * for the main settings screen. RecalcSizes stacks the checkboxes vertically at a fixed stride.
 */
using System;
using System.Drawing;
using JalbeVan;
using System.Collections;

namespace TellyPlugin
{
	public class ContactBrowserConfigScreen : View
	{
		public event GoToSettingsScreenDelegate GoToSettingsScreenEvent;
		public event SettingsChangedDelegate SettingsChangedEvent;
		private Rectangle m_rectTB;

		private Button m_exitButton;												//hideit
		private Button m_alphabarLeft;												//10063-10080
		private Button m_alphabarRight;												//10064-10081
		private Button m_readNames;													//10065-10082
		private Button m_readHints;													//10066-10083
		private Button m_horizontalScroll;											//10067-10084
		private Button m_XYNav;														//10068-10085
		/// <summary>
		/// Backing values used by the properties only while the matching button does not exist yet.
		/// </summary>
		private bool m_alphabarLeftBool;
		private bool m_alphabarRightBool;
		private bool m_readNamesBool;
		private bool m_readHintsBool;
		private bool m_horizontalScrollBool;
		private bool m_XYNavBool;

		private bool m_needToInit = true;
		/// <summary>
		/// All six checkbox buttons in creation order; this order sets their vertical stacking in
		/// RecalcSizes.
		/// </summary>
		private ArrayList m_checkboxes;
		private ViewCreate m_cachedViewCreate;

		public ContactBrowserConfigScreen(ViewCreate vc) : base(vc)
		{
			m_cachedViewCreate = vc.MakeCopy;
			ConstructorComplete();
		}

		/// <summary>
		/// Builds the buttons on first visibility rather than in the constructor; later calls
		/// return at once.
		/// </summary>
		public override void OnGettingVisibility()
		{
			BuildButtons(m_cachedViewCreate);
		}

		/// <summary>
		/// Creates the buttons, hooks their clicks and then applies any property values set before
		/// they existed.
		/// </summary>
		private void BuildButtons(ViewCreate vc)
		{
			if (m_needToInit == false)
				return;

			m_needToInit = false;
			m_cachedViewCreate.Visible = true;
			m_checkboxes = new ArrayList();
			
			m_checkboxes.Add(m_alphabarLeft = new Button((int)TellyTapTypes.Contacts_AlphabarLeft, false, (int)TellyRenderStyles.Contacts_AlphabarLeft, vc));
			m_checkboxes.Add(m_alphabarRight = new Button((int)TellyTapTypes.Contacts_AlphabarRight, false, (int)TellyRenderStyles.Contacts_AlphabarRight, vc));
			m_checkboxes.Add(m_readNames = new Button((int)TellyTapTypes.Contacts_ReadNames, false, (int)TellyRenderStyles.Contacts_ReadNames, vc));
			m_checkboxes.Add(m_readHints = new Button((int)TellyTapTypes.Contacts_ReadHints, false, (int)TellyRenderStyles.Contacts_ReadHints, vc));
			m_checkboxes.Add(m_horizontalScroll = new Button((int)TellyTapTypes.Contacts_HorizontalScroll, false, (int)TellyRenderStyles.Contacts_HorizontalScroll, vc));
			m_checkboxes.Add(m_XYNav = new Button((int)TellyTapTypes.Contacts_XYNav, false, (int)TellyRenderStyles.Contacts_XYNav, vc));

			// The exit button is kept out of m_checkboxes, so it is not stacked and never raises
			// SettingsChangedEvent.
			m_exitButton				= new Button((int)TellyRenderStyles.VMExitButton, vc);
			m_exitButton.ButtonClickEvent				+= new ButtonClickDelegate(m_exitButton_ButtonClickEvent);
			
			AddChildView(m_exitButton);

			for (int i = 0; i < m_checkboxes.Count; i++)
			{
				AddChildView((View)m_checkboxes[i]);
				((Button)m_checkboxes[i]).ButtonClickEvent	+= new ButtonClickDelegate(OnButtonClickEvent);
			}

			// These two are detached from the view but stay in m_checkboxes, so they are still
			// sized and their Checked state is still read and written by the properties.
			RemoveChildView(m_horizontalScroll);
			RemoveChildView(m_XYNav);

			// Assigning through the properties works here because the buttons now exist, so each
			// setter moves its backing bool into the button's Checked.
			AlphabarOnLeft			= m_alphabarLeftBool;
			AlphabarOnRight			= m_alphabarRightBool;
			ReadNames				= m_readNamesBool;
			ReadHints				= m_readHintsBool;
			HorizontalScrollbar		= m_horizontalScrollBool;
			XYNavigation			= m_XYNavBool;

			RecalcSizes();

		}

		public override void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
		{
			Win32Bitmap bmpWorking = JalbeVan.BitmapCache.GetBitmap((int)TellyBitmaps.ContactBackGround);
			// The background is cached on every paint and uncached only when the exit button is
			// clicked with a listener attached.
			if (bmpWorking != null)
				bmpWorking.Cache();

			if (bmpWorking != null)
				bmpWorking.BitBlt(hdc, StartX, StartY);
			else
				Win32Bitmap.Fill(hdc, System.Drawing.Color.Black, StartX, StartY, ClipRect.Width, ClipRect.Height);

		}


		/// <summary>
		/// Each checkbox gets the list rectangle, moved down by one stride per button. For example,
		/// with a list Y of 40 and a stride of 30, the buttons sit at 40, 70, 100, 130, 160 and
		/// 190. The last two are detached, so only the first four slots show.
		/// </summary>
		public override void RecalcSizes()
		{
			if (m_checkboxes != null)
			{

				m_rectTB.X				= JalbeVan.PointCache.GetPoint((int)TellySizesAndPositions.ContactBrowserConfigScreenButtonsList).X;
				m_rectTB.Width			= JalbeVan.SizeCache.GetSize((int)TellySizesAndPositions.ContactBrowserConfigScreenButtonsList).Width;

				m_rectTB.Y				= JalbeVan.PointCache.GetPoint((int)TellySizesAndPositions.ContactBrowserConfigScreenButtonsList).Y;
				m_rectTB.Height			= JalbeVan.SizeCache.GetSize((int)TellySizesAndPositions.ContactBrowserConfigScreenButtonsList).Height;

				for (int i = 0; i < m_checkboxes.Count; i++)
				{
					((Button)m_checkboxes[i]).Size = m_rectTB;
					m_rectTB.Y += JalbeVan.SizeCache.GetSize((int)TellySizesAndPositions.ContactBrowserConfigScreenButtonsHeightWithWhiteSpace).Height;
				}
			}
			
			
			
			SizeView(m_exitButton, (int)TellySizesAndPositions.ContactBrowserConfigScreenExitButton);
		
		}
		private void m_exitButton_ButtonClickEvent(int ID)
		{
			if (GoToSettingsScreenEvent != null)
			{
				Win32Bitmap bmpWorking = JalbeVan.BitmapCache.GetBitmap((int)TellyBitmaps.ContactBackGround);
				if (bmpWorking != null)
					bmpWorking.UnCache();

				GoToSettingsScreenEvent(new GoToSettingsScreenArgs(SettingsScreenMode.Main));
			}
		}

		private void FireSettingsChangedEvent(TellyTapTypes ID)
		{
			if (SettingsChangedEvent != null)
				SettingsChangedEvent(ID);
		}

		/// <summary>
		/// Only the six checkbox IDs are forwarded; any other ID is ignored.
		/// </summary>
		private void OnButtonClickEvent(int ID)
		{
			switch ((TellyTapTypes)ID)
			{
				case TellyTapTypes.Contacts_AlphabarLeft:
				case TellyTapTypes.Contacts_AlphabarRight:
				case TellyTapTypes.Contacts_ReadNames:
				case TellyTapTypes.Contacts_ReadHints:
				case TellyTapTypes.Contacts_HorizontalScroll:
				case TellyTapTypes.Contacts_XYNav:
					FireSettingsChangedEvent((TellyTapTypes)ID);
					break;
			}
		}

		/// <summary>
		/// Each of the six properties reads or writes the button's Checked once it exists, and the
		/// backing bool before that.
		/// </summary>
		public bool AlphabarOnLeft
		{
			get
			{
				if (m_alphabarLeft != null)
					return m_alphabarLeft.Checked;
				else
					return m_alphabarLeftBool;
			}
			set
			{
				if (m_alphabarLeft != null)
					m_alphabarLeft.Checked = value;
				else
					m_alphabarLeftBool = value;
			}

		}

		public bool AlphabarOnRight
		{
			get
			{
				if (m_alphabarRight != null)
					return m_alphabarRight.Checked;
				else
					return m_alphabarRightBool;
			}
			set
			{
				if (m_alphabarRight != null)
					m_alphabarRight.Checked = value;
				else
					m_alphabarRightBool = value;
			}

		}

		public bool ReadNames
		{
			get
			{
				if (m_readNames != null)
					return m_readNames.Checked;
				else
					return m_readNamesBool;
			}
			set
			{
				if (m_readNames != null)
					m_readNames.Checked = value;
				else
					m_readNamesBool = value;
			}

		}
		public bool ReadHints
		{
			get
			{
				if (m_readHints != null)
					return m_readHints.Checked;
				else
					return m_readHintsBool;
			}
			set
			{
				if (m_readHints != null)
					m_readHints.Checked = value;
				else
					m_readHintsBool = value;
			}

		}

		public bool HorizontalScrollbar
		{
			get
			{
				if (m_horizontalScroll != null)
					return m_horizontalScroll.Checked;
				else
					return m_horizontalScrollBool;
			}
			set
			{
				if (m_horizontalScroll != null)
					m_horizontalScroll.Checked = value;
				else
					m_horizontalScrollBool = value;
			}

		}

		public bool XYNavigation
		{
			get
			{
				if (m_XYNav != null)
					return m_XYNav.Checked;
				else
					return m_XYNavBool;
			}
			set
			{
				if (m_XYNav != null)
					m_XYNav.Checked = value;
				else
					m_XYNavBool = value;
			}

		}

	}
}
