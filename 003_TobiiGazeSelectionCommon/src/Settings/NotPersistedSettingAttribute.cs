using System;
  
namespace Tobii.GazeSelection.Common.Settings
{
    /// <summary>
    /// For skipping non-persisted data in settings. 
    /// </summary>
    /// <example>C.f. <see cref="DisplayAreaSettings.PrimaryDiuSize"/></example>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NotPersistedSettingAttribute: Attribute
    {}
}
