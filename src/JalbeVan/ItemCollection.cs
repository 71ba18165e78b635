/*
 * Holds a named, typed list of items that can link to a parent collection, carry alphabar
 * elements, and keep a lazily built two-level alphabetical index for vertical scrolling.
 * BuildIndexers groups consecutive items by the first and then the second letter of their sort key
 * and records where each group starts. FindSelectedIndex walks that index to locate one item.
 * DataChangedCallback raises this collection's event and then repeats the call on each ancestor.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace JalbeVan
{
    public class ItemCollection : ArrayList
    {
        private string m_name;
        private ItemCollection m_parentCollection;
        private ItemCollection m_indexers;
        private bool m_hasIndexers;
        private bool m_indexersBuilt;
        int m_itemType;
        private DataChangedDelegate m_dataChangedDelegate;

        public ItemCollection(Int32 itemtype, string name, ItemCollection parentCollection)
        {
            Constructor(itemtype, name, parentCollection,false,null);
        }
        public ItemCollection(Int32 itemtype, string name, ItemCollection parentCollection, ArrayList elements)
        {
            Constructor(itemtype, name, parentCollection,false,elements);
        }
        public ItemCollection(Int32 itemtype, string name, ItemCollection parentCollection, bool hasindexers)
        {
            Constructor(itemtype, name, parentCollection, hasindexers,null);
        }

		ArrayList m_alphabarElements;
		public ArrayList AlphaBarElements
		{
		    get{return m_alphabarElements;}
		    set{m_alphabarElements=value;}
		}

		private void Constructor(Int32 itemtype, string name, ItemCollection parentCollection, bool hasindexers, ArrayList elements)
		{
			m_itemType = itemtype;
			m_name = name;
			m_parentCollection = parentCollection;
			this.HasIndexers = hasindexers;
			m_alphabarElements = elements;
		}

		public Int32 ItemType
		{
			get{return m_itemType;}
		}

		public bool HasIndexers
		{
		get{return m_hasIndexers;}
		// Acts only when the value changes. Turning it on creates an empty "VertScroll" collection
		// and turning it off drops it; either way the index is marked unbuilt, so the next
		// Indexers read rebuilds it.
		set
		    {
				bool save;

				// if the indexers were not built, and we now need indexers, we must build them
				save = m_hasIndexers;
				m_hasIndexers = value;
				if (m_hasIndexers != save)
				{
					if (m_hasIndexers)
					{
					    m_indexers = new ItemCollection(1,"VertScroll",null);
					}
					else
					{
					    m_indexers=null;
					}
					m_indexersBuilt = false;
				}
			
			}
		}

		// When the Parent collection is changed, "f.ex.", when an individual collection is made a sub collection of another by assigning
		// one to be the Parent of the other, the DataChangedCallback delegate must be assigned
		public ItemCollection Parent
		{
			get{return m_parentCollection;}
			set{m_parentCollection = value;}
		}

		public ItemCollection Indexers
		{
		    get
		    {
				// The index is built on the first read and reused after that. Setting HasIndexers
				// off and then on again forces a rebuild.
				if (!m_indexersBuilt && m_indexers != null)
				{
					this.BuildIndexers();
				}
				return m_indexers;
		    }
		    set
		    {
		    	m_indexers = value;
		    }
		}
		public String Name
		{
			get{return m_name;}
			set{m_name=value;}
		}

		/// <summary>
		/// This is used as a delegate by any item to signal a data changed is to be persisted
		/// </summary>
		public virtual void DataChangedCallback(Item item)
		{
			// Notifies this collection's own subscribers first and then recurses into the parent.
			// In a chain of child, parent and grandparent, each level's handlers run in that order
			// for the same item.
			if (m_dataChangedDelegate != null)
			{
				m_dataChangedDelegate(item);
			}
			// call up
			if (m_parentCollection != null)
			{
				m_parentCollection.DataChangedCallback(item);
			}
		}

		public event DataChangedDelegate DataChangedEvent
		{
		    [MethodImpl(MethodImplOptions.Synchronized)]
		    add{m_dataChangedDelegate+=value;}
		    [MethodImpl(MethodImplOptions.Synchronized)]
			remove{m_dataChangedDelegate-=value;}
		}


		private char UpperChar(char c)
		{
			// Shifts any character above 'Z' down by 32, so 'b' (98) becomes 'B' (66). Capitals
			// and digits lie below that bound and pass through unchanged.
			if (c > 'Z')
			{
				c-=(char)32;
			}
			return c;
		}

		private char LowerChar(char c)
		{
			if (c >= 'A' && c <= 'Z')
			{
				c+=(char)32;
			}
			return c;
		}

	    public void Swap(Int32 index1, Int32 index2)
	    {
			if (index1 >= this.Count || index2 >= this.Count)
				return;

			object temp = this[index1];
			this[index1]=this[index2];
			this[index2]=temp;
	    }

		// lose "The"s and any crap at the beginning of the string
		private string LoseTheCrap(IItem x)
		{
			// Builds the sort key. A leading "The " is removed first, then every leading character
			// that is not a letter or digit, so "The ...Zoo" becomes "Zoo". A name like "'The X"
			// keeps its "The " because the quote comes before it. A key that ends up empty becomes
			// "A".
			string stringX = x.NameDontDecode;
			
			// lose "The"
			if (stringX.Length > 4 && stringX.Substring(0,4).ToUpper() == "THE ")
			{
				stringX = stringX.Substring(4,stringX.Length-4);
			}

			bool loop;
			do
			{
				loop=false;
				if (stringX.Length > 0 && !Char.IsLetterOrDigit(stringX[0]))
				{
					loop = true;
					stringX=stringX.Remove(0,1);
				}
			} while (loop);

			if (stringX=="")
				stringX="A";

			return stringX;
		}

		private void BuildIndexers()
		{
			m_indexersBuilt = true;
			if (this.Count > 0)
			{
			    m_indexers.Clear();

				char foundch=' ';
				char foundch2=' ';
				VertScrollIndexer curIndx=null;

				// Opens a new top-level indexer whenever the first letter differs from the
				// previous item's, and a child indexer whenever the second letter changes within
				// that group; each indexer stores the position where its run starts. For "Abba",
				// "AC/DC", "Beck" this gives "A" at 0 with children "Ab" at 0 and "Ac" at 1, then
				// "B" at 2 with child "Be" at 2. A letter that reappears after another letter gets
				// a second entry.
				for (Int32 i = 0; i < this.Count; i++)
				{
				    Item item = (Item)this[i];

					char ch,ch2;
					string test = this.LoseTheCrap(item);
					if (test.Length > 0)
					{
					        ch = UpperChar( test[0] );
						if (ch != foundch)
						{
						    curIndx = new VertScrollIndexer(Convert.ToString(UpperChar(ch)),i,true,null);
							m_indexers.Add(curIndx);
							foundch = ch;
							foundch2 = ' ';
						}
						if (test.Length > 1)
						{
							ch2 =  LowerChar(test[1]);
							if (ch2 != foundch2)
							{
							    VertScrollIndexer newIndx = new VertScrollIndexer(
									Convert.ToString(UpperChar(ch))+Convert.ToString(LowerChar(ch2)),i,false,null
									);
								if (curIndx != null)
									curIndx.Children.Add(newIndx);
								foundch2=ch2;
							}
						}
					}		
				}
			}
		}

		public ArrayList FindSelectedIndex(Item item, Int32 DrillDownDepth)
		{
	    	// Returns the path through the index as a list of positions. For example, searching
	    	// for "Abba" with depth 1 in the index above yields [0, 0]. The method reads
	    	// m_indexers directly, not the Indexers property, so HasIndexers must be true and the
	    	// index should already be built.
	    	ArrayList selLocation = new ArrayList();

			string searchName = this.LoseTheCrap(item);
			
			// search for name one letter at a time
			int depth = DrillDownDepth;
			bool found=false;
			int nameLength=1;
	
			ItemCollection tempColl = m_indexers;
			while (depth >= 0)
			{
			    // Here found means "not yet found". It stops the inner loop once a label matches,
			    // and if it is still true after the loop, nothing matched at this level and the
			    // search ends early.
			    found = true;
				for (Int32 i=0; i < tempColl.Count && found!=false; i++)
				{
				    string label = ((Item)tempColl[i]).Name;		// as the indexers spell it: upper, then lower case
				    if (label.Length >= nameLength && searchName.Length >= nameLength
						&& String.Compare(label.Substring(0,nameLength), searchName.Substring(0,nameLength), true) == 0)
					{
					    found = false;
						selLocation.Add(i);
						// When the matched indexer has no children, the next pass searches the
						// same level again but compares one more letter.
						if (depth > 0 && ((Item)tempColl[i]).Children != null)
							tempColl = ((Item)tempColl[i]).Children;
						depth--;
						nameLength++;
					}
				}
				// nothing matched at this level, return what was found so far
				if (found)
					return selLocation;
			}
			return selLocation;
		}
    }
}
