/*
 * Hosts one small button at (10,40), 30x30, whose click toggles the shared
 * PelrorenPagesManager.Debug flag and repaints this view. Painting draws only the default client
 * background, and RecalcSizes does nothing, so the button stays at its fixed place whatever this
 * view's size.
 */
using System;
using System.Drawing;

namespace JalbeVan
{
    public class Debugger : View
    {
        Button m_DebugDraw;

        public Debugger(ViewCreate vc) : base(vc)
        {
            ViewCreate nvc = vc.MakeCopy;
            nvc.Coordinates = new Rectangle(10,40,30,30);
            
            m_DebugDraw = new Button(1,1, nvc);
            m_DebugDraw.ButtonClickEvent += new ButtonClickDelegate(m_DebugDraw_ButtonClickEvent);
            AddChildView(m_DebugDraw);
        }

        public override void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
        {
            DefaultPaintClientArea(hdc, ClipRect, StartX, StartY);
        
        }

        public override void RecalcSizes()
        {
            
        }

        
        void m_DebugDraw_ButtonClickEvent(int ID)
        {
            PelrorenPagesManager.Debug = !PelrorenPagesManager.Debug;            
            Refresh();
        }


    
        
    }
    
}
