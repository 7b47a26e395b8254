// Stands in for TouchType.TextPrediction.ParameterSet of the SwiftKey SDK.
using System.Collections.Generic;

namespace TouchType.TextPrediction
{
    /// <summary>
    /// Tuning values by target and name.
    /// </summary>
    public sealed class ParameterSet
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        internal ParameterSet()
        {
        }

        public Parameter this[string target, string property]
        {
            get { return new Parameter(_values, target + "/" + property); }
        }

        public void Reset()
        {
            _values.Clear();
        }
    }
}
