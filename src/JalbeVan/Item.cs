/*
 * Defines a tree node with a name, a record number, a parent link and an optional child
 * ItemCollection, plus virtual hooks that subclasses override to change rendering, sorting and
 * selection. Every constructor overload funnels into the private Constructor method and passes
 * defaults for whatever it omits. An item can start in an encoded state; the first read of Name or
 * RecordNumber then runs Decode, which calls the virtual DecodeItem to fill in the real values.
 * Theme queries map the caller's render type through GetCustomRenderType before they look up a
 * theme element. The nested Sorter orders items by name without forcing a decode.
 */
using System;
using System.Collections;
using System.Drawing;

namespace JalbeVan
{
    /// <summary>
    /// An Item (implements the IItem interface) is the core cell of a Pelroren collection hierarchy
    /// It defines what kind of data, and data structures, are at the end of leaf nodes of in a tree
    /// </summary>
    public class Item : IItem
    {
        private string m_name;
        private int m_recordNumber;
        private Item m_parent;
        private ItemCollection m_children;
        /// <summary>
        /// While true, m_name and m_recordNumber are not yet valid, and the Name and RecordNumber
        /// getters run Decode before they return.
        /// </summary>
        private bool m_encoded;
        private int m_renderType;
        private ItemPressAndHoldAction m_pressAndHoldAction;
		// set to false whenever deserialising from XML to not bother to decode
		// call Decode whenever the "Name" or "RecordNumber" (or any other field you make decoded) are needed

        public Item()
        {
            Constructor(false, null, null, null, 0, null, false);
        }
        public Item(Int32 RecordNum, bool encoded)
        {
            Constructor(false, null, null, null, RecordNum, null, encoded);
        }
        public Item(string name)
        {
            Constructor(false, null, null, name, 0, null, false);
        }
        public Item(string name, int recnum)
        {
            Constructor(false, null, null, name, recnum, null, false);
        }
        public Item(string name, int recnum, Item parent)
        {
            Constructor(false, null, null, name, recnum, parent, false);
        }
        public Item(string name, Item parent)
        {
            Constructor(false, null, null, name, 0, parent, false);
        }
        public Item(string name, Item parent, bool encoded)
        {
            Constructor(false, null, null, name, 0, parent, encoded);
        }
        public Item(bool HasChildren, string ChildrenName, ItemCollection ParentItemCollection)
        {
            Constructor(HasChildren, ChildrenName, ParentItemCollection , null, 0, null, false);
        }
        public Item(bool HasChildren, string ChildrenName, ItemCollection ParentItemCollection, string name)
        {
            Constructor(HasChildren, ChildrenName, ParentItemCollection, name, 0, null, false);
        }
        public Item(bool HasChildren, string ChildrenName, ItemCollection ParentItemCollection, string name, int recnum)
        {
            Constructor(HasChildren, ChildrenName, ParentItemCollection, name, recnum, null, false);
        }
        public Item(
            bool HasChildren, string ChildrenName, ItemCollection ParentItemCollection,
            string name, int recnum, Item parent)
        {
            Constructor(HasChildren, ChildrenName, ParentItemCollection,name, recnum, parent, false);
        }
        public Item(bool HasChildren, string ChildrenName, ItemCollection ParentItemCollection, string name, Item parent)
        {
            Constructor(HasChildren, ChildrenName, ParentItemCollection, name, 0, parent, false);
        }
        public Item(bool HasChildren, string ChildrenName, ItemCollection ParentItemCollection, string name, Item parent, bool encoded)
        {
            Constructor(HasChildren, ChildrenName, ParentItemCollection, name, 0, parent, encoded);
        }
        public void Dispose()
        {
        }   
        public Int32 ItemRenderType
        {
            get{return m_renderType;}
            set{m_renderType = value;}
        }
        /// <summary>
        /// The base mapping is the identity, so render type 3 stays 3. An override makes
        /// ItemHeight, DetermineTapAction and the background lookups pick a different theme element
        /// for this item.
        /// </summary>
        public virtual Int32 GetCustomRenderType(Int32 baseRt)
        {
            return baseRt;
        }

        // ChildrenType is returned in case Children is null and the collection of children is to be dynamically created
        // when it is accessed
        public virtual Types ChildrenType
        {
            // Constructor casts this value to int for the ItemType of a new child collection.
            // Because it is read during construction, a subclass override is used before the
            // subclass's own constructor body runs.
            get {return Types.Default;}
        }

		public ItemPressAndHoldAction ItemPressAndHoldAction
		{
		    get {return m_pressAndHoldAction;}
			set {m_pressAndHoldAction = value;}
		}

		/// <summary>
		/// Shared body of every constructor. A new item always starts with SignalPressAndHold and
		/// render type 1. The child collection exists only when HasChildren is true; otherwise
		/// Children stays null until it is assigned.
		/// </summary>
		private void Constructor(bool HasChildren, string ChildrenName, ItemCollection ParentItemCollection, string name, int recnum, Item parent, bool encoded)
		{
			m_name = name;
			m_recordNumber = recnum;
			m_parent = parent;
			m_encoded = encoded;
			m_pressAndHoldAction = ItemPressAndHoldAction.SignalPressAndHold;

			if (HasChildren)
			{
				m_children = new ItemCollection((int)ChildrenType,ChildrenName, ParentItemCollection);
			}
			
		    m_renderType = 1;
		}

		// This "Type" is used to determine whether an item comes from a "PelrorenFactory" or not
		public virtual Types Type
		{
			get{return Types.Default;}
		}

		public virtual void DecodeItem()
		{
		}

		/// <summary>
		/// The flag is cleared before DecodeItem is called, so DecodeItem can read Name or
		/// RecordNumber without re-entering Decode, and a second call does nothing. The base
		/// DecodeItem is empty, so for a plain Item this only marks the values as decoded.
		/// </summary>
		public void Decode()
		{
			if (m_encoded == true)
			{
				m_encoded = false;
				this.DecodeItem();
			}
		}

		public bool Encoded
		{
			get{return m_encoded;}
			set{m_encoded = value;}
		}

		public virtual bool CanSelectThisItem
		{
			get{return true;}
		}
		public virtual bool DisplayThisItem
		{
			get{return true;}
		}
		public String Name
		{
			// Reading the name of an encoded item decodes it first. The setter stores the value as
			// given and leaves the Encoded flag unchanged.
			get{if (m_encoded) this.Decode(); return m_name;}
			set{m_name = value;}
		}
		public virtual String RenderedName(int RenderType)
		{
			return this.Name;
		}

		/// <summary>
		/// Returns the stored name even while the item is encoded, so sorting and indexing can read
		/// names without triggering DecodeItem.
		/// </summary>
		public virtual String NameDontDecode
		{
			get{return m_name;}
		}

		public Int32 RecordNumber
		{
			get{if (m_encoded) this.Decode(); return m_recordNumber;}
			set{m_recordNumber = value;}
		}

		public virtual ItemCollection Children
		{
			get{return m_children;}
			set{m_children=value;}
		}

		public Item Parent
		{
			get{return m_parent;}
			set{m_parent=value;}
		}
		public virtual Int32 ItemHeight(Int32 rendertype, ITheme theme)
		{
			return theme.ThemeElement(this.GetCustomRenderType(rendertype)).Height;
		}

		public virtual Int32 DetermineTapAction(Int32 rendertype, Int32 x, Int32 y, ITheme theme)
		{
			// The mapped render type chooses the theme element, but TapType still receives the
			// caller's original render type.
			return theme.ThemeElement(this.GetCustomRenderType(rendertype)).TapType(this, rendertype, x, y, false);
		}

		public Win32Bitmap BackGroundBitmap(Int32 rendertype, ITheme theme)
		{
			return theme.ThemeElement(this.GetCustomRenderType(rendertype)).Background;
		}

		public Color BackGroundColor(Int32 rendertype, ITheme theme)
		{
			return theme.ThemeElement(this.GetCustomRenderType(rendertype)).BackNormal;
		}

		public virtual bool CanSort
		{
		    get { return true; }
		}

		public virtual IComparer SorterComparer
		{
			// Creates a new Sorter on every read.
			get{return new Item.Sorter();}
		}

		// sort by name
		public class Sorter : IComparer
		{
			private System.Collections.CaseInsensitiveComparer cic;

			public Sorter()
			{
				cic = new System.Collections.CaseInsensitiveComparer();
			}

			/// <summary>
			/// Compares the NameDontDecode values of both arguments case-insensitively, after
			/// dropping a leading "The " from each. For example, "The Beatles" against "abba"
			/// compares "Beatles" with "abba" and returns a positive value. Both arguments must be
			/// Items with non-null names, because the cast and the Length check would throw
			/// otherwise.
			/// </summary>
			public virtual int Compare(object x, object y)
			{

				string stringX = ((Item)x).NameDontDecode;
				string stringY = ((Item)y).NameDontDecode;
				

				// lose "The" at the beginning of the string
				if (stringX.Length > 4 && stringX.Substring(0,4).ToUpper() == "THE ")
				{
					// Because of the Length > 4 test, a name of exactly "The " is kept whole,
					// while "The X" becomes "X".
					stringX = stringX.Substring(4,stringX.Length-4);
				}
				if (stringY.Length > 4 && stringY.Substring(0,4).ToUpper() == "THE ")
				{
					stringY = stringY.Substring(4,stringY.Length-4);
				}
				return cic.Compare(stringX,stringY);
			}
		}
	}
}
