using System.Collections.Generic;
using ZalreRia.SharedComponents.Shortcuts.Predefined;

namespace ZalreRia.SharedComponents.Shortcuts.Initializer.Layouts
{
    public class Windows8Layout : LayoutBase
    {
        public Windows8Layout(IDictionary<IPredefinedAction, string> titles)
            : base(titles, PredefinedAction.Copy, PredefinedAction.Cut, PredefinedAction.Paste, PredefinedAction.Undo, PredefinedAction.SelectAll, PredefinedAction.Charms)
        {
        }
    }
}
