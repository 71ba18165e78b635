/*
 * Carries which button closed a speed dial sub-screen. The value is set once in the constructor
 * and read through PressedButton.
 */
namespace TellyPlugin
{
  public class SpeedDialScreenCloseEventArgs
  {
    public SpeedDialScreenCloseEventArgs(TellyTapTypes ttt)
    {
      m_pressedButton = ttt;
    }

    public TellyTapTypes PressedButton
    {
      get
      {
        return m_pressedButton;
      }
    }

    private TellyTapTypes m_pressedButton;
  }
}
