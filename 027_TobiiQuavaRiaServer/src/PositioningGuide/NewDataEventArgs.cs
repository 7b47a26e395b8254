using System;

namespace Tobii.QuavaRia.PositioningGuide
{
    /// <summary>
    /// The user's position: X and Y in the track box (0 to 1), Distance from the eye tracker in
    /// millimetres; Valid is false when the eyes were not found.
    /// </summary>
    public class NewDataEventArgs : EventArgs
    {
        public bool Valid { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Distance { get; set; }
    }
}
