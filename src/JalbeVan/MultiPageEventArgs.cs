/*
 * Holds three plain argument classes whose constructors copy their parameters into public fields,
 * pairing a View with focus state, caption data, or a resize height.
 */
namespace JalbeVan
{
	#region Event args
	public class MultiPageFocusChangedArgs
	{
		public View View;
		public bool GotFocus;
		/// <summary>
		/// Fields stay public and writable, so any receiver can change them after construction.
		/// </summary>
		public MultiPageFocusChangedArgs(View v, bool focus) 
		{
			this.View = v;
			this.GotFocus = focus;
		}
	}

	public class UpdateCaptionArgs
	{
		public View View;
		public ItemCollection Items;
		public string ParentName;
		public UpdateCaptionArgs(View v, ItemCollection items, string parentname) 
		{
			this.View = v;
			this.Items = items;
			this.ParentName = parentname;
		}
	}

	public class MultiPageFigureResizeBrowserArgs
	{
		public int Height;
		public View View;
		public bool FakeGotFocus;
		public MultiPageFigureResizeBrowserArgs(int h, View view, bool fakeGotFocus)
		{
			this.Height = h;
			this.View = view;
			this.FakeGotFocus = fakeGotFocus;
		}
	}

	#endregion Event args
}
