/*
 * Marks a setting field whose default the store does not seed.
 */
using System;

namespace Tobii.GazeSelection.Common.Settings
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HiddenSettingAttribute : Attribute
    {
    }
}
