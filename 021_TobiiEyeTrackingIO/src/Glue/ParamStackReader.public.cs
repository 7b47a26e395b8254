#region Imports

using System;
using Tobii.EyeTracking.IO.Xds;

#endregion

namespace Tobii.EyeTracking.IO.Glue
{
    /// <summary>
    /// Provides a convenient interface for working with TDP parameter stacks from .NET.
    /// </summary>
	internal class ParamStackReader
	{
#region Private fields

		private int _index;
        private readonly ParamStackWrapper _stack;

#endregion

#region Constructor

        /// <summary>
        /// Creates an instance of <see cref="ParamStackReader"/> providing convenient access to the parameters on
        /// the provided parameter stack.
        /// </summary>
        /// <param name="stack">The stack to provide access to.</param>
		public ParamStackReader(ParamStackWrapper stack)
		{
            if(stack == null)
            {
                throw new ArgumentNullException("stack");
            }

            _stack = stack;
		}

#endregion

#region Public methods and properties

        /// <summary>
        /// Reads the next parameter off the stack and advances the 'stack pointer' to the next parameter.
        /// The underlying data is not modified.
        /// </summary>
        /// <typeparam name="T">The managed type of the parameter. Use <see cref="DataTree"/> for dictionaries.</typeparam>
        /// <returns>The parameter.</returns>
		public T ReadNext<T>()
		{
		    var index = _index;

		    try
			{
				if(typeof(T) == typeof(DataTree))
				{
                    int advanceSize;
					// The tree may span several stack entries; advanceSize is assigned directly as
					// the new index, so it is used as a position rather than an offset.
					var obj = DataTreeReader.Read(_stack, _index, out advanceSize);
					_index = advanceSize;
					return (T)(object)obj;
				}

				// The increment happens before the cast, so an invalid cast would still advance
				// without the restore above.
				return (T)_stack[_index++];
			}
            catch (Exception)
            {
                // Restores the position so a failed read or cast leaves the reader where it was,
                // letting the caller retry with another type.
                _index = index;
                throw;
            }
        }

        /// <summary>
        /// Advances the 'stack pointer' without modifying the associated data, the sole purpose of this method
        /// being to signal to anyone interested, that the current position is of type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">The managed type to skip.</typeparam>
        public void Skip<T>()
        {
            // Uses ReadNext so a skipped tree consumes all its entries.
            ReadNext<T>();
        }

        /// <summary>
        /// Gets a value indicating whether there are more parameters to read from the stack.
        /// </summary>
	    public bool HasNext
	    {
            get { return _index < _stack.Count; }
	    }

#endregion
	}
}
