using System;
using System.Collections.Generic;
using Tobii.QuavaRia.Common;

namespace ZalreRia.SharedComponents.Utilities
{
    /// <summary>
    /// Reads settings text such as "a:true;b:false" into a dictionary. A malformed pair is reported
    /// and skipped; a later pair with the same key wins.
    /// </summary>
    public class KeyValuePairParser
    {
        private readonly char _pairSeparator;
        private readonly char _keyValueSeparator;
        private readonly IErrorReportingService _errorReportingService;

        public KeyValuePairParser(char pairSeparator, char keyValueSeparator, IErrorReportingService errorReportingService)
        {
            _pairSeparator = pairSeparator;
            _keyValueSeparator = keyValueSeparator;
            _errorReportingService = errorReportingService;
        }

        public Dictionary<string, bool> ParseKeyValuePairsWithBooleanValues(string text)
        {
            var result = new Dictionary<string, bool>();
            foreach (var pair in (text ?? string.Empty).Split(new[] { _pairSeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(_keyValueSeparator);
                bool value;
                if (parts.Length != 2 || parts[0].Trim().Length == 0 || !bool.TryParse(parts[1].Trim(), out value))
                {
                    _errorReportingService.LogWarnFormat("Ignoring malformed key/value pair '{0}'", pair);
                    continue;
                }

                result[parts[0].Trim()] = value;
            }

            return result;
        }
    }
}
