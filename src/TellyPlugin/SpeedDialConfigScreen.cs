using System.Drawing;
using System.Windows.Forms;

#if !PocketPCDebug
using Microsoft.WindowsCE.Forms;
#endif

using JalbeVan;
using WinCE;

namespace TellyPlugin
{
  public class SpeedDialConfigScreen : JalbeVan.View
	{
    public SpeedDialConfigScreen(JalbeVan.Contacts contacts, SpeedDialLists sdl, JalbeVan.ViewCreate vc):
    base(vc)
    {
      m_contacts = contacts;
      m_lists    = sdl;

      m_deleteContact = vc.PelrorenPagesManager.DefaultLangaugePostLoadedString((int)TellyStrings.Delete_Contact);
      m_deleteList    = vc.PelrorenPagesManager.DefaultLangaugePostLoadedString((int)TellyStrings.Delete_List);
      m_from          = vc.PelrorenPagesManager.DefaultLangaugePostLoadedString((int)TellyStrings.From);
            
      JalbeVan.ViewCreate vc2 = vc.MakeCopy;

      vc2.Visible = true;

      m_cachedViewCreate = vc2;

      m_aetsdl_screen = new AddEntryToSpeedDialListScreen(vc2, m_contacts);
      m_confirmScreen = new ConfirmScreen(vc2);
      m_esdl_screen   = new EditSpeedDialListScreen(vc2);
      m_sdl_screen    = new SpeedDialListsScreen(vc2, m_lists);

      m_aetsdl_screen.SpeedDialScreenCloseEvent += new SpeedDialScreenCloseEventDelegate(m_aetsdl_screen_SpeedDialScreenCloseEvent);
      m_confirmScreen.SpeedDialScreenCloseEvent += new SpeedDialScreenCloseEventDelegate(m_confirmScreen_SpeedDialScreenCloseEvent);
      m_esdl_screen.SpeedDialScreenCloseEvent   += new SpeedDialScreenCloseEventDelegate(m_esdl_screen_SpeedDialScreenCloseEvent);
      m_sdl_screen.SpeedDialScreenCloseEvent    += new SpeedDialScreenCloseEventDelegate(m_sdl_screen_SpeedDialScreenCloseEvent);

      m_currentView = m_sdl_screen;

      m_mode = SpeedDialConfigScreenModes.SelectList;

      AddChildView(m_currentView);

      ConstructorComplete();
    }

    private void BuildNewSpeedDialListScreen()
    {
      if (m_nsdln_screen != null)
        return;

      m_nsdln_screen = new NewSpeedDialListNameScreen(m_cachedViewCreate, m_lists);
      m_nsdln_screen.SpeedDialScreenCloseEvent += new SpeedDialScreenCloseEventDelegate(m_nsdln_screen_SpeedDialScreenCloseEvent);
    }

    public void Save()
    {
      if (saveSpeedDialListEvent != null)
        saveSpeedDialListEvent();
    }

    public override void OnGettingVisibility()
    {
      Win32Bitmap b = BitmapCache.GetBitmap((int)TellyBitmaps.SettingsBackground);

      if (b != null)
        b.Cache();
    }

    private void SetMode(SpeedDialConfigScreenModes newmode)
    {
      m_mode = newmode;

      m_currentView.Visible = false;
      RemoveChildView(m_currentView);

      switch(m_mode)
      {
        case SpeedDialConfigScreenModes.AddEntry :
          m_currentView = m_aetsdl_screen;
          break;
        case SpeedDialConfigScreenModes.AddList:
          BuildNewSpeedDialListScreen();
          m_currentView = m_nsdln_screen;
          break;
        case SpeedDialConfigScreenModes.ConfirmDeleteEntry:
          m_currentView = m_confirmScreen;
          break;
        case SpeedDialConfigScreenModes.ConfirmDeleteList:
          m_currentView = m_confirmScreen;
          break;
        case SpeedDialConfigScreenModes.EditList:
          m_currentView = m_esdl_screen;
          break;
        case SpeedDialConfigScreenModes.SelectList:
          m_currentView = m_sdl_screen;
          break;
      }

      AddChildView(m_currentView);
      m_currentView.Visible = true;
      RecalcSizes();
      Refresh();
    }

    public override void RecalcSizes()
    {
      if (m_currentView != null)
        m_currentView.Size = new Rectangle(0, 0, ClientDX, ClientDY);
    }

    private void m_aetsdl_screen_SpeedDialScreenCloseEvent(SpeedDialScreenCloseEventArgs sdscea)
    {
      Save();

      switch(sdscea.PressedButton)
      {
        case TellyTapTypes.OKButton :
          SetMode(SpeedDialConfigScreenModes.EditList);
          break;
        case TellyTapTypes.CancelButton:
          SetMode(SpeedDialConfigScreenModes.EditList);
          break;
        case TellyTapTypes.DoneButton:
          break;
      }
    }

    private void m_confirmScreen_SpeedDialScreenCloseEvent(SpeedDialScreenCloseEventArgs sdscea)
    {
      if (sdscea.PressedButton == TellyTapTypes.OKButton)
      {
        if (m_previousView == m_sdl_screen)
        {
          m_sdl_screen.DeleteList();
          Save();
        }
        
        if (m_previousView == m_esdl_screen)
        {
          m_esdl_screen.DeleteCurrentContact();
          Save();
        }
      }

      if (m_previousView == m_sdl_screen)
        SetMode(SpeedDialConfigScreenModes.SelectList);

      if (m_previousView == m_esdl_screen)
        SetMode(SpeedDialConfigScreenModes.EditList);
    }

    private void m_esdl_screen_SpeedDialScreenCloseEvent(SpeedDialScreenCloseEventArgs sdscea)
    {
      switch (sdscea.PressedButton)
      {
        case TellyTapTypes.DoneButton:
          Save();
          SetMode(SpeedDialConfigScreenModes.SelectList);
          break;
        case TellyTapTypes.AddButton:
          m_aetsdl_screen.CurrentSpeedDialList = m_esdl_screen.CurrentSpeedDialList;
          SetMode(SpeedDialConfigScreenModes.AddEntry);

          break;
        case TellyTapTypes.DeleteButton:

          if (m_esdl_screen.CurrentContact != null)
          {
            m_previousView = m_esdl_screen;

            m_confirmScreen.Question = m_deleteContact + " \"" + m_esdl_screen.CurrentContact + "\" " + m_from + " \"" + m_sdl_screen.SelectedSpeedDialList.Name + "\"?";

            SetMode(SpeedDialConfigScreenModes.ConfirmDeleteEntry);
          }

          break;
        case TellyTapTypes.CancelButton:
          break;
      }
    }

    private void m_nsdln_screen_SpeedDialScreenCloseEvent(SpeedDialScreenCloseEventArgs sdscea)
    {
      switch(sdscea.PressedButton)
      {
        case TellyTapTypes.OKButton:
          m_lists.NewList(m_nsdln_screen.Text);
          Save();
          break;

        case TellyTapTypes.CancelButton:
          break;

        case TellyTapTypes.DoneButton:
          break;
      }
      
      SetMode(SpeedDialConfigScreenModes.SelectList);
    }

    private void m_sdl_screen_SpeedDialScreenCloseEvent(SpeedDialScreenCloseEventArgs sdscea)
    {
      switch (sdscea.PressedButton)
      {
        case TellyTapTypes.DoneButton:
            Save();
            if (goToSettingsScreenEvent != null)
            {
              Win32Bitmap b = BitmapCache.GetBitmap((int)TellyBitmaps.SettingsBackground);

              if (b != null)
                b.UnCache();

              goToSettingsScreenEvent(new GoToSettingsScreenArgs(SettingsScreenMode.Main));
            }
          break;
        case TellyTapTypes.OKButton:
          m_esdl_screen.CurrentSpeedDialList = m_sdl_screen.SelectedSpeedDialList;
          SetMode(SpeedDialConfigScreenModes.EditList);
          break;
        case TellyTapTypes.AddButton:
          SetMode(SpeedDialConfigScreenModes.AddList);
          break;
        case TellyTapTypes.DeleteButton:

          m_previousView = m_sdl_screen;

          m_confirmScreen.Question = m_deleteList + " \"" + m_sdl_screen.SelectedSpeedDialList.Name + "\"?";

          SetMode(SpeedDialConfigScreenModes.ConfirmDeleteList);
          break;
        case TellyTapTypes.CancelButton:
          break;
      }
    }

    SaveSpeedDialListDelegate saveSpeedDialListEvent;
    GoToSettingsScreenDelegate goToSettingsScreenEvent;
    public event GoToSettingsScreenDelegate GoToSettingsScreenEvent
    {
      add
      {
        lock(this)
        {
          goToSettingsScreenEvent += value;
        }
      }

      remove
      {
        lock(this)
        {
          goToSettingsScreenEvent -= value;
        }
      }
    }
    public event SaveSpeedDialListDelegate SaveSpeedDialListEvent
    {
      add
      {
        lock(this)
        {
          saveSpeedDialListEvent += value;
        }
      }

      remove
      {
        lock(this)
        {
          saveSpeedDialListEvent -= value;
        }
      }
    }

    private JalbeVan.View m_currentView;
    private JalbeVan.View m_previousView;

    //the views
    private AddEntryToSpeedDialListScreen m_aetsdl_screen;
    private ConfirmScreen m_confirmScreen;
    private EditSpeedDialListScreen m_esdl_screen;
    private NewSpeedDialListNameScreen m_nsdln_screen;
    private SpeedDialListsScreen m_sdl_screen;

    private SpeedDialLists m_lists;
    
    private SpeedDialConfigScreenModes m_mode;
    private JalbeVan.Contacts m_contacts;

    private JalbeVan.ViewCreate m_cachedViewCreate;

    private string m_deleteContact;
    private string m_from;
    private string m_deleteList;

  }
}
