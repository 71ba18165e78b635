/*
 * Holds two thread bodies. One finishes theme loading, builds the optional pages and then tells
 * the app that loading is done. The other opens the contacts store, reads its middle contact and
 * disposes the store afterwards.
 */
using System;
using JalbeVan;
using WinCE.Database;

namespace TellyPlugin
{
	public class BackgroundLoadThread
	{
		TellyApp m_app;
		string m_themeDLLName;

		public BackgroundLoadThread(TellyApp app, string dllname)
		{
			m_app			= app;
			m_themeDLLName	= dllname;
		}

		public void DoThread()
		{
			m_app.TellyTheme.TellyThemePostLoad();

            m_app.BuildOptionalPages();
			
			m_app.DoneLoading();
		}
	}

	public class JumpstartContactsThread
	{
		public JumpstartContactsThread()
		{
		}

		public void DoThread()
		{
			ContactsDb db	= new ContactsDb();
			try
			{
				if (db.Count > 0)		// an empty store has nothing to warm up
				{
					IntPtr Oid		= db[db.Count/2].Oid;
					ContactDb dbc	= db[Oid];
				}
			}
			finally
			{
				db.Dispose();
			}
		}
		
	}
}
