/*
 * Subclass of TreeBrowse that adds no behavior and only passes its constructor arguments to the
 * base.
 */
namespace JalbeVan
{
    public class AutoIndexVertScrollBar : TreeBrowse
    {
        public AutoIndexVertScrollBar(ItemCollection data, int RenderTypeList, ViewCreate vc) : base(data, RenderTypeList, vc)
        {
            
        }
    }
}
