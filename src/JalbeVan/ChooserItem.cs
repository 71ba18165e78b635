/*
 * A list item that carries an application name, a View and a ready flag, and swaps the ListBrowse
 * render type for its own chooser render type when it is drawn.
 */
using System;
using System.Windows.Forms;

namespace JalbeVan
{
	public class ChooserItem : Item
	{
		View m_view;
		bool m_ready;
		string m_appName;

		public ChooserItem(string readyname, string loading, View view, bool ready) :
			base(readyname)
		{
			m_view = view;
			m_ready = ready;
			m_appName = readyname;
		}

		public string AppName
		{
			get { return m_appName; }
			set { m_appName = value; }
		}

		public bool Ready
		{
			get { return m_ready; }
			set { m_ready = value; }
		}

		public override Types Type
		{
			get { return Types.ChooserItem; }
		}

		public View View
		{
			get { return m_view; }
			set { m_view = value; }
		}

		//old rendertype = 2, itemselect
		//new rendertype = 7, chooser
		public override int GetCustomRenderType(int baseRt)
		{
			// Only ListBrowse is remapped; every other base render type passes through unchanged.
			switch (baseRt)
			{
				case (int)RenderTypes.ListBrowse:
					return (int)RenderTypes.ChooserItem;
			}
			return baseRt;
		}
	}
}
