/*
 * Shows the voicemail screen: a background bitmap, an answering machine image drawn over it, and
 * an enter button. Pressing the button or the key handled in OnGestureEvent calls
 * PhoneCalls.CallVoiceMail through EnterVoiceMail. Both bitmaps are cached when the view becomes
 * visible and uncached when it is hidden.
 */
using System;
using System.Drawing;
using WinCE;

using JalbeVan;

namespace TellyPlugin
{
  public class VoiceMailScreen : JalbeVan.View
	{
    public VoiceMailScreen(JalbeVan.ViewCreate vc, PhoneCalls pc):
    base(vc)
    {
      m_phoneCalls = pc;

      JalbeVan.ViewCreate vc2 = vc.MakeCopy;
      vc2.Visible = true;

      m_enterButton = new Button((int)TellyRenderStyles.VMEnterButton, vc2);
      m_enterButton.ButtonClickEvent += new ButtonClickDelegate(m_enterButton_ButtonClickEvent);
      AddChildView(m_enterButton);

      ConstructorComplete();
    }

    public override void RecalcSizes()
    {
      // The button's position and size come from the VMScreenEnterButton entry, so they follow the
      // theme rather than fixed numbers.
      SizeView(m_enterButton, (int)TellySizesAndPositions.VMScreenEnterButton);
    }

    public override void OnLosingVisibility()
    {
      JalbeVan.Win32Bitmap b1 = BitmapCache.GetBitmap((int)TellyBitmaps.VoiceMail);

      if (b1 != null)
        b1.UnCache();

      b1 = BitmapCache.GetBitmap((int)TellyBitmaps.AnsweringMachine);

      if (b1 != null)
        b1.UnCache();
    }

    public override void OnGettingVisibility()
    {
      JalbeVan.Win32Bitmap b1 = BitmapCache.GetBitmap((int)TellyBitmaps.VoiceMail);

      if (b1 != null)
        b1.Cache();

      b1 = BitmapCache.GetBitmap((int)TellyBitmaps.AnsweringMachine);

      if (b1 != null)
        b1.Cache();
    }

    public override bool OnGestureEvent(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)    
    {
      // Only a KEYDOWN with Param1 0x72 is consumed here. Every other key and gesture falls
      // through to the base view.
      switch(type)
      {
        case GestureTypes.KEYDOWN:

          switch(Param1)
          {
            case 0x72://r
              EnterVoiceMail();
              return true;
          }
          break;
      }
      return base.OnGestureEvent(type, x, y, Param1, Param2, MouseAbsX, MouseAbsY);
    }

    public override void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
    {
      JalbeVan.Win32Bitmap b = BitmapCache.GetBitmap((int)TellyBitmaps.VoiceMail);

      // If the background is missing, the whole view (DX by DY) is filled with black, not just the
      // clip area.
      if (b != null)
        b.BitBlt(hdc, StartX, StartY);
      else
        JalbeVan.Win32Bitmap.Fill(hdc, System.Drawing.Color.Black, StartX, StartY, DX, DY);

      JalbeVan.Win32Bitmap b2 = BitmapCache.GetBitmap((int)TellyBitmaps.AnsweringMachine);

      // The answering machine image is drawn at a fixed offset of 34,59 from the view origin, on
      // top of whichever background was painted, and only if it is loaded.
      if (b2 != null)
        b2.BitBlt(hdc, StartX + 34, StartY + 59);

    }

    private void m_enterButton_ButtonClickEvent(int ID)
    {
      EnterVoiceMail();
    }

    public void EnterVoiceMail()
    {
      m_phoneCalls.CallVoiceMail();
    }

    /// <summary>
    /// Backing delegate for MakeACallEvent, changed only under lock(this).
    /// </summary>
    MakeACallDelegate makeACall;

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

    private JalbeVan.Button m_enterButton;

    PhoneCalls m_phoneCalls;
    
	}
}
