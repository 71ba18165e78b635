using System;
using System.Collections;

namespace JalbeVan
{
	/// <summary>
	/// A cached image of an item.
	/// </summary>
	public class ItemImage
	{
		private int m_width;					// width of item
		private int m_height;					// height of item
		private Win32Bitmap m_bm;				// DIB that this item is drawn into. We only draw this 
												// DIB once. On subsequent draws we just do a simple 
												// BitBlt.
		private bool m_drawn;					// has this item been drawn for display this frame?

		// transparency and selection support

		private bool m_transparent;				// m_bm turned transparent yet?
		/// <summary>
		/// The colour key. The constructor fills the bitmap with it and Render passes the same
		/// values to MakeTransparent, so changing it in one place alone breaks transparency.
		/// </summary>
		private int r = 255;					// transparency red   component
		private int g = 64;						// transparency green component
		private int b = 255;					// transparency blue  component

		private int m_indexID;

		/// <summary>
		/// Constructor. Create a cached bitmap image.
		/// </summary>
		/// <param name="hwnd">A window handle. Should be the same window handle as that of the parent page.</param>
		/// <param name="width">The width of the image.</param>
		/// <param name="height">The height of the image.</param>
		/// <param name="IndexID">Its unique ID</param>
		public ItemImage(IntPtr hwnd, int width, int height, int IndexID)
		{
			m_width = width;					// save the width of the image
			m_height = height;					// save the height of the image
			m_bm = new Win32Bitmap(hwnd, width, height);
												// create a Win32Bitmap to hold the image
			m_bm.Fill(r,g,b,0,0,width,height);	// fill w/ a transparent color
			// Starts false, so an image that is created but not rendered this frame is removed at
			// the next Purge.
			m_drawn = false;					// say that I haven't been drawn yet this frame
			m_transparent = false;				// say that making the bm transparent isn't done
			m_indexID = IndexID;				// The Index ID
		}

		/// <summary>
		/// Has this item been drawn for display this frame?
		/// </summary>
		public bool Drawn
		{
			get
			{
				return m_drawn;
			}
			set
			{
				m_drawn = value;
			}
		}

		public void Dispose()
		{
			m_bm.Dispose();
		}

		public int IndexID
		{
			get
			{
				return m_indexID;
			}
			set
			{
				m_indexID = value;
			}
		}

		/// <summary>
		/// Render the image to the specified device context at the supplied X Y position.
		/// The image must already have been rendered to its cached bitmap.
		/// </summary>
		/// <param name="hDC">The device context</param>
		/// <param name="x">The x position</param>
		/// <param name="y">The y position</param>
		public void Render(IntPtr hDC, int x, int y, bool selected)
		{
			// Make the bitmap transparent on the first call
			if (!m_transparent)
			{
				// Runs only on the first Render, so the item must already be drawn into hMemDC by
				// then.
				m_bm.MakeTransparent(
					r,			// transparency red component
					g,			// transparency green component
					b);			// transparency blue component
			}

			// remember that the bm is now transparent
			m_transparent = true;

			// Are we going to draw this thing selected (hilite it)?
			if (selected)
			{
				// yes, we are, then make the next BitBlt solid rather than the
				// transparent BitBlt used normally.
				m_bm.MakeNextBltSolid();
			}

			// put the image inside the device context
			m_bm.BitBlt(hDC, x, y);
            
			// remember I've been drawn
			m_drawn = true;
		}

		/// <summary>
		/// Return the device context for the image bitmap maintained by this object.
		/// </summary>
		public IntPtr hMemDC
		{
			get
			{
				return m_bm.hMemDC;
			}
		}
	}

	/// <summary>
	/// Items (ItemImages) are collected in one of these collection (ItemImages)
	/// classes.
	/// </summary>
	public class ItemImages
	{
		ArrayList m_images;						// collection of ItemImages

		public ItemImages()
		{
			m_images = new ArrayList();			// create an item collection to hold our Images
		}

		/// <summary>
		/// Linear search that returns the first match, or null if there is none. NewItemImage does
		/// not check for duplicates, so a second image with an existing IndexID is never returned
		/// while the first remains.
		/// </summary>
		public ItemImage CachedItemImage(int IndexID)
		{
			for (int i=0;i<m_images.Count;i++)
			{
				if (((ItemImage)m_images[i]).IndexID == IndexID)
				{
					return (ItemImage)m_images[i];
				}
			}
			return null;
		}

		public ItemImage NewItemImage(IntPtr hwnd, int width, int height, int IndexID)
		{
			ItemImage ii = new ItemImage(hwnd, width, height, IndexID);
			m_images.Add(ii);
			return ii;
		}

		/// <summary>
		/// Call this at the start of a frame, so that Purge keeps only the images rendered since.
		/// Calling Purge straight after this disposes every image.
		/// </summary>
		public void ClearDrawnFlags()
		{
			for (int i=0;i<m_images.Count;i++)
			{
				((ItemImage)m_images[i]).Drawn = false;
			}
		}

		/// <summary>
		/// Called in order to render an item to a buffer.
		/// </summary>
		/// <param name="hDC">A device context to render into.</param>
		public bool Render(IntPtr hDC, int x, int y, int IndexID, bool selected)
		{
			// Returns false when no image is cached for IndexID, so one has to be made with
			// NewItemImage first.
			ItemImage ii = CachedItemImage(IndexID);
			if (ii != null)
			{
				ii.Render(hDC, x, y, selected);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Delete images that do not need to be drawn. Images
		/// do not need to be drawn if they were not drawn this frame.
		/// Holding on to all of them is wasteful, so the undrawn ones
		/// are disposed and removed from the collection.
		/// </summary>
		public void Purge()
		{
			// Walks backwards so that RemoveAt does not shift items not yet visited.
			for (int i=m_images.Count-1;i>=0;i--)
			{
				if (!((ItemImage)m_images[i]).Drawn)
				{
					((ItemImage)m_images[i]).Dispose();
					m_images.RemoveAt(i);
				}
			}
		}

	}

} // end namespace
