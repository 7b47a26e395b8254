/*
 * Finds UI Automation elements at screen points through the UI Automation COM API: the element
 * under a point, the nearest element at or above it that has a scroll pattern, its scroll
 * pattern and a description of it. Every element is fetched with the properties and the pattern
 * read here in its cache, so reading them needs no further calls into the other process.
 */
namespace Tobii.QuavaRia.WindowsControl.Scroll.Scrollables
{
    using System;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Windows;
    using interop.UIAutomationCore;
    using Tobii.QuavaRia.WindowsControl.UIAutomation;

    internal class ElementScanner
    {
        private static readonly Guid CUIAutomationClassId = new Guid("FF48DBA4-60EF-4201-AA87-54103EEF594E");

        private const int ScrollPatternId = 10004;
        private const int BoundingRectanglePropertyId = 30001;
        private const int LocalizedControlTypePropertyId = 30004;
        private const int NamePropertyId = 30005;
        private const int ClassNamePropertyId = 30012;
        private const int NativeWindowHandlePropertyId = 30020;
        private const int IsScrollPatternAvailablePropertyId = 30034;

        private readonly IUIAutomation _automation;
        private readonly IUIAutomationCacheRequest _cacheRequest;
        private readonly IUIAutomationTreeWalker _scrollableWalker;

        public ElementScanner()
        {
            try
            {
                _automation = (IUIAutomation)Activator.CreateInstance(Type.GetTypeFromCLSID(CUIAutomationClassId, true));

                _cacheRequest = _automation.CreateCacheRequest();
                _cacheRequest.AddProperty(BoundingRectanglePropertyId);
                _cacheRequest.AddProperty(LocalizedControlTypePropertyId);
                _cacheRequest.AddProperty(NamePropertyId);
                _cacheRequest.AddProperty(ClassNamePropertyId);
                _cacheRequest.AddProperty(NativeWindowHandlePropertyId);
                _cacheRequest.AddPattern(ScrollPatternId);

                // A walker whose view holds only elements with a scroll pattern: normalizing an
                // element in it gives the element itself or its nearest such ancestor.
                _scrollableWalker = _automation.CreateTreeWalker(
                    _automation.CreatePropertyCondition(IsScrollPatternAvailablePropertyId, true));
            }
            catch (COMException exception)
            {
                throw new UIAutomationException("UI Automation is not available.", exception);
            }
        }

        /// <summary>
        /// Gets the element under a point in pixels, or null if there is none.
        /// </summary>
        public IUIAutomationElement GetElementFromPoint(Point point)
        {
            try
            {
                return _automation.ElementFromPointBuildCache(new tagPOINT { x = (int)point.X, y = (int)point.Y }, _cacheRequest);
            }
            catch (COMException)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the element, or the nearest of its ancestors, that has a scroll pattern and holds the
        /// point; null if there is none.
        /// </summary>
        public IUIAutomationElement GetScrollableElement(IUIAutomationElement element, Point point)
        {
            try
            {
                var scrollable = _scrollableWalker.NormalizeElementBuildCache(element, _cacheRequest);
                if (scrollable == null || !scrollable.CachedBoundingRectangle.ToRect().Contains(point))
                {
                    return null;
                }

                return scrollable;
            }
            catch (COMException)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a description of an element: its control type, name and class name.
        /// </summary>
        public string GetDescription(IUIAutomationElement element)
        {
            try
            {
                return string.Format(CultureInfo.InvariantCulture, "{0} '{1}' ({2})",
                    element.CachedLocalizedControlType, element.CachedName, element.CachedClassName);
            }
            catch (COMException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the scroll pattern of an element, or null if it has none.
        /// </summary>
        public IUIAutomationScrollPattern GetScrollPattern(IUIAutomationElement element)
        {
            try
            {
                return element.GetCachedPattern(ScrollPatternId) as IUIAutomationScrollPattern;
            }
            catch (COMException)
            {
                return null;
            }
        }
    }
}
