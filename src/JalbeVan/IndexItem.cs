/*
 * An Item of type VertScrollIndexer, built from a name, a record number, a children flag and a
 * parent collection.
 */
using System;
using System.Windows.Forms;

namespace JalbeVan
{
	public class VertScrollIndexer : Item
	{
		public VertScrollIndexer(string name, int recnum, bool hasChildren, ItemCollection parent)
			: base(hasChildren, null, parent, name, recnum)
		{ }

		public override Types Type
		{
			get { return Types.VertScrollIndexer; }
		}
	}
}
