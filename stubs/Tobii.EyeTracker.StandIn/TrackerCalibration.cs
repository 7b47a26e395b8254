// Stands in for the eye tracker's calibration: the samples it was computed from and a map per
// eye, and their binary form. The form starts with the tracker's own part (its length first),
// followed by the plot that readers of the calibration use: a count and per sample the true
// point, then per eye the mapped point, a status (1 valid, -1 not) and its distance from the
// true point.
using System;
using System.Collections.Generic;
using System.IO;

namespace Tobii.EyeTracker.StandIn
{
    internal sealed class TrackerCalibration
    {
        public static readonly TrackerCalibration Empty = new TrackerCalibration(new List<CalibrationSample>(), AffineMap.Identity, AffineMap.Identity);

        public TrackerCalibration(List<CalibrationSample> samples, AffineMap left, AffineMap right)
        {
            Samples = samples;
            Left = left;
            Right = right;
        }

        public List<CalibrationSample> Samples { get; private set; }

        public AffineMap Left { get; private set; }

        public AffineMap Right { get; private set; }

        public byte[] ToBytes()
        {
            var own = new MemoryStream();
            using (var writer = new BinaryWriter(own))
            {
                writer.Write(1);
                foreach (var c in Left.Coefficients) writer.Write(c);
                foreach (var c in Right.Coefficients) writer.Write(c);
                writer.Write(Samples.Count);
                foreach (var s in Samples)
                {
                    writer.Write(s.TrueX); writer.Write(s.TrueY);
                    writer.Write(s.LeftX); writer.Write(s.LeftY);
                    writer.Write(s.RightX); writer.Write(s.RightY);
                    writer.Write(s.IsValid);
                }
            }
            var ownBytes = own.ToArray();
            var all = new MemoryStream();
            using (var writer = new BinaryWriter(all))
            {
                writer.Write(ownBytes.Length);
                writer.Write(ownBytes);
                writer.Write((uint)Samples.Count);
                foreach (var s in Samples)
                {
                    writer.Write(s.TrueX); writer.Write(s.TrueY);
                    WriteEye(writer, Left, s.LeftX, s.LeftY, s);
                    WriteEye(writer, Right, s.RightX, s.RightY, s);
                }
            }
            return all.ToArray();
        }

        public static TrackerCalibration FromBytes(byte[] data)
        {
            try
            {
                using (var reader = new BinaryReader(new MemoryStream(data)))
                {
                    reader.ReadInt32();
                    if (reader.ReadInt32() != 1)
                    {
                        throw new InvalidDataException();
                    }
                    var left = new double[6];
                    var right = new double[6];
                    for (int i = 0; i < 6; i++) left[i] = reader.ReadDouble();
                    for (int i = 0; i < 6; i++) right[i] = reader.ReadDouble();
                    int count = reader.ReadInt32();
                    var samples = new List<CalibrationSample>();
                    for (int i = 0; i < count; i++)
                    {
                        samples.Add(new CalibrationSample
                        {
                            TrueX = reader.ReadSingle(), TrueY = reader.ReadSingle(),
                            LeftX = reader.ReadSingle(), LeftY = reader.ReadSingle(),
                            RightX = reader.ReadSingle(), RightY = reader.ReadSingle(),
                            IsValid = reader.ReadBoolean()
                        });
                    }
                    return new TrackerCalibration(samples, new AffineMap(left), new AffineMap(right));
                }
            }
            catch (Exception e)
            {
                if (e is EndOfStreamException || e is InvalidDataException)
                {
                    throw new TetioException(TetioException.ProtocolInvalidPayload, "Not a calibration of this tracker");
                }
                throw;
            }
        }

        private static void WriteEye(BinaryWriter writer, AffineMap map, float x, float y, CalibrationSample s)
        {
            double mx, my;
            map.Apply(x, y, out mx, out my);
            writer.Write((float)mx);
            writer.Write((float)my);
            writer.Write(s.IsValid ? 1 : -1);
            writer.Write((float)Math.Sqrt((mx - s.TrueX) * (mx - s.TrueX) + (my - s.TrueY) * (my - s.TrueY)));
        }
    }
}
