using System;

namespace ZalreRia.SharedComponents.Localization
{
    /// <summary>
    /// Translated texts by resource key, in the current culture.
    /// </summary>
    public interface ILocalizedResources
    {
        event EventHandler<CultureChangedEventArgs> CultureChanged;

        string GetTranslation(string key);
    }
}
