/*
 * Lays out children in a row or column like a StackPanel. Children marked with the attached
 * ShareExcessSpace flag are stretched along the stacking axis so they split any leftover space
 * equally, and all children shrink proportionally when their natural total is too large. Measuring
 * runs two passes. The first measures each child unconstrained to learn its natural size, and the
 * second re-measures each child at its final size and stores that size in a per-panel dictionary.
 * Arranging places children one after another using the stored sizes, so a measure pass must run
 * before each arrange.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Tobii.QuavaRia.WindowsControl.Presentation
{
    public class FillingStackPanel : StackPanel
    {
        /// <summary>
        /// Holds each child's final size from the latest measure pass. It is cleared at the start
        /// of every measure, and arrange reads it for each child's extent along the stacking axis.
        /// </summary>
        private readonly Dictionary<UIElement, Size> _arrangeSizes = new Dictionary<UIElement, Size>();

        public static readonly DependencyProperty ShareExcessSpaceProperty =
            DependencyProperty.RegisterAttached("ShareExcessSpace", typeof(bool), typeof(FillingStackPanel),
                new FrameworkPropertyMetadata(false, OnShareExcessChanged));

        /// <summary>
        /// Measure reads this flag when it divides space, so changing the flag asks the visual
        /// parent to measure again. Elements whose visual parent is not a FillingStackPanel, or
        /// that have no visual parent yet, are left alone.
        /// </summary>
        private static void OnShareExcessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;
            if (element != null)
            {
                if (VisualTreeHelper.GetParent(element) is FillingStackPanel parentStackPanel)
                {
                    parentStackPanel.InvalidateMeasure();
                }
            }
        }

        [DisplayName("FillingStackPanel.ShareExcessSpace")]
        [Description("Determines if this element should share excess space of the parent FillingStackPanel.")]
        [AttachedPropertyBrowsableForChildren]
        [Category("Layout")]
        public static bool GetShareExcessSpace(UIElement element)
        {
            if (element == null)
            {
                throw new System.ArgumentNullException(nameof(element));
            }

            return (bool)element.GetValue(ShareExcessSpaceProperty);
        }

        public static void SetShareExcessSpace(UIElement element, bool shareExcessSpace)
        {
            if (element == null)
            {
                throw new System.ArgumentNullException(nameof(element));
            }

            element.SetValue(ShareExcessSpaceProperty, shareExcessSpace);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // The dictionary is cleared first because the measure helpers fill it with Add, which
            // throws on a child that is still present from the previous pass.
            _arrangeSizes.Clear();

            return Orientation == Orientation.Vertical
                ? MeasureVertical(availableSize)
                : MeasureHorizontal(availableSize);
        }

        /// <summary>
        /// Row case. For example, with an available width of 300, natural widths 50, 100 and 50,
        /// and the first and last children sharing, the excess is 100 and each sharer gets 50, so
        /// the final widths are 100, 100 and 100. If the natural widths summed to 400 instead,
        /// scaleWidth would be 0.75, every width would be multiplied by it, and nothing would be
        /// shared.
        /// </summary>
        private Size MeasureHorizontal(Size availableSize)
        {
            double desiredWidth = 0;
            double maxHeight = 0;
            var childrenWithExcessSpace = 0;

            // This loop counts the sharing children while it sums natural widths and tracks the
            // tallest child.
            foreach (UIElement child in this.Children)
            {
                if (GetShareExcessSpace(child))
                {
                    childrenWithExcessSpace++;
                }

                // This first, unconstrained measure stores each child's natural size in
                // DesiredSize, which the second loop reads back.
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                Size childDesiredSize = child.DesiredSize;
                desiredWidth += childDesiredSize.Width;
                maxHeight = System.Math.Max(childDesiredSize.Height, maxHeight);
            }

            // Make sure the availableSize is not bigger than what we want.
            double scaleWidth = 1;
            double scaleHeight = 1;
            double excessWidth = 0;

            if (desiredWidth > availableSize.Width)
            {
                scaleWidth = availableSize.Width / desiredWidth;
            }
            else if (availableSize.Width > desiredWidth)
            {
                if (double.IsInfinity(availableSize.Width))
                {
                    // Clamp to zero
                    excessWidth = 0;
                }
                else
                {
                    excessWidth = availableSize.Width - desiredWidth;
                }
            }

            // On the cross axis only overflow is handled. An available height of 40 and a tallest
            // child of 80 give a scale of 0.5. That scale is applied only to children taller than
            // 40, so a 60-high child becomes 30 and a 30-high child stays 30.
            if (maxHeight > availableSize.Height)
            {
                scaleHeight = availableSize.Height / maxHeight;
            }

            // This guards against dividing by zero when no child shares; the excess then goes
            // unused.
            var dividedExcessWidth = childrenWithExcessSpace != 0 ?
                excessWidth / childrenWithExcessSpace : 0;

            // Do measure for real by using scale.
            desiredWidth = 0;
            maxHeight = 0;
            foreach (UIElement child in this.Children)
            {
                Size childDesiredSize = child.DesiredSize;

                double newWidth = childDesiredSize.Width;
                double newHeight = childDesiredSize.Height;

                if (GetShareExcessSpace(child))
                {
                    newWidth += dividedExcessWidth;
                }

                double sizeWidth = scaleWidth * newWidth;
                double sizeHeight = newHeight > availableSize.Height ? scaleHeight * newHeight : newHeight;

                // The second measure uses the final size, so each child's DesiredSize matches the
                // space that arrange will give it.
                child.Measure(new Size(sizeWidth, sizeHeight));

                _arrangeSizes.Add(child, new Size(sizeWidth, sizeHeight));

                desiredWidth += sizeWidth;
                // With a finite available height, the reported height is at least the available
                // height. With an infinite height, it is the tallest final child height.
                maxHeight = availableSize.Height == double.PositiveInfinity ?
                    System.Math.Max(sizeHeight, maxHeight) : System.Math.Max(sizeHeight, availableSize.Height);
            }

            return new Size(desiredWidth, maxHeight);
        }

        /// <summary>
        /// Column case, the mirror of MeasureHorizontal with the axes swapped. Height is shared and
        /// scaled down the column, while width is scaled only for children wider than the available
        /// width.
        /// </summary>
        private Size MeasureVertical(Size availableSize)
        {
            double maxWidth = 0;
            double desiredHeight = 0;
            var childrenWithExcessSpace = 0;

            foreach (UIElement child in this.Children)
            {
                if (GetShareExcessSpace(child))
                {
                    childrenWithExcessSpace++;
                }

                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                Size childDesiredSize = child.DesiredSize;

                desiredHeight += childDesiredSize.Height;
                maxWidth = System.Math.Max(childDesiredSize.Width, maxWidth);
            }

            // Make sure the availableSize is not bigger than what we want.
            double scaleWidth = 1;
            double scaleHeight = 1;
            double excessHeight = 0;

            if (maxWidth > availableSize.Width)
            {
                scaleWidth = availableSize.Width / maxWidth;
            }

            if (desiredHeight > availableSize.Height)
            {
                scaleHeight = availableSize.Height / desiredHeight;
            }
            else if (availableSize.Height > desiredHeight)
            {
                if (double.IsInfinity(availableSize.Height))
                {
                    // Clamp to zero
                    excessHeight = 0;
                }
                else
                {
                    excessHeight = availableSize.Height - desiredHeight;
                }
            }

            var dividedExcessHeight = childrenWithExcessSpace != 0 ?
                excessHeight / childrenWithExcessSpace : 0;

            // Do measure for real by using scale.
            maxWidth = 0;
            desiredHeight = 0;
            foreach (UIElement child in this.Children)
            {
                Size childDesiredSize = child.DesiredSize;

                double newWidth = childDesiredSize.Width;
                double newHeight = childDesiredSize.Height;

                if (GetShareExcessSpace(child))
                {
                    newHeight += dividedExcessHeight;
                }

                double sizeWidth = newWidth > availableSize.Width ? scaleWidth * newWidth : newWidth;
                double sizeHeight = scaleHeight * newHeight;

                child.Measure(new Size(sizeWidth, sizeHeight));

                _arrangeSizes.Add(child, new Size(sizeWidth, sizeHeight));

                desiredHeight += sizeHeight;
                // With a finite available width, the reported width is at least the available
                // width. With an infinite width, it is the widest final child width.
                maxWidth = availableSize.Width == double.PositiveInfinity ?
                    System.Math.Max(sizeWidth, maxWidth) : System.Math.Max(sizeWidth, availableSize.Width);
            }

            return new Size(maxWidth, desiredHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return Orientation == Orientation.Vertical
                ? ArrangeOverrideVertical(finalSize)
                : ArrangeOverrideHorizontal(finalSize);
        }

        /// <summary>
        /// Places children left to right at a running offset. Each child gets its measured width
        /// and the panel's full final height, and the final size is returned unchanged.
        /// </summary>
        private Size ArrangeOverrideHorizontal(Size finalSize)
        {
            double offset = 0;
            foreach (UIElement child in this.Children)
            {
                if (_arrangeSizes.ContainsKey(child))
                {
                    var bounds = new Rect(offset, 0, _arrangeSizes[child].Width, finalSize.Height);
                    offset += bounds.Width;
                    child.Arrange(bounds);
                }
                else
                {
                    Debugger.Break();
                }
            }

            return finalSize;
        }

        /// <summary>
        /// Column counterpart: children are stacked top to bottom, each with its measured height
        /// and the full final width.
        /// </summary>
        private Size ArrangeOverrideVertical(Size finalSize)
        {
            double offset = 0;
            foreach (UIElement child in this.Children)
            {
                if (_arrangeSizes.ContainsKey(child))
                {
                    var bounds = new Rect(0, offset, finalSize.Width, _arrangeSizes[child].Height);
                    offset += bounds.Height;
                    child.Arrange(bounds);
                }
                else
                {
                    Debugger.Break();
                }
            }

            return finalSize;
        }
    }
}
