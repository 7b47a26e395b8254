/*
 * Describes one setting: its name, default value, value type and whether it is saved to file.
 */
using System;

namespace Tobii.GazeSelection.Common.Settings
{
    public interface ISetting
    {
        string Name { get; }
        object DefaultValue { get; }
        Type Type { get; }
        bool SaveToFile { get; }
    }
}
