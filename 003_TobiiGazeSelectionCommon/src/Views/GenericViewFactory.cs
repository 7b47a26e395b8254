/*
 * Supplies views by invoking the given delegate on every ConstructView call, so that delegate
 * alone decides whether each view is new.
 */
using System;

namespace Tobii.GazeSelection.Common.Views
{
    public class GenericViewFactory : IViewFactory
    {
        private readonly Func<IView> _constructor;
        public GenericViewFactory(Func<IView> constructor)
        {
            _constructor = constructor;
        }

        public IView ConstructView()
        {
            return _constructor();
        }
    }
}
