/*
 * Converts one input to one output; contravariant input and covariant output allow substituting
 * converters.
 */
using System;

namespace Tobii.EyeTracking.Common
{
	public interface IDranemexDataConverter<in TIn, out TOut>
	{
		TOut Convert( TIn data );
	}
}
