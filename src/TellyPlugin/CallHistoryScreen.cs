/*
 * Shows the call history as a tree browser over the shared CallHistories data, and turns a
 * selected entry into a MakeACallEvent. Gestures go to the tree browser first, and only what it
 * declines is handled here: F3 or a press-and-hold dials the item through CallItem. A 1-second
 * heartbeat flips the history's time display mode every second tick and repaints while the screen
 * is visible. The background bitmap is cached only while the screen is shown.
 */
using System;
using System.Drawing;
using WinCE;

using JalbeVan;

namespace TellyPlugin
{
	/// <summary>
	/// Carries the name and number that CallItem hands to MakeACallEvent subscribers; both are
	/// stored exactly as given.
	/// </summary>
	public class MakeACallArgs 
	{
		public string Name;
		public string Number;

		public MakeACallArgs (string name, string number)
		{
			Name=name;
			Number=number;
		}
	}

	public class CallHistoryScreen : JalbeVan.View
	{

		public event MakeACallDelegate MakeACallEvent;
		private Rectangle m_rectTB;
		private JalbeVan.TreeBrowse m_treeBrowse;
		/// <summary>
		/// Heartbeat countdown that starts at 0, so the very first tick already toggles the time
		/// mode.
		/// </summary>
		private int m_changeInfoCount;
		private CallHistories m_histories;

		public CallHistoryScreen(ViewCreate vc, CallHistories histories) : base(vc)
		{
			m_histories = histories;

			// The copy is forced visible and given the header render style, so the child tree
			// browser gets its own creation settings and vc itself is left untouched.
			ViewCreate vc2 = vc.MakeCopy;
			vc2.Visible = true;
			vc2.RenderType = (int)TellyRenderStyles.CallHistoryHeader;

			m_treeBrowse = new TreeBrowse(histories.Data, (int)TellyRenderStyles.CallHistoryEntry, vc2);
			// Both here and in OnNewTheme, the theme's Y position for this screen is also the
			// browser's background offset, so browser and screen background stay aligned.
			m_treeBrowse.BackgroundPixelOffset = PointCache.GetPoint((int)TellySizesAndPositions.CallHistoryScreen).Y;
			m_treeBrowse.TreeBrowseQueryEmptyStringEvent += new TreeBrowseQueryEmptyStringDelegate(m_treeBrowse_TreeBrowseQueryEmptyStringEvent);
			m_treeBrowse.ItemPressAndHoldEvent += new ItemPressAndHoldDelegate(m_treeBrowse_ItemPressAndHoldEvent);
			AddChildView(m_treeBrowse);

			// Static heartbeat subscription; the handler runs whether or not the screen is
			// visible.
			PelrorenPagesManager.Heartbeat1.Tick += new EventHandler(Heartbeat1_Tick);

			ConstructorComplete();
		}

		public override void OnLosingVisibility()
		{
			// Drop the background from the cache while hidden; OnGettingVisibility caches it
			// again.
			Win32Bitmap bmp =
				BitmapCache.GetBitmap((int)TellyBitmaps.CallHistoryBackGround);			
			if (bmp!=null)
				bmp.UnCache();
		}

		public override void OnGettingVisibility()
		{
			// Showing the history clears the missed-call indicator before the background is
			// cached.
			HacksAndHelpers.Helpers.RemoveMissedCallIcon();

			Win32Bitmap bmp =
				BitmapCache.GetBitmap((int)TellyBitmaps.CallHistoryBackGround);			
			if (bmp!=null)
				bmp.Cache();
		}

		public override void OnNewTheme()
		{
			// A theme change can move the browser's top edge, so the offset is refreshed before
			// RecalcSizes uses the same point.
			m_treeBrowse.BackgroundPixelOffset=
				PointCache.GetPoint((int)TellySizesAndPositions.CallHistoryScreen).Y;
			RecalcSizes();
		}

		public override void RecalcSizes()
		{		

			// RecalcSizes can run before the constructor has created the browser, hence the null
			// check.
			if (m_treeBrowse!=null)
			{
				m_rectTB.X=0;

				m_rectTB.Width=DX;

				m_rectTB.Y=
					PointCache.GetPoint((int)TellySizesAndPositions.CallHistoryScreen).Y;

				// The browser fills the remaining height below the themed top; e.g. DY 320 with Y
				// 40 gives a height of 280.
				m_rectTB.Height=DY-m_rectTB.Y;

				m_treeBrowse.Size=m_rectTB;
			}
		}

		public override void OnPaintClientArea(IntPtr hdc,Rectangle ClipRect,int StartX, int StartY)
		{
			Win32Bitmap bmp;
			
			bmp=BitmapCache.GetBitmap((int)TellyBitmaps.CallHistoryBackGround);

			// With no background bitmap, only the clip rectangle's area is filled black.
			if (bmp!=null)
				bmp.BitBlt(hdc,StartX,StartY);
			else
				Win32Bitmap.Fill(hdc,Color.Black,StartX,StartY,ClipRect.Width,ClipRect.Height);

		}

		public override bool OnGestureEvent(GestureTypes type,int x,int y,int Param1,int Param2, int MouseAbsX, 
				int MouseAbsY)
		{
			// Only gestures that the tree browser does not consume reach this switch. Every
			// KEYDOWN is reported handled, whatever the key.
			if (!m_treeBrowse.OnGestureEvent(type,x,y,Param1,Param2,MouseAbsX,MouseAbsY))
				switch (type)
				{
					case GestureTypes.KEYDOWN:
						switch (Param1)
						{
							case (int)Win32.VK.F3:
								// Any exception from the selected-index lookup, the cast or
								// CallItem is swallowed, so F3 with no valid selection does
								// nothing.
								try
								{
									JalbeVan.Item item=
										(JalbeVan.Item)
										m_treeBrowse.Items[m_treeBrowse.SelectedIndex];

									CallItem(item);
								}
								catch
								{}
								break;
						}
						return true;
				default:
					return base.OnGestureEvent (type, x, y, Param1, Param2, MouseAbsX, MouseAbsY);
				}
			else 
				return true;
		}

		/// <summary>
		/// Only CallHistoryEntry items supply a number; for any other item type number stays null
		/// and no event fires. A missing name becomes "Unknown". Nothing fires if there are no
		/// subscribers.
		/// </summary>
		private void CallItem(Item item)
		{
			string name=null;
			string number=null;

			if (item.Type==(JalbeVan.Types)TellyTypes.CallHistoryEntry)
			{
				CallHistoryEntry che=(CallHistoryEntry)item;

				number=che.Number;

				name=che.Name;
			}

			if (number!=null && MakeACallEvent!=null)
			{
				if (name==null)
					name="Unknown";
				MakeACallEvent(new MakeACallArgs(name,number));
			}
		}

		public  void ForceToMissedCalls()
		{
			// One tap sound plays; sounds and animations are then suppressed while the tree
			// collapses and opens node 0, and re-enabled afterwards.
			PelrorenPagesManager.TapSound();
			m_treeBrowse.NoSoundsorAnimations = true;
			m_treeBrowse.CloseupAll();
			m_treeBrowse.DrillDown(0);	
			m_treeBrowse.NoSoundsorAnimations = false;
		}
		
			private void m_treeBrowse_ItemPressAndHoldEvent(JalbeVan.PushAndHoldArgs paha)
		{
			CallItem (paha.Item);
		}

		/// <summary>
		/// Worked trace: 0 becomes -1, so it toggles and resets to 1; then 0, no toggle; then -1,
		/// toggle again. So ShowTime flips on every second tick.
		/// </summary>
		private void Heartbeat1_Tick(object sender, System.EventArgs e)
		{
			m_changeInfoCount--;
			if (m_changeInfoCount<0)
			{
				m_changeInfoCount=1;
				m_histories.CallHistoryTimeMode.ShowTime=
					!m_histories.CallHistoryTimeMode.ShowTime;

				if (Visible)
					Refresh();
			
			}
		}

		private void m_treeBrowse_TreeBrowseQueryEmptyStringEvent(JalbeVan.TreeBrowseQueryEmptyStringArgs tbqsa)
		{
			// Supplies the localized text the browser shows when its list has no items.
			tbqsa.Text=PelrorenPagesManager.DefaultLangaugePostLoadedString ((int)TellyStrings.ThisListIsCurrentlyEmpty);
		}
	}
}
