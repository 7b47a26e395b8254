// Stands in for the eye tracker's cameras: the gaze is read from a text file, one sample a line,
// "x y" for both eyes or "leftX leftY rightX rightY", in the display area from 0 to 1; a line
// "-" is a sample without eyes, lines starting with # are comments. At its end the file starts
// over.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Tobii.EyeTracker.StandIn
{
    public sealed class FileGazeSource : IGazeSource
    {
        private readonly List<GazeSample> _samples = new List<GazeSample>();
        private int _next;

        public FileGazeSource(string path)
        {
            foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (line == "-")
                {
                    _samples.Add(null);
                    continue;
                }
                var v = line.Split(new[] { ' ', '\t', ';' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                if (v.Length != 2 && v.Length != 4)
                {
                    throw new FormatException("A gaze line holds 2 or 4 numbers: " + line);
                }
                _samples.Add(v.Length == 2 ? new GazeSample(v[0], v[1], v[0], v[1]) : new GazeSample(v[0], v[1], v[2], v[3]));
            }
            if (_samples.Count == 0)
            {
                throw new FormatException("No gaze samples in " + path);
            }
        }

        public GazeSample Next()
        {
            lock (_samples)
            {
                var sample = _samples[_next];
                _next = (_next + 1) % _samples.Count;
                return sample;
            }
        }
    }
}
