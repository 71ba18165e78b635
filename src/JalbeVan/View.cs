using System;
using System.Drawing;
using WinCE;

#if WindowsCE
using Microsoft.WindowsCE.Forms;
#endif

#if PocketPC
using Microsoft.WindowsCE.Forms;
#endif

namespace JalbeVan
{
	/// <summary>
	/// Summary description for View.
	/// </summary>
	public class View : IView
	{
		private Rectangle m_clientSize;
		private IView m_parent;	//Our parent control
		private bool m_visible;	//Are we visible?
		private static View m_Capture = null;
		private static View m_Focus = null;
		private ITheme m_theme;	//What kind of theme do we use to draw
		private uint m_style;
		private PelrorenPagesManager m_screenRenderManager;	//Who manages which things get put on the screen
		private System.Collections.ArrayList m_childControls;	//What items does this list contain
		private Rectangle m_clientClipRect;
		private int m_renderType;	//What do we use to render the caption
		private string m_name;		//The Name of this item
		private bool m_paintsClient;	//Should this item paint the client area of itself?
		private bool m_redraw;
		private bool m_Pressed; //Is the mouse up over the same item as mouse down?
		private Item m_currentItem;
		private int m_tapType;
		private bool m_hasFocus;
		private bool m_active;


		public virtual event ItemTapDelegate ItemTapEvent;
		public virtual event SelChangedDelegate SelChangedEvent;
		public virtual event RenderItemDelegate RenderItemEvent;
		public virtual event GestureActionDelegate GestureActionEvent;
		public virtual event ItemPressAndHoldDelegate ItemPressAndHoldEvent;
		public virtual event ViewHideDelegate ViewHideEvent;
		public virtual event ViewFocusChangedDelegate ViewFocusChangedEvent;

		private int m_width;
		private int m_height;
		private int m_clientX;
		private int m_clientY;

		private Rectangle m_windowRect;

		public View(ViewCreate vc)
		{
			m_childControls = new System.Collections.ArrayList();
			m_renderType = vc.RenderType;
			m_style = (uint)vc.Style;
			m_screenRenderManager = vc.PelrorenPagesManager;
			m_theme = vc.Theme;
			m_name = vc.Name;
			m_visible = vc.Visible;
			m_redraw = true;
			m_clientX = vc.Coordinates.X;
			m_clientY = vc.Coordinates.Y;
			m_width = vc.Coordinates.Width;
			m_height = vc.Coordinates.Height;
			if(m_screenRenderManager != null)
			{
				m_screenRenderManager.AddViewToAllViews(this);
				m_screenRenderManager.Heartbeat25.Tick += new EventHandler(Heartbeat25_Tick);
			}
		}

		~View()
		{
			PelrorenPagesManager.RemoveViewFromAllViews(this);
		}

		private bool m_enabled = true;

		private bool m_forcedResize;

		public bool ForcedResize
		{
			get{ return m_forcedResize; }
			set{ m_forcedResize = value; }
		}

		public int CurrentTapType
		{
			get { return m_tapType; }
		}

		public bool Enabled
		{
			get{ return m_enabled; }
			set { m_enabled = value;}
		}

		public bool HasFocus
		{
			get{ return m_hasFocus; }
			set{ 
				if(m_hasFocus == value)
					return;		//no change
				m_hasFocus = value; 
				if(ViewFocusChangedEvent != null)
				{
					ViewFocusChangedEvent(new FocusChangedArgs(this, value));
				}
			}
		}

		//Get the item that we are currently tapping
		public Item CurrentTapItem
		{
			get{ return m_currentItem; }
		}

		public virtual ItemCollection Items
		{
			get{ return null; }
			set{ return;}
		}

		public bool Active
		{
			get{ return m_active; }
			set{ m_active = value; }
		}

		public virtual bool IsItPressed(GestureActionArgs gaa, ref int taptype)	//Someone else might override this to allow different types of buttons
		{
			if(gaa.Selected == false)	
			{	
				taptype = 1;	//No One can tap a deselected item
				return false;
			}

			taptype = gaa.ThemeElement.TapType(gaa.Item, gaa.Item.GetCustomRenderType(RenderType), 
				gaa.x, gaa.y, gaa.Selected);
			return (taptype != 1);
		}

		public bool ThemeButtonInAction
		{
			get{ return (m_currentItem != null);}
		}

		//An event that views can listen to
		public virtual void OnNewTheme()
		{
			return;
		}

		public virtual bool Pressed
		{
			get{ return m_Pressed;}
		}
		
		public void BringChildToTop(View child)
		{
			for(int i = 0; i < m_childControls.Count; i++)
			{
				if(child == (View) m_childControls[i])
				{
					m_childControls.RemoveAt(i);
					m_childControls.Insert(0, child);
					return;
				}
			}
		}


		public virtual bool GestureActionEventReciever(GestureActionArgs gaa)
		{
			switch(gaa.GestureType)
			{
					//Check to see if a button is pressed
				case GestureTypes.MOUSEDOWN:

					if(m_currentItem == null)
					{
						m_Pressed = IsItPressed(gaa, ref m_tapType);
						if(m_Pressed == true)
						{
							m_currentItem = gaa.Item;
							Refresh();
						}
					}
					break;
				case GestureTypes.MOUSEMOVE:
					//Uncheck, or recheck the button
					int tmpTapType = 0;
					if(m_currentItem != null)
					{

						bool oldPress = m_Pressed;
						m_Pressed = false;
						if(gaa.Item == m_currentItem)
						{
							if((IsItPressed(gaa, ref tmpTapType) && tmpTapType == m_tapType))
							{
								m_Pressed = true;
							}
						}
						if(m_Pressed != oldPress)
							Refresh();
					}
					break;
				case GestureTypes.MOUSEUP: 
				case GestureTypes.SECONDMOUSEUP: 

					if(m_currentItem != null)
					{
						int tapType = 0;
						if(IsItPressed(gaa, ref tapType))
						{
							if(tapType == m_tapType && m_currentItem == gaa.Item)
							{
								PelrorenPagesManager.TapSound();	//Beep beep
								TapArgs ta = new TapArgs(m_currentItem, Items, gaa.x, gaa.y, gaa.ThemeElement, m_tapType, gaa.Index);

								if(ItemTapEvent != null)
									ItemTapEvent(ta);
							}
							else
							{
								m_tapType = 0;
							}
						}

						m_Pressed = false;
				
				
						m_currentItem = null;
						Refresh();
					}

                    break;

                default:
                    return false;
			}

            return true;
		}

		//Indicate that we should repaint
		public bool Redraw
		{
			get{ return m_redraw;}
			set{ m_redraw = value;
				   for(int i = 0; i < m_childControls.Count; i++)
				{
					((View)m_childControls[i]).Redraw = value;
				}
			}
		}

		public void Dispose()
		{
			for(int i = m_childControls.Count-1; i >=0; i--)
			{
				((View)m_childControls[i]).Dispose();
				m_childControls.RemoveAt(i);
			}
			if(m_screenRenderManager != null)
			{
				m_screenRenderManager.Heartbeat25.Tick -= new EventHandler(Heartbeat25_Tick);
				m_screenRenderManager.RemoveViewFromAllViews(this);
			}
		}

		//Returns the CONTROL type for this control
		public virtual int RenderType
		{
			get{ return m_renderType;}
			set{ m_renderType = value;}
		}

		public void AddChildView(IView view)
		{
			if(view == null)
				return;
			m_childControls.Add(view);
			view.Parent = this;
		}
		
		public string Name
		{
			get{ return m_name;}
			set{ m_name = value;}
		}

		public bool PaintsClient
		{
			get{ return m_paintsClient;}
			set{ m_paintsClient = value;}
		}
		 
		public virtual bool OnGestureEvent(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)
		{
			switch(type)
			{
				case(GestureTypes.MOUSEUP):
				case(GestureTypes.MOUSEMOVE):
				case(GestureTypes.MOUSEDOWN):
					return true;
			}
			return false;
		}

		public virtual bool OnCaptionGestureEvent(GestureTypes type, int x, int y, 
                                                  int Param1, int Param2, 
			                                      int MouseAbsX, int MouseAbsY)
		{
			return false;
		}
		
		public bool HandleCaptionGesture(GestureTypes type, int x, int y, 
                                         int Param1, int Param2, int MouseAbsX, int MouseAbsY)
		{
			if(m_Capture == null)						// no capture, must be a new event
			{
				if(x > DX || y > CaptionHeight)
					return false;
			}
			return OnCaptionGestureEvent(type, x, y, Param1, Param2, MouseAbsX, MouseAbsY);
		}

		public virtual void OnLoseFocus(View view)
		{
			if(Parent != null)
				Parent.OnLoseFocus(this);
		}
		
		public virtual void OnGetFocus(View view)
		{
            if (Parent == null)
                return;

            Parent.OnGetFocus(this);
		}

		public bool HandleGesture(GestureTypes type,
                                  int ParentX, 
                                  int ParentY, 
                                  int Param1, 
                                  int Param2, 
                                  int MouseAbsX, 
                                  int MouseAbsY)
		{
			bool IsDrag = (type == GestureTypes.LASTDRAG 
				 || type == GestureTypes.LEFTDRAG 
				 || type == GestureTypes.RIGHTDRAG 
				 || type == GestureTypes.UPDRAG 
				 || type == GestureTypes.DOWNDRAG);

			//Handle gesture capture
			if(m_Capture != null  &&  !IsDrag)		//Since stuff is dissabled, events aren't passed to the parent anymore
			{

				int ox = ParentX - m_Capture.AbsX;
				int oy = ParentY - m_Capture.AbsY;

				bool rv = false;
				//do the caption first
				if ((m_Capture.Style & StyleType.Caption)!= 0)
				{
					rv |= m_Capture.HandleCaptionGesture(type, ox, 
                        oy, Param1, Param2, MouseAbsX, MouseAbsY);
				}
				if (!rv)
					rv = m_Capture.OnGestureEvent(type,ox-m_Capture.ClientOrgX,oy-m_Capture.ClientOrgY, Param1, Param2, MouseAbsX, MouseAbsY);

				if (type == GestureTypes.SECONDMOUSEUP )
					m_Capture = null;

				return rv;

			}
			else
			{
				//Show this item?
				if(m_visible == false)
					return false;	//Don't handle the gesture, if we are not visible

				//Handle mouse capture
				if(type != GestureTypes.KEYDOWN)	//allow keydown messages to get through
				{
					if(ParentX < X ||
						ParentX > X + DX ||
						ParentY < Y ||
				 		ParentY > Y + DY)
							return false;
				}
				int ax = ParentX - X - ClientOrgX;	//Adjust the coordinates to view local coordinates
				int ay = ParentY - Y - ClientOrgY;	//Adjust the coordinates to view local coordinates

				//Must check for mouse capture
				if (type != GestureTypes.KEYDOWN)	
				{
					for(int i= 0; i < m_childControls.Count; i++)
					{
						if(((IView)m_childControls[i]).Visible == false)
							continue;
						if((((IView)m_childControls[i])).HandleGesture(type, ax, ay, Param1, Param2, MouseAbsX, MouseAbsY))
							return true;
					}
				}
				//Handle non mouse capture

				//takes care of the caption/title bar messages if any
				bool rv = false;
				if (type != GestureTypes.KEYDOWN) 
				  if ((Style & StyleType.Caption)!=0)
					rv =  HandleCaptionGesture(type, ax+ClientOrgX, 
                        ay+ClientOrgY, Param1, Param2, MouseAbsX, MouseAbsY);


				//Set capture variables
				bool gotDown = (type == GestureTypes.MOUSEDOWN);
				bool gotUp = (type == GestureTypes.MOUSEUP);

				if (!rv)
					rv |= OnGestureEvent(type, ax, ay, Param1, Param2, MouseAbsX, MouseAbsY);

				if (rv)		//Handler returns true if it ate the message
				{
					if(gotDown)
					{
						if(m_Capture == null)
						{
							HasFocus = true;
							m_Capture = this;
							if(m_Focus != null)
							{
								if(m_Focus != this)
								{
									m_Focus.HasFocus = false;
									m_Focus.OnLoseFocus(m_Focus);
									m_Focus = this;
								}
							}
							else
								m_Focus = this;
							OnGetFocus(this);
						}
					}
				}
				if(gotUp)
				{
					m_Capture = null;
				}

				return rv;

			}

		}
		
		public void RemoveChildView(IView view)
		{
			for(int i=0;i<m_childControls.Count;i++)
			{
				if(((IView)m_childControls[i]) == view)
				{
					m_childControls.RemoveAt(i);
					return;
				}
			}
		}

		public virtual void RecalcSizes()
		{
			//Make the child controls take up the client area, equal in size
			int howManyVisible = 0;
			if(m_childControls != null)
			{
				for(int i = 0; i < m_childControls.Count; i++)
				{
					View v = (View) m_childControls[i];
					if(v.Visible)
						howManyVisible++;
				}
			}
			if(howManyVisible > 0)
			{
				int divheight = ClientDY/howManyVisible;	//find out how big we should make them			
				int row = 0;
				for(int i = 0; i < m_childControls.Count; i++)
				{
					Rectangle size = new Rectangle(0, row*divheight, DX, divheight);
					View v = (View) m_childControls[i];
					if(v.Visible)
						row++;		// a hidden child takes no room
					v.Size = size;
				}
			}

		}

		public void ConstructorComplete()
		{
			OnMoveOrResize();
		}

		public int ClientOrgX
		{
			get{ return 0;}
		}

		public int ClientOrgY
		{
			get{ return CaptionHeight;}
		}

		public void OnMoveOrResize()	//If we move, or resize...call this guy
		{
			m_windowRect.X = m_clientX;
			m_windowRect.Y = m_clientY;
			m_windowRect.Width = m_width;
			m_windowRect.Height = m_height;
			m_clientSize.X = 0;
			m_clientSize.Y = CaptionHeight;
			m_clientSize.Width = m_width;
			m_clientSize.Height = m_height-CaptionHeight;
			RecalcSizes();

		}

		public int X
		{
			get{ return m_clientX;}
			set{ m_clientX = value; 
				OnMoveOrResize();}
		}

		public int Y
		{
			get{ return m_clientY;}
			set{ m_clientY = value;
				OnMoveOrResize();}
		}

		public int DX
		{
			get{ return m_width;}
			set{ m_width = value;
				OnMoveOrResize();}
		}

		public int DY
		{
			get{return m_height;}
			set{
			   m_height = value;
				OnMoveOrResize();
			}
		}

		public int ClientDX
		{
			get{return m_clientSize.Width;}
		}

		public int ClientDY
		{
			get{return m_clientSize.Height;}
		}

		public int ClientX
		{
			get{return m_clientSize.X;}
		}

		public int ClientY
		{
			get{return m_clientSize.Y;}
		}

		public Rectangle Size
		{
			get{return new Rectangle(m_clientX, m_clientY,
				  m_width, m_height);}
			set{
				m_clientX = value.X;
				m_clientY = value.Y;
				m_width = value.Width;
				m_height = value.Height;
				OnMoveOrResize();
				OnProgramResized();
			}
		}

        protected virtual void OnProgramResized()
        {

        }

		public Rectangle AbsSize
		{
			get{ return new Rectangle(AbsX, AbsY, DX, DY);}
		}

		public int AbsX
		{
			get{ if(Parent == null) return 0; return Parent.AbsX + Parent.ClientOrgX + m_clientX;}
		}

		public int AbsY
		{
			get{ if(Parent == null) return 0; return Parent.AbsY + Parent.ClientOrgY + m_clientY;}
			set{ }
		}

		public int AbsDX
		{
			get{ return m_width;}
		}

		public int AbsDY
		{
			get{ return m_height;}
		}

		public IView Parent
		{
			get{ return m_parent;}
			set{ m_parent = value;}
		}

		public void Refresh()
		{
			if(m_visible == false)
				return;

			if(m_redraw == false)
				return;

            
			if(PelrorenPagesManager.Busy == false)
			{
				InternalRefresh();
			}
			else
				m_retryRefresh = true;
		}

		private bool m_retryRefresh = false;

		private void Heartbeat25_Tick(object sender,EventArgs e)
		{
			if(m_retryRefresh != false)
			{
				m_retryRefresh = false;
				Refresh();
			}
		}

		public void InternalRefresh()
		{
			if(m_visible == false)
				return;

			if(m_redraw == false)
				return;

			m_screenRenderManager.RenderViewToDevice(this, AbsX, AbsY, AbsDX, AbsDY);
		}


		//Used for multirendering
		public void DefaultPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
		{
			DefaultPaintClientAreaWithOffset(hdc, ClipRect, StartX, StartY, 0);
		}

		//Used for multirendering
		public void DefaultPaintClientAreaWithOffset(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY, int yOffset)
		{
			try
			{
				Theme.ThemeElement(m_renderType).Background.TileBltWithYOffset(hdc, StartX,
					StartY, ClipRect.Width, ClipRect.Height, yOffset);
			}
			catch
			{
							
			}
		}
		

		public virtual void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect,
                                              int StartX, int StartY)
		{
		}
		
		public void PaintClientArea(IntPtr hdc, Rectangle ClipRect, int x, int y)
		{
			if(m_visible == false)
				return;
			if(ClipRect.Width == 0 || ClipRect.Height == 0)
				return;

			OnPaintClientArea(hdc, ClipRect, x, y);
			//Render Client Children Controls
			for(int i=m_childControls.Count-1; i >= 0; i--)
			{
				View ctrl = (View) m_childControls[i];
				if(ctrl.Visible == true)
				{
					ctrl.InternalRefresh();
				}
			}

		}

        //Individual views can override this if they like
        public virtual int CaptionHeight
        {
            get
            {
                if(HasStyle(StyleType.Caption))
                    return 15;
                return 0;
            }
        }
		
        public virtual void onPaintCaption(IntPtr hdc, int x, int y, int dx, int dy)
        {
            ITheme theme = Theme;

            Win32Bitmap bit = theme.ThemeElement((int)RenderTypes.Default).Background;
            bit.TileBlt(hdc, x, y, dx, dy);

            if (m_name != null)
            {
                using (Gdi gdi = Gdi.FromHdc(hdc))
                {
                    gdi.Font = (FontGdi) FontCache.CreateFont("Tahoma", 8.0f, FontStyle.Regular);
                    gdi.TextColor = Color.Black;
                    gdi.DrawText(m_name, new Win32.RECT(x, y, dx, dy), Win32.DT.CENTER);
                }
            }

        }
		
		/// <summary>
		/// Called to cause a view to render itself to the screen
		/// </summary>
		public virtual void PaintView(IntPtr hdc, int x, int y, int dx, int dy)
		{
            if (PelrorenPagesManager.Debug)
            {
                x = 0; y = 0;
            }
			

			//Draw the caption
			if((Style & StyleType.Caption)!=0)
				onPaintCaption(hdc, x, y, dx, CaptionHeight);


			m_clientClipRect.Width = m_clientSize.Width;
			m_clientClipRect.Height = m_clientSize.Height;
			PaintClientArea(hdc,m_clientClipRect,
				x + m_clientSize.X,
				y + m_clientSize.Y);

		}

		public virtual void PaintViewToMemDC(IntPtr hdc, int x, int y, int dx, int dy)
		{

		}


		public virtual void SetChildrenVisibility(bool visible)
		{
			for(int i = 0; i < m_childControls.Count; i++)
			{
				((View) m_childControls[i]).Visible = visible;
			}
		}

		public virtual void OnLosingVisibility()
		{

		}

		public virtual void OnGettingVisibility()
		{

		}

		//Can a view be invisible
		public bool Visible
		{
			get{ return m_visible;}
			set{ m_visible = value;
				if(value == false)
					OnLosingVisibility();
				else
					OnGettingVisibility();
				SetChildrenVisibility(value);
			}
		}

		public ITheme Theme
		{
			get{ return m_theme;}
			set{ m_theme = value;}
		}

		//Different visual styles
		public StyleType Style
		{
			get{ return (StyleType)m_style;}
			set{ m_style = (uint)value; OnStyleChanged();}
		}

		//Called when someone changes the style of a control
		protected virtual void OnStyleChanged()
		{

		}
		
		public bool HasStyle(StyleType StyleType)
		{
			if((m_style & (uint)StyleType ) != 0)
				return true;
			return false;
		}

		/// <summary>
		/// Sets a view to a specific size/position
		/// </summary>
		/// <param name="v">The view to size</param>
		/// <param name="id">The ID that represents the size</param>
		public void SizeView(View v, int id)
		{
			if(v != null)
			{
				m_rectForSizing.X = PointCache.GetPoint(id).X;
				m_rectForSizing.Y = PointCache.GetPoint(id).Y;
				m_rectForSizing.Width = SizeCache.GetSize(id).Width;
				m_rectForSizing.Height = SizeCache.GetSize(id).Height;

				v.ForcedResize = true;
				v.Size = m_rectForSizing;
			}
		}

		public uint RemoveStyle(uint AllTheBits, uint StyleToRemove)
		{
			//Stupid .Net!  no unchecked math? do this instead.
			if((AllTheBits & StyleToRemove) != 0)
			{
				StyleToRemove = ~StyleToRemove;
				AllTheBits &= StyleToRemove;
			}
			return AllTheBits;
		}

		public void RemoveStyle(uint StyleToRemove)
		{
			uint style = RemoveStyle((uint)Style, StyleToRemove);
			Style = (StyleType)style;
		}

		public void AddStyle(uint StyleToAdd)
		{
			Style = (StyleType)((uint)Style | StyleToAdd);
		}

		public void SetStyle(StyleType style, bool val)
		{
			bool hasstyle = HasStyle(style);
			if(hasstyle == val)
				return;

			if(val)
			{
				AddStyle((uint)style);
			}
			else
			{
				RemoveStyle((uint)style);
			}
		}

		//Who manages committing this control to the clients display?
		public PelrorenPagesManager PelrorenPagesManager
		{
			get{ return m_screenRenderManager;}
		}

		public bool FireItemTapEvent(TapArgs ta)
		{
			if(ItemTapEvent != null)
			{
				ItemTapEvent(ta);
				return true;
			}
			return false;
		}

		public bool FireItemPressAndHoldEvent(PushAndHoldArgs paha)
		{
			if(ItemPressAndHoldEvent != null)
			{
				ItemPressAndHoldEvent(paha);
				return true;
			}
			return false;
		}

		public bool FireGestureActionEvent(GestureActionArgs gaa)
		{
			if(GestureActionEvent != null)
			{
				GestureActionEvent(gaa);
				return true;
			}
			return false;
		}

		public bool FireSelChangedEvent(Item item)
		{
			if(SelChangedEvent != null)
			{
				SelChangedEvent(item);
				return true;
			}
			return false;
		}

		public bool FireRenderItemEvent(RenderItemArgs ria)
		{
			if(RenderItemEvent != null)
			{
				RenderItemEvent(ria);
				return true;
			}
			return false;
		}

		public bool FireViewHideEvent(View view)
		{
			if(ViewHideEvent != null)
			{
				ViewHideEvent(view);
				return true;
			}
			return false;
		}

		private Rectangle m_rectForSizing = new Rectangle();
	}
}
