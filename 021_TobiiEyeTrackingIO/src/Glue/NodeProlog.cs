/*
 * Packs a node header into one 32-bit word, with an id in the low 16 bits and a length in bits
 * 16–27. The two-argument constructor masks both values into place, and the properties unpack them
 * again.
 */
namespace Tobii.EyeTracking.IO.Glue
{
    internal struct NodeProlog
    {
        #region Private fields

        private const uint IdMask = 0xffff;
        private const uint FlagMask = 0xf0000000;
        private const uint LengthMask = 0x0fff0000;

        private const int FlagShift = 28;
        private const int LengthShift = 16;

        private readonly uint _value;

        #endregion

        #region Constructors

        public NodeProlog(uint value) : this()
        {
            _value = value;
        }

        public NodeProlog(uint length, uint id)
        {
            _value = 0;
            _value |= id & IdMask;
            // Length keeps only 12 bits. For example, length 5 with id 0x12 gives 0x00050012,
            // while a length of 0x1005 is stored as 5.
            _value |= ((length << LengthShift) & LengthMask);
        }

        #endregion

        #region Properties

        public uint Id
        {
            get { return _value & IdMask; }
        }

        public uint Length
        {
            get { return (_value & LengthMask) >> LengthShift; }
        }

        #endregion

        #region Methods

        public uint ToUInt32()
        {
            return _value;
        }

        public override string ToString()
        {
            return "NodeProlog " + _value.ToString("X");
        }

        #endregion
    }
}
