/*
 * Reads and writes a calibration file made of raw eye tracker calibration bytes followed by a
 * metadata block. The block holds a version int, then the BinaryFormatter-serialized area, point
 * pattern, tracker serial number and firmware version, then its own length and a signature. Save
 * reads the raw bytes from DranemexCalibrationFilePath and appends the metadata. Load splits a
 * file back into the metadata properties and a raw-data file written beside it, and points
 * DranemexCalibrationFilePath at that file. A file without a valid trailer is treated as raw data
 * only. Version1ToVersion2DeserializationBinder limits which types the formatter may create during
 * Load.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Windows;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public sealed class CalibrationFile
    {
        /// <summary>
        /// This is the version new instances write. Load reads the serial number only above version
        /// 2 and the firmware version only above version 3, so version 4 carries every field.
        /// </summary>
        internal const int DefaultCalibrationFileVersion = 4;
        /// <summary>
        /// Written as the last int of a file that has metadata; Load uses it to tell such files
        /// apart from raw-only files.
        /// </summary>
        private const int CalibrationDataSignature = 4455;
        /// <summary>
        /// Name of the raw-data file that Load writes next to the loaded calibration file.
        /// </summary>
        private const string DefaultDranemexCalibrationFileName = "CalibrationData";

        public Rect CalibrationArea { get; private set; }
        public CalibrationPattern NumberOfPoints { get; private set; }
        public string DranemexCalibrationFilePath { get; private set; }
        public int CalibrationFileVersion { get; private set; }
        public byte[] CalibrationData { get; private set; }
        public string CalibratedEyeTrackerSerialNumber { get; private set; }
        public string CalibratedEyeTrackerFirmwareVersion { get; private set; }

        /// <summary>
        /// Gives an empty area, the default pattern, version 4, and empty serial number and
        /// firmware strings.
        /// </summary>
        public CalibrationFile()
            : this(Rect.Empty, default(CalibrationPattern))
        {
        }

        public CalibrationFile(Rect calibrationArea, CalibrationPattern numberOfPoints)
            : this(calibrationArea, numberOfPoints, DefaultCalibrationFileVersion, string.Empty, string.Empty)
        {
        }

        public CalibrationFile(Rect calibrationArea, CalibrationPattern numberOfPoints, int calibrationFileVersion,
                               string calibratedEyeTrackerSerialNumber, string calibratedEyeTrackerFirmwareVersion)
        {
            CalibrationArea = calibrationArea;
            NumberOfPoints = numberOfPoints;
            // Until Load or a caller fills it, the raw data path points to a new, not yet created temp file.
            DranemexCalibrationFilePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            CalibrationFileVersion = calibrationFileVersion;
            CalibratedEyeTrackerSerialNumber = calibratedEyeTrackerSerialNumber;
            CalibratedEyeTrackerFirmwareVersion = calibratedEyeTrackerFirmwareVersion;
        }

        /// <summary>
        /// Overwrites the target file. If nothing was ever written to DranemexCalibrationFilePath,
        /// reading it throws FileNotFoundException, which surfaces as a CalibrationFileException
        /// like the other listed errors. Exception types not listed propagate unchanged.
        /// </summary>
        public void Save(string calibrationFilePath)
        {
            if (calibrationFilePath == null) throw new ArgumentNullException("calibrationFilePath");

            try
            {
                // Save the calibration to the calibration file, including the calibration metadata:
                //
                // [calibration data: bytes][metadata: bytes][metadata length: int][metadata signature: int]
                CalibrationData = File.ReadAllBytes(DranemexCalibrationFilePath);
                // Creates the target's directory and any missing parents, and does nothing if they
                // already exist.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(calibrationFilePath)));

                using (var fs = new FileStream(calibrationFilePath, FileMode.Create, FileAccess.Write))
                {
                    // Calibration data.
                    fs.Write(CalibrationData, 0, CalibrationData.Length);

                    // The writer and the formatter share fs, so their writes land in call order.
                    // Disposing the writer also closes fs before the outer using disposes it
                    // again.
                    using (var bw = new BinaryWriter(fs))
                    {
                        // Metadata version.
                        bw.Write(CalibrationFileVersion);

                        var formatter = new BinaryFormatter();

                        // Calibration area.
                        formatter.Serialize(fs, CalibrationArea);

                        // Number of calibration points.
                        formatter.Serialize(fs, NumberOfPoints);

                        // Calibrated eye tracker serial number.
                        char[] calibratedEyeTrackerSerialNumber = CalibratedEyeTrackerSerialNumber.ToCharArray();
                        // Strings are stored as char arrays, which is one of the three types the
                        // load binder accepts.
                        formatter.Serialize(fs, calibratedEyeTrackerSerialNumber);

                        // Calibrated eye tracker firmware version.
                        char[] calibratedEyeTrackerFirmwareVersion = CalibratedEyeTrackerFirmwareVersion.ToCharArray();
                        formatter.Serialize(fs, calibratedEyeTrackerFirmwareVersion);

                        // Pushes the writer's bytes into fs before fs.Position is used to size the
                        // metadata. For example, with 1000 raw bytes and the position at 1150, the
                        // length written is 150, and the two trailing ints make the file 1158
                        // bytes long.
                        bw.Flush();

                        // Length of metadata.
                        bw.Write((int)fs.Position - CalibrationData.Length);

                        // Signature with which the load function can determine if the metadata exists or not
                        // (in order to maintain backward compatibility with old calibrations).
                        bw.Write(CalibrationDataSignature);
                    }
                }
            }
            catch (FileNotFoundException ex)
            {
                throw new CalibrationFileException(string.Format("Could not save calibration file '{0}'.", calibrationFilePath), ex);
            }
            catch (DirectoryNotFoundException ex)
            {
                throw new CalibrationFileException(string.Format("Could not save calibration file '{0}'.", calibrationFilePath), ex);
            }
            catch (IOException ex)
            {
                throw new CalibrationFileException(string.Format("Could not save calibration file '{0}'.", calibrationFilePath), ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new CalibrationFileException(string.Format("Could not save calibration file '{0}'.", calibrationFilePath), ex);
            }
            catch (SecurityException ex)
            {
                throw new CalibrationFileException(string.Format("Could not save calibration file '{0}'.", calibrationFilePath), ex);
            }
            catch (SerializationException ex)
            {
                throw new CalibrationFileException(string.Format("Could not save calibration file '{0}'.", calibrationFilePath), ex);
            }
        }

        public void Load(string calibrationFilePath)
        {
            if (calibrationFilePath == null) throw new ArgumentNullException("calibrationFilePath");

            try
            {
                string fullPathToCalibrationFile = Path.GetFullPath(calibrationFilePath);

                // Load the calibration from the calibration file:
                //
                // [calibration data: bytes][metadata: bytes][metadata length: int][metadata signature: int]
                using (var fs = new FileStream(fullPathToCalibrationFile, FileMode.Open, FileAccess.Read))
                using (var br = new BinaryReader(fs))
                {
                    // Reads the trailer first. A file shorter than 8 bytes makes this seek fail
                    // with an IOException, which is wrapped like the other load errors.
                    fs.Seek(-8, SeekOrigin.End);

                    int metaDataLength = br.ReadInt32();
                    int signature = br.ReadInt32();

                    // This path is taken when the length is not positive, the signature differs,
                    // or the file has no room for the length plus the trailer. The whole file is
                    // then used in place as raw data, and the metadata properties keep their
                    // earlier values.
                    if (metaDataLength <= 0 || signature != CalibrationDataSignature || fs.Length < metaDataLength + 8)
                    {
                        // The calibration file has no meta data => no calibration data found.
                        DranemexCalibrationFilePath = fullPathToCalibrationFile;
                        return;
                    }

                    // The raw data is everything before the metadata and the trailer. In the
                    // example above that is 1158 - (150 + 8) = 1000 bytes.
                    CalibrationData = new byte[(int)fs.Length - (metaDataLength + 8)];
                    fs.Seek(0, SeekOrigin.Begin);
                    fs.Read(CalibrationData, 0, CalibrationData.Length);

                    // The reader shares fs, whose position now sits just after the raw data, at
                    // the version int.
                    CalibrationFileVersion = br.ReadInt32();

                    // The binder lets through only CalibrationPattern (also under its older type
                    // name), Rect and char[]. Any other type ends as a wrapped
                    // SerializationException.
                    var formatter = new BinaryFormatter { Binder = new Version1ToVersion2DeserializationBinder() };
                    CalibrationArea = (Rect)formatter.Deserialize(fs);
                    NumberOfPoints = (CalibrationPattern)formatter.Deserialize(fs);

                    // The serial number was not saved in the file versions <= two
                    if (CalibrationFileVersion > 2)
                    {
                        // Fields are read in the order Save writes them. For older versions, the
                        // fields that are skipped keep their previous values.
                        char[] calibratedEyeTrackerSerialNumber = (char[])formatter.Deserialize(fs);
                        CalibratedEyeTrackerSerialNumber = new string(calibratedEyeTrackerSerialNumber);
                    }

                    // The firmware version was not saved in the file versions <= three
                    if (CalibrationFileVersion > 3)
                    {
                        char[] calibratedEyeTrackerFirmwareVersion = (char[])formatter.Deserialize(fs);
                        CalibratedEyeTrackerFirmwareVersion = new string(calibratedEyeTrackerFirmwareVersion);
                    }

                    // The raw bytes go to a fixed-name file in the calibration file's folder,
                    // replacing any file already there. That file becomes the raw-data source for
                    // a later Save.
                    DranemexCalibrationFilePath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(calibrationFilePath), DefaultDranemexCalibrationFileName));
                    File.WriteAllBytes(DranemexCalibrationFilePath, CalibrationData);
                }
            }
            catch (FileNotFoundException ex)
            {
                throw new CalibrationFileException(string.Format("Could not load calibration file '{0}'.", calibrationFilePath), ex);
            }
            catch (DirectoryNotFoundException ex)
            {
                throw new CalibrationFileException(string.Format("Could not load calibration file '{0}'.", calibrationFilePath), ex);
            }
            catch (IOException ex)
            {
                throw new CalibrationFileException(string.Format("Could not load calibration file '{0}'.", calibrationFilePath), ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new CalibrationFileException(string.Format("Could not load calibration file '{0}'.", calibrationFilePath), ex);
            }
            catch (SecurityException ex)
            {
                throw new CalibrationFileException(string.Format("Could not load calibration file '{0}'.", calibrationFilePath), ex);
            }
            catch (SerializationException ex)
            {
                throw new CalibrationFileException(string.Format("Could not load calibration file '{0}'.", calibrationFilePath), ex);
            }
        }
    }

    /// <summary>
    /// Maps type names found in a calibration file to the only types Load expects and ignores the
    /// assembly name. Data written under the pattern type's old name therefore still deserializes
    /// as CalibrationPattern.
    /// </summary>
    internal sealed class Version1ToVersion2DeserializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            const string oldTypeName = "Tobii.QuavaRia.Core.Calibration.NumCalibPoints";
            var expectedType = typeof(CalibrationPattern);
            if (typeName == oldTypeName || typeName == expectedType.FullName)
            {
                return expectedType;
            }
            if (typeName == typeof(Rect).FullName)
            {
                return typeof(Rect);
            }
            if (typeName == typeof(char[]).FullName)
            {
                return typeof(char[]);
            }
            // Any other type is rejected here, and Load turns this exception into a
            // CalibrationFileException.
            throw new SerializationException(string.Format("Unexpected type '{0}, {1}' in calibration file.", typeName, assemblyName));
        }
    }
}
