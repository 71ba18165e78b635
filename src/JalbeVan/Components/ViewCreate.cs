using System;
using System.Drawing;

namespace JalbeVan
{
	/// <summary>
	/// This class will provide initializing parameters for the construction of all view subclasses.
    /// View constructor has style in it!!! throughout the hierarchy - passed along and eventualy stored in ViewFrame and used in ViewFrame.Paint.
    /// Children fdraw but ViewFrame handles DrawFillRect.
	/// </summary>
	public class ViewCreate : IViewCreate
	{
		// Fields
		private int m_RenderType;
		private StyleType m_StyleType;
		private PelrorenPagesManager m_PelrorenPagesManager;
		private Rectangle m_Coordinates;
		private bool m_Visible;
        private ITheme m_Theme;
        private String m_name;

		/// <summary>
		/// This constructor will build up a ViewCreate instance for these parameters
		/// </summary>
		/// <param name="rt">RenderType as set up by the Pelroren ThemeManager</param>
		/// <param name="st">Passed down through the class hierarchy.  Not currently used by any classes, so far anyway</param>
		/// <param name="ppm">ViewManager allows communication with the Collection and Host of all other view pages.</param>
		/// <param name="r">Boundary for the implementing class only.  Does not count and children</param>
		public ViewCreate(int rt, StyleType st, PelrorenPagesManager srm, Rectangle r, bool visible, ITheme theme)
		{
			m_RenderType = rt;
			m_StyleType = st;
			m_PelrorenPagesManager = srm;
			m_Coordinates = r;
			m_Visible = visible;
            m_Theme = theme;
            // Without a name argument, Name starts null.
            m_name = null;
		}

        public ViewCreate(int rt, StyleType st, PelrorenPagesManager srm, Rectangle r, bool visible, ITheme theme, String name)
        {
            m_RenderType = rt;
            m_StyleType = st;
            m_PelrorenPagesManager = srm;
            m_Coordinates = r;
            m_Visible = visible;
            m_Theme = theme;
            m_name = name;
        }

        public String Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

		/// <summary>
		/// This will read or set the RenderType.
		/// </summary>
		public int RenderType
		{
			get { return m_RenderType; }
			set { m_RenderType = value; }
		}

		/// <summary>
		/// This will read or set the current StyleType that the class uses internally.
		/// </summary>
		public StyleType Style
		{
			get { return m_StyleType; }
			set { m_StyleType = value; }
		}

		/// <summary>
		/// This will read or set to the PelrorenPagesManager.
		/// </summary>
		public PelrorenPagesManager PelrorenPagesManager
		{
			get { return m_PelrorenPagesManager; }
			set { m_PelrorenPagesManager = value; }
		}

		/// <summary>
		/// This will read or set the rectangle to view.
		/// </summary>
		public Rectangle Coordinates
		{
			get { return m_Coordinates; }
			set { m_Coordinates = value; }
		}

		/// <summary>
		/// This allows or disallows you from seeing the current view.
		/// </summary>
		public bool Visible
		{
			get { return m_Visible; }
			set { m_Visible = value; }
		}

        /// <summary>
        /// Returns the theme in use
        /// </summary>
        public ITheme Theme
        {
            get
            {
                return m_Theme;
            }
            set
            {
                m_Theme = value;
            }
        }

	    /// <summary>
	    /// Returns a new instance with the same values. Coordinates is a Rectangle struct, so it is
	    /// copied by value; the pages manager and theme references are shared with the original.
	    /// </summary>
	    public ViewCreate MakeCopy
	    {
	        get
	        {
	            ViewCreate vc = new ViewCreate(m_RenderType, m_StyleType, m_PelrorenPagesManager, m_Coordinates, m_Visible, m_Theme, m_name);
	            return vc;
	        }
	    }
	}

	/// <summary>
	/// Class containing arguments passed in the ViewChangeEvent
	/// </summary>
	public class ViewChangedArgs
	{
		public View OldView;
		public View NewView;
		public int OldViewIndex;
		public int NewViewIndex;
		
		/// <summary>
		/// ViewChangeArgs Constructor
		/// </summary>
		/// <param name="oldview">The old view</param>
		/// <param name="newview">The new view</param>
		/// <param name="oldindex">The index of the old view</param>
		/// <param name="newindex">The index of the new view</param>
		public ViewChangedArgs(View oldview, View newview, int oldindex, int newindex)
		{
			OldView = oldview;
			NewView = newview;
			OldViewIndex = oldindex;
			NewViewIndex = newindex;
		}
	}

	/// <summary>
	/// This class contains the arguments for all "BuildPage" events
	/// </summary>
	public class BuildPageArgs
	{
		public View NewView;
		public int ID;
		public bool Success;

		/// <summary>
		/// BuildPageArgs constructor.  Sets NewView.  Success = false
		/// </summary>
		/// <param name="newview">The new view</param>
		public BuildPageArgs(View newview, int id)
		{
			NewView = newview;
			ID = id;
			// Success starts false until a handler sets it.
			Success = false;
		}
	}
}
