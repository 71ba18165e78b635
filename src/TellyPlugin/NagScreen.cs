/*
 * Shows the registration prompt with a key text box and a register button. With trial days left, a
 * visibility ping after construction starts a three-tick Heartbeat1 countdown that ends by adding
 * the OK button, which raises NagScreenClosedEvent. With no days left the countdown is disabled,
 * and a Done button, which closes the main form, is shown instead. A valid key swaps the buttons
 * for Done.
 */
using System;
using System.Drawing;
using JalbeVan;

namespace TellyPlugin
{
	public class NagScreen : View
	{
		private Rectangle m_rectRegisterButton;
		private Rectangle m_rectOKButton;
		private Rectangle m_rectDoneButton;

		private Button m_OKButton;
		private Button m_registerButton;
		private Button m_DoneButton;

		private System.Windows.Forms.TextBox  m_textBox;
		private System.Windows.Forms.MainMenu m_mainMenu;

		private string       m_prompt;
		private Registration m_registration;
		/// <summary>
		/// -1 means the OK-button countdown has not started, 0 means it is finished or disabled,
		/// and above 0 is the number of ticks left.
		/// </summary>
		private int          m_ticksTillButtonAppears;

		public event NagScreenClosedDelegate NagScreenClosedEvent;

		/// <summary>
		/// Stays true until the constructor ends, so visibility pings raised while child views are
		/// added cannot start the countdown early.
		/// </summary>
		private bool m_ignoreVisibilyPing = true;

		public NagScreen( ViewCreate vc, Registration registration ) : base( vc )
		{
			ViewCreate buttonCreate = vc.MakeCopy;
			buttonCreate.Visible = true;

			m_registration = registration;
			m_ticksTillButtonAppears = -1;

			m_registerButton = new Button( 10009, 10008, buttonCreate );
			AddChildView( m_registerButton );
			m_OKButton   = new Button( 10000, 10009, buttonCreate );
			// OK and Done are not added as children here; they are added later by the tick, expiry
			// or successful-key paths.
			m_DoneButton = new Button( 10000, 10000, buttonCreate );
			m_DoneButton.ButtonClickEvent += new ButtonClickDelegate( m_DoneButton_ButtonClickEvent );

			if( m_registration.NumberOfDaysLeft > 0 )
			{
				m_prompt = registration.OwnerName + ": "
					+ vc.PelrorenPagesManager.DefaultLangaugePostLoadedString( 2062 ) + " "
					+ Convert.ToString( m_registration.NumberOfDaysLeft ) + " "
					+ vc.PelrorenPagesManager.DefaultLangaugePostLoadedString( 2063 );
			}
			else
			{
				m_prompt = vc.PelrorenPagesManager.DefaultLangaugePostLoadedString( 2065 );
				// Zero keeps OnGettingVisibility from starting the countdown, so the OK button is
				// never added on this path.
				m_ticksTillButtonAppears = 0;
				AddChildView( m_DoneButton );
				RecalcSizes();
				Refresh();
			}

			m_OKButton.ButtonClickEvent       += new ButtonClickDelegate( m_OKButton_ButtonClickEvent );
			m_registerButton.ButtonClickEvent += new ButtonClickDelegate( m_registerButton_ButtonClickEvent );

			m_textBox = new System.Windows.Forms.TextBox();
			m_textBox.Location = new Point( 95, 90 );
			m_textBox.Size     = new Size( 50, 22 );
			m_textBox.Visible  = true;
			m_textBox.Text     = "";
			m_textBox.GotFocus  += new EventHandler( m_textBox_GotFocus );
			m_textBox.LostFocus += new EventHandler( m_textBox_LostFocus );

			PelrorenPagesManager.Heartbeat1.Tick += new EventHandler( Heartbeat1_Tick );

			ConstructorComplete();
			m_ignoreVisibilyPing = false;
		}

		public override void OnGettingVisibility()
		{
			if( !m_ignoreVisibilyPing && m_ticksTillButtonAppears == -1 )
				m_ticksTillButtonAppears = 3;

			if( m_textBox != null )
				PelrorenPagesManager.MainForm.Controls.Add( m_textBox );
		}

		public override void RecalcSizes()
		{
			// Register spans x 20 to 116 and OK spans x 124 to 220, both at y 135 and 36 high;
			// Done reuses OK's rectangle, so it sits in the same spot.
			m_rectRegisterButton.X      = 20;
			m_rectRegisterButton.Width  = 96;
			m_rectRegisterButton.Y      = 135;
			m_rectRegisterButton.Height = 36;
			m_registerButton.Size = m_rectRegisterButton;

			m_rectOKButton.X      = 124;
			m_rectOKButton.Width  = 96;
			m_rectOKButton.Y      = 135;
			m_rectOKButton.Height = 36;
			m_OKButton.Size   = m_rectOKButton;
			m_DoneButton.Size = m_rectOKButton;
		}

		private void LoseTheMenus()
		{
			// Takes the key box off the main form, which OnGettingVisibility re-adds, and posts
			// the same message the box's LostFocus handler posts; a failed post is ignored.
			PelrorenPagesManager.MainForm.Controls.Remove( m_textBox );
			PelrorenPagesManager.MainForm.Focus();
			try
			{
				HacksAndHelpers.BubbleKiller.PostMessage( PelrorenPagesManager.hWnd, 0x8002u, 0, 0 );
			}
			catch
			{
			}
		}

		private void m_registerButton_ButtonClickEvent( int ID )
		{
			// A rejected key only clears the box for another try.
			m_registration.TryKey( m_textBox.Text );

			if( m_registration.IsFullyRegistered )
			{
				m_prompt = PelrorenPagesManager.DefaultLangaugePostLoadedString( 2061 );
				RemoveChildView( m_OKButton );
				RemoveChildView( m_registerButton );
				AddChildView( m_DoneButton );
				LoseTheMenus();
				return;
			}

			m_textBox.Text = "";
		}

		private void m_OKButton_ButtonClickEvent( int ID )
		{
			LoseTheMenus();
			if( NagScreenClosedEvent != null )
				NagScreenClosedEvent();
		}

		public override void OnPaintClientArea( IntPtr hdc, Rectangle ClipRect, int StartX, int StartY )
		{
			// Tiles theme element 1 over the clip area, then draws the prompt word-wrapped and
			// centred in bold 10-point Tahoma, in a rectangle built from StartX+5, StartY+5,
			// ClipRect.Width-10 and 100.
			Theme.ThemeElement( 1 ).Background.TileBlt( hdc, StartX, StartY, ClipRect.Width, ClipRect.Height );

			using( WinCE.Gdi gdi = WinCE.Gdi.FromHdc( hdc ) )
			{
				gdi.Font      = (WinCE.FontGdi)WinCE.FontCache.CreateFont( "Tahoma", 10f, FontStyle.Bold );
				gdi.TextColor = Color.Black;
				WinCE.Win32.RECT textRect = new WinCE.Win32.RECT( StartX + 5, StartY + 5, ClipRect.Width - 10, 100 );
				gdi.DrawText( m_prompt, textRect, WinCE.Win32.DT.WORDBREAK | WinCE.Win32.DT.CENTER );
			}
		}

		private void inputPanel_EnabledChanged( object sender, EventArgs e )
		{
			RecalcSizes();
			Refresh();
		}

		private void m_textBox_GotFocus( object sender, EventArgs e )
		{
			try
			{
				HacksAndHelpers.BubbleKiller.PostMessage( PelrorenPagesManager.hWnd, 0x8001u, 0, 0 );
			}
			catch
			{
			}
		}

		private void m_textBox_LostFocus( object sender, EventArgs e )
		{
			try
			{
				HacksAndHelpers.BubbleKiller.PostMessage( PelrorenPagesManager.hWnd, 0x8002u, 0, 0 );
			}
			catch
			{
			}
		}

		private void Heartbeat1_Tick( object sender, EventArgs e )
		{
			if( m_ticksTillButtonAppears > 0 )
			{
				m_ticksTillButtonAppears--;
				if( m_ticksTillButtonAppears == 0 )
				{
					AddChildView( m_OKButton );
					RecalcSizes();
					Refresh();
				}
			}
		}

		private void m_DoneButton_ButtonClickEvent( int ID )
		{
			PelrorenPagesManager.MainForm.Close();
		}
	}
}
