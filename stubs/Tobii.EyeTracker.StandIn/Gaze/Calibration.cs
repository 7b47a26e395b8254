// Stands in for Tobii.Gaze.Core (the gaze SDK of the newer trackers): a calibration as the
// tracker hands it out. It reads the calibrations the stand-in trackers write: the tracker's own
// part, then the samples it was computed from.
using System.Collections.Generic;
using System.IO;

namespace Tobii.Gaze.Core
{
    public class Calibration
    {
        public Calibration(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }

        public IList<CalibrationPointData> GetCalibrationPointData()
        {
            var points = new List<CalibrationPointData>();
            using (var reader = new BinaryReader(new MemoryStream(Data)))
            {
                reader.BaseStream.Seek(reader.ReadInt32(), SeekOrigin.Current);
                uint count = reader.ReadUInt32();
                for (int i = 0; i < count; i++)
                {
                    var point = new CalibrationPointData { TruePosition = new Point2D(reader.ReadSingle(), reader.ReadSingle()) };
                    point.LeftMapPosition = new Point2D(reader.ReadSingle(), reader.ReadSingle());
                    point.LeftStatus = reader.ReadInt32();
                    reader.ReadSingle();
                    point.RightMapPosition = new Point2D(reader.ReadSingle(), reader.ReadSingle());
                    point.RightStatus = reader.ReadInt32();
                    reader.ReadSingle();
                    points.Add(point);
                }
            }
            return points;
        }
    }
}
