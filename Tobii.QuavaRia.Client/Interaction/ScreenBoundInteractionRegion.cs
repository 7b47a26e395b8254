using System;
using System.Windows;

namespace Tobii.QuavaRia.Client.Interaction
{
    /// <summary>
    /// A region fixed in screen coordinates. An empty Region never holds a point.
    /// </summary>
    public class ScreenBoundInteractionRegion : InteractionRegion
    {
        private readonly Guid _identifier = Guid.NewGuid();

        public ScreenBoundInteractionRegion(Rect region)
        {
            Region = region;
        }

        public Rect Region { get; set; }

        public object RegionIdentifier
        {
            get { return _identifier; }
        }

        protected override object Identifier
        {
            get { return _identifier; }
        }

        public override Rect? ScreenBounds
        {
            get { return Region.IsEmpty ? (Rect?)null : Region; }
        }
    }
}
