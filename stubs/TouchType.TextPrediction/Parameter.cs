// Stands in for one entry of TouchType.TextPrediction.ParameterSet in the SwiftKey SDK.
using System.Collections.Generic;

namespace TouchType.TextPrediction
{
    public sealed class Parameter
    {
        private readonly Dictionary<string, object> _values;
        private readonly string _key;

        internal Parameter(Dictionary<string, object> values, string key)
        {
            _values = values;
            _key = key;
        }

        public TypedParameter<T> Of<T>()
        {
            return new TypedParameter<T>(_values, _key);
        }
    }
}
