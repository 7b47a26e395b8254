using System.Collections.Generic;
using ZalreRia.SharedComponents.Shortcuts.Predefined;

namespace ZalreRia.SharedComponents.Shortcuts.Initializer.Layouts
{
    public class Windows10Layout : LayoutBase
    {
        public Windows10Layout(IDictionary<IPredefinedAction, string> titles)
            : base(titles, PredefinedAction.Copy, PredefinedAction.Cut, PredefinedAction.Paste, PredefinedAction.Undo, PredefinedAction.SelectAll, PredefinedAction.Cortana)
        {
        }
    }
}
