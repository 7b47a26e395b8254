using System.Runtime.InteropServices;
using System.Windows;
using Tobii.QuavaRia.Client.Interaction;

namespace Tobii.QuavaRia.DalvirenAdapter
{
    /// <summary>
    /// Struct for EDEN Control Data.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ControlData : IControlData
    {
        /// <summary>
        /// X position of the interaction region
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int X;

        /// <summary>
        /// Y position of the interaction region
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int Y;

        /// <summary>
        /// Width of the interaction region
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int Width;

        /// <summary>
        /// Height of the interaction region
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int Height;

        /// <summary>
        /// Window handle if this is a window bound interaction region
        /// </summary>
        public System.IntPtr WindowHandle;

        /// <summary>
        /// Creates the interaction region associated with these settings.
        /// </summary>
        /// <param name="index">Index of interaction region</param>
        /// <param name="callbackFunc">Dalviren Context Event Handler</param>
        /// <returns>IInteractionRegion instance</returns>
        public IInteractionRegion CreateRegion(int index, MessageCallbackDelegate callbackFunc)
        {
            // Rect is built from X, Y, Width and Height in that order; a negative Width or Height
            // makes Rect throw ArgumentException.
            var region = new Rect(X, Y, Width, Height);
            IInteractionRegion interactionRegion;
            // Zero handle selects a screen-bound region; otherwise the handle and rectangle
            // together identify a window-bound region.
            if (WindowHandle == System.IntPtr.Zero)
            {
                interactionRegion = new ScreenBoundDalvirenInteractionRegion(region, index, callbackFunc);
            }
            else
            {
                interactionRegion = new WindowBoundDalvirenInteractionRegion(
                    new WindowBoundInteractionRegionIdentifier(WindowHandle, region), index, callbackFunc);
            }
            return interactionRegion;
        }
    }

    /// <summary>
    /// Struct for EDEN Control Extended Data.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ControlDataEx : IControlData
    {
        /// <summary>
        /// X position of the interaction region
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int X;

        /// <summary>
        /// Y position of the interaction region
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int Y;

        /// <summary>
        /// Width of the interaction region
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int Width;

        /// <summary>
        /// Height of the interaction region
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int Height;

        /// <summary>
        /// Window handle of parent window if this is a window bound interaction region
        /// </summary>
        public System.IntPtr WindowHandle;

        /// <summary>
        /// Gets or sets extended characteristics of control flags.
        /// </summary>
        public ControlDataExCharacteristic Characteristics;

        /// <summary>
        /// Creates the interaction region associated with these settings.
        /// </summary>
        /// <param name="index">Index of interaction region.</param>
        /// <param name="callbackFunc">Dalviren Context Event Handler</param>
        /// <returns>IInteractionRegion instance</returns>
        public IInteractionRegion CreateRegion(int index, MessageCallbackDelegate callbackFunc)
        {
            IInteractionRegion interactionRegion;
            // Widths and heights come in as ints and become doubles in the Rect, so they are kept
            // exactly.
            var region = new Rect(this.X, this.Y, this.Width, this.Height);
            // A zero handle means the rectangle is in screen coordinates; any other handle ties
            // the region to that parent window.
            if (this.WindowHandle == System.IntPtr.Zero)
            {
                interactionRegion = new ScreenBoundDalvirenInteractionRegion(region, index, callbackFunc);
            }
            else
            {
                interactionRegion = new WindowBoundDalvirenInteractionRegion(
                    new WindowBoundInteractionRegionIdentifier(this.WindowHandle, region), index, callbackFunc);
            }

            // Only a set flag yields true; a clear flag gives null rather than false, so the
            // region's own default is left in place.
            interactionRegion.AlwaysInteractive = (this.Characteristics & ControlDataExCharacteristic.AlwaysInteractive) == ControlDataExCharacteristic.AlwaysInteractive ? true : (bool?)null;
            // Same rule as AlwaysInteractive: the flag can only switch the indicator off, never
            // force it back on.
            interactionRegion.HideFeedbackIndicator = (this.Characteristics & ControlDataExCharacteristic.HideFeedbackIndicator) == ControlDataExCharacteristic.HideFeedbackIndicator ? true : (bool?)null;

            return interactionRegion;
        }
    }
}
