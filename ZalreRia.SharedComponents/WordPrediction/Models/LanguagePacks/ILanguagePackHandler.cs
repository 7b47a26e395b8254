namespace ZalreRia.SharedComponents.WordPrediction.Models.LanguagePacks
{
    /// <summary>
    /// Knows the installed language packs for the prediction options.
    /// </summary>
    public interface ILanguagePackHandler
    {
    }
}
