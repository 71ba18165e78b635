/*
 * Shows the entries of one speed dial list and lets the user reorder them with per-entry up and
 * down taps. The browser starts empty. Assigning CurrentSpeedDialList binds it to that list's
 * Data, and this must happen before painting or tapping because both read m_sdl. Add, Delete and
 * Done change nothing themselves. Each raises SpeedDialScreenCloseEvent with its button, and the
 * listener acts, for example by reading CurrentContact and calling DeleteCurrentContact.
 */
using System;
using System.Drawing;
using WinCE;

using JalbeVan;

namespace TellyPlugin
{
	//=============================================================================
	public class EditSpeedDialListScreen : View
	{
        /// <summary>
        /// Raised for Add, Delete and Done, carrying the pressed button.
        /// </summary>
        public event SpeedDialScreenCloseEventDelegate SpeedDialScreenCloseEvent;

		private	ListBrowse m_listBrowse;
		private	Rectangle m_rectListBrowse;

		private	Rectangle m_rectAddButton;
		private	Rectangle m_rectDeleteButton;
		private	Rectangle m_rectDoneButton;

		private	Button m_DoneButton;
		private	Button m_AddButton;
		private	Button m_DeleteButton;
		
		private	string m_help;
		
		//the list we are working on
		private	SpeedDialList m_sdl;

		public EditSpeedDialListScreen(ViewCreate vc) : base(vc)
		{
			m_help = vc.PelrorenPagesManager.DefaultLangaugePostLoadedString((int)TellyStrings.Please_choose_an_action_for);

			ViewCreate vc2 = vc.MakeCopy;
			vc2.Visible = true;
			vc2.RenderType = (int)TellyRenderStyles.SpeedDialContactItem;
			// Empty placeholder collection until CurrentSpeedDialList supplies the real entries.
			m_listBrowse = new ListBrowse(new ItemCollection((int)Types.RegularList, "Edit Speed Dial List", null), vc2);
			m_listBrowse.ItemTapEvent += new ItemTapDelegate(m_listBrowse_ItemTapEvent);
			AddChildView(m_listBrowse);

			ViewCreate vc3 = vc.MakeCopy;
			vc3.Visible = true;
			m_AddButton = new Button((int)TellyTapTypes.AddButton, (int)TellyRenderStyles.SpeedDialStandardAddButton, vc3);
			m_AddButton.ButtonClickEvent += new ButtonClickDelegate(m_AddButton_ButtonClickEvent);
			AddChildView(m_AddButton);
			m_DeleteButton = new Button((int)TellyTapTypes.DeleteButton, (int)TellyRenderStyles.SpeedDialStandardDeleteButton, vc3);
			m_DeleteButton.ButtonClickEvent += new ButtonClickDelegate(m_DeleteButton_ButtonClickEvent);
			AddChildView(m_DeleteButton);
			m_DoneButton = new Button((int)TellyTapTypes.DoneButton, (int)TellyRenderStyles.SpeedDialStandardDoneButton, vc3);
			m_DoneButton.ButtonClickEvent += new ButtonClickDelegate(m_DoneButton_ButtonClickEvent);
			AddChildView(m_DoneButton);

			ConstructorComplete();
		}

		//-------------------------------------------------------------------------
        public	SpeedDialList CurrentSpeedDialList
		{
			get{return m_sdl;}
			set
			{ 
				m_sdl = value;
                // The browser shows the list's own Data collection, so swaps made by the up and
                // down taps reorder the speed dial list itself.
                m_listBrowse.Items = m_sdl.Data;
			}
		}
		//-------------------------------------------------------------------------
		public string CurrentContact
		{
			get
			{
                // -1 means nothing is selected, so there is no name to return.
                if (m_listBrowse.SelectedIndex == -1) return null;

                // The selected row index is used directly as the entry index, which matches
                // because the browser is bound to m_sdl.Data.
                SpeedDialEntry entry = (SpeedDialEntry)m_sdl.Entry(m_listBrowse.SelectedIndex);

                return (string)entry.Name;
			}
		}
		//-------------------------------------------------------------------------
		public void DeleteCurrentContact()
		{
			// Removes the entry at the selected row from the bound list.
			m_sdl.DeleteEntryByIndex(m_listBrowse.SelectedIndex);
		}
		//-------------------------------------------------------------------------
		public override void RecalcSizes()
		{
			//listbrowse:
			m_rectListBrowse.X = 5;
			// The list sits between the 50 px prompt band and y 190, leaving room for two button
			// rows below it.
			m_rectListBrowse.Width = ClientDX - (5*2);
			m_rectListBrowse.Y = 50;
			m_rectListBrowse.Height = 140;
			m_listBrowse.Size = m_rectListBrowse;
			
			//addButton
			m_rectAddButton.X       = 16;
			m_rectAddButton.Width   = 96;
			m_rectAddButton.Y       = 200;
			m_rectAddButton.Height  = 36;
			m_AddButton.Size        = m_rectAddButton;

			//deleteButton
			m_rectDeleteButton.X       = 128;
			m_rectDeleteButton.Width   = 96;
			m_rectDeleteButton.Y       = 200;
			m_rectDeleteButton.Height  = 36;
			m_DeleteButton.Size        = m_rectDeleteButton;
			
			//doneButton
			m_rectDoneButton.X       = 72;
			m_rectDoneButton.Width   = 96;
			m_rectDoneButton.Y       = 245;
			m_rectDoneButton.Height  = 36;
			m_DoneButton.Size        = m_rectDoneButton;
		}
		//-------------------------------------------------------------------------
		void FireButtonCloseEvent(TellyTapTypes tt)
		{			
            // With no listener attached, the button press has no effect.
            if (SpeedDialScreenCloseEvent != null)
            {
                SpeedDialScreenCloseEvent(new SpeedDialScreenCloseEventArgs(tt));
            }
		}

		//-------------------------------------------------------------------------
		void m_AddButton_ButtonClickEvent(int ID)
		{
			FireButtonCloseEvent(TellyTapTypes.AddButton);
		}
		//-------------------------------------------------------------------------
		void m_DoneButton_ButtonClickEvent(int ID)
		{
			FireButtonCloseEvent(TellyTapTypes.DoneButton);
		}
		//-------------------------------------------------------------------------
		void m_DeleteButton_ButtonClickEvent(int ID)
		{
			FireButtonCloseEvent(TellyTapTypes.DeleteButton);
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
				WinCE.Win32.RECT rt = new WinCE.Win32.RECT(StartX, StartY, ClipRect.Width, 75);
				string txt = m_help + " \"" + m_sdl.Name + "\"";
				gdi.DrawText(txt, rt, WinCE.Win32.DT.WORDBREAK | WinCE.Win32.DT.CENTER );					
			}
		}
		//-------------------------------------------------------------------------
		void m_listBrowse_ItemTapEvent(TapArgs ta)
		{
			
            // Moves act on the selected entry, not on the tapped row's own index. The selection
            // follows the moved entry, so repeated taps keep moving the same entry.
            int selectedIndex = m_listBrowse.SelectedIndex;
			
			switch(ta.TapType)
			{
				case (int)TellyTapTypes.EditSpeedDialDownButton:
					// Example with 3 entries and row 1 selected: down swaps entries 1 and 2 and
					// selects 2. A further down at index 2, the last, changes nothing but still
					// refreshes.
					if(selectedIndex != m_sdl.Data.Count -1)
					{
                        m_sdl.Data.Swap(selectedIndex, selectedIndex + 1);
						m_listBrowse.SelectedIndex = selectedIndex + 1;
					}
                    Refresh();
					break;
					
				case (int)TellyTapTypes.EditSpeedDialUpButton:
					// At index 0 the entry is already first, so up only refreshes.
					if(selectedIndex != 0)
					{
                        m_sdl.Data.Swap(selectedIndex, selectedIndex - 1);
						m_listBrowse.SelectedIndex = selectedIndex - 1;
					}
                    Refresh();
					break;
			}
		}
	}
}
