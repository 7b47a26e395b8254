namespace Tobii.QuavaRia.Client.Interaction
{
    /// <summary>
    /// An eye's position relative to the eye tracker's camera (X, Y from 0 to 1) and its
    /// distance in millimetres.
    /// </summary>
    public class EyePosition
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Distance { get; set; }
    }
}
