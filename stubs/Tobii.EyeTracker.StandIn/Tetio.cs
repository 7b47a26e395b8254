// Stands in for the native tetio library of the eye tracker SDK: the calls that 021's
// CoreExternals makes, with the same names, arguments and error objects, served by the stand-in
// trackers of TrackerNetwork instead of trackers on the network.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Tobii.EyeTracker.StandIn
{
    public static class Tetio
    {
        public delegate void CallbackHandler(Int32 opcode, UInt32 errorCode, IntPtr param, IntPtr userData);
        public delegate void DeviceBrowserCallback(UInt32 event_type, IntPtr device_info, IntPtr user_data);
        public delegate Int64 tobii_sdk_clock_get_time_fn_t(IntPtr userData, ref IntPtr error);
        public delegate Int64 tobii_sdk_clock_get_resolution_fn_t(IntPtr userData, ref IntPtr error);
        public delegate void tobii_sdk_clock_destroy_fn_t(IntPtr userData);
        public delegate void tobii_sdk_message_passer_get_handler_t(IntPtr error, IntPtr mpi, IntPtr userData);
        public delegate void tobii_sdk_upgrade_completed_handler_t(IntPtr progressReporter, IntPtr error, IntPtr user_data);
        public delegate void tobii_sdk_upgrade_progress_handler_t(IntPtr progressReporter, UInt32 current_step, UInt32 number_of_steps, UInt32 percentage, IntPtr user_data);
        public delegate void tobii_sdk_upgrade_cancancel_changed_handler_t(IntPtr progressReporter, UInt32 can_cancel, IntPtr user_data);
        public delegate void tobii_sdk_error_handler_t(UInt32 errorCode, IntPtr userData);
        public delegate void tobii_sdk_sync_manager_error_handler_t(UInt32 errorCode, IntPtr userData);
        public delegate void tobii_sdk_sync_manager_status_changed_handler_t(IntPtr syncState, IntPtr userData);

        private static bool _isInitialized;

        #region Errors, strings and blobs

        public static IntPtr tobii_sdk_error_create_generic(uint code, string message)
        {
            return Handles.New(new NativeError(code, message));
        }

        public static void tobii_sdk_error_destroy(IntPtr error) { Handles.Free(error); }

        public static IntPtr tobii_sdk_error_get_message(IntPtr error) { return Marshal.StringToHGlobalAnsi(Handles.Get<NativeError>(error).Message); }

        public static UInt32 tobii_sdk_error_get_code(IntPtr error) { return Handles.Get<NativeError>(error).Code; }

        public static void tobii_sdk_init(ref IntPtr error) { _isInitialized = true; }

        public static void tobii_sdk_free_string(IntPtr str) { Marshal.FreeHGlobal(str); }

        public static IntPtr tobii_sdk_hmac_perform(UInt32 algorithm, IntPtr key, UInt32 keyLength, IntPtr input, UInt32 inputLength, ref IntPtr error)
        {
            return Call(ref error, () =>
            {
                if (algorithm != 0)
                    throw new TetioException(TetioException.NotSupported, "Unknown HMAC algorithm " + algorithm);
                var keyBytes = new byte[keyLength];
                var inputBytes = new byte[inputLength];
                Marshal.Copy(key, keyBytes, 0, (int)keyLength);
                Marshal.Copy(input, inputBytes, 0, (int)inputLength);
                using (var hmac = new HMACSHA1(keyBytes))
                {
                    return Handles.New(new Blob(hmac.ComputeHash(inputBytes)));
                }
            });
        }

        public static UInt32 tobii_sdk_blob_get_size(IntPtr blob, ref IntPtr error)
        {
            return Call(ref error, () => (uint)Handles.Get<Blob>(blob).Data.Length);
        }

        public static IntPtr tobii_sdk_blob_get_data(IntPtr blob, ref IntPtr error)
        {
            return Call(ref error, () => Handles.Get<Blob>(blob).Address);
        }

        public static void tobii_sdk_blob_destroy(IntPtr blob)
        {
            if (blob != IntPtr.Zero)
            {
                Handles.Get<Blob>(blob).Release();
                Handles.Free(blob);
            }
        }

        #endregion

        #region Parameter stacks and vectors

        public static IntPtr tobii_sdk_param_stack_create(ref IntPtr error) { return Handles.New(new ParamStack()); }

        public static void tobii_sdk_param_stack_destroy(IntPtr paramStack)
        {
            Handles.Get<ParamStack>(paramStack).Release();
            Handles.Free(paramStack);
        }

        public static Int32 tobii_sdk_param_stack_get_size(HandleRef paramStack, ref IntPtr error) { return Call(ref error, () => Stack(paramStack).Count); }

        public static int tobii_sdk_param_stack_get_type(HandleRef param, Int32 index, ref IntPtr error) { return Call(ref error, () => Stack(param).TypeAt(index)); }

        public static Int32 tobii_sdk_param_stack_get_int32(HandleRef paramStack, Int32 index, ref IntPtr error) { return Call(ref error, () => (int)Stack(paramStack).Get(index, ParamStack.Int32)); }

        public static UInt32 tobii_sdk_param_stack_get_uint32(HandleRef paramStack, Int32 index, ref IntPtr error) { return Call(ref error, () => (uint)Stack(paramStack).Get(index, ParamStack.UInt32)); }

        public static Int64 tobii_sdk_param_stack_get_int64(HandleRef paramStack, Int32 index, ref IntPtr error) { return Call(ref error, () => (long)Stack(paramStack).Get(index, ParamStack.Int64)); }

        public static UInt64 tobii_sdk_param_stack_get_uint64(HandleRef paramStack, Int32 index, ref IntPtr error) { return Call(ref error, () => (ulong)Stack(paramStack).Get(index, ParamStack.UInt64)); }

        public static Single tobii_sdk_param_stack_get_float32(HandleRef paramStack, Int32 index, ref IntPtr error) { return Call(ref error, () => (float)Stack(paramStack).Get(index, ParamStack.Float32)); }

        public static Double tobii_sdk_param_stack_get_float64(HandleRef paramStack, Int32 index, ref IntPtr error) { return Call(ref error, () => (double)Stack(paramStack).Get(index, ParamStack.Float64)); }

        public static Single tobii_sdk_param_stack_get_fixed_15x16_as_float32(HandleRef paramStack, Int32 index, ref IntPtr error) { return Call(ref error, () => (float)Stack(paramStack).Get(index, ParamStack.Fixed15x16)); }

        public static Double tobii_sdk_param_stack_get_fixed_22x41_as_float64(HandleRef paramStack, Int32 index, ref IntPtr error) { return Call(ref error, () => (double)Stack(paramStack).Get(index, ParamStack.Fixed22x41)); }

        public static UInt32 tobii_sdk_param_stack_get_node_prolog(HandleRef paramStack, Int32 index, ref IntPtr error) { return Call(ref error, () => (uint)Stack(paramStack).Get(index, ParamStack.NodeProlog)); }

        public static IntPtr tobii_sdk_param_stack_get_string(HandleRef paramStack, Int32 index, ref IntPtr error) { return Call(ref error, () => Marshal.StringToHGlobalAnsi((string)Stack(paramStack).Get(index, ParamStack.String))); }

        public static Int32 tobii_sdk_param_stack_get_string_length(HandleRef paramStack, Int32 index, ref IntPtr error) { return Call(ref error, () => ((string)Stack(paramStack).Get(index, ParamStack.String)).Length); }

        public static IntPtr tobii_sdk_param_stack_get_blob(HandleRef paramStack, Int32 index, ref IntPtr error) { return Call(ref error, () => Stack(paramStack).PinBlob(index)); }

        public static Int32 tobii_sdk_param_stack_get_blob_length(HandleRef paramStack, Int32 index, ref IntPtr error) { return Call(ref error, () => ((byte[])Stack(paramStack).Get(index, ParamStack.Blob)).Length); }

        public static IntPtr tobii_sdk_param_stack_get_vector(HandleRef paramStack, Int32 index, ref IntPtr error)
        {
            return Call(ref error, () =>
            {
                var vector = (Vector)Stack(paramStack).Get(index, ParamStack.Vector);
                return Handles.New(new Vector(vector.ElementType, (object[])vector.Values.Clone()));
            });
        }

        public static void tobii_sdk_param_stack_push_int32(HandleRef paramStack, Int32 value, ref IntPtr error) { Push(paramStack, ParamStack.Int32, value, ref error); }

        public static void tobii_sdk_param_stack_push_uint32(HandleRef paramStack, UInt32 value, ref IntPtr error) { Push(paramStack, ParamStack.UInt32, value, ref error); }

        public static void tobii_sdk_param_stack_push_int64(HandleRef paramStack, Int64 value, ref IntPtr error) { Push(paramStack, ParamStack.Int64, value, ref error); }

        public static void tobii_sdk_param_stack_push_uint64(HandleRef paramStack, UInt64 value, ref IntPtr error) { Push(paramStack, ParamStack.UInt64, value, ref error); }

        public static void tobii_sdk_param_stack_push_string(HandleRef paramStack, String value, Int32 length, ref IntPtr error) { Push(paramStack, ParamStack.String, value.Substring(0, Math.Min(length, value.Length)), ref error); }

        public static void tobii_sdk_param_stack_push_float32(HandleRef paramStack, Single value, ref IntPtr error) { Push(paramStack, ParamStack.Float32, value, ref error); }

        public static void tobii_sdk_param_stack_push_float64(HandleRef paramStack, Double value, ref IntPtr error) { Push(paramStack, ParamStack.Float64, value, ref error); }

        public static void tobii_sdk_param_stack_push_float32_as_fixed_15x16(HandleRef paramStack, Single value, ref IntPtr error) { Push(paramStack, ParamStack.Fixed15x16, ParamStack.ToFixed15x16(value), ref error); }

        public static void tobii_sdk_param_stack_push_float64_as_fixed_22x41(HandleRef paramStack, Double value, ref IntPtr error) { Push(paramStack, ParamStack.Fixed22x41, ParamStack.ToFixed22x41(value), ref error); }

        public static void tobii_sdk_param_stack_push_node_prolog(HandleRef paramStack, UInt32 value, ref IntPtr error) { Push(paramStack, ParamStack.NodeProlog, value, ref error); }

        public static void tobii_sdk_param_stack_push_blob(HandleRef paramStack, IntPtr blob, Int32 length, ref IntPtr error)
        {
            var data = new byte[length];
            if (length > 0)
            {
                Marshal.Copy(blob, data, 0, length);
            }
            Push(paramStack, ParamStack.Blob, data, ref error);
        }

        public static void tobii_sdk_param_stack_push_vector(HandleRef paramStack, IntPtr vector, ref IntPtr error)
        {
            var value = Call(ref error, () => Handles.Get<Vector>(vector));
            if (value != null)
            {
                Push(paramStack, ParamStack.Vector, new Vector(value.ElementType, (object[])value.Values.Clone()), ref error);
            }
        }

        public static IntPtr tobii_sdk_vector_create(Int32 size, int type, ref IntPtr error)
        {
            return Call(ref error, () =>
            {
                if (size < 0)
                    throw new TetioException(TetioException.InvalidArguments, "Negative vector size");
                var values = new object[size];
                for (int i = 0; i < size; i++)
                    values[i] = DefaultOf(type);
                return Handles.New(new Vector(type, values));
            });
        }

        public static void tobii_sdk_vector_destroy(IntPtr vector) { Handles.Free(vector); }

        public static int tobii_sdk_vector_get_element_type(IntPtr vector, ref IntPtr error) { return Call(ref error, () => Handles.Get<Vector>(vector).ElementType); }

        public static Int32 tobii_sdk_vector_get_length(IntPtr vector, ref IntPtr error) { return Call(ref error, () => Handles.Get<Vector>(vector).Values.Length); }

        public static Int32 tobii_sdk_vector_get_int32(IntPtr vector, Int32 index, ref IntPtr error) { return Call(ref error, () => (int)Element(vector, index, ParamStack.Int32)); }

        public static UInt32 tobii_sdk_vector_get_uint32(IntPtr vector, Int32 index, ref IntPtr error) { return Call(ref error, () => (uint)Element(vector, index, ParamStack.UInt32)); }

        public static Single tobii_sdk_vector_get_fixed_15x16_as_float32(IntPtr vector, Int32 index, ref IntPtr error) { return Call(ref error, () => (float)Element(vector, index, ParamStack.Fixed15x16)); }

        public static Double tobii_sdk_vector_get_fixed_22x41_as_float64(IntPtr vector, Int32 index, ref IntPtr error) { return Call(ref error, () => (double)Element(vector, index, ParamStack.Fixed22x41)); }

        public static IntPtr tobii_sdk_vector_get_string(IntPtr vector, Int32 index, ref IntPtr error) { return Call(ref error, () => Marshal.StringToHGlobalAnsi((string)Element(vector, index, ParamStack.String))); }

        public static void tobii_sdk_vector_set_int32(IntPtr vector, Int32 index, Int32 value, ref IntPtr error) { Set(vector, index, ParamStack.Int32, value, ref error); }

        public static void tobii_sdk_vector_set_uint32(IntPtr vector, Int32 index, UInt32 value, ref IntPtr error) { Set(vector, index, ParamStack.UInt32, value, ref error); }

        public static void tobii_sdk_vector_set_fixed_15x16_as_float32(IntPtr vector, Int32 index, Single value, ref IntPtr error) { Set(vector, index, ParamStack.Fixed15x16, ParamStack.ToFixed15x16(value), ref error); }

        public static void tobii_sdk_vector_set_fixed_22x41_as_float64(IntPtr vector, Int32 index, Double value, ref IntPtr error) { Set(vector, index, ParamStack.Fixed22x41, ParamStack.ToFixed22x41(value), ref error); }

        public static void tobii_sdk_vector_set_string(IntPtr vector, Int32 index, String value, Int32 length, ref IntPtr error) { Set(vector, index, ParamStack.String, value.Substring(0, Math.Min(length, value.Length)), ref error); }

        #endregion

        #region Clocks and time synchronization

        public static IntPtr tobii_sdk_clock_get_default(ref IntPtr error) { return Handles.New(new Clock()); }

        public static IntPtr tobii_sdk_clock_create_user_defined(tobii_sdk_clock_get_time_fn_t timeFunction, tobii_sdk_clock_get_resolution_fn_t resolutionFunction, tobii_sdk_clock_destroy_fn_t userDataDestructor, IntPtr instanceData, ref IntPtr error)
        {
            return Call(ref error, () =>
            {
                if (timeFunction == null || resolutionFunction == null)
                    throw new TetioException(TetioException.InvalidArguments, "A clock needs a time and a resolution function");
                return Handles.New(new Clock(timeFunction, resolutionFunction, userDataDestructor, instanceData));
            });
        }

        public static Int64 tobii_sdk_clock_get_time(HandleRef clock, ref IntPtr error) { return Call(ref error, () => Handles.Get<Clock>(clock.Handle).Time()); }

        public static Int64 tobii_sdk_clock_get_resolution(HandleRef clock, ref IntPtr error) { return Call(ref error, () => Handles.Get<Clock>(clock.Handle).Resolution()); }

        public static Int64 tobii_sdk_clock_destroy(IntPtr clock)
        {
            Handles.Get<Clock>(clock).Destroy();
            Handles.Free(clock);
            return 0;
        }

        public static IntPtr tobii_sdk_sync_manager_create(HandleRef clock, HandleRef factoryInfo, HandleRef mainLoop, tobii_sdk_sync_manager_error_handler_t errorHandler, IntPtr errorUserData, tobii_sdk_sync_manager_status_changed_handler_t statusHandler, IntPtr statusUserData, ref IntPtr error)
        {
            return Call(ref error, () =>
            {
                var manager = new SyncManager(Handles.Get<Clock>(clock.Handle), Handles.Get<FactoryInfo>(factoryInfo.Handle));
                if (statusHandler != null)
                {
                    Handles.Get<MainLoop>(mainLoop.Handle).Post(() =>
                    {
                        var state = Handles.New(manager.State);
                        try { statusHandler(state, statusUserData); }
                        finally { Handles.Free(state); }
                    });
                }
                return Handles.New(manager);
            });
        }

        public static Int64 tobii_sdk_sync_manager_convert_from_local_to_remote(HandleRef syncManager, Int64 localTime, ref IntPtr error) { return Call(ref error, () => localTime + Handles.Get<SyncManager>(syncManager.Handle).State.Offset); }

        public static Int64 tobii_sdk_sync_manager_convert_from_remote_to_local(HandleRef syncManager, Int64 remoteTime, ref IntPtr error) { return Call(ref error, () => remoteTime - Handles.Get<SyncManager>(syncManager.Handle).State.Offset); }

        public static IntPtr tobii_sdk_sync_manager_get_sync_state(HandleRef syncManager, ref IntPtr error) { return Call(ref error, () => Handles.New(Handles.Get<SyncManager>(syncManager.Handle).State)); }

        public static void tobii_sdk_sync_manager_destroy(IntPtr syncManager) { Handles.Free(syncManager); }

        public static IntPtr tobii_sdk_sync_state_clone(IntPtr syncState, ref IntPtr error) { return Call(ref error, () => Handles.New(Handles.Get<SyncState>(syncState))); }

        public static void tobii_sdk_sync_state_destroy(IntPtr syncState) { Handles.Free(syncState); }

        public static uint tobii_sdk_sync_state_get_sync_state_flag(HandleRef syncState, ref IntPtr error) { return Call(ref error, () => { Handles.Get<SyncState>(syncState.Handle); return SyncState.Synchronized; }); }

        public static UInt32 tobii_sdk_sync_state_get_number_of_points_in_use(HandleRef syncState, ref IntPtr error) { return Call(ref error, () => { Handles.Get<SyncState>(syncState.Handle); return 1u; }); }

        public static void tobii_sdk_sync_state_get_point_in_use(HandleRef syncState, UInt32 index, out Int64 localMidpoint, out Int64 remote, out Int64 roundtrip, ref IntPtr error)
        {
            var state = Call(ref error, () =>
            {
                if (index != 0)
                    throw new TetioException(TetioException.OutOfRange, "One synchronization point is in use");
                return Handles.Get<SyncState>(syncState.Handle);
            });
            localMidpoint = state == null ? 0 : state.Local;
            remote = state == null ? 0 : state.Remote;
            roundtrip = state == null ? 0 : state.Roundtrip;
        }

        public static Int64 tobii_sdk_sync_state_get_error_approximation(HandleRef syncState, ref IntPtr error) { return Call(ref error, () => Handles.Get<SyncState>(syncState.Handle).Roundtrip / 2); }

        #endregion

        #region Connections

        public static IntPtr tobii_sdk_message_passer_get(HandleRef factory_info, HandleRef mainLoop, tobii_sdk_message_passer_get_handler_t getHandler, IntPtr handlerData, ref IntPtr error)
        {
            return Call(ref error, () =>
            {
                var factory = Handles.Get<FactoryInfo>(factory_info.Handle);
                var loop = Handles.Get<MainLoop>(mainLoop.Handle);
                loop.Post(() =>
                {
                    var tracker = TrackerNetwork.Find(factory.Address, factory.Port);
                    if (tracker == null)
                    {
                        getHandler(tobii_sdk_error_create_generic(TetioException.TransportError, "No eye tracker answers at " + factory), IntPtr.Zero, handlerData);
                    }
                    else
                    {
                        getHandler(IntPtr.Zero, Handles.New(tracker.Connect(loop)), handlerData);
                    }
                });
                return IntPtr.Zero;
            });
        }

        public static void tobii_sdk_message_passer_destroy(IntPtr mpi)
        {
            Handles.Get<Connection>(mpi).Close();
            Handles.Free(mpi);
        }

        public static void tobii_sdk_message_passer_execute_request(HandleRef mpi, Int32 opcode, HandleRef param, CallbackHandler response_handler, IntPtr response_user_data, ref IntPtr error)
        {
            Call(ref error, () =>
            {
                Handles.Get<Connection>(mpi.Handle).Request(opcode, Stack(param).Copy(), response_handler, response_user_data);
                return 0;
            });
        }

        public static IntPtr tobii_sdk_message_passer_add_data_handler(HandleRef mpi, Int32 opcode, CallbackHandler data_handler, IntPtr user_data, ref IntPtr error)
        {
            return Call(ref error, () => Handles.New(Handles.Get<Connection>(mpi.Handle).Add(new Registration { Opcode = opcode, DataHandler = data_handler, UserData = user_data })));
        }

        public static IntPtr tobii_sdk_message_passer_add_error_handler(HandleRef mpi, tobii_sdk_error_handler_t error_handler, IntPtr user_data, ref IntPtr error)
        {
            return Call(ref error, () => Handles.New(Handles.Get<Connection>(mpi.Handle).Add(new Registration { ErrorHandler = error_handler, UserData = user_data })));
        }

        public static void tobii_sdk_callback_connection_destroy(IntPtr callback_connection)
        {
            var registration = Handles.Get<Registration>(callback_connection);
            registration.Owner.Remove(registration);
            Handles.Free(callback_connection);
        }

        #endregion

        #region Main loop

        public static IntPtr tobii_sdk_mainloop_create(ref IntPtr error) { return Handles.New(new MainLoop()); }

        public static void tobii_sdk_mainloop_run(HandleRef mainLoop, ref IntPtr error) { Handles.Get<MainLoop>(mainLoop.Handle).Run(); }

        public static void tobii_sdk_mainloop_quit(HandleRef mainLoop, ref IntPtr error) { Handles.Get<MainLoop>(mainLoop.Handle).Quit(); }

        public static void tobii_sdk_mainloop_destroy(IntPtr mainLoop) { Handles.Free(mainLoop); }

        #endregion

        #region Finding trackers

        public static IntPtr tobii_sdk_factory_info_create_for_networked_eyetracker(String ip_address_or_hostname, UInt32 tetserver_port, UInt32 synchronization_port, ref IntPtr error)
        {
            return Call(ref error, () =>
            {
                CheckInitialized();
                if (string.IsNullOrEmpty(ip_address_or_hostname) || tetserver_port == 0 || tetserver_port > 65535)
                    throw new TetioException(TetioException.InvalidFactoryInfo, "An eye tracker is reached by an address and a port");
                return Handles.New(new FactoryInfo(ip_address_or_hostname, tetserver_port, synchronization_port));
            });
        }

        public static IntPtr tobii_sdk_factory_info_get_representation(HandleRef factory_info, ref IntPtr error) { return Call(ref error, () => Marshal.StringToHGlobalAnsi(Handles.Get<FactoryInfo>(factory_info.Handle).ToString())); }

        public static void tobii_sdk_factory_info_destroy(IntPtr factory_info) { Handles.Free(factory_info); }

        public static IntPtr tobii_sdk_device_info_clone(IntPtr device_info, ref IntPtr error) { return Call(ref error, () => Handles.New(Handles.Get<DeviceInfo>(device_info))); }

        public static IntPtr tobii_sdk_device_info_get_product_id(IntPtr device_info, ref IntPtr error) { return tobii_sdk_device_info_get(device_info, "product-id", ref error); }

        public static IntPtr tobii_sdk_device_info_get(IntPtr device_info, String key, ref IntPtr error)
        {
            return Call(ref error, () =>
            {
                string value;
                if (!Handles.Get<DeviceInfo>(device_info).Properties.TryGetValue(key, out value))
                    throw new TetioException(TetioException.InvalidArguments, "No device property " + key);
                return Marshal.StringToHGlobalAnsi(value);
            });
        }

        public static IntPtr tobii_sdk_device_info_get_iterator(IntPtr device_info, ref IntPtr error) { return Call(ref error, () => Handles.New(new DeviceInfoIterator(Handles.Get<DeviceInfo>(device_info)))); }

        public static IntPtr tobii_sdk_device_info_get_factory_info(IntPtr device_info, ref IntPtr error)
        {
            return Call(ref error, () =>
            {
                var factory = Handles.Get<DeviceInfo>(device_info).Factory;
                return Handles.New(new FactoryInfo(factory.Address, factory.Port, factory.SynchronizationPort));
            });
        }

        public static void tobii_sdk_device_info_destroy(IntPtr device_info) { Handles.Free(device_info); }

        public static UInt32 tobii_sdk_device_info_iterator_move_next(HandleRef device_info_iterator, ref IntPtr error) { return Call(ref error, () => Handles.Get<DeviceInfoIterator>(device_info_iterator.Handle).MoveNext() ? 1u : 0u); }

        public static IntPtr tobii_sdk_device_info_iterator_get_key_name(HandleRef device_info_iterator, ref IntPtr error) { return Call(ref error, () => Marshal.StringToHGlobalAnsi(Handles.Get<DeviceInfoIterator>(device_info_iterator.Handle).Current)); }

        public static IntPtr tobii_sdk_device_info_iterator_destroy(IntPtr device_info_iterator)
        {
            Handles.Free(device_info_iterator);
            return IntPtr.Zero;
        }

        public static void tobii_sdk_device_info_list_destroy(IntPtr device_info_list) { Handles.Free(device_info_list); }

        public static UInt32 tobii_sdk_device_info_list_get_size(HandleRef device_info_list, ref IntPtr error) { return Call(ref error, () => (uint)Handles.Get<List<DeviceInfo>>(device_info_list.Handle).Count); }

        public static IntPtr tobii_sdk_device_info_list_get_at_index(HandleRef device_info_list, UInt32 index, ref IntPtr error)
        {
            return Call(ref error, () =>
            {
                var list = Handles.Get<List<DeviceInfo>>(device_info_list.Handle);
                if (index >= list.Count)
                    throw new TetioException(TetioException.OutOfRange, "No device " + index);
                return Handles.New(list[(int)index]);
            });
        }

        public static IntPtr tobii_sdk_device_browser_create(HandleRef mainLoop, DeviceBrowserCallback callback, IntPtr user_data, ref IntPtr error)
        {
            return Call(ref error, () =>
            {
                CheckInitialized();
                return Handles.New(new DeviceBrowser(Handles.Get<MainLoop>(mainLoop.Handle), callback, user_data));
            });
        }

        public static IntPtr tobii_sdk_device_browser_get_device_list(HandleRef mainLoop, ref IntPtr error)
        {
            return Call(ref error, () => Handles.New(new List<StandInTracker>(TrackerNetwork.Trackers).ConvertAll(t => new DeviceInfo(t))));
        }

        public static void tobii_sdk_device_browser_destroy(IntPtr device_browser)
        {
            Handles.Get<DeviceBrowser>(device_browser).Destroy();
            Handles.Free(device_browser);
        }

        #endregion

        #region Firmware upgrade

        public static IntPtr tobii_sdk_upgrade_package_parse(IntPtr data, uint package_size, uint allow_unknown_parts, ref IntPtr error)
        {
            return Call<IntPtr>(ref error, () =>
            {
                throw new TetioException(TetioException.UpgradePackageValidation, "The stand-in eye tracker takes no firmware packages");
            });
        }

        public static void tobii_sdk_upgrade_package_destroy(IntPtr package) { Handles.Free(package); }

        public static IntPtr tobii_sdk_upgrade_progress_reporter_create(tobii_sdk_upgrade_completed_handler_t completion_handler, tobii_sdk_upgrade_progress_handler_t progress_handler, tobii_sdk_upgrade_cancancel_changed_handler_t cancancel_handler, IntPtr user_data, ref IntPtr error)
        {
            return Handles.New(new uint[3]);
        }

        public static void tobii_sdk_upgrade_progress_reporter_get_progress(HandleRef progress_reporter, ref uint current_step, ref uint number_of_steps, ref uint percent, ref IntPtr error)
        {
            var progress = Call(ref error, () => Handles.Get<uint[]>(progress_reporter.Handle));
            if (progress != null)
            {
                current_step = progress[0];
                number_of_steps = progress[1];
                percent = progress[2];
            }
        }

        public static UInt32 tobii_sdk_upgrade_progress_get_can_cancel(HandleRef progress_reporter, ref IntPtr error) { return 0; }

        public static UInt32 tobii_sdk_upgrade_progress_cancel(HandleRef progress_reporter, ref IntPtr error) { return 0; }

        public static void tobii_sdk_upgrade_progress_reporter_destroy(IntPtr progress_reporter) { Handles.Free(progress_reporter); }

        public static UInt32 tobii_sdk_upgrade_package_is_compatible_with_device(HandleRef mainLoop, HandleRef package, HandleRef device_info, ref IntPtr error) { return 0; }

        public static void tobii_sdk_upgrade_begin(HandleRef mainLoop, HandleRef package, HandleRef device_info, HandleRef progress_reporter, ref IntPtr error)
        {
            Call<int>(ref error, () => { throw new TetioException(TetioException.NotSupported, "The stand-in eye tracker takes no firmware"); });
        }

        #endregion

        #region Helpers

        private static T Call<T>(ref IntPtr error, Func<T> call)
        {
            try
            {
                return call();
            }
            catch (TetioException e)
            {
                error = tobii_sdk_error_create_generic(e.Code, e.Message);
                return default(T);
            }
        }

        private static ParamStack Stack(HandleRef stack)
        {
            return Handles.Get<ParamStack>(stack.Handle);
        }

        private static void Push(HandleRef stack, int type, object value, ref IntPtr error)
        {
            Call(ref error, () =>
            {
                Stack(stack).Push(type, value);
                return 0;
            });
        }

        private static object Element(IntPtr vector, int index, int type)
        {
            var v = Handles.Get<Vector>(vector);
            if (v.ElementType != type)
                throw new TetioException(TetioException.InvalidPayloadItemType, "Vector element type mismatch");
            return v.Get(index);
        }

        private static void Set(IntPtr vector, int index, int type, object value, ref IntPtr error)
        {
            Call(ref error, () =>
            {
                Handles.Get<Vector>(vector).Set(index, type, value);
                return 0;
            });
        }

        private static object DefaultOf(int type)
        {
            switch (type)
            {
                case ParamStack.Int32: return 0;
                case ParamStack.UInt32: return 0u;
                case ParamStack.Fixed15x16: return 0f;
                case ParamStack.Fixed22x41: return 0.0;
                case ParamStack.String: return string.Empty;
                default: throw new TetioException(TetioException.InvalidArguments, "No vectors of type " + type);
            }
        }

        private static void CheckInitialized()
        {
            if (!_isInitialized)
                throw new TetioException(TetioException.NotInitialized, "The library is not initialized");
        }

        #endregion
    }
}
