/*
 * Forwards tetio-style SDK calls to the Tetio class, with one static wrapper per call, so code in
 * the Glue namespace keeps the native names and argument order. Most wrappers pass their arguments
 * through and return Tetio's result unchanged. The exceptions cast between raw integer codes and
 * the ErrorCode, SyncStateFlag and ParamTypes types, or rebuild a callback delegate declared here
 * as the matching Tetio delegate type. Calls that can fail carry a ref IntPtr error that passes
 * through untouched. Handles cross as IntPtr or HandleRef, and this class never tracks or frees
 * them. It keeps no state, so its wrappers can be called in any order the Tetio side accepts.
 */
using System;
using System.Runtime.InteropServices;
using Tobii.EyeTracker.StandIn;

namespace Tobii.EyeTracking.IO.Glue
{
    /// <summary>
    /// Static-only class with no fields, so each wrapper's result depends only on its arguments and
    /// on Tetio. Most calls on a live handle take HandleRef, which keeps the managed object paired
    /// with the handle reachable until the call returns. The destroy calls, and the blob, vector,
    /// sync_state_clone and single device_info calls, take a bare IntPtr, which gives no such
    /// guarantee.
    /// </summary>
    internal class CoreExternals
    {
        // The calls of the native tetio library, served by the eye tracker stand-in (Tetio of
        // Tobii.EyeTracker.StandIn); its callbacks and handles keep the native library's forms.

        internal enum ErrorCode:uint {
            /// <summary>
            /// Backed by uint, so a raw code can be cast straight to ErrorCode, as
            /// tobii_sdk_sync_manager_create does, and back to uint, as
            /// tobii_sdk_error_create_generic does. The members are not declared in numeric order:
            /// the 30 and 31 entries sit between 6 and 7. Compare codes by value, never by their
            /// position in this list.
            /// </summary>
            TOBII_SDK_ERROR_SUCCESS = 0,
            TOBII_SDK_ERROR_GENERIC = 1,
            TOBII_SDK_ERROR_INVALID_ARGUMENTS = 2,
            TOBII_SDK_ERROR_OUT_OF_MEMORY = 3,
            TOBII_SDK_ERROR_OUT_OF_RANGE = 4,
            TOBII_SDK_ERROR_NOT_INITIALIZED = 5,
            TOBII_SDK_ERROR_NOT_SUPPORTED = 6,
            TOBII_SDK_ERROR_TIMEOUT = 30,
            TOBII_SDK_ERROR_OPERATION_ABORTED = 31,
            TOBII_SDK_ERROR_INVALID_PAYLOAD_ITEM_TYPE = 7,
            TOBII_SDK_ERROR_TRANSPORT_ERROR = 8,
            TOBII_SDK_ERROR_UNKNOWN_OPCODE = 9,
            TOBII_SDK_ERROR_INVALID_PAYLOAD = 10,
            TOBII_SDK_ERROR_UNEXPECTED_PAYLOAD = 11,
            TOBII_SDK_ERROR_EMPTY_PAYLOAD = 12,
            /// <summary>
            /// The values leave gaps: 13 to 19, 21 to 29, 32 to 39 and anything above 47 have no
            /// member. Casting any of those values still succeeds, but yields an ErrorCode value
            /// with no name.
            /// </summary>
            TOBII_SDK_ERROR_INVALID_FACTORYINFO = 20,
            TOBII_SDK_ERROR_UPGRADE_GENERIC = 40,
            TOBII_SDK_ERROR_UPGRADE_SESSION_MISMATCH = 41,
            TOBII_SDK_ERROR_UPGRADE_MISSING_PART_ID = 42,
            TOBII_SDK_ERROR_UPGRADE_PACKAGE_VALIDATION = 43,
            TOBII_SDK_ERROR_UPGRADE_WRONG_MODEL = 44,
            TOBII_SDK_ERROR_UPGRADE_WRONG_GENERATION = 45,
            TOBII_SDK_ERROR_UPGRADE_CANT_DOWNGRADE = 46,
            TOBII_SDK_ERROR_UPGRADE_DEVICE_DATA_MISSING = 47
        };

        internal enum SyncStateFlag:uint {
            TOBII_SDK_SYNC_STATUS_UNSYNCHRONIZED = 0,
            TOBII_SDK_SYNC_STATUS_STABILIZING = 1,
            TOBII_SDK_SYNC_STATUS_SYNCHRONIZED = 2
        };

        /// <summary>
        /// Shared by request responses and data subscriptions: both
        /// tobii_sdk_message_passer_execute_request and tobii_sdk_message_passer_add_data_handler
        /// take it and wrap it as a Tetio.CallbackHandler. The Cdecl attribute only matters if the
        /// delegate is ever converted to a native function pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CallbackHandler(Int32 opcode, UInt32 errorCode, IntPtr param, IntPtr userData);

        /// <summary>
        /// tobii_sdk_device_browser_create rebuilds this as a Tetio.DeviceBrowserCallback bound to
        /// its Invoke. Its event_type is a UInt32, the same type as the TOBII_SDK_DEVICE_*
        /// constants below.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DeviceBrowserCallback(UInt32 event_type, IntPtr device_info, IntPtr user_data);

        // clock definitions
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int64 tobii_sdk_clock_get_time_fn_t(IntPtr userData, ref IntPtr error);

        /// <summary>
        /// The clock delegates are used as a set: tobii_sdk_clock_create_user_defined takes a time
        /// delegate, a resolution delegate and a destroy delegate plus one instanceData pointer,
        /// and wraps each non-null delegate separately.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int64 tobii_sdk_clock_get_resolution_fn_t(IntPtr userData, ref IntPtr error);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void tobii_sdk_clock_destroy_fn_t(IntPtr userData);

        // device browser event definitions
        public const UInt32 TOBII_SDK_DEVICE_FOUND = 0;
        /// <summary>
        /// The event codes are plain UInt32 constants, not an enum, so they compare directly with
        /// DeviceBrowserCallback's event_type without a cast.
        /// </summary>
        public const UInt32 TOBII_SDK_DEVICE_UPDATED = 1;
        public const UInt32 TOBII_SDK_DEVICE_REMOVED = 2;

        // message passer definitions
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void tobii_sdk_message_passer_get_handler_t(IntPtr error, IntPtr mpi, IntPtr userData);

        // upgrade definitions
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void tobii_sdk_upgrade_completed_handler_t(IntPtr progressReporter, IntPtr error, IntPtr user_data);

        /// <summary>
        /// Progress arrives as three UInt32 values next to the reporter pointer.
        /// tobii_sdk_upgrade_progress_reporter_get_progress reads values with the same three names
        /// through ref parameters, for callers that poll instead of listening.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void tobii_sdk_upgrade_progress_handler_t(IntPtr progressReporter, UInt32 current_step, UInt32 number_of_steps, UInt32 percentage, IntPtr user_data);

        /// <summary>
        /// can_cancel is a UInt32 rather than a bool, which is the same form
        /// tobii_sdk_upgrade_progress_get_can_cancel returns.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void tobii_sdk_upgrade_cancancel_changed_handler_t(IntPtr progressReporter, UInt32 can_cancel, IntPtr user_data);

        // sync manager definitions
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void tobii_sdk_error_handler_t(UInt32 errorCode, IntPtr userData);

        /// <summary>
        /// Takes the typed ErrorCode. tobii_sdk_sync_manager_create casts whatever code the Tetio
        /// delegate receives to ErrorCode before calling this handler.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void tobii_sdk_sync_manager_error_handler_t(ErrorCode errorCode, IntPtr userData);

        /// <summary>
        /// syncState arrives as a bare IntPtr, the same form that tobii_sdk_sync_state_clone and
        /// tobii_sdk_sync_state_destroy take.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void tobii_sdk_sync_manager_status_changed_handler_t(IntPtr syncState, IntPtr userData);


        /// <summary>
        /// error is passed by ref, so whatever Tetio stores in it is visible to the caller on
        /// return. Every wrapper with an error parameter follows this pattern.
        /// </summary>
        internal static void tobii_sdk_init(ref IntPtr error)
        {
            Tetio.tobii_sdk_init(ref error);
        }

        /// <summary>
        /// Only forwards the call. No wrapper in this class calls it on the IntPtr strings that
        /// other wrappers return, so releasing those strings happens outside this class, if at all.
        /// </summary>
        internal static void tobii_sdk_free_string(IntPtr str)
        {
            Tetio.tobii_sdk_free_string(str);
        }

        /// <summary>
        /// key and input are raw pointers with explicit UInt32 lengths, and nothing here copies or
        /// checks them. algorithm is passed as a raw UInt32, and no enum in this class names its
        /// values.
        /// </summary>
        internal static IntPtr tobii_sdk_hmac_perform(UInt32 algorithm, IntPtr key, UInt32 keyLength, IntPtr input, UInt32 inputLength, ref IntPtr error)
        {
            return Tetio.tobii_sdk_hmac_perform(algorithm, key, keyLength, input, inputLength, ref error);
        }

        /// <summary>
        /// Size and data come from two separate calls on the same blob handle. Nothing in this
        /// class pairs them, so code that reads a blob makes both calls itself.
        /// </summary>
        internal static UInt32 tobii_sdk_blob_get_size(IntPtr blob, ref IntPtr error)
        {
            return Tetio.tobii_sdk_blob_get_size(blob, ref error);
        }

        internal static IntPtr tobii_sdk_blob_get_data(IntPtr blob, ref IntPtr error)
        {
            return Tetio.tobii_sdk_blob_get_data(blob, ref error);
        }

        internal static void tobii_sdk_blob_destroy(IntPtr blob)
        {
            Tetio.tobii_sdk_blob_destroy(blob);
        }

        /// <summary>
        /// Returns the new stack as an IntPtr, but the getters and pushers below take it as
        /// HandleRef. The caller must therefore wrap the pointer with its owning object before
        /// using it. tobii_sdk_param_stack_destroy takes the bare IntPtr back.
        /// </summary>
        internal static IntPtr tobii_sdk_param_stack_create(ref IntPtr error)
        {
            return Tetio.tobii_sdk_param_stack_create(ref error);
        }

        internal static void tobii_sdk_param_stack_destroy(IntPtr paramStack)
        {
            Tetio.tobii_sdk_param_stack_destroy(paramStack);
        }

        /// <summary>
        /// The size is an Int32, the same type as the index each getter below takes.
        /// </summary>
        internal static Int32 tobii_sdk_param_stack_get_size(HandleRef paramStack, ref IntPtr error)
        {
            return Tetio.tobii_sdk_param_stack_get_size(paramStack, ref error);
        }

        /// <summary>
        /// Tetio's raw type code is cast to ParamTypes here, so callers can switch on it to pick
        /// the matching typed getter.
        /// </summary>
        internal static ParamTypes tobii_sdk_param_stack_get_type(HandleRef param, Int32 index, ref IntPtr error)
        {
            return (ParamTypes)Tetio.tobii_sdk_param_stack_get_type(param, index, ref error);
        }

        /// <summary>
        /// Each typed getter reads the element at index as one fixed type. This layer never
        /// compares that type with tobii_sdk_param_stack_get_type, so choosing the getter that
        /// matches the reported type falls to the caller.
        /// </summary>
        internal static Int32 tobii_sdk_param_stack_get_int32(HandleRef paramStack, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_param_stack_get_int32(paramStack, index, ref error);
        }

        internal static UInt32 tobii_sdk_param_stack_get_uint32(HandleRef paramStack, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_param_stack_get_uint32(paramStack, index, ref error);
        }

        internal static Int64 tobii_sdk_param_stack_get_int64(HandleRef paramStack, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_param_stack_get_int64(paramStack, index, ref error);
        }

        internal static UInt64 tobii_sdk_param_stack_get_uint64(HandleRef paramStack, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_param_stack_get_uint64(paramStack, index, ref error);
        }

        internal static Single tobii_sdk_param_stack_get_float32(HandleRef paramStack, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_param_stack_get_float32(paramStack, index, ref error);
        }

        internal static Double tobii_sdk_param_stack_get_float64(HandleRef paramStack, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_param_stack_get_float64(paramStack, index, ref error);
        }

        /// <summary>
        /// Any fixed-point conversion named in the method happens inside Tetio. This wrapper does
        /// no arithmetic and returns the Single as it comes.
        /// </summary>
        internal static Single tobii_sdk_param_stack_get_fixed_15x16_as_float32(HandleRef paramStack, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_param_stack_get_fixed_15x16_as_float32(paramStack, index, ref error);
        }

        internal static Double tobii_sdk_param_stack_get_fixed_22x41_as_float64(HandleRef paramStack, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_param_stack_get_fixed_22x41_as_float64(paramStack, index, ref error);
        }

        /// <summary>
        /// The node prolog is read as a plain UInt32, and nothing here interprets its bits.
        /// </summary>
        internal static UInt32 tobii_sdk_param_stack_get_node_prolog(HandleRef paramStack, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_param_stack_get_node_prolog(paramStack, index, ref error);
        }

        /// <summary>
        /// Returns a pointer, not a managed string. The length comes from a second call,
        /// tobii_sdk_param_stack_get_string_length, on the same index, and turning the pair into a
        /// String is left to the caller.
        /// </summary>
        internal static IntPtr tobii_sdk_param_stack_get_string(HandleRef paramStack, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_param_stack_get_string(paramStack, index, ref error);
        }

        internal static Int32 tobii_sdk_param_stack_get_string_length(HandleRef paramStack, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_param_stack_get_string_length(paramStack, index, ref error);
        }

        /// <summary>
        /// Blobs work like strings: this call returns a pointer, and
        /// tobii_sdk_param_stack_get_blob_length returns its Int32 length.
        /// </summary>
        internal static IntPtr tobii_sdk_param_stack_get_blob(HandleRef paramStack, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_param_stack_get_blob(paramStack, index, ref error);
        }

        internal static Int32 tobii_sdk_param_stack_get_blob_length(HandleRef paramStack, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_param_stack_get_blob_length(paramStack, index, ref error);
        }

        /// <summary>
        /// The returned vector pointer is already in the IntPtr form that the tobii_sdk_vector_*
        /// calls below accept.
        /// </summary>
        internal static IntPtr tobii_sdk_param_stack_get_vector(HandleRef paramStack, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_param_stack_get_vector(paramStack, index, ref error);
        }

        /// <summary>
        /// Each push forwards one typed value. Nothing here buffers or reorders the values, so they
        /// reach Tetio in exactly the order the push calls are made.
        /// </summary>
        internal static void tobii_sdk_param_stack_push_int32(HandleRef paramStack, Int32 value, ref IntPtr error)
        {
            Tetio.tobii_sdk_param_stack_push_int32(paramStack, value, ref error);
        }

        internal static void tobii_sdk_param_stack_push_uint32(HandleRef paramStack, UInt32 value, ref IntPtr error)
        {
            Tetio.tobii_sdk_param_stack_push_uint32(paramStack, value, ref error);
        }

        internal static void tobii_sdk_param_stack_push_int64(HandleRef paramStack, Int64 value, ref IntPtr error)
        {
            Tetio.tobii_sdk_param_stack_push_int64(paramStack, value, ref error);
        }

        internal static void tobii_sdk_param_stack_push_uint64(HandleRef paramStack, UInt64 value, ref IntPtr error)
        {
            Tetio.tobii_sdk_param_stack_push_uint64(paramStack, value, ref error);
        }

        /// <summary>
        /// value and length are passed as separate arguments. Nothing here derives one from the
        /// other or checks length against value.Length.
        /// </summary>
        internal static void tobii_sdk_param_stack_push_string(HandleRef paramStack, String value, Int32 length, ref IntPtr error)
        {
            Tetio.tobii_sdk_param_stack_push_string(paramStack, value, length, ref error);
        }

        internal static void tobii_sdk_param_stack_push_float32(HandleRef paramStack, Single value, ref IntPtr error)
        {
            Tetio.tobii_sdk_param_stack_push_float32(paramStack, value, ref error);
        }

        internal static void tobii_sdk_param_stack_push_float64(HandleRef paramStack, Double value, ref IntPtr error)
        {
            Tetio.tobii_sdk_param_stack_push_float64(paramStack, value, ref error);
        }

        /// <summary>
        /// Takes a Single and leaves the fixed-point conversion named in the method to Tetio, the
        /// reverse of tobii_sdk_param_stack_get_fixed_15x16_as_float32.
        /// </summary>
        internal static void tobii_sdk_param_stack_push_float32_as_fixed_15x16(HandleRef paramStack, Single value, ref IntPtr error)
        {
            Tetio.tobii_sdk_param_stack_push_float32_as_fixed_15x16(paramStack, value, ref error);
        }

        internal static void tobii_sdk_param_stack_push_float64_as_fixed_22x41(HandleRef paramStack, Double value, ref IntPtr error)
        {
            Tetio.tobii_sdk_param_stack_push_float64_as_fixed_22x41(paramStack, value, ref error);
        }

        internal static void tobii_sdk_param_stack_push_node_prolog(HandleRef paramStack, UInt32 value, ref IntPtr error)
        {
            Tetio.tobii_sdk_param_stack_push_node_prolog(paramStack, value, ref error);
        }

        /// <summary>
        /// The length here is an Int32, while tobii_sdk_blob_get_size returns a UInt32. A size
        /// above Int32.MaxValue therefore needs a cast that changes it: in an unchecked cast,
        /// 3000000000 becomes -1294967296.
        /// </summary>
        internal static void tobii_sdk_param_stack_push_blob(HandleRef paramStack, IntPtr blob, Int32 length, ref IntPtr error)
        {
            Tetio.tobii_sdk_param_stack_push_blob(paramStack, blob, length, ref error);
        }

        /// <summary>
        /// The vector goes in as one handle, so a vector built with tobii_sdk_vector_create and
        /// filled with the set calls travels as a single parameter.
        /// </summary>
        internal static void tobii_sdk_param_stack_push_vector(HandleRef paramStack, IntPtr vector, ref IntPtr error)
        {
            Tetio.tobii_sdk_param_stack_push_vector(paramStack, vector, ref error);
        }

        /// <summary>
        /// ParamTypes is cast to int for Tetio, the reverse of the cast in
        /// tobii_sdk_vector_get_element_type. size is an Int32 passed unchecked, so a negative
        /// value reaches Tetio as it is.
        /// </summary>
        internal static IntPtr tobii_sdk_vector_create(Int32 size, ParamTypes type, ref IntPtr error)
        {
            return Tetio.tobii_sdk_vector_create(size, (int)type, ref error);
        }

        internal static void tobii_sdk_vector_destroy(IntPtr vector)
        {
            Tetio.tobii_sdk_vector_destroy(vector);
        }

        internal static ParamTypes tobii_sdk_vector_get_element_type(IntPtr vector, ref IntPtr error)
        {
            return (ParamTypes)Tetio.tobii_sdk_vector_get_element_type(vector, ref error);
        }

        internal static Int32 tobii_sdk_vector_get_length(IntPtr vector, ref IntPtr error)
        {
            return Tetio.tobii_sdk_vector_get_length(vector, ref error);
        }

        /// <summary>
        /// The vector getters cover only int32, uint32, the two fixed-point forms and strings.
        /// Unlike the param stack, there are no int64, uint64, float32 or float64 variants.
        /// </summary>
        internal static Int32 tobii_sdk_vector_get_int32(IntPtr vector, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_vector_get_int32(vector, index, ref error);
        }

        internal static UInt32 tobii_sdk_vector_get_uint32(IntPtr vector, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_vector_get_uint32(vector, index, ref error);
        }

        internal static Single tobii_sdk_vector_get_fixed_15x16_as_float32(IntPtr vector, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_vector_get_fixed_15x16_as_float32(vector, index, ref error);
        }

        internal static Double tobii_sdk_vector_get_fixed_22x41_as_float64(IntPtr vector, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_vector_get_fixed_22x41_as_float64(vector, index, ref error);
        }

        internal static IntPtr tobii_sdk_vector_get_string(IntPtr vector, Int32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_vector_get_string(vector, index, ref error);
        }

        /// <summary>
        /// The setters match the getters type for type and take the same Int32 index.
        /// </summary>
        internal static void tobii_sdk_vector_set_int32(IntPtr vector, Int32 index, Int32 value, ref IntPtr error)
        {
            Tetio.tobii_sdk_vector_set_int32(vector, index, value, ref error);
        }

        internal static void tobii_sdk_vector_set_uint32(IntPtr vector, Int32 index, UInt32 value, ref IntPtr error)
        {
            Tetio.tobii_sdk_vector_set_uint32(vector, index, value, ref error);
        }

        internal static void tobii_sdk_vector_set_fixed_15x16_as_float32(IntPtr vector, Int32 index, Single value, ref IntPtr error)
        {
            Tetio.tobii_sdk_vector_set_fixed_15x16_as_float32(vector, index, value, ref error);
        }

        internal static void tobii_sdk_vector_set_fixed_22x41_as_float64(IntPtr vector, Int32 index, Double value, ref IntPtr error)
        {
            Tetio.tobii_sdk_vector_set_fixed_22x41_as_float64(vector, index, value, ref error);
        }

        /// <summary>
        /// As in tobii_sdk_param_stack_push_string, the string and its length travel as separate
        /// arguments, and neither is checked against the other.
        /// </summary>
        internal static void tobii_sdk_vector_set_string(IntPtr vector, Int32 index, String value, Int32 length, ref IntPtr error)
        {
            Tetio.tobii_sdk_vector_set_string(vector, index, value, length, ref error);
        }

        /// <summary>
        /// Returns a clock pointer. The other clock calls take it back as HandleRef, except
        /// tobii_sdk_clock_destroy, which takes an IntPtr.
        /// </summary>
        internal static IntPtr tobii_sdk_clock_get_default(ref IntPtr error)
        {
            return Tetio.tobii_sdk_clock_get_default(ref error);
        }

        /// <summary>
        /// Each delegate is rebuilt as the matching Tetio delegate by binding to its Invoke method,
        /// so calling the new delegate calls the one passed in. A null argument stays null instead
        /// of throwing on Invoke. Tetio receives these new delegate objects, and the caller's own
        /// references do not keep them reachable.
        /// </summary>
        internal static IntPtr tobii_sdk_clock_create_user_defined([MarshalAs(UnmanagedType.FunctionPtr)] tobii_sdk_clock_get_time_fn_t timeFunction, [MarshalAs(UnmanagedType.FunctionPtr)] tobii_sdk_clock_get_resolution_fn_t resolutionFunction, [MarshalAs(UnmanagedType.FunctionPtr)] tobii_sdk_clock_destroy_fn_t userDataDestructor, IntPtr instanceData, ref IntPtr error)
        {
            return Tetio.tobii_sdk_clock_create_user_defined(timeFunction == null ? null : new Tetio.tobii_sdk_clock_get_time_fn_t(timeFunction.Invoke), resolutionFunction == null ? null : new Tetio.tobii_sdk_clock_get_resolution_fn_t(resolutionFunction.Invoke), userDataDestructor == null ? null : new Tetio.tobii_sdk_clock_destroy_fn_t(userDataDestructor.Invoke), instanceData, ref error);
        }

        internal static Int64 tobii_sdk_clock_get_time(HandleRef clock, ref IntPtr error)
        {
            return Tetio.tobii_sdk_clock_get_time(clock, ref error);
        }

        internal static Int64 tobii_sdk_clock_get_resolution(HandleRef clock, ref IntPtr error)
        {
            return Tetio.tobii_sdk_clock_get_resolution(clock, ref error);
        }

        /// <summary>
        /// Unlike most destroy calls in this class, this returns an Int64 from Tetio, which is
        /// passed back without being read.
        /// </summary>
        internal static Int64 tobii_sdk_clock_destroy(IntPtr clock)
        {
            return Tetio.tobii_sdk_clock_destroy(clock);
        }

        /// <summary>
        /// The error handler is the only callback wrapped with a lambda instead of Invoke, because
        /// its managed signature takes ErrorCode. The lambda captures errorHandler and casts each
        /// incoming code, so a code with no member still arrives, as an unnamed value. The status
        /// handler is bound through Invoke. Each handler has its own user-data pointer passed next
        /// to it.
        /// </summary>
        internal static IntPtr tobii_sdk_sync_manager_create(HandleRef clock, HandleRef factoryInfo, HandleRef mainLoop, tobii_sdk_sync_manager_error_handler_t errorHandler, IntPtr errorUserData, tobii_sdk_sync_manager_status_changed_handler_t statusHandler, IntPtr statusUserData, ref IntPtr error)
        {
            return Tetio.tobii_sdk_sync_manager_create(clock, factoryInfo, mainLoop, errorHandler == null ? null : new Tetio.tobii_sdk_sync_manager_error_handler_t((c, u) => errorHandler((ErrorCode)c, u)), errorUserData, statusHandler == null ? null : new Tetio.tobii_sdk_sync_manager_status_changed_handler_t(statusHandler.Invoke), statusUserData, ref error);
        }

        /// <summary>
        /// No arithmetic happens here. The Int64 passed in and the Int64 returned are both Tetio's,
        /// in both conversion directions.
        /// </summary>
        internal static Int64 tobii_sdk_sync_manager_convert_from_local_to_remote(HandleRef syncManager, Int64 localTime, ref IntPtr error)
        {
            return Tetio.tobii_sdk_sync_manager_convert_from_local_to_remote(syncManager, localTime, ref error);
        }

        internal static Int64 tobii_sdk_sync_manager_convert_from_remote_to_local(HandleRef syncManager, Int64 remoteTime, ref IntPtr error)
        {
            return Tetio.tobii_sdk_sync_manager_convert_from_remote_to_local(syncManager, remoteTime, ref error);
        }

        /// <summary>
        /// Returns a sync state as an IntPtr, while the sync_state getters below take a HandleRef.
        /// tobii_sdk_sync_state_clone and tobii_sdk_sync_state_destroy take the IntPtr form.
        /// </summary>
        internal static IntPtr tobii_sdk_sync_manager_get_sync_state(HandleRef syncManager, ref IntPtr error)
        {
            return Tetio.tobii_sdk_sync_manager_get_sync_state(syncManager, ref error);
        }

        internal static void tobii_sdk_sync_manager_destroy(IntPtr syncManager)
        {
            Tetio.tobii_sdk_sync_manager_destroy(syncManager);
        }        

        internal static IntPtr tobii_sdk_sync_state_clone(IntPtr syncState, ref IntPtr error)
        {
            return Tetio.tobii_sdk_sync_state_clone(syncState, ref error);
        }

        internal static void tobii_sdk_sync_state_destroy(IntPtr syncState)
        {
            Tetio.tobii_sdk_sync_state_destroy(syncState);
        }

        /// <summary>
        /// A plain cast from Tetio's raw flag with no range check, so any value other than 0, 1 or
        /// 2 becomes an unnamed SyncStateFlag instead of an error.
        /// </summary>
        internal static SyncStateFlag tobii_sdk_sync_state_get_sync_state_flag(HandleRef syncState, ref IntPtr error)
        {
            return (SyncStateFlag)Tetio.tobii_sdk_sync_state_get_sync_state_flag(syncState, ref error);
        }

        /// <summary>
        /// The count is a UInt32, the same type as the index that
        /// tobii_sdk_sync_state_get_point_in_use takes, so the two combine without casts.
        /// </summary>
        internal static UInt32 tobii_sdk_sync_state_get_number_of_points_in_use(HandleRef syncState, ref IntPtr error)
        {
            return Tetio.tobii_sdk_sync_state_get_number_of_points_in_use(syncState, ref error);
        }

        /// <summary>
        /// The three values come back through out parameters, which the language requires Tetio to
        /// assign before returning normally, so callers need not initialize them. error still uses
        /// ref.
        /// </summary>
        internal static void tobii_sdk_sync_state_get_point_in_use(HandleRef syncState, UInt32 index, out Int64 localMidpoint, out Int64 remote, out Int64 roundtrip, ref IntPtr error)
        {
            Tetio.tobii_sdk_sync_state_get_point_in_use(syncState, index, out localMidpoint, out remote, out roundtrip, ref error);
        }

        internal static Int64 tobii_sdk_sync_state_get_error_approximation(HandleRef syncState, ref IntPtr error)
        {
            return Tetio.tobii_sdk_sync_state_get_error_approximation(syncState, ref error);
        }

        /// <summary>
        /// The handler is rebuilt as a Tetio.tobii_sdk_message_passer_get_handler_t through Invoke.
        /// The call also returns an IntPtr directly, apart from the mpi pointer the handler
        /// receives.
        /// </summary>
        internal static IntPtr tobii_sdk_message_passer_get(HandleRef factory_info, HandleRef mainLoop, tobii_sdk_message_passer_get_handler_t getHandler, IntPtr handlerData, ref IntPtr error)
        {
            return Tetio.tobii_sdk_message_passer_get(factory_info, mainLoop, getHandler == null ? null : new Tetio.tobii_sdk_message_passer_get_handler_t(getHandler.Invoke), handlerData, ref error);
        }

        internal static void tobii_sdk_message_passer_destroy(IntPtr mpi)
        {
            Tetio.tobii_sdk_message_passer_destroy(mpi);
        }

        /// <summary>
        /// Unlike the add_handler calls, this returns no connection pointer. The only thing
        /// reported back synchronously is error.
        /// </summary>
        internal static void tobii_sdk_message_passer_execute_request(HandleRef mpi, Int32 opcode, HandleRef param, [MarshalAs(UnmanagedType.FunctionPtr)] CallbackHandler response_handler, IntPtr response_user_data, ref IntPtr error)
        {
            Tetio.tobii_sdk_message_passer_execute_request(mpi, opcode, param, response_handler == null ? null : new Tetio.CallbackHandler(response_handler.Invoke), response_user_data, ref error);
        }

        /// <summary>
        /// Returns a connection pointer, which is the IntPtr form that
        /// tobii_sdk_callback_connection_destroy takes.
        /// </summary>
        internal static IntPtr tobii_sdk_message_passer_add_data_handler(HandleRef mpi, Int32 opcode, [MarshalAs(UnmanagedType.FunctionPtr)] CallbackHandler data_handler, IntPtr user_data, ref IntPtr error)
        {
            return Tetio.tobii_sdk_message_passer_add_data_handler(mpi, opcode, data_handler == null ? null : new Tetio.CallbackHandler(data_handler.Invoke), user_data, ref error);
        }

        /// <summary>
        /// Uses tobii_sdk_error_handler_t, whose code is a plain UInt32, unlike the sync manager's
        /// error handler, which receives an ErrorCode.
        /// </summary>
        internal static IntPtr tobii_sdk_message_passer_add_error_handler(HandleRef mpi, [MarshalAs(UnmanagedType.FunctionPtr)] tobii_sdk_error_handler_t error_handler, IntPtr user_data, ref IntPtr error)
        {
            return Tetio.tobii_sdk_message_passer_add_error_handler(mpi, error_handler == null ? null : new Tetio.tobii_sdk_error_handler_t(error_handler.Invoke), user_data, ref error);
        }

        internal static void tobii_sdk_callback_connection_destroy(IntPtr callback_connection)
        {
            Tetio.tobii_sdk_callback_connection_destroy(callback_connection);
        }

        /// <summary>
        /// The main loop is created as an IntPtr and then used as a HandleRef by run and quit and
        /// by the browser, sync manager, message passer and upgrade calls.
        /// </summary>
        internal static IntPtr tobii_sdk_mainloop_create(ref IntPtr error)
        {
            return Tetio.tobii_sdk_mainloop_create(ref error);
        }

        /// <summary>
        /// Run and quit are separate calls on the same loop. This class adds no threading around
        /// either one.
        /// </summary>
        internal static void tobii_sdk_mainloop_run(HandleRef mainLoop, ref IntPtr error)
        {
            Tetio.tobii_sdk_mainloop_run(mainLoop, ref error);
        }

        internal static void tobii_sdk_mainloop_quit(HandleRef mainLoop, ref IntPtr error)
        {
            Tetio.tobii_sdk_mainloop_quit(mainLoop, ref error);
        }

        internal static void tobii_sdk_mainloop_destroy(IntPtr mainLoop)
        {
            Tetio.tobii_sdk_mainloop_destroy(mainLoop);
        }

        /// <summary>
        /// The host and both ports are passed as given. The ports are UInt32, and nothing here
        /// rejects values above 65535.
        /// </summary>
        internal static IntPtr tobii_sdk_factory_info_create_for_networked_eyetracker(String ip_address_or_hostname, UInt32 tetserver_port, UInt32 synchronization_port, ref IntPtr error)
        {
            return Tetio.tobii_sdk_factory_info_create_for_networked_eyetracker(ip_address_or_hostname, tetserver_port, synchronization_port, ref error);
        }

        internal static IntPtr tobii_sdk_factory_info_get_representation(HandleRef factory_info, ref IntPtr error)
        {
            return Tetio.tobii_sdk_factory_info_get_representation(factory_info, ref error);
        }

        internal static void tobii_sdk_factory_info_destroy(IntPtr factory_info)
        {
            Tetio.tobii_sdk_factory_info_destroy(factory_info);
        }

        /// <summary>
        /// The device info calls take a bare IntPtr rather than a HandleRef, so nothing here keeps
        /// the managed owner of that pointer reachable during the call.
        /// </summary>
        internal static IntPtr tobii_sdk_device_info_clone(IntPtr device_info, ref IntPtr error)
        {
            return Tetio.tobii_sdk_device_info_clone(device_info, ref error);
        }

        internal static IntPtr tobii_sdk_device_info_get_product_id(IntPtr device_info, ref IntPtr error)
        {
            return Tetio.tobii_sdk_device_info_get_product_id(device_info, ref error);
        }

        /// <summary>
        /// The key is passed as a String, and the result is a pointer rather than a managed string.
        /// </summary>
        internal static IntPtr tobii_sdk_device_info_get(IntPtr device_info, String key, ref IntPtr error)
        {
            return Tetio.tobii_sdk_device_info_get(device_info, key, ref error);
        }

        internal static IntPtr tobii_sdk_device_info_get_iterator(IntPtr device_info, ref IntPtr error)
        {
            return Tetio.tobii_sdk_device_info_get_iterator(device_info, ref error);
        }

        internal static IntPtr tobii_sdk_device_info_get_factory_info(IntPtr device_info, ref IntPtr error)
        {
            return Tetio.tobii_sdk_device_info_get_factory_info(device_info, ref error);
        }

        internal static void tobii_sdk_device_info_destroy(IntPtr device_info)
        {
            Tetio.tobii_sdk_device_info_destroy(device_info);
        }

        /// <summary>
        /// move_next returns a UInt32 rather than a bool. The iterator is taken as a HandleRef,
        /// while tobii_sdk_device_info_iterator_destroy takes the IntPtr from
        /// tobii_sdk_device_info_get_iterator.
        /// </summary>
        internal static UInt32 tobii_sdk_device_info_iterator_move_next(HandleRef device_info_iterator, ref IntPtr error)
        {
            return Tetio.tobii_sdk_device_info_iterator_move_next(device_info_iterator, ref error);
        }

        internal static IntPtr tobii_sdk_device_info_iterator_get_key_name(HandleRef device_info_iterator, ref IntPtr error)
        {
            return Tetio.tobii_sdk_device_info_iterator_get_key_name(device_info_iterator, ref error);
        }

        /// <summary>
        /// Unlike most destroy calls, this returns an IntPtr from Tetio and passes it back without
        /// reading it.
        /// </summary>
        internal static IntPtr tobii_sdk_device_info_iterator_destroy(IntPtr device_info_iterator)
        {
            return Tetio.tobii_sdk_device_info_iterator_destroy(device_info_iterator);
        }

        internal static void tobii_sdk_device_info_list_destroy(IntPtr device_info_list)
        {
            Tetio.tobii_sdk_device_info_list_destroy(device_info_list);
        }

        /// <summary>
        /// The size here and the index of tobii_sdk_device_info_list_get_at_index are both UInt32.
        /// </summary>
        internal static UInt32 tobii_sdk_device_info_list_get_size(HandleRef device_info_list, ref IntPtr error)
        {
            return Tetio.tobii_sdk_device_info_list_get_size(device_info_list, ref error);
        }

        internal static IntPtr tobii_sdk_device_info_list_get_at_index(HandleRef device_info_list, UInt32 index, ref IntPtr error)
        {
            return Tetio.tobii_sdk_device_info_list_get_at_index(device_info_list, index, ref error);
        }

        /// <summary>
        /// callback becomes a Tetio.DeviceBrowserCallback bound to its Invoke, or stays null if
        /// none was given.
        /// </summary>
        internal static IntPtr tobii_sdk_device_browser_create(HandleRef mainLoop, DeviceBrowserCallback callback, IntPtr user_data, ref IntPtr error)
        {
            return Tetio.tobii_sdk_device_browser_create(mainLoop, callback == null ? null : new Tetio.DeviceBrowserCallback(callback.Invoke), user_data, ref error);
        }

        /// <summary>
        /// Takes the main loop handle, not a browser handle, so requesting the list needs no result
        /// from tobii_sdk_device_browser_create.
        /// </summary>
        internal static IntPtr tobii_sdk_device_browser_get_device_list(HandleRef mainLoop, ref IntPtr error)
        {
            return Tetio.tobii_sdk_device_browser_get_device_list(mainLoop, ref error);
        }

        internal static void tobii_sdk_device_browser_destroy(IntPtr device_browser)
        {
            Tetio.tobii_sdk_device_browser_destroy(device_browser);
        }

        /// <summary>
        /// allow_unknown_parts is a uint flag, not a bool. data and package_size are passed as
        /// given, and this class makes no copy of the package bytes.
        /// </summary>
        internal static IntPtr tobii_sdk_upgrade_package_parse(IntPtr data, uint package_size, uint allow_unknown_parts, ref IntPtr error)
        {
            return Tetio.tobii_sdk_upgrade_package_parse(data, package_size, allow_unknown_parts, ref error);
        }

        internal static void tobii_sdk_upgrade_package_destroy(IntPtr package)
        {
            Tetio.tobii_sdk_upgrade_package_destroy(package);
        }

        /// <summary>
        /// Each of the three handlers is rebuilt as its Tetio delegate through Invoke. Any handler
        /// given as null is passed on as null instead of failing here.
        /// </summary>
        internal static IntPtr tobii_sdk_upgrade_progress_reporter_create([MarshalAs(UnmanagedType.FunctionPtr)] tobii_sdk_upgrade_completed_handler_t completion_handler, [MarshalAs(UnmanagedType.FunctionPtr)] tobii_sdk_upgrade_progress_handler_t progress_handler, [MarshalAs(UnmanagedType.FunctionPtr)] tobii_sdk_upgrade_cancancel_changed_handler_t cancancel_handler, IntPtr user_data, ref IntPtr error)
        {
            return Tetio.tobii_sdk_upgrade_progress_reporter_create(completion_handler == null ? null : new Tetio.tobii_sdk_upgrade_completed_handler_t(completion_handler.Invoke), progress_handler == null ? null : new Tetio.tobii_sdk_upgrade_progress_handler_t(progress_handler.Invoke), cancancel_handler == null ? null : new Tetio.tobii_sdk_upgrade_cancancel_changed_handler_t(cancancel_handler.Invoke), user_data, ref error);
        }

        internal static void tobii_sdk_upgrade_progress_reporter_get_progress(HandleRef progress_reporter, ref uint current_step, ref uint number_of_steps, ref uint percent, ref IntPtr error)
        {
            Tetio.tobii_sdk_upgrade_progress_reporter_get_progress(progress_reporter, ref current_step, ref number_of_steps, ref percent, ref error);
        }

        internal static UInt32 tobii_sdk_upgrade_progress_get_can_cancel(HandleRef progress_reporter, ref IntPtr error)
        {
            return Tetio.tobii_sdk_upgrade_progress_get_can_cancel(progress_reporter, ref error);
        }

        /// <summary>
        /// Returns a UInt32 result from Tetio instead of void, and hands it back without reading
        /// it.
        /// </summary>
        internal static UInt32 tobii_sdk_upgrade_progress_cancel(HandleRef progress_reporter, ref IntPtr error)
        {
            return Tetio.tobii_sdk_upgrade_progress_cancel(progress_reporter, ref error);
        }

        internal static void tobii_sdk_upgrade_progress_reporter_destroy(IntPtr progress_reporter)
        {
            Tetio.tobii_sdk_upgrade_progress_reporter_destroy(progress_reporter);
        }

        /// <summary>
        /// Compatibility comes back as a UInt32. This check takes the main loop, package and device
        /// info as HandleRef, and tobii_sdk_upgrade_begin takes the same three plus a progress
        /// reporter.
        /// </summary>
        internal static UInt32 tobii_sdk_upgrade_package_is_compatible_with_device(HandleRef mainLoop, HandleRef package, HandleRef device_info, ref IntPtr error)
        {
            return Tetio.tobii_sdk_upgrade_package_is_compatible_with_device(mainLoop, package, device_info, ref error);
        }

        internal static void tobii_sdk_upgrade_begin(HandleRef mainLoop, HandleRef package, HandleRef device_info, HandleRef progress_reporter, ref IntPtr error)
        {
            Tetio.tobii_sdk_upgrade_begin(mainLoop, package, device_info, progress_reporter, ref error);
        }

        /// <summary>
        /// The error calls take the error pointer by value, without ref, because they read or
        /// release it rather than report through it.
        /// </summary>
        internal static void tobii_sdk_error_destroy(IntPtr error)
        {
            Tetio.tobii_sdk_error_destroy(error);
        }

        internal static IntPtr tobii_sdk_error_get_message(IntPtr error)
        {
            return Tetio.tobii_sdk_error_get_message(error);
        }

        internal static UInt32 tobii_sdk_error_get_code(IntPtr error)
        {
            return Tetio.tobii_sdk_error_get_code(error);
        }

        /// <summary>
        /// The only call here that passes a typed ErrorCode into Tetio, cast to uint. message is
        /// passed as a String.
        /// </summary>
        internal static IntPtr tobii_sdk_error_create_generic(ErrorCode code, string message)
        {
            return Tetio.tobii_sdk_error_create_generic((uint)code, message);
        }
    }
}
