using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace ZalreRia.SharedComponents.WordPrediction.Models.LanguagePacks
{
    public class LanguagePackHandler : ILanguagePackHandler
    {
        private readonly IPredictionOptions _options;
        private readonly string _applicationLanguage;
        private readonly string _languagePackInstallationFolder;
        private readonly IDirectoryWrapper _directoryWrapper;

        public LanguagePackHandler(IPredictionOptions options, string applicationLanguage, string languagePackInstallationFolder, IDirectoryWrapper directoryWrapper)
        {
            _options = options;
            _applicationLanguage = applicationLanguage;
            _languagePackInstallationFolder = languagePackInstallationFolder;
            _directoryWrapper = directoryWrapper;
        }
    }
}
