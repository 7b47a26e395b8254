/*
 * Holds a display's physical size in millimetres and raises SizeUpdated when UpdateSize sets a
 * different value. The constructors store the size without raising anything. UpdateSize goes
 * through the private setter, which stays silent when the new size equals the current one.
 */
using System;
using System.Windows;

namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    public class DisplayPlaneProvider : IDisplayPlaneProvider
    {
        private Size _millimeterSize;

        /// <summary>
        /// Leaves the size at the default Size, 0 by 0.
        /// </summary>
        public DisplayPlaneProvider()
        {
        }

        public DisplayPlaneProvider(double width, double height)
            : this(new Size(width, height))
        {
        }

        public DisplayPlaneProvider(Size millimeterSize)
        {
            _millimeterSize = millimeterSize;
        }

        public Size MillimeterSize
        {
            get { return _millimeterSize; }

            private set
            {
                // For example, updating 300 by 200 to 300 by 200 raises nothing, while 300 by 201
                // raises SizeUpdated once.
                if (value != _millimeterSize)
                {
                    _millimeterSize = value;
                    OnSizeUpdated(value);
                }
            }
        }

        public double MillimeterWidth
        {
            get { return MillimeterSize.Width; }
        }

        public double MillimeterHeight
        {
            get { return MillimeterSize.Height; }
        }

        public event EventHandler<SizeUpdatedEventArgs> SizeUpdated;

        public void UpdateSize(Size size)
        {
            MillimeterSize = size;
        }

        public void UpdateSize(double width, double height)
        {
            UpdateSize(new Size(width, height));
        }

        protected virtual void OnSizeUpdated(Size args)
        {
            var handler = SizeUpdated;
            if (handler != null)
            {
                handler(this, new SizeUpdatedEventArgs(args));
            }
        }
    }
}
