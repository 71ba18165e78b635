/*
 * Carries the previously shown page and the newly selected page for a tab click.
 */
namespace JalbeVan
{
	public class ClickedOnTabArgs
	{
		public View OldPage;
		public View NewPage;
		public ClickedOnTabArgs(View oldpage, View newpage)
		{
			OldPage = oldpage;
			NewPage = newpage;
		}
	}
}
