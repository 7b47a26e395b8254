using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;

namespace Tobii.EyeTracking.IO.Glue
{
	/// <summary>
	/// Encapsulates a paramstack for communication via message passer.
	/// Destructor destroys the paramstack at the native side if not
	/// already done.
	/// </summary>
	/// <status>Complete</status>
	internal class ParamStackWrapper : IDisposable
	{
		/// <summary>
		/// Pointer to the native parameter stack object.
		/// </summary>
		private IntPtr _tobiiSdkParamStack;

		/// <summary>
		/// Flag set to true if we do not control the lifetime of the native paramstacks and it cannot be disposed.
		/// </summary>
		private readonly bool _externalParamStack;

		/// <summary>
		/// Create a paramstack wrapper object.
		/// </summary>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured
		/// during object creation.
		/// </exception>
		public ParamStackWrapper()
		{
			IntPtr error = IntPtr.Zero;
			// If creation fails, the constructor throws. The finalizer still runs, and Dispose
			// skips a zero pointer.
			_tobiiSdkParamStack = CoreExternals.tobii_sdk_param_stack_create(ref error);
			EyeTrackerException.ThrowOnError(error);
		}

		/// <summary>
		/// Create a paramstack wrapper object which wraps an exiting native object. The wrapper class cannot destroy the underlying paramstack, but can provide
		/// access to it.
		/// </summary>
		/// <exception>
		/// Throws an ArgumentNullException if 0 is passed as the native paramstack.
		/// </exception>
		public ParamStackWrapper(IntPtr paramStack)
		{
			if (paramStack == IntPtr.Zero)
			{
				throw new ArgumentNullException("paramStack", "Cannot create ParamStackWrapper with null pointer argument.");
			}

			// This stack is owned by the native side. It is never destroyed here, and this wrapper
			// never counts as disposed.
			_externalParamStack = true;
			_tobiiSdkParamStack = paramStack;
		}

		/// <summary>
		/// Destructor, handles disposal of managed and unmanaged resources.
		/// </summary>
		~ParamStackWrapper()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// Get a handle to the underlaying native paramstack communication structure.
		/// </summary>
		public HandleRef RawParamStack
		{
			get
			{
				// HandleRef keeps this wrapper reachable during each native call, so the finalizer
				// cannot destroy an owned stack mid-call.
				return new HandleRef(this, _tobiiSdkParamStack);
			}
		}

		/// <summary>
		/// Returns the number of parameters in this parameter stack.
		/// </summary>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public int Count
		{
			get
			{
				this.ThrowIfDisposed();

				IntPtr error = IntPtr.Zero;
				// Each access is a native round trip. A loop over the stack should read Count
				// once.
				int count = CoreExternals.tobii_sdk_param_stack_get_size(this.RawParamStack, ref error);
				EyeTrackerException.ThrowOnError(error);
				return count;
			}
		}

		/// <summary>
		/// Indexer to get a specific parameter in the stack. This will invoke the accessor
		/// corresponding to the parameter type, and is thus on a slightly higher level abstraction
		/// than the AccessorGetAs* methods proper.
		/// </summary>
		/// <returns>The value corresponding to the parameter</returns>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public object this[int index]
		{
			get
			{
				// Only the upper bound is checked here. A negative index is passed on to the
				// native type lookup. For example, with 3 parameters, index 3 throws
				// ArgumentOutOfRangeException.
				if (index >= this.Count)
				{
					throw new ArgumentOutOfRangeException("index");
				}

				// This calls the int overload GetType(int) declared below, not object.GetType().
				// The int it returns is cast back to ParamTypes.
				switch ((ParamTypes) this.GetType(index))
				{
				// A void parameter yields a new object, not null. Each call returns a distinct
				// instance.
				case ParamTypes.TOBII_SDK_PARAM_TYPE_VOID:     return new object();
				case ParamTypes.TOBII_SDK_PARAM_TYPE_UINT32:   return this.GetUInt32(index);
				case ParamTypes.TOBII_SDK_PARAM_TYPE_INT32:    return this.GetInt32(index);
				case ParamTypes.TOBII_SDK_PARAM_TYPE_UINT64:   return this.GetUInt64(index);
				case ParamTypes.TOBII_SDK_PARAM_TYPE_INT64:    return this.GetInt64(index);
				// FLOAT32 and FIXED_15x16 both come back as a boxed float, so the boxed type does
				// not show which of the two was on the stack. The same holds for FLOAT64 and
				// FIXED_22x41 as double.
				case ParamTypes.TOBII_SDK_PARAM_TYPE_FLOAT32:  return this.GetFloat(index);
				case ParamTypes.TOBII_SDK_PARAM_TYPE_FLOAT64:  return this.GetFloat64(index);
				case ParamTypes.TOBII_SDK_PARAM_TYPE_FIXED_15x16: return this.GetFixed15x16(index);
				case ParamTypes.TOBII_SDK_PARAM_TYPE_FIXED_22x41: return this.GetFixed22x41(index);
				case ParamTypes.TOBII_SDK_PARAM_TYPE_STRING:   return this.GetString(index);
				case ParamTypes.TOBII_SDK_PARAM_TYPE_BLOB:     return this.GetBlob(index);
				// Returns a List of the element's C# type, chosen by the vector's element type.
				case ParamTypes.TOBII_SDK_PARAM_TYPE_VECTOR:   return this.GetVector(index);
				case ParamTypes.TOBII_SDK_PARAM_TYPE_NODE_PROLOG: return this.GetNodeProlog(index);
				default:
					// An unknown type code throws InvalidDataException here and does not raise
					// EyeTrackerException.
					throw new InvalidDataException("The paramstack contains data of unknown type");
				}
			}

		}

		/// <summary>
		/// Gets the type of a parameter in the stack.
		/// </summary>
		/// <param name="index"> Stack index of the parameter. </param>
		/// <returns> The type of the parameter at a specific stack index. </returns>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public int GetType(int index)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			// The native call returns a ParamTypes value. It is exposed as int so it can be
			// compared against ParamTypes or stored without the enum.
			int type = (int) CoreExternals.tobii_sdk_param_stack_get_type(this.RawParamStack, index, ref error);
			EyeTrackerException.ThrowOnError(error);
			return type;
		}

		/// <summary>
		/// Gets the value of a parameter as a signed integer. The value may be specified in the parameter
		/// by any numeric type (no forced truncations, rounding etc.). The parameter will be clipped
		/// range if the requested value does not fit into the requested type.
		/// </summary>
		/// <param name="index"> Stack index of the parameter. </param>
		/// <returns>The value of the parameter as a signed integer.</returns>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public int GetInt32(int index)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			int val = CoreExternals.tobii_sdk_param_stack_get_int32(this.RawParamStack, index, ref error);
			EyeTrackerException.ThrowOnError(error);
			return val;
		}


		/// <summary>
		/// Gets the value of a parameter as an unsigned integer. The value may be specified in the parameter
		/// by any numeric type (no forced truncations, rounding etc.). The parameter will be clipped
		/// range if the requested value does not fit into the requested type.
		/// </summary>
		/// <param name="index"> Stack index of the parameter. </param>
		/// <returns>The value of the parameter as an unsigned integer.</returns>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public uint GetUInt32(int index)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			uint val = CoreExternals.tobii_sdk_param_stack_get_uint32(this.RawParamStack, index, ref error);
			EyeTrackerException.ThrowOnError(error);
			return val;
		}

		/// <summary>
		/// Gets the value of a parameter as a 64-bit signed integer. The value may be specified in the parameter
		/// by any numeric type (no forced truncations, rounding etc.). The parameter will be clipped
		/// range if the requested value does not fit into the requested type.
		/// <para> This function is not intended to retrieve times. Only use this function when you
		/// know the type of data of the parameter. </para>
		/// </summary>
		/// <param name="index"> Stack index of the parameter. </param>
		/// <returns>The value of the parameter as a 64-bit signed integer.</returns>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public long GetInt64(int index)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			long val = CoreExternals.tobii_sdk_param_stack_get_int64(this.RawParamStack, index, ref error);
			EyeTrackerException.ThrowOnError(error);
			return val;
		}

		/// <summary>
		/// Gets the value of a parameter as a 64-bit unsigned integer. The value may be specified in the parameter
		/// by any numeric type (no forced truncations, rounding etc.). The parameter will be clipped
		/// range if the requested value does not fit into the requested type.
		/// <para> This function is not intended to retrieve times. Only use this function when you
		/// know the type of data of the parameter. </para>
		/// </summary>
		/// <param name="index"> Stack index of the parameter. </param>
		/// <returns>The value of the parameter as a 64-bit unsigned integer.</returns>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public ulong GetUInt64(int index)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			ulong val = CoreExternals.tobii_sdk_param_stack_get_uint64(this.RawParamStack, index, ref error);
			EyeTrackerException.ThrowOnError(error);
			return val;
		}

		/// <summary>
		/// Gets the value of a parameter as a 32-bit floating point value. The value may be specified
		/// as any numeric type in the parameter.
		/// </summary>
		/// <param name="index"> Stack index of the parameter. </param>
		/// <returns>The value of the parameter as a floating point value.</returns>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public float GetFloat(int index)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			float val = CoreExternals.tobii_sdk_param_stack_get_float32(this.RawParamStack, index, ref error);
			EyeTrackerException.ThrowOnError(error);
			return val;
		}

		/// <summary>
		/// Gets the value of a parameter as a floating point value from a 32 bit fixpoint value. The value may be specified
		/// as any numeric type in the parameter.
		/// </summary>
		/// <param name="index"> Stack index of the parameter. </param>
		/// <returns>The value of the parameter as a floating point value.</returns>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public float GetFixed15x16(int index)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			// A 32-bit fixed-point value is converted to float on the native side. Going by the
			// type name, that means 16 fraction bits: a raw value of 98304 reads as 98304 / 65536
			// = 1.5, and the smallest step is 1/65536.
			float val = CoreExternals.tobii_sdk_param_stack_get_fixed_15x16_as_float32(this.RawParamStack, index, ref error);
			EyeTrackerException.ThrowOnError(error);
			return val;
		}

		/// <summary>
		/// Gets the value of a parameter as a 64-bit floating point value. The value may be specified
		/// as any numeric type in the parameter.
		/// </summary>
		/// <param name="index"> Stack index of the parameter. </param>
		/// <returns>The value of the parameter as a floating point value.</returns>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public double GetFloat64(int index)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			double val = CoreExternals.tobii_sdk_param_stack_get_float64(this.RawParamStack, index, ref error);
			EyeTrackerException.ThrowOnError(error);
			return val;
		}

		/// <summary>
		/// Gets the value of a parameter as a floating point value from a 64 bit fixpoint value. The value may be specified
		/// as any numeric type in the parameter.
		/// </summary>
		/// <param name="index"> Stack index of the parameter. </param>
		/// <returns>The value of the parameter as a floating point value.</returns>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public double GetFixed22x41(int index)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			// A 64-bit fixed-point value is converted to double on the native side. Going by the
			// type name, that means 41 fraction bits, with 2^-41 as the smallest step.
			double val = CoreExternals.tobii_sdk_param_stack_get_fixed_22x41_as_float64(this.RawParamStack, index, ref error);
			EyeTrackerException.ThrowOnError(error);
			return val;
		}

		/// <summary>
		/// Gets the value of a parameter as a NodeProlog. The value may be specified as a NodeProlog in the parameter.
		/// </summary>
		/// <param name="index"> Stack index of the parameter. </param>
		/// <returns>The value of the parameter as a NodeProlog.</returns>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public NodeProlog GetNodeProlog(int index)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			// The native call yields the prolog as a raw uint. NodeProlog is built from it, and
			// PushNodeProlog sends it back with ToUInt32().
			uint val = CoreExternals.tobii_sdk_param_stack_get_node_prolog(this.RawParamStack, index, ref error);
			EyeTrackerException.ThrowOnError(error);
			return new NodeProlog(val); 
		}

		/// <summary>
		/// Gets the value of a parameter as a string. The value must be of string type.
		/// </summary>
		/// <param name="index"> Stack index of the parameter. </param>
		/// <returns>The value of the parameter as a string.</returns>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public string GetString(int index)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			IntPtr pstring = CoreExternals.tobii_sdk_param_stack_get_string(this.RawParamStack, index, ref error);
			EyeTrackerException.ThrowOnError(error);

			// A zero pointer returns an empty string, and nothing is freed.
			if (pstring == IntPtr.Zero)
			{
				return "";
			}
			
			// The text is copied into a managed string before the native buffer is freed. Reading
			// after the free would read released memory. PtrToStringAnsi stops at the first NUL
			// byte.
			string str = Marshal.PtrToStringAnsi(pstring);
			CoreExternals.tobii_sdk_free_string(pstring);
			return str;
		}


		/// <summary>
		/// Gets the length in bytes of the string at the given index.
		/// </summary>
		/// <param name="index"> Stack index of the parameter. </param>
		/// <returns>The length in bytes of the string contained in the stack parameter.</returns>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public int GetStringLength(int index)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			// The result is a byte count. It can differ from GetString(index).Length when the text
			// holds multi-byte characters.
			int length = CoreExternals.tobii_sdk_param_stack_get_string_length(this.RawParamStack, index, ref error);
			EyeTrackerException.ThrowOnError(error);
			return length;
		}


		/// <summary>
		/// Gets the value of a parameter as a byte array. The value must be of blob type.
		/// </summary>
		/// <param name="index"> Stack index of the parameter. </param>
		/// <returns>The value of the parameter as a byte array.</returns>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public byte[] GetBlob(int index)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			// The length is read before the data pointer, and the managed array is sized from it.
			int length = CoreExternals.tobii_sdk_param_stack_get_blob_length(this.RawParamStack, index, ref error);
			EyeTrackerException.ThrowOnError(error);

			IntPtr pblob = CoreExternals.tobii_sdk_param_stack_get_blob(this.RawParamStack, index, ref error);
			EyeTrackerException.ThrowOnError(error);

			// Copy from the blob to a byte array: 
			byte[] blob = new byte[length];

			// A zero length or a zero pointer gives an empty array, never null.
			if ((pblob != IntPtr.Zero) && (length != 0))
			{
				Marshal.Copy(pblob, blob, 0, length);
			}

			return blob;
		}

		/// <summary>
		/// Obtains a vector of the given type with the predefined type in C#. The method  will fail if the vector cannot be represented
		/// as such in C#.
		/// </summary>
		/// <param name="index"> Stack index of the parameter. </param>        
		/// <returns>The value of the parameter as a list of semi-primitive c# types</returns>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public IList<int> GetVectorInt32(int index)
		{
			// All typed vector getters share GetVector<T>. The native getter passed in decides the
			// element conversion.
			return GetVector<int>(index, CoreExternals.tobii_sdk_vector_get_int32);
		}

		/// <summary>
		///  See GetVectorInt32
		/// </summary>
		/// <seealso cref="GetVectorInt32"/>
		public IList<uint> GetVectorUInt32(int index)
		{
			return GetVector<uint>(index, CoreExternals.tobii_sdk_vector_get_uint32);
		}

		/// <summary>
		///  See GetVectorInt32
		/// </summary>
		/// <seealso cref="GetVectorInt32"/>
		public IList<float> GetVectorFloat(int index)
		{
			// Elements are read as fixed 15x16 converted to float, not as FLOAT32. This matches
			// PushVectorFloat.
			return GetVector<float>(index, CoreExternals.tobii_sdk_vector_get_fixed_15x16_as_float32);
		}

		/// <summary>
		///  See GetVectorInt32
		/// </summary>
		/// <seealso cref="GetVectorInt32"/>
		public IList<double> GetVectorFloat64(int index)
		{
			// Elements are read as fixed 22x41 converted to double, matching PushVectorFloat64.
			return GetVector<double>(index, CoreExternals.tobii_sdk_vector_get_fixed_22x41_as_float64);
		}

		/// <summary>
		/// Same as GetVectorInt32
		/// </summary>
		public IList<string> GetVectorString(int index)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			IntPtr vector = IntPtr.Zero;
			List<string> l = new List<string>();
			try
			{
				// The vector obtained here is destroyed in finally, so it must not be used after
				// this method returns.
				vector = CoreExternals.tobii_sdk_param_stack_get_vector(this.RawParamStack, index, ref error);
				EyeTrackerException.ThrowOnError(error);

				int length = CoreExternals.tobii_sdk_vector_get_length(vector, ref error);
				EyeTrackerException.ThrowOnError(error);

				for (int i = 0; i < length; i++)
				{
					IntPtr pstring = CoreExternals.tobii_sdk_vector_get_string(vector, i, ref error);
					EyeTrackerException.ThrowOnError(error);

					// A zero element pointer gives a null entry in the list, unlike GetString,
					// which returns an empty string.
					string str = Marshal.PtrToStringAnsi(pstring);
					CoreExternals.tobii_sdk_free_string(pstring);

					l.Add(str);
				}
			}
			finally
			{
				// This runs on every path. When get_vector failed, vector is still zero at this
				// point.
				CoreExternals.tobii_sdk_vector_destroy(vector);
			}

			return l;
		}

		/// <summary>
		/// Pushes a 32-bit signed integer onto the paramstack.
		/// </summary>
		/// <param name="value"> The value to push into the paramstack. </param>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public void PushInt32(int value)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			CoreExternals.tobii_sdk_param_stack_push_int32(this.RawParamStack, value, ref error);
			EyeTrackerException.ThrowOnError(error);
		}

		/// <summary>
		/// Pushes a 32-bit unsigned integer onto the paramstack.
		/// </summary>
		/// <param name="value"> The value to push into the paramstack. </param>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public void PushUInt32(uint value)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			CoreExternals.tobii_sdk_param_stack_push_uint32(this.RawParamStack, value, ref error);
			EyeTrackerException.ThrowOnError(error);
		}

		/// <summary>
		/// Pushes a 64-bit signed integer onto the paramstack.
		/// <para> This method is not intended to send times. Only use this, when you know the type of data 
		/// that should be passed, and that the receiver knows it too. </para> 
		/// </summary>
		/// <param name="value"> The value to push onto the paramstack. </param>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public void PushInt64(long value)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			CoreExternals.tobii_sdk_param_stack_push_int64(this.RawParamStack, value, ref error);
			EyeTrackerException.ThrowOnError(error);
		}

		/// <summary>
		/// Pushes a 64-bit unsigned integer onto the paramstack.
		/// <para> This method is not intended to send times. Only use this, when you know the type of data 
		/// that should be passed, and that the receiver knows it too. </para> 
		/// </summary>
		/// <param name="value"> The value to push onto the paramstack. </param>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public void PushUInt64(ulong value)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			CoreExternals.tobii_sdk_param_stack_push_uint64(this.RawParamStack, value, ref error);
			EyeTrackerException.ThrowOnError(error);
		}


		/// <summary>
		/// Pushes a string onto the paramstack.
		/// </summary>
		/// <param name="value"> The value to push onto the paramstack. </param>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public void PushString(string value)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			// value must not be null. Its UTF-16 char count is sent as the length.
			CoreExternals.tobii_sdk_param_stack_push_string(this.RawParamStack, value, value.Length, ref error);
			EyeTrackerException.ThrowOnError(error);
		}

		/// <summary>
		/// Pushes a 32-bit floating point value onto the paramstack.
		/// </summary>
		/// <param name="value"> The value to push onto the paramstack. </param>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public void PushFloat(float value)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			CoreExternals.tobii_sdk_param_stack_push_float32(this.RawParamStack, value, ref error);
			EyeTrackerException.ThrowOnError(error);
		}

		/// <summary>
		/// Pushes a fixpoint value onto the paramstack represented as a 32-bit floating point value.
		/// </summary>
		/// <param name="value"> The value to push onto the paramstack. </param>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public void PushFixed15x16(float value)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			CoreExternals.tobii_sdk_param_stack_push_float32_as_fixed_15x16(this.RawParamStack, value, ref error);
			EyeTrackerException.ThrowOnError(error);
		}

		/// <summary>
		/// Pushes a value onto the paramstack as a 64-bit floating point value.
		/// </summary>
		/// <param name="value"> The value to push onto the paramstack. </param>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public void PushFloat64(double value)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			CoreExternals.tobii_sdk_param_stack_push_float64(this.RawParamStack, value, ref error);
			EyeTrackerException.ThrowOnError(error);
		}

		/// <summary>
		/// Pushes a 64-bit fixpoint value onto the paramstack represented as a 64-bit floating point value.
		/// </summary>
		/// <param name="value"> The value to push onto the paramstack. </param>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public void PushFixed22x41(double value)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			CoreExternals.tobii_sdk_param_stack_push_float64_as_fixed_22x41(this.RawParamStack, value, ref error);
			EyeTrackerException.ThrowOnError(error);
		}

		/// <summary>
		/// Pushes a NodeProlog onto the paramstack.
		/// </summary>
		/// <param name="value"> The value to push onto the paramstack. </param>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public void PushNodeProlog(NodeProlog value)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			CoreExternals.tobii_sdk_param_stack_push_node_prolog(this.RawParamStack, value.ToUInt32(), ref error);
			EyeTrackerException.ThrowOnError(error);
		}
		

		/// <summary>
		/// Pushes a byte array onto the paramstack as a blob.
		/// </summary>
		/// <param name="value"> The value to push onto the paramstack. </param>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public void PushBlob(byte[] value)
		{
			this.ThrowIfDisposed();

			// Empty arrays are rejected with ArgumentException. A null array throws
			// NullReferenceException on the Length read instead.
			if (value.Length == 0)
			{
				throw new ArgumentException("Byte array must have non zero length", "value");
			}

			// Pinned so the GC cannot move the array while native code reads from its address. The
			// pin lasts only for the push call.
			GCHandle blob = GCHandle.Alloc(value, GCHandleType.Pinned);

			IntPtr error = IntPtr.Zero;
			CoreExternals.tobii_sdk_param_stack_push_blob(this.RawParamStack, blob.AddrOfPinnedObject(), value.Length, ref error);
			// The pin is released before ThrowOnError, so a push that reports an error does not
			// leave the array pinned.
			blob.Free();

			EyeTrackerException.ThrowOnError(error);
		}

		/// <summary>
		/// Pushes vectors of primitive types
		/// </summary>
		public void PushVectorInt32(IList<int> list)
		{
			// The declared element type must match the setter. Here INT32 goes with set_int32.
			PushVector(list, ParamTypes.TOBII_SDK_PARAM_TYPE_INT32, CoreExternals.tobii_sdk_vector_set_int32);
		}

		/// <summary>
		/// See PushVectorInt32
		/// </summary>
		/// <seealso cref="PushVectorInt32"/>
		public void PushVectorUInt32(IList<uint> list)
		{
			PushVector(list, ParamTypes.TOBII_SDK_PARAM_TYPE_UINT32, CoreExternals.tobii_sdk_vector_set_uint32);
		}

		/// <summary>
		/// See PushVectorInt32
		/// </summary>
		/// <seealso cref="PushVectorInt32"/>
		public void PushVectorFloat(IList<float> list)
		{
			// The vector is declared FIXED_15x16, not FLOAT32, and its values are converted by the
			// native setter. GetVectorFloat reads it back the same way.
			PushVector(list, ParamTypes.TOBII_SDK_PARAM_TYPE_FIXED_15x16, CoreExternals.tobii_sdk_vector_set_fixed_15x16_as_float32);
		}

		/// <summary>
		/// See PushVectorInt32
		/// </summary>
		/// <seealso cref="PushVectorInt32"/>
		public void PushVectorFloat64(IList<double> list)
		{
			// The vector is declared FIXED_22x41, matching GetVectorFloat64.
			PushVector(list, ParamTypes.TOBII_SDK_PARAM_TYPE_FIXED_22x41, CoreExternals.tobii_sdk_vector_set_fixed_22x41_as_float64);
		}

		/// <summary>
		/// Pushes a vector of strings onto the paramstack.
		/// </summary>
		public void PushVectorString(IList<string> list)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			IntPtr vector = IntPtr.Zero;
			try
			{
				// list and every element in it must not be null. The element count is fixed when
				// the vector is created.
				vector = CoreExternals.tobii_sdk_vector_create(list.Count, ParamTypes.TOBII_SDK_PARAM_TYPE_STRING, ref error);
				EyeTrackerException.ThrowOnError(error);


				for (int i = 0; i < list.Count; i++)
				{
					CoreExternals.tobii_sdk_vector_set_string(vector, i, list[i], list[i].Length,
															  ref error);
					EyeTrackerException.ThrowOnError(error);
				}

				CoreExternals.tobii_sdk_param_stack_push_vector(this.RawParamStack, vector, ref error);
				EyeTrackerException.ThrowOnError(error);
			}
			finally
			{
				// The managed-side vector is destroyed on every path, including when creation
				// failed and vector is still zero.
				CoreExternals.tobii_sdk_vector_destroy(vector);
			}
		}

		// Vector wrapper:
		private delegate T VectorGetFunction<T>(IntPtr vector, int index, ref IntPtr error);
		/// <summary>
		/// Fetches the vector, reads its length, reads each element through getFunction, and always
		/// destroys the vector in finally. An empty vector gives an empty list.
		/// </summary>
		private IList<T> GetVector<T>(int index, VectorGetFunction<T> getFunction)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			IntPtr vector = IntPtr.Zero;
			List<T> l = new List<T>();
			try
			{
				vector = CoreExternals.tobii_sdk_param_stack_get_vector(this.RawParamStack, index, ref error);
				EyeTrackerException.ThrowOnError(error);

				int length = CoreExternals.tobii_sdk_vector_get_length(vector, ref error);
				EyeTrackerException.ThrowOnError(error);

				for (int i = 0; i < length; i++)
				{
					T t = getFunction(vector, i, ref error);
					EyeTrackerException.ThrowOnError(error);

					l.Add(t);
				}
			}
			finally
			{
				CoreExternals.tobii_sdk_vector_destroy(vector);
			}

			return l;
		}

		/// <summary>
		/// Reads the vector twice: once here to learn the element type, and again in the typed
		/// getter, which fetches its own copy. This method has no disposed check of its own. The
		/// indexer reaches it only after its Count check.
		/// </summary>
		private object GetVector(int index)
		{
			IntPtr error = IntPtr.Zero;
			IntPtr vector = CoreExternals.tobii_sdk_param_stack_get_vector(this.RawParamStack, index, ref error);

			EyeTrackerException.ThrowOnError(error);

			ParamTypes elementType = CoreExternals.tobii_sdk_vector_get_element_type(vector, ref error);

			EyeTrackerException.ThrowOnError(error);

			// This copy is destroyed before dispatch, because each typed getter fetches and
			// destroys its own copy.
			CoreExternals.tobii_sdk_vector_destroy(vector);

			switch (elementType)
			{
			case ParamTypes.TOBII_SDK_PARAM_TYPE_INT32:    return GetVectorInt32(index);
			case ParamTypes.TOBII_SDK_PARAM_TYPE_UINT32:   return GetVectorUInt32(index);
			case ParamTypes.TOBII_SDK_PARAM_TYPE_FIXED_15x16: return GetVectorFloat(index);
			case ParamTypes.TOBII_SDK_PARAM_TYPE_FIXED_22x41: return GetVectorFloat64(index);
			case ParamTypes.TOBII_SDK_PARAM_TYPE_STRING:   return this.GetVectorString(index);
				
			default:
				// Element types without a case here, such as FLOAT32, FLOAT64 or INT64, throw
				// InvalidOperationException.
				throw new InvalidOperationException("Unexpected vector type");
			}
		}

		private delegate void VectorSetFunction<T>(IntPtr vector, int index, T value, ref IntPtr error);
		/// <summary>
		/// The vector is created with list.Count slots and filled by index 0 to Count-1. It is
		/// destroyed in finally after the push.
		/// </summary>
		private void PushVector<T>(IList<T> list, ParamTypes type, VectorSetFunction<T> setFunction)
		{
			this.ThrowIfDisposed();

			IntPtr error = IntPtr.Zero;
			IntPtr vector = IntPtr.Zero;
			try
			{
				vector = CoreExternals.tobii_sdk_vector_create(list.Count, type, ref error);
				EyeTrackerException.ThrowOnError(error);


				for (int i = 0; i < list.Count; i++)
				{
					setFunction(vector, i, list[i], ref error);
					EyeTrackerException.ThrowOnError(error);
				}

				CoreExternals.tobii_sdk_param_stack_push_vector(this.RawParamStack, vector, ref error);
				EyeTrackerException.ThrowOnError(error);
			}
			finally
			{
				CoreExternals.tobii_sdk_vector_destroy(vector);
			}
		}

		/// <summary>
		/// Utility method to check if the object has been disposed of.
		/// </summary>
		/// <exception cref="ObjectDisposedException">
		/// If the object has been disposed of.
		/// </exception>
		private void ThrowIfDisposed()
		{
			// An external stack never counts as disposed. Only an owned stack whose pointer has
			// been zeroed throws.
			if (!_externalParamStack && _tobiiSdkParamStack == IntPtr.Zero)
			{
				throw new ObjectDisposedException("ParamStackWrapper", "Internal ParamStackWrapper pointer has been deleted");
			}
		}

		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		/// <param name="disposing"> true if the object is explicitly destroyed. False if the destructor is not being called explicitly. </param>
		protected virtual void Dispose(bool disposing)
		{
			// Only destroy native paramstack if we control it. Otherwise we can/must not delete it.
			if (!_externalParamStack && _tobiiSdkParamStack != IntPtr.Zero)
			{
				// Called from Dispose or from the finalizer. Zeroing the pointer afterwards makes
				// a second call do nothing.
				CoreExternals.tobii_sdk_param_stack_destroy(this._tobiiSdkParamStack);
				this._tobiiSdkParamStack = IntPtr.Zero;
			}
		}


		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
