/*
 * Immutable width and height in DIU, with value equality and conversion to a WPF Size or to a
 * PixelSize. The parameterless ToPixelSize uses ScreenDpiProvider.Instance. The internal overload
 * takes any IDpiProvider and rounds each converted dimension to an int.
 */
using System;
using System.Windows;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    public class DiuSize
    {
        public DiuSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; private set; }

        public double Height { get; private set; }

        public PixelSize ToPixelSize()
        {
            return ToPixelSize(ScreenDpiProvider.Instance);
        }

        public Size ToSize()
        {
            return new Size(Width, Height);
        }

        public override bool Equals(object obj)
        {
            DiuSize sizeToCompare;
            try
            {
                // A null argument casts to null and then fails the null check. An object of
                // another type throws here and gives false.
                sizeToCompare = (DiuSize)obj;
            }
            catch (InvalidCastException)
            {
                return false;
            }

            return this.Equals(sizeToCompare);
        }

        public bool Equals(DiuSize sizeToCompare)
        {
            if (ReferenceEquals(sizeToCompare, null))
            {
                return false;
            }

            // Uses double.Equals, so two NaN widths count as equal, unlike with ==.
            if (this.Width.Equals(sizeToCompare.Width))
            {
                return this.Height.Equals(sizeToCompare.Height);
            }

            return false;
        }

        public override int GetHashCode()
        {
            // XOR makes equal sizes hash alike. A size and its swapped width and height also share
            // a hash.
            return this.Width.GetHashCode() ^ this.Height.GetHashCode();
        }

        internal PixelSize ToPixelSize(IDpiProvider dpiProvider)
        {
            var diuConverter = new DiuConverter(dpiProvider);
            // Convert.ToInt32 rounds half to even, so 2.5 pixels become 2 and 3.5 become 4.
            return new PixelSize(Convert.ToInt32(diuConverter.ConvertDiuToPixel(Width)), Convert.ToInt32(diuConverter.ConvertDiuToPixel(Height)));
        }
    }
}
