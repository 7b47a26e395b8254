// Stands in for the native tetio library: its parameter stack, the typed values of one request,
// response or data message.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Tobii.EyeTracker.StandIn
{
    internal sealed class ParamStack
    {
        public const int Int32 = 1;
        public const int UInt32 = 2;
        public const int Fixed15x16 = 3;
        public const int Fixed22x41 = 4;
        public const int Float32 = 5;
        public const int Float64 = 6;
        public const int String = 7;
        public const int Blob = 8;
        public const int Vector = 9;
        public const int NodeProlog = 10;
        public const int Int64 = 11;
        public const int UInt64 = 12;

        private readonly List<int> _types = new List<int>();
        private readonly List<object> _values = new List<object>();
        private readonly List<GCHandle> _pins = new List<GCHandle>();

        public int Count
        {
            get { return _values.Count; }
        }

        public void Push(int type, object value)
        {
            _types.Add(type);
            _values.Add(value);
        }

        public ParamStack PushPoint3D(double x, double y, double z)
        {
            Push(NodeProlog, Prolog(8001, 3));
            Push(Fixed22x41, ToFixed22x41(x));
            Push(Fixed22x41, ToFixed22x41(y));
            Push(Fixed22x41, ToFixed22x41(z));
            return this;
        }

        public int TypeAt(int index)
        {
            CheckIndex(index);
            return _types[index];
        }

        public object Get(int index, params int[] types)
        {
            CheckIndex(index);
            if (Array.IndexOf(types, _types[index]) < 0)
            {
                throw new TetioException(TetioException.InvalidPayloadItemType, string.Format("Item {0} has type {1}", index, _types[index]));
            }
            return _values[index];
        }

        /// <summary>
        /// The address of a blob item, valid until the stack is destroyed.
        /// </summary>
        public IntPtr PinBlob(int index)
        {
            var pin = GCHandle.Alloc((byte[])Get(index, Blob), GCHandleType.Pinned);
            _pins.Add(pin);
            return pin.AddrOfPinnedObject();
        }

        public ParamStack Copy()
        {
            var copy = new ParamStack();
            copy._types.AddRange(_types);
            copy._values.AddRange(_values);
            return copy;
        }

        public void Release()
        {
            foreach (var pin in _pins)
            {
                pin.Free();
            }
            _pins.Clear();
        }

        public static uint Prolog(uint id, uint length)
        {
            return (id & 0xffff) | ((length << 16) & 0x0fff0000);
        }

        public static float ToFixed15x16(float value)
        {
            return (float)(Math.Round(value * 65536.0) / 65536.0);
        }

        public static double ToFixed22x41(double value)
        {
            const double scale = 2199023255552.0; // 2^41
            return Math.Round(value * scale) / scale;
        }

        private void CheckIndex(int index)
        {
            if (index < 0 || index >= _values.Count)
            {
                throw new TetioException(TetioException.OutOfRange, string.Format("No item {0} on a stack of {1}", index, _values.Count));
            }
        }
    }
}
