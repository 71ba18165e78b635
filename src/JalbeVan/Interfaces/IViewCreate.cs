/*
 * Read-only creation settings for a view: render type, style, coordinates, visibility, theme,
 * pages manager and name.
 */
namespace JalbeVan 
{
	using System.Drawing;

	/// <summary>
	/// Summary description for IViewCreate.
	/// </summary>
	public interface IViewCreate
	{
		int RenderType{get;}
		StyleType Style {get;}
		PelrorenPagesManager PelrorenPagesManager{get;}
		Rectangle Coordinates{get;}
		bool Visible{get;}
		ITheme Theme{get;}
		string Name{get;}
	}
}
