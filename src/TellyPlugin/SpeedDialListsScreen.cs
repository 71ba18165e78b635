/*
 * Lets the user pick a speed dial list to customise, reorder the lists, and choose New, Delete,
 * Edit or Done. A ListBrowse shows sdl.Data, and each SelChangedEvent copies the list at the
 * selected index into m_currentList, which SelectedSpeedDialList returns. Up and down taps on an
 * item swap it with its neighbour in sdl.Data and move the selection with it. Every button only
 * raises SpeedDialScreenCloseEvent with a tap type. The listener does the actual work and may call
 * DeleteList afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using JalbeVan;
using WinCE;

namespace TellyPlugin
{
  public class SpeedDialListsScreen : JalbeVan.View
	{

    private SpeedDialLists m_lists;
    /// <summary>
    /// Set from index 0 at construction and from SelectedIndex on each selection change.
    /// </summary>
    private SpeedDialList m_currentList;

    public SpeedDialListsScreen(JalbeVan.ViewCreate vc, SpeedDialLists sdl) : base(vc)
    {
      m_lists = sdl;
      m_help = vc.PelrorenPagesManager.DefaultLangaugePostLoadedString((int)TellyStrings.Please_Select_a_Speed_Dial_List_to_Customize);

      JalbeVan.ViewCreate vc2 = vc.MakeCopy;
      vc2.Visible = true;
      // Only the list gets the category choice render type. The buttons are built from the
      // separate copy vc3, which keeps the default.
      vc2.RenderType = (int)TellyRenderStyles.SpeedDialCategoryChoiceItem;
      m_listBrowse = new JalbeVan.ListBrowse(sdl.Data, vc2);
      m_listBrowse.ItemTapEvent += new ItemTapDelegate(m_listBrowse_ItemTapEvent);
      m_listBrowse.SelChangedEvent += new SelChangedDelegate(m_listBrowse_SelChangedEvent);
      AddChildView(m_listBrowse);
      m_currentList = sdl.SpeedDialListFromIndex(0);    // the list browse starts on the first list

      JalbeVan.ViewCreate vc3 = vc.MakeCopy;
      vc3.Visible = true;
      // The button is created with the NewButton tap type, but its click handler reports
      // AddButton.
      m_AddButton = new JalbeVan.Button((int)TellyTapTypes.NewButton, (int)TellyRenderStyles.SpeedDialStadnardNewButton, vc3);
      m_AddButton.ButtonClickEvent += new ButtonClickDelegate(m_AddButton_ButtonClickEvent);
      AddChildView(m_AddButton);
      m_DeleteButton = new JalbeVan.Button((int)TellyTapTypes.DeleteButton, (int)TellyRenderStyles.SpeedDialStandardDeleteButton, vc3);
      m_DeleteButton.ButtonClickEvent += new ButtonClickDelegate(m_DeleteButton_ButtonClickEvent);
      AddChildView(m_DeleteButton);
      // The Edit button is held in m_OKButton and reports OKButton. SpeedDialConfigScreen treats
      // OKButton as "edit the selected list".
      m_OKButton = new JalbeVan.Button((int)TellyTapTypes.EditButton, (int)TellyRenderStyles.SpeedDialStandardEditButton, vc3);
      m_OKButton.ButtonClickEvent += new ButtonClickDelegate(m_OKButton_ButtonClickEvent);
      AddChildView(m_OKButton);
      m_DoneButton = new JalbeVan.Button((int)TellyTapTypes.DoneButton, (int)TellyRenderStyles.SpeedDialStandardDoneButton, vc3);
      m_DoneButton.ButtonClickEvent += new ButtonClickDelegate(m_DoneButton_ButtonClickEvent);
      AddChildView(m_DoneButton);

      ConstructorComplete();
    }

    /// <summary>
    /// The list sits below the 50-pixel prompt band at y 50 to 190, with 5 pixels free on each
    /// side; with ClientDX 240 it is 230 wide. The buttons form two rows of 36-pixel height at y
    /// 200 and 245, in 96-wide columns at x 16 and 128.
    /// </summary>
    public override void RecalcSizes()
    {
      m_rectListBrowse.X = 5;
      m_rectListBrowse.Width = ClientDX - 10;
      m_rectListBrowse.Y = 50;
      m_rectListBrowse.Height = 140;

      m_listBrowse.Size = m_rectListBrowse;

      m_rectAddButton.X = 16;
      m_rectAddButton.Width = 96;
      m_rectAddButton.Y = 200;
      m_rectAddButton.Height = 36;

      m_AddButton.Size = m_rectAddButton;

      m_rectDeleteButton.X = 128;
      m_rectDeleteButton.Width = 96;
      m_rectDeleteButton.Y = 200; 
      m_rectDeleteButton.Height = 36;

      m_DeleteButton.Size = m_rectDeleteButton;

      m_rectOKButton.X = 16;
      m_rectOKButton.Width = 96;
      m_rectOKButton.Y = 245;
      m_rectOKButton.Height = 36;

      m_OKButton.Size = m_rectOKButton;

      m_rectDoneButton.X = 128;
      m_rectDoneButton.Width = 96;
      m_rectDoneButton.Y = 245;
      m_rectDoneButton.Height = 36;

      m_DoneButton.Size = m_rectDoneButton;
    }

    /// <summary>
    /// Nothing is raised when no handler is attached.
    /// </summary>
    private void FireButtonCloseEvent(TellyTapTypes tt)
    {
      if (SpeedDialScreenCloseEvent != null)
        SpeedDialScreenCloseEvent(new SpeedDialScreenCloseEventArgs(tt));
    }

    private void m_OKButton_ButtonClickEvent(int ID)
    {
      FireButtonCloseEvent(TellyTapTypes.OKButton);
    }

    private void m_DoneButton_ButtonClickEvent(int ID)
    {
      FireButtonCloseEvent(TellyTapTypes.DoneButton);
    }

    private void m_AddButton_ButtonClickEvent(int ID)
    {
      FireButtonCloseEvent(TellyTapTypes.AddButton);
    }

    private void m_DeleteButton_ButtonClickEvent(int ID)
    {
      FireButtonCloseEvent(TellyTapTypes.DeleteButton);
    }

    public override void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
    {
      Theme.ThemeElement((int)RenderTypes.Default).Background.TileBlt(hdc, StartX, StartY, ClipRect.Width, ClipRect.Height);

      using(WinCE.Gdi g = WinCE.Gdi.FromHdc(hdc))
      {

        g.Font = JalbeVan.CachedFonts.GetFont((int)TellyFonts.ConfigSpeedDialGeneral);
        g.TextColor = JalbeVan.CachedColors.GetColor((int)TellyFonts.ConfigSpeedDialGeneral);

        // The prompt occupies the 50-pixel band above the list, which starts at y=50 in
        // RecalcSizes.
        WinCE.Win32.RECT r = new WinCE.Win32.RECT(StartX, StartY, ClipRect.Width, 50);

        g.DrawText(m_help, r, WinCE.Win32.DT.SINGLELINE|WinCE.Win32.DT.LEFT|WinCE.Win32.DT.VCENTER);
      }
    }

    /// <summary>
    /// The tapped item is ignored and only the index is used. This relies on the browse's order
    /// matching SpeedDialLists, which holds because the browse was built on sdl.Data.
    /// </summary>
    private void m_listBrowse_SelChangedEvent(Item item)
    {
      m_currentList = m_lists.SpeedDialListFromIndex(m_listBrowse.SelectedIndex);
    }

    private Rectangle m_rectListBrowse;
    private Rectangle m_rectOKButton;
    private Rectangle m_rectDoneButton;
    private Rectangle m_rectAddButton;
    private Rectangle m_rectDeleteButton;

    private string m_help;

    private JalbeVan.Button m_OKButton;
    private JalbeVan.Button m_DoneButton;
    private JalbeVan.Button m_AddButton;
    private JalbeVan.Button m_DeleteButton;
    private JalbeVan.ListBrowse m_listBrowse;

    public event SpeedDialScreenCloseEventDelegate SpeedDialScreenCloseEvent;

    public SpeedDialList SelectedSpeedDialList
    {
      get
      {
        return m_currentList;
      }
    }
  
    /// <summary>
    /// Deletes by the browse's current SelectedIndex rather than by m_currentList. The config
    /// screen calls this only after the user confirms.
    /// </summary>
    public void DeleteList()
    {
      m_lists.DeleteListFromIndex(m_listBrowse.SelectedIndex);
    }

    /// <summary>
    /// Other tap types fall to the default case and are ignored. Both move cases repaint even when
    /// nothing moved.
    /// </summary>
    private void m_listBrowse_ItemTapEvent(TapArgs ta)
    {
      int i = m_listBrowse.SelectedIndex;

      switch(ta.TapType)
      {
        case (int)TellyTapTypes.EditSpeedDialDownButton:

          // The last entry cannot move down. With 3 lists and index 1 selected, entries 1 and 2
          // swap and the selection becomes 2, so the moved list stays selected.
          if (i != m_lists.Data.Count - 1)
          {
            m_lists.Data.Swap(i, i + 1);
            m_listBrowse.SelectedIndex = i + 1;
          }          

          Refresh();

          break;

        case (int)TellyTapTypes.EditSpeedDialUpButton:       

          // The first entry cannot move up. From index 2, entries 2 and 1 swap and the selection
          // becomes 1.
          if (i != 0)
          {
            m_lists.Data.Swap(i, i - 1);
            m_listBrowse.SelectedIndex = i - 1;
          }             

          Refresh();

          break;
        default:
          break;

      }
    }
  }
}
