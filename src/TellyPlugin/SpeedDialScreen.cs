/*
 * Shows the speed dial lists as an expandable tree over a background bitmap and places calls from
 * it. A TreeBrowse built on sdl.Data fills the view below a theme-defined Y offset. Press-and-hold
 * on an entry, or F3 with an entry selected, goes through CallItem, which raises MakeACallEvent
 * with the entry's name and number. Expanding or collapsing a list is reported to SpeedDialLists,
 * and then SaveSpeedDialListEvent is raised. The background bitmap is cached while the view is
 * visible and uncached when it is hidden.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WinCE;

using JalbeVan;

namespace TellyPlugin
{
  public class SpeedDialScreen : JalbeVan.View
	{
    public SpeedDialScreen(JalbeVan.ViewCreate vc, SpeedDialLists sdl):
    base(vc)
    {
      m_lists = sdl;

      JalbeVan.ViewCreate vc2 = vc.MakeCopy;

      vc2.Visible = true;

      // StyleType values are combined as bit flags through int, so the tree both shrinks to the
      // queue and expands to full screen.
      vc2.Style = (JalbeVan.StyleType)((int)JalbeVan.StyleType.ShrinksToOueue | (int)JalbeVan.StyleType.ExpandsToFullScreen);
      vc2.RenderType = (int)TellyRenderStyles.SpeedDialCategoryHeader;

      m_treeBrowse  = new TreeBrowse(sdl.Data, (int)TellyRenderStyles.SpeedDialCategoryItem, vc2);

      // This matches the Y that RecalcSizes uses for the tree's top edge. OnNewTheme resets both
      // after a theme change.
      m_treeBrowse.BackgroundPixelOffset = PointCache.GetPoint((int)TellySizesAndPositions.SpeedDialScreenTBPos).Y;

      m_treeBrowse.TreeNodeChangingEvent        += new TreeNodeChangingDelegate(m_treeBrowse_TreeNodeChangingEvent);
      // This supplies the text the tree shows for a list that has no entries.
      m_treeBrowse.TreeBrowseQueryEmptyStringEvent += new TreeBrowseQueryEmptyStringDelegate(m_treeBrowse_TreeBrowseQueryEmptyStringEvent);

      AddChildView(m_treeBrowse);

      m_treeBrowse.ItemPressAndHoldEvent    += new ItemPressAndHoldDelegate(m_treeBrowse_ItemPressAndHoldEvent);

      ConstructorComplete();
    }

    public override void OnNewTheme()
    {
      m_treeBrowse.BackgroundPixelOffset = PointCache.GetPoint((int)TellySizesAndPositions.SpeedDialScreenTBPos).Y;
      RecalcSizes();
    }

    /// <summary>
    /// The tree spans the full width, from the theme Y to the bottom. For example, DY 320 and Y 40
    /// give a height of 280. The null guard covers calls made before the constructor assigns
    /// m_treeBrowse.
    /// </summary>
    public override void RecalcSizes()
    {
      if (m_treeBrowse != null)
      {
        m_rectTB.X = 0;
        m_rectTB.Width = DX;
        m_rectTB.Y = PointCache.GetPoint((int)TellySizesAndPositions.SpeedDialScreenTBPos).Y;
        m_rectTB.Height = DY - m_rectTB.Y;

        m_treeBrowse.Size = m_rectTB;
      }
    }

    /// <summary>
    /// Raises SettingsButtonPressedEvent only when a handler is attached.
    /// </summary>
    private void m_gearsButton_ButtonClickEvent(int ID)
    {
      if (settingsButtonPressed != null)
        settingsButtonPressed();
    }

    /// <summary>
    /// The tree gets each gesture first, and this view acts only on gestures the tree returns false
    /// for. Any KEYDOWN that reaches the switch is reported as handled, matched or not, while other
    /// gesture types go to the base view.
    /// </summary>
    public override bool OnGestureEvent(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)    
    {
      if (m_treeBrowse.OnGestureEvent(type, x, y, Param1, Param2, MouseAbsX, MouseAbsY) == false)
      {
        switch(type)
        {
          case GestureTypes.KEYDOWN:

            // On F3, a list header (StartHere) is expanded and any other item goes to CallItem,
            // which ignores every type except the two entry kinds. An exception from the lookup or
            // cast is swallowed, so a bad selection does nothing.
            if (Param1 == (int)Win32.VK.F3)              
            {
              try
              {
                Item i = (Item)m_treeBrowse.Items[m_treeBrowse.SelectedIndex];

                if (i.Type == Types.StartHere)
                {
                  m_treeBrowse.DrillDown(i);
                }
                else
                  CallItem(i);
              }
              catch
              {
              }
            }


            if (Param1 == 13 || Param1 == 0x86)//return or numpad return
            {
              try
              {
                Item i = (Item)m_treeBrowse.Items[m_treeBrowse.SelectedIndex];

                // Return only drills into a list header or an entry and never places a call. Other
                // item types are ignored.
                if (i.Type == Types.StartHere || i.Type == Types.SpeedDialEntry)
                {
                  m_treeBrowse.DrillDown(i);
                }
              }
              catch
              {
              }
            }


            return true;

          default:
            return base.OnGestureEvent(type, x, y, Param1, Param2, MouseAbsX, MouseAbsY);
        }
      }
      return true;
    }

    /// <summary>
    /// SpeedDialLists is told first, then the view repaints so the tree shows the new data.
    /// </summary>
    public void UnderlyingDataChanged()
    {
      m_lists.UnderlyingDataChanged();

      Refresh();
    }

    public override void OnLosingVisibility()
    {
      // Frees the cached background while the screen is hidden. OnGettingVisibility caches it
      // again.
      JalbeVan.Win32Bitmap b3 = BitmapCache.GetBitmap((int)TellyBitmaps.SpeedDialBackground);

      if (b3 != null)
      {
        b3.UnCache();
      }
    }

    public override void OnGettingVisibility()
    {
      JalbeVan.Win32Bitmap b3 = BitmapCache.GetBitmap((int)TellyBitmaps.SpeedDialBackground);

      if (b3 != null)
      {
        b3.Cache();
      }
    }

    public override void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
    {
      JalbeVan.Win32Bitmap b3 = BitmapCache.GetBitmap((int)TellyBitmaps.SpeedDialBackground);

      // The bitmap is drawn unscaled at the view origin. If it is not loaded, the clip area is
      // filled with black instead.
      if (b3 != null)
        b3.BitBlt(hdc, StartX, StartY);
      else
        JalbeVan.Win32Bitmap.Fill(hdc, System.Drawing.Color.Black, StartX, StartY, ClipRect.Width, ClipRect.Height);
    }

    /// <summary>
    /// Only SpeedDialEntry and SpeedDialEntryAlt provide a number. For any other type the number
    /// stays null and nothing is raised. A null name becomes "Unknown", and since only null is
    /// checked, an empty number still produces a call.
    /// </summary>
    private void CallItem(Item item)
    {
      string number   = null;
      string fullname = null;

      if (item.Type == Types.SpeedDialEntry)
      {
        SpeedDialEntry sde = (SpeedDialEntry)item;

        number   = sde.Number;
        fullname = sde.Name;
      }

      if (item.Type == Types.SpeedDialEntryAlt)
      {
        SpeedDialAlternateNumbers sda = (SpeedDialAlternateNumbers)item;

        number   = sda.Number;
        fullname = sda.Name;
      }


      if (number != null)
      {
        if (fullname == null)
          fullname = "Unknown";

        if (makeACall != null)
          makeACall(new MakeACallArgs(fullname, number));
      }
    }

    private void m_treeBrowse_ItemPressAndHoldEvent(PushAndHoldArgs paha)
    {
      CallItem(paha.Item);
    }

    /// <summary>
    /// Only list headers (StartHere) update visibility in SpeedDialLists, but a save is requested
    /// on every node change.
    /// </summary>
    private void m_treeBrowse_TreeNodeChangingEvent(TreeNodeChangingArgs tnca)
    {
      if (tnca.Node.Type == Types.StartHere)
        m_lists.ListVisibilityChanged(tnca.Expanding, (SpeedDialList)tnca.Node);

      if (saveSpeedDialList != null)
        saveSpeedDialList();
    }

    private void m_treeBrowse_TreeBrowseQueryEmptyStringEvent(TreeBrowseQueryEmptyStringArgs tbqsa)
    {
      tbqsa.Text = PelrorenPagesManager.DefaultLangaugePostLoadedString((int)TellyStrings.NoSpeedDialEntriesforthiscategory);
    }

		#region Events

    /// <summary>
    /// Backing delegates for the custom event accessors below. Each add and remove changes them
    /// under lock(this).
    /// </summary>
    SettingsButtonPressedDelegate settingsButtonPressed;
    MakeACallDelegate makeACall;
    SaveSpeedDialListDelegate saveSpeedDialList;

    public event SettingsButtonPressedDelegate SettingsButtonPressedEvent
    {
      add
      {
        lock(this)
        {
          settingsButtonPressed += value;
        }
      }

      remove
      {
        lock(this)
        {
          settingsButtonPressed -= value;
        }
      }
    }

    public event MakeACallDelegate MakeACallEvent
    {
      add
      {
        lock(this)
        {
          makeACall += value;
        }
      }

      remove
      {
        lock(this)
        {
          makeACall -= value;
        }
      }
    }
    public event SaveSpeedDialListDelegate SaveSpeedDialListEvent
    {
      add
      {
        lock(this)
        {
          saveSpeedDialList += value;
        }
      }

      remove
      {
        lock(this)
        {
          saveSpeedDialList -= value;
        }
      }
    }


		#endregion

		#region Member variables

    private bool m_loading = true;
    private int  m_showWhichLoad = 1;

    private Rectangle m_rectTB;

    private TreeBrowse m_treeBrowse;
    private JalbeVan.Button m_gearsButton;
    private SpeedDialLists m_lists;

		#endregion
	}
}
