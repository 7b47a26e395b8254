using System;

namespace Tobii.QuavaRia.PositioningGuide
{
    /// <summary>
    /// Source of the user's position in front of the eye tracker.
    /// </summary>
    public interface IDataProvider
    {
        event EventHandler<NewDataEventArgs> NewData;
    }
}
