// Stands in for a typed entry of TouchType.TextPrediction.ParameterSet in the SwiftKey SDK.
using System.Collections.Generic;

namespace TouchType.TextPrediction
{
    public sealed class TypedParameter<T>
    {
        private readonly Dictionary<string, object> _values;
        private readonly string _key;

        internal TypedParameter(Dictionary<string, object> values, string key)
        {
            _values = values;
            _key = key;
        }

        /// <summary>
        /// The default of T until set.
        /// </summary>
        public T Value
        {
            get
            {
                object value;
                return _values.TryGetValue(_key, out value) ? (T)value : default(T);
            }
            set { _values[_key] = value; }
        }
    }
}
