/*
 * Asks the user for the name of a new speed dial list. A prompt is painted across the top, a
 * native text box sits under it on the main form, and OK and Cancel buttons sit below. The text
 * box starts hidden and is shown and hidden with this view through OnGettingVisibility and
 * OnLosingVisibility. Either button raises SpeedDialScreenCloseEvent with its tap type, and the
 * listener then reads the typed name through Text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime;

using JalbeVan;
using WinCE;

namespace TellyPlugin
{
  public class NewSpeedDialListNameScreen : JalbeVan.View
	{
    public NewSpeedDialListNameScreen(JalbeVan.ViewCreate vc, SpeedDialLists lists): base(vc)
    {
      m_lists = lists;

      // The child buttons get a copy of the creation settings with Visible set, so setting Visible
      // here does not change the vc given to the base constructor.
      JalbeVan.ViewCreate vc2 = vc.MakeCopy;

      vc2.Visible = true;

      // The prompt is read once here and painted on every OnPaintClientArea.
      m_help = vc.PelrorenPagesManager.DefaultLangaugePostLoadedString((int)TellyStrings.Please_enter_the_name_of_the_new_list);

      m_OKButton = new JalbeVan.Button((int)TellyTapTypes.OKButton, (int)TellyRenderStyles.SpeedDialStandardOKButton, vc2);
      AddChildView(m_OKButton);

      m_CancelButton = new JalbeVan.Button((int)TellyTapTypes.CancelButton, (int)TellyRenderStyles.SpeedDialStandardCancelButton, vc2);
      AddChildView(m_CancelButton);

      m_OKButton.ButtonClickEvent += new JalbeVan.ButtonClickDelegate(m_OKButton_ButtonClickEvent);
      m_CancelButton.ButtonClickEvent += new JalbeVan.ButtonClickDelegate(m_CancelButton_ButtonClickEvent);

      // The text box is a plain Windows Forms control, not a framework view, so it is added
      // straight to the main form's Controls and placed in that form's coordinates at 5,65 with
      // size 230x22.
      m_textBox = new TextBox();

      ((Control)m_textBox).Location = new Point(5, 65);
      ((Control)m_textBox).Size     = new Size(230, 22);
      ((Control)m_textBox).Visible  = false;
      ((Control)m_textBox).Text     = "";
      ((Control)m_textBox).GotFocus += new EventHandler(m_textBox_GotFocus);
      ((Control)m_textBox).LostFocus += new EventHandler(m_textBox_LostFocus);

      ((Control)PelrorenPagesManager.MainForm).Controls.Add((Control)m_textBox);

      ConstructorComplete();
    }

    /// <summary>
    /// Every gesture is reported as handled, and the base view never sees it.
    /// </summary>
    public override bool OnGestureEvent(JalbeVan.GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)
    {
      return true;
    }

    public override void OnLosingVisibility()
    {
      // This hides the text box, gives focus back to the main form and posts the same 0x8002
      // message that LostFocus posts. Any exception is swallowed, so hiding the view never throws.
      try
      {
        ((Control)m_textBox).Visible = false;
        ((Control)PelrorenPagesManager.MainForm).Focus();
        HacksAndHelpers.BubbleKiller.PostMessage(PelrorenPagesManager.hWnd, 0x8002, 0, 0);
      }
      catch
      {
      }
    }

    public override void OnGettingVisibility()
    {
      ((Control)m_textBox).Visible = true;
    }

    /// <summary>
    /// The layout is fixed: two 96x36 buttons side by side at y=100, OK spanning x 16 to 112 and
    /// Cancel spanning x 128 to 224. The text box is not moved here.
    /// </summary>
    public override void RecalcSizes()
    {
      m_rectOKButton.X = 16;
      m_rectOKButton.Width = 96;
      m_rectOKButton.Y = 100;
      m_rectOKButton.Height = 36;

      m_rectCancelButton.X = 128;
      m_rectCancelButton.Width = 96;
      m_rectCancelButton.Y = 100;
      m_rectCancelButton.Height = 36;

      m_OKButton.Size = m_rectOKButton;
      m_CancelButton.Size = m_rectCancelButton;
    }

    /// <summary>
    /// The args carry which button closed the screen. Nothing is raised when no handler is
    /// attached.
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

    /// <summary>
    /// This reads the text box's current contents directly. It is empty until the user types,
    /// because the constructor sets it to "", and nothing trims or checks it.
    /// </summary>
    public string Text
    {
      get
      {
        return ((Control)m_textBox).Text;
      }
    }

    private void m_CancelButton_ButtonClickEvent(int ID)
    {
      FireButtonCloseEvent(TellyTapTypes.CancelButton);
    }

    public override void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
    {
      Theme.ThemeElement((int)RenderTypes.Default).Background.TileBlt(hdc, StartX, StartY, ClipRect.Width, ClipRect.Height);


      // DT.SINGLELINE keeps the prompt on one vertically centred line, and DrawText clips it to
      // the rectangle rather than wrapping it.
      using(WinCE.Gdi g = WinCE.Gdi.FromHdc(hdc))
      {

        g.Font = JalbeVan.CachedFonts.GetFont((int)TellyFonts.ConfigSpeedDialGeneral);
        g.TextColor = JalbeVan.CachedColors.GetColor((int)TellyFonts.ConfigSpeedDialGeneral);

        WinCE.Win32.RECT r = new WinCE.Win32.RECT(StartX + 10, StartY, ClipRect.Width - 20, 50);

        g.DrawText(m_help, r, WinCE.Win32.DT.SINGLELINE|WinCE.Win32.DT.LEFT|WinCE.Win32.DT.VCENTER);
      }
    }

    SpeedDialLists m_lists;

    private Rectangle m_rectOKButton;
    private Rectangle m_rectCancelButton;

    private string m_help;
    private JalbeVan.Button m_OKButton;
    private JalbeVan.Button m_CancelButton;

    
    private void inputPanel_EnabledChanged(object sender, EventArgs e)
    {
      RecalcSizes();
      Refresh();
    }

    private TextBox m_textBox;

    
    /// <summary>
    /// Raised with OKButton or CancelButton. This screen never hides itself, so the listener
    /// decides what is shown next.
    /// </summary>
    public event SpeedDialScreenCloseEventDelegate SpeedDialScreenCloseEvent;

    private void m_textBox_GotFocus(object sender, EventArgs e)
    {
      try
      {
        // Posts 0x8001 to the main window when the box gains focus. It pairs with 0x8002 from
        // LostFocus and OnLosingVisibility, and any exception is swallowed.
        HacksAndHelpers.BubbleKiller.PostMessage(PelrorenPagesManager.hWnd, 0x8001, 0, 0);
      }
      catch
      {
      }
    }

    private void m_textBox_LostFocus(object sender, EventArgs e)
    {
      try
      {
        HacksAndHelpers.BubbleKiller.PostMessage(PelrorenPagesManager.hWnd, 0x8002, 0, 0);
      }
      catch
      {
      }
    }
  }
}
