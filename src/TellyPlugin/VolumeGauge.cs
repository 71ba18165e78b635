/*
 * A vertical thermometer volume control. It draws an empty bitmap, then the lower part of a full
 * bitmap in proportion to Volume out of Range, then a thumb at the top of the fluid. Dragging sets
 * the volume from the pointer height. Both dragging and the Volume setter raise VoumeChangedEvent
 * with the new value, its inverse against Range, and the old value.
 */
using System;
using JalbeVan;
using System.Drawing;

namespace TellyPlugin
{
	public class VolumeChangedArgs
	{
		public int NewValue;
		public int NewValueInvertOrder;
		public int OldValue;
		public bool ChangedByMouse;

		public VolumeChangedArgs(int newval, int newvalInvert, int oldval, bool changedbymouse)
		{
			NewValueInvertOrder = newvalInvert;
			NewValue = newval;
			OldValue = oldval;
			ChangedByMouse = changedbymouse;
		}
	}

	public class VolumeGauge : View
	{
		int m_volume;
		int m_idEmpty;
		int m_idFull;
		/// <summary>
		/// Top of the scale: Volume from 0 to Range maps to a gauge from empty to full. It starts
		/// at 100.
		/// </summary>
		int m_gaugeRange;

		public event VolumeChangedDelegate VoumeChangedEvent;

		public VolumeGauge(ViewCreate vc, PhoneCalls pc) : base(vc)
		{
			m_idEmpty	= (int)TellyBitmaps.ThermometerEmpty;
			m_idFull	= (int)TellyBitmaps.ThermometerFull;
			Win32Bitmap b = BitmapCache.GetBitmap(m_idFull);
			m_gaugeRange = 100;
			ConstructorComplete();
		}

		public int Volume
		{
			get
			{
				return m_volume;
			}
			set
			{
				// Fires the change event even when the value is unchanged, marked as not changed
				// by mouse.
				int oldvol = m_volume;
				m_volume = value;
				Refresh();
				FireVolChangedEvent(oldvol, m_volume, false);
			}
		}

		public int Range
		{
			get
			{
				return m_gaugeRange;
			}
			set
			{
				m_gaugeRange = value;
			}
		}

		public override bool OnGestureEvent(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)
		{
			switch(type)
			{
				case GestureTypes.MOUSEMOVE:
					HandleMouseMove(y);
					return true;
			}

			return base.OnGestureEvent(type, x, y, Param1, Param2, MouseAbsX, MouseAbsY);
		}

        private void HandleMouseMove(int y)
        {
            int oldvolume = m_volume;
            int h = BitmapCache.GetBitmap(m_idFull).Height;
            int oy = SizeCache.GetSize((int)TellySizesAndPositions.VolumeGaugeFluid).Height;
            // Height above the bottom of the fluid, scaled to Range. Example: with a full bitmap
            // 100 high, a fluid offset of 10, Range 100 and y = 35, the result is 100 - 25 = 75. A
            // y at or above the offset gives Range, and at or below the fluid's bottom gives 0.
            m_volume = (h - ((int)y - oy));
            m_volume = m_volume * m_gaugeRange / h;

            if (y <= oy)
                m_volume = m_gaugeRange;

            if (y >= oy + h)
                m_volume = 0;
			 
            if (m_volume != oldvolume)
            {
                Refresh();
				FireVolChangedEvent(oldvolume, m_volume,true);
            }
        }

		private void FireVolChangedEvent(int oldvol, int newvol, bool changedbymouse)
		{
			// Example: Range 100 and a new volume of 75 give 25.
			int invert = m_gaugeRange - newvol;
            if (VoumeChangedEvent != null)
                VoumeChangedEvent(new VolumeChangedArgs(newvol, invert, oldvol, changedbymouse));
		}


		public override void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
		{
			Win32Bitmap bm = BitmapCache.GetBitmap(m_idEmpty);
			if(bm != null)
				bm.BitBlt(hdc, StartX, StartY);


			bm = BitmapCache.GetBitmap(m_idFull);
			int tmp = 0;
			if(bm != null)
			{
				// Example: a full bitmap 100 pixels high at volume 75 of 100 draws its bottom 75
				// rows, starting 25 rows down, and the thumb is drawn at that same 25.
				int height = bm.Height * m_volume / m_gaugeRange;
				tmp = (bm.Height - height);
				bm.BitBlt(hdc,	StartX + SizeCache.GetSize((int)TellySizesAndPositions.VolumeGaugeFluid).Width,
								StartY + SizeCache.GetSize((int)TellySizesAndPositions.VolumeGaugeFluid).Height + tmp,
								0,
								tmp,
								bm.Width,
								height);
			}
			bm = BitmapCache.GetBitmap((int)TellyBitmaps.ThermometerThumb);
			if(bm != null)
			{
				int volx = DX/2 - bm.Width/2;
				bm.BitBlt(hdc,
							StartX + volx,
							StartY + tmp);
			}

		}


	}
}
