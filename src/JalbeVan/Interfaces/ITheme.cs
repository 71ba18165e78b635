namespace JalbeVan 
{
	using System;

	/// <summary>
	/// Summary description for ITheme.
	/// </summary>	
	
	public interface ITheme
	{
		// render types of the elements every theme has
		public enum ThemeIndex
		{
			ThemeIndexBackground = RenderTypes.Default,
			ThemeIndexPageBrowserBtn = RenderTypes.ScrollContactLarge,
			/// <summary>
			/// KeyPad_1 is 10022 because TellyRenderStyles counts from 10000 and KeyPad_1 is its
			/// twenty-third member; inserting a style before it changes this value.
			/// </summary>
			ThemeIndexKeyPadButton1 = TellyPlugin.TellyRenderStyles.KeyPad_1,
		}

		ThemeElement ThemeElement(int rt);
		ButtonThemeElement ButtonThemeElement(int rt);		
		int Count { get;}
		IThemeElement IThemeElementByIndex(int index);
		void AddElement(Object te);
		PelrorenPagesManager PelrorenPagesManager{get;}
	}
}
