/*
 * Loads the theme's artwork from a resource DLL and builds the list of theme elements that views
 * look up by render type. The constructor reads one master bitmap and cuts named sub-bitmaps out
 * of it into BitmapCache. It then fills a single ThemeElementCreate and adds one element per
 * render type, changing only some settings between elements, so the other settings carry over from
 * earlier blocks. AddElement keeps at most one element per render type and replaces an element
 * when its type repeats; FindElement, ThemeElement and ButtonThemeElement search that list. The
 * element list, the pages manager and the master bitmap are static, so every instance shares them
 * and each construction resets them.
 */
using System;
using System.Collections;
using System.Drawing;
using WinCE;

namespace JalbeVan
{
	public class DefaultTheme : ITheme
	{
		/// <summary>
		/// Shared by all instances and searched by RenderType; AddElement keeps at most one element
		/// per type.
		/// </summary>
		private static ArrayList m_themeElements;
		private static PelrorenPagesManager m_PelrorenPagesManager;
		private static Win32Bitmap m_masterBitmap;

		public DefaultTheme()
		{
		}

		/// <summary>
		/// Cuts sub-bitmap id out of the master and stores it in BitmapCache under that same id, so
		/// drawing code can fetch it by the PelrorenSubBitmaps value alone.
		/// </summary>
		public void AddBitmapToCache(ResLoader rl, Win32Bitmap masterBitmap, int id)
		{
			Win32Bitmap subBitmap = rl.GetSubBitmap(masterBitmap,id);
			BitmapCache.AddBitmap(subBitmap,id);
		}

		public DefaultTheme(IntPtr hwnd, PelrorenPagesManager srm)
		{
			m_PelrorenPagesManager = srm;
			
			// Init Resources
			m_themeElements = new ArrayList();
			// The DLL is found through the pages manager's directory. rl stays open until every
			// sub-bitmap and the hint box size have been read.
			ResLoader rl = new ResLoader(srm.FullDir("jalbevantheme.dll"));
			// The master bitmap's dimensions come from the DLL's size table, so the whole sheet is
			// loaded in one call and the sub-bitmaps are cut from it afterwards.
			Size s = rl.GetSize((int)PelrorenSizes.MasterBitmapSize);
			m_masterBitmap = rl.GetBitmap((int)PelrorenBitmaps.JalbeVanBitmap, srm.hWnd, 0, 0, s.Width, s.Height, 255, 0, 255);
			// Every sub-bitmap id that an element below refers to is cached here, before any
			// element is built.
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.Background);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.VertScrollBar);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.AlphabarTabRight);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.AlphabarTabLeft);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.PageUpButtonHot);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.PageUpButtonGrey);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.PageUpButton);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.PageDownButtonHot);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.PageDownButtonGrey);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.PageDownButton);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.ChooserExpandButton);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.ChooserCollapseButton);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.RightCaret);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.LeftCaret);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.MultiPageBar);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.MultiPageBarSel);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.ButtonUp);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.ButtonDown);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.CheckboxClear);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.CheckboxChecked);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.CheckboxGrayed);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.BackButton);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.ExpandButton);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.FolderClosed);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.FolderOpen);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.HelpButton);
			AddBitmapToCache(rl, m_masterBitmap, (int)PelrorenSubBitmaps.HelpButtonPressed);

			// One settings object serves for all elements. Each block below sets only what differs
			// from the element before it, so reordering the blocks changes what later elements
			// inherit.
			ThemeElementCreate tec = new ThemeElementCreate(this, hwnd);

			// menu_icon
			tec.RenderType = (int)RenderTypes.Default;
			tec.DrawBackgroundBitmap = true;
			tec.DrawBackground = false;
			tec.idBackground = (int)PelrorenSubBitmaps.Background;
			tec.idBackgroundSelected = (int)PelrorenSubBitmaps.Background;
			tec.BackgroundFileName = null;
			this.AddElement(new ThemeElement(tec));
			// This is set after the first element is added, so bold selected text applies from the
			// ListBrowse element onward but not to the Default element.
			tec.FontSelectedStyle = FontStyle.Bold;			

			// menu_text
			tec.RenderType = (int)RenderTypes.ListBrowse;
			tec.BackgroundFileName = null;
			// ListBrowse gets no background bitmap id. The ChooserCaption block restores
			// Background.
			tec.idBackground = -1;
			this.AddElement(new ThemeElement(tec));

			// off_state
			tec.RenderType = (int)RenderTypes.ChooserCaption;
			tec.DrawBackground = false;
			tec.idBackground = (int)PelrorenSubBitmaps.Background;
			this.AddElement(new ThemeElement(tec));

			// noicon_state
			tec.RenderType = (int)RenderTypes.ChooserItem;
			// ChooserItem has DrawBackground on and no bitmap id, and MultiPage inherits both
			// settings.
			tec.DrawBackground = true;
			tec.BackgroundFileName = null;
			tec.idBackground = -1;
			this.AddElement(new ThemeElement(tec));
		
			// icon_state
			tec.RenderType = (int)RenderTypes.MultiPage;
			this.AddElement(new ThemeElement(tec));

			// cal_page
			tec.RenderType = (int)RenderTypes.VertScrollListBrowse;
			// These are the first explicit colours. Every later element inherits them until a
			// block overwrites them.
			tec.ForeNormal = Color.Yellow;
			tec.BackNormal = Color.Black;
			tec.ForeSelected = Color.White;
			tec.BackSelected = Color.DarkBlue;
			this.AddElement(new ThemeElement(tec));

			// clock_text
			tec.RenderType = (int)RenderTypes.TreeBrowse;
			tec.ForeNormal = Color.Black;
			tec.BackNormal = Color.White;
			tec.ForeSelected = Color.White;
			tec.BackSelected = Color.Black;
			// TreeBrowse uses 10-point text. VertScrollTreeView raises it to 16, and later
			// elements keep 16 unless they change it.
			tec.FontNormalSize = 10;
			tec.FontSelectedSize = 10;
			this.AddElement(new ThemeElement(tec));

			// cal_button
			tec.RenderType = (int)RenderTypes.VertScrollTreeView;
			tec.ForeNormal = Color.Yellow;
			tec.BackNormal = Color.Blue;
			tec.ForeSelected = Color.Yellow;
			tec.BackSelected = Color.Blue;
			tec.FontNormalSize = 16;
			tec.FontSelectedSize = 16;
			this.AddElement(new ThemeElement(tec));

			// hint_box
			tec.RenderType = (int)RenderTypes.HintBox;
			tec.BackNormal = Color.White;
			tec.FontNormalFamily = "Frutgier Lino";
			tec.FontNormalSize = 72;
			tec.ForeNormal = Color.Black;
			tec.FontNormalStyle = FontStyle.Bold;
			// The hint box's width and height come from the resource DLL's size table rather than
			// from a bitmap.
			Size hintsize = rl.GetSize(1);
			tec.Width = hintsize.Width;
			tec.Height = hintsize.Height;
			tec.idBackground = -1;	// no background image on hint box.
			// The 72-point FontNormalSize and the bold style stay in tec for every element added
			// after this one.
			this.AddElement(new HintBoxThemeElement(tec));
			// The face is restored after the hint box is added, so only HintBox gets the other
			// face.
			tec.FontNormalFamily = "Tahoma";
			
			// header_text
			tec.RenderType = (int)RenderTypes.ListBrowseCaretL;
			tec.BackNormal = Color.Black;
			tec.Width = -1; // -1 Means use width of the bitmap as the width of the element
			tec.Height = -1; // -1 Means use height of the bitmap as the height of the element
			// Width and Height stay -1 for the rest of the list, so from here on each element's
			// size follows its own cached bitmap.
			tec.idBackground = (int)PelrorenSubBitmaps.LeftCaret;
			this.AddElement(new ThemeElement(tec));

			// footer_text
			tec.RenderType = (int)RenderTypes.ListBrowseCaretR;
			tec.idBackground = (int)PelrorenSubBitmaps.RightCaret;
			this.AddElement(new ThemeElement(tec));

			// header
			tec.RenderType = (int)RenderTypes.MultiPageBar;
			tec.idBackground = (int)PelrorenSubBitmaps.MultiPageBar;
			this.AddElement(new ThemeElement(tec));
		
			// footer
			tec.RenderType = (int)RenderTypes.MultiPageBarSel;
			tec.idBackground = (int)PelrorenSubBitmaps.MultiPageBarSel;
			this.AddElement(new ThemeElement(tec));

			// names_page
			tec.RenderType = (int)RenderTypes.VertScrollBar;
			tec.idBackground = (int)PelrorenSubBitmaps.VertScrollBar;
			this.AddElement(new ThemeElement(tec));
																	
			// names_button
			// up/down-arrow scrollable specific.
			tec.RenderType = (int)RenderTypes.VertScrollPageDown;
			tec.idBackground = (int)PelrorenSubBitmaps.PageDownButton;
			tec.idBackgroundSelected = (int)PelrorenSubBitmaps.PageDownButtonGrey;
			this.AddElement(new ThemeElement(tec));

			// names_name
			tec.RenderType = (int)RenderTypes.VertScrollPageDownPressed;
			tec.idBackground = (int)PelrorenSubBitmaps.PageDownButtonHot;
			// Only the plain page-down element carries a second image; the pressed variant clears
			// idBackgroundSelected.
			tec.idBackgroundSelected = -1;
			this.AddElement(new ThemeElement(tec));

			// hints_button
			// left/right-arrow specific.
			tec.RenderType = (int)RenderTypes.VertScrollPageUp;
			tec.idBackground = (int)PelrorenSubBitmaps.PageUpButton;
			tec.idBackgroundSelected = (int)PelrorenSubBitmaps.PageUpButtonGrey;
			this.AddElement(new ThemeElement(tec));

			// hints_name
			tec.RenderType = (int)RenderTypes.VertScrollPageUpPressed;
			tec.idBackground = (int)PelrorenSubBitmaps.PageUpButtonHot;
			tec.idBackgroundSelected = -1;
			this.AddElement(new ThemeElement(tec));

			// help_text
			tec.RenderType = (int)RenderTypes.AlphaBar;
			tec.ForeNormal = Color.White;
			tec.BackNormal = Color.Black;
			tec.ForeSelected = Color.White;
			tec.BackSelected = Color.Blue;			
			// AlphaBar is built as AlphaBarThemeElement. It inherits the -1 size and the
			// PageUpButtonHot background id from the previous block.
			this.AddElement(new AlphaBarThemeElement(tec));
			
			// Close_button
			WinCE.FontGdi fg = (WinCE.FontGdi)FontCache.CreateFont("Tahoma",8,FontStyle.Regular);

			// The help button is built directly rather than from tec. It uses the cached 8-point
			// Tahoma font and its own render and tap types.
			this.AddElement(new ButtonThemeElement((int)PelrorenSubBitmaps.HelpButton,(int)PelrorenSubBitmaps.HelpButtonPressed,-1,fg,Color.White, "", (int)RenderTypes.HelpButton,(int)PelrorenTapTypes.HelpButton,0,0,-1,-1));

			// The DLL is disposed only after its last read. The master bitmap is still referenced
			// through the static field.
			rl.Dispose();


		}

		public PelrorenPagesManager PelrorenPagesManager
		{
			get {return m_PelrorenPagesManager;}
		}

		public int Count
		{
			get
			{
				return m_themeElements.Count;
			}
		}

		/// <summary>
		/// index must lie in 0..Count-1. Elements are ordered by when their render type was first
		/// added.
		/// </summary>
		public virtual IThemeElement IThemeElementByIndex(int index)
		{
			return(IThemeElement)m_themeElements[index];
		}

		/// <summary>
		/// Linear scan keyed on RenderType. Adding an element whose type is already present
		/// overwrites the old one in place and keeps the list order, so Count grows only for new
		/// types. te must implement IThemeElement, or the cast throws.
		/// </summary>
		public void AddElement(object te)
		{
			//Replace an element if it exists, or add a new element.
			for(int i = 0; i < m_themeElements.Count; i++)
			{
				if(((IThemeElement)m_themeElements[i]).RenderType == ((IThemeElement)te).RenderType)
				{
					m_themeElements[i] = te;
					return;
				}
			}
			m_themeElements.Add(te);
		}

		/// <summary>
		/// Returns the element whose RenderType equals rt, or null when none matches.
		/// </summary>
		public IThemeElement FindElement(int rt)
		{
			for(int i = 0; i < m_themeElements.Count; i++)
			{
				if(((IThemeElement)m_themeElements[i]).RenderType == rt)
					return (IThemeElement)m_themeElements[i];
			}
			return null;
		}

		/// <summary>
		/// A null result passes through as null. An element of an unrelated class makes the cast
		/// throw InvalidCastException.
		/// </summary>
		public virtual ThemeElement ThemeElement(int rt)
		{
			return (ThemeElement)FindElement(rt);
		}

		public virtual ButtonThemeElement ButtonThemeElement(int rt)
		{
			return (ButtonThemeElement)FindElement(rt);
		}
	} // End class DefaultTheme
}
