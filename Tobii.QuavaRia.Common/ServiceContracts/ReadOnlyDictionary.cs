using System.Collections.Generic;

namespace Tobii.QuavaRia.Common.ServiceContracts
{
    /// <summary>
    /// Read-only view of a dictionary that follows the changes of the wrapped dictionary.
    /// </summary>
    public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
    {
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }
    }
}
