/*
 * Loads the plugin before its thread starts. It builds the contacts, picks a theme DLL from
 * theme.txt with a fallback to the standard theme, takes the helper object from the pages manager,
 * and creates a hidden TellyApp view that becomes the chooser item's view.
 */
using JalbeVan;
using System.Windows.Forms;
using System.IO;
using Microsoft.WindowsCE.Forms;
using HacksAndHelpers;


namespace TellyPlugin
{
	public class Plugin : BasePlugin
	{
		private int m_state;
		private int m_PercentDataLoad;
		private Contacts m_contacts;
		private BubbleKiller m_bubbleKiller;

		public Plugin()
		{
			m_state = 0;
		}

		public override string PluginNameWhenLoading
		{
			get
			{
				return "Loading Pelroren Telly";
			}
		}
		
		public override string PluginNameWhenReady
		{
			get
			{
				return "Pelroren Telly";
			}

		}

		public override void PreThreadLoad(ViewCreate vc, Control dummycontrol)
		{
			int lastLoadPercent = 0;
			m_contacts = new Contacts(ref lastLoadPercent, vc.PelrorenPagesManager);

			// Find which dll file we should use (if any)
			string ThemeFile = vc.PelrorenPagesManager.FullDir("theme.txt");
			string DllThemeFileName;
			try
			{
				StreamReader sr = new StreamReader(ThemeFile);
				// Only the first line is read, and it must be a DLL path. An empty file makes
				// ReadLine return null, and File.Exists(null) is false, so the standard theme is
				// used.
				DllThemeFileName = sr.ReadLine();
				sr.Close();
				if (File.Exists(DllThemeFileName) == false)
				{
					DllThemeFileName = vc.PelrorenPagesManager.FullDir(@"themes\standard.dll");
				}
			}
			catch
			{
				// Any failure to open or read theme.txt falls back to the standard theme.
				DllThemeFileName = vc.PelrorenPagesManager.FullDir(@"themes\standard.dll");
			}

			// AppObject must be a BubbleKiller, or this cast throws.
			m_bubbleKiller = (BubbleKiller)vc.PelrorenPagesManager.AppObject;

			vc.PelrorenPagesManager.DllThemeFileName = DllThemeFileName;

			// The view gets its own copy of the creation settings, so setting its style and theme
			// leaves vc unchanged.
			ViewCreate telly = vc.MakeCopy;
			telly.Style = StyleType.Default;
			DefaultTellyTheme default_telly_theme = new DefaultTellyTheme(vc.PelrorenPagesManager.hWnd, vc.PelrorenPagesManager, DllThemeFileName);
			telly.Theme = default_telly_theme;
			TellyApp v1 = new TellyApp(m_contacts, telly, default_telly_theme, m_bubbleKiller);
			v1.Visible = false;
			ChooserItem.View = v1;
		}

		public override void Load(ViewCreate vc, Control dummycontrol)
		{
		}
	}
}
