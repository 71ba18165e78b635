/*
 * Declares a named collection backed by an ArrayList, with an object indexer and Add. It also has
 * a DataChangedEvent and a DataChangedCallback, both keyed to a changed Item.
 */
namespace JalbeVan 
{
	using System.Collections;
	/// <summary>
	/// Summary description for IItemCollection.
	/// </summary>
	public interface IItemCollection
	{
		event DataChangedDelegate DataChangedEvent;
		ArrayList Items { get; set; }
		string Name { get; set; }
		void DataChangedCallback(Item item);
		void Add(object o);
		object this[int index] { get; set; }
	}
}
