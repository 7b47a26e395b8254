/*
 * Exposes one gaze sample, held as an XdsRow, through typed properties that each read a fixed
 * column and cast its boxed value. Column 1 is the timestamp and columns 2 to 7 hold the left-eye
 * values. Columns 8 to 13 hold the matching right-eye values in the same order, six columns later.
 * Column 14 is an optional trigger-signal extension.
 */
using Tobii.EyeTracking.IO.Xds;
using Tobii.EyeTracking.IO.Xds.Types;

namespace Tobii.EyeTracking.IO
{
    internal class GazeDataItem : IGazeDataItem
    {
        protected readonly XdsRow _row;

        public GazeDataItem(XdsRow xdsRow)
        {
            _row = xdsRow;
        }

        public long Timestamp
        {
            // The cast unboxes, so column 1 must hold a boxed long; any other boxed type throws
            // InvalidCastException.
            get { return (long)_row[1u].ColumnData; }
        }

        public Point3D LeftEyePosition3D
        {
            get { return (Point3D)_row[2u].ColumnData; }
        }

        public Point3D RightEyePosition3D
        {
            get { return (Point3D)_row[8u].ColumnData; }
        }

        public int LeftValidity
        {
            // The column holds a boxed uint, which must be unboxed as uint before converting to
            // int, since a direct (int) unbox would throw. Values above int.MaxValue wrap to
            // negative in an unchecked context.
            get { return (int)(uint)_row[7u].ColumnData; }
        }

        public int RightValidity
        {
            get { return (int)(uint)_row[13u].ColumnData; }
        }

        public Point3D LeftEyePosition3DRelative
        {
            get { return (Point3D)_row[3u].ColumnData; }
        }

        public Point3D RightEyePosition3DRelative
        {
            get { return (Point3D)_row[9u].ColumnData; }
        }

        public Point3D LeftGazePoint3D
        {
            get { return (Point3D)_row[4u].ColumnData; }
        }

        public Point3D RightGazePoint3D
        {
            get { return (Point3D)_row[10u].ColumnData; }
        }

        public Point2D LeftGazePoint2D
        {
            get { return (Point2D)_row[5u].ColumnData; }
        }

        public Point2D RightGazePoint2D
        {
            get { return (Point2D)_row[11u].ColumnData; }
        }

        public float LeftPupilDiameter
        {
            get { return (float)_row[6u].ColumnData; }
        }

        public float RightPupilDiameter
        {
            get { return (float)_row[12u].ColumnData; }
        }

        public bool TryGetExtensionValue(IntegerExtensionValue extensionId, out int value)
        {
            switch (extensionId)
            {
                case IntegerExtensionValue.TrigSignal:
                    XdsColumn column;
                    // Column 14 may be absent, so TryGetColumnValue is used instead of the
                    // indexer. When it is missing, execution falls through to return false with
                    // value 0.
                    if (_row.TryGetColumnValue(14u, out column))
                    {
                        uint trigSignal = (uint)column.ColumnData;
                        value = (int)trigSignal;
                        return true;
                    }
                    break;
                default:
                    // Any extension other than TrigSignal is rejected with an exception rather
                    // than a false result.
                    throw new System.ArgumentException("Unknown extension.", "extensionId");
            }
            value = 0;
            return false;
        }
    }
}
