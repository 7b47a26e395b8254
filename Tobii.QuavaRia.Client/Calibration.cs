using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Tobii.QuavaRia.Client.Services;
using Tobii.QuavaRia.Common.ServiceContracts;
using CommonSettings = Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Calibrating the eye tracker through the server, and its current calibration.
    /// Recalibration and removal take target points in normalized screen coordinates.
    /// </summary>
    public static class Calibration
    {
        public static event EventHandler<CalibrationFinishedEventArgs> Finished;
        public static event EventHandler<CalibrationChangedEventArgs> Changed;

        /// <summary>
        /// Whether the client is connected, so calibration calls can be made.
        /// </summary>
        public static bool IsInitialized
        {
            get { return TecClient.IsInitialized && TecClient.IsServerRunning; }
        }

        public static bool IsCalibrating
        {
            get { return TecClient.Call(s => s.IsCalibrating); }
        }

        public static CalibrationResult Current
        {
            get { return ToClient(TecClient.Call(s => s.CurrentCalibration)); }
        }

        public static string CurrentCalibrationFirmwareVersion
        {
            get { return TecClient.Call(s => s.CurrentCalibrationFirmwareVersion); }
        }

        /// <summary>
        /// Calibrates with the current user's calibration settings.
        /// </summary>
        public static void Calibrate()
        {
            Calibrate(Settings.CurrentUser.GetProfile().CalibrationSettings);
        }

        public static void Calibrate(CalibrationSettings settings)
        {
            var mapped = DataMapper.Map<CommonSettings.CalibrationSettings>(settings);
            TecClient.Call(s => s.Calibrate(mapped));
        }

        public static void Recalibrate(IList<Point> targetPoints)
        {
            var points = targetPoints.ToList();
            TecClient.Call(s => s.Recalibrate(points));
        }

        public static void RecalibrateWithSettings(CalibrationSettings settings, IList<Point> targetPoints)
        {
            var mapped = DataMapper.Map<CommonSettings.CalibrationSettings>(settings);
            var points = targetPoints.ToList();
            TecClient.Call(s => s.RecalibrateWithSettings(mapped, points));
        }

        public static void RemovePoints(IList<Point> targetPoints)
        {
            var points = targetPoints.ToList();
            TecClient.Call(s => s.RemoveCalibrationPoints(points));
        }

        public static void LoadFromFile(string filePath)
        {
            TecClient.Call(s => s.LoadCalibrationFromFile(filePath));
        }

        public static void SaveToFile(string filePath)
        {
            TecClient.Call(s => s.SaveCalibrationToFile(filePath));
        }

        internal static void OnServerEvent(EyeControlServiceEventId eventId, object[] args)
        {
            if (eventId == EyeControlServiceEventId.CalibrationFinished)
            {
                TecClient.Raise(Finished, new CalibrationFinishedEventArgs(DataMapper.Map<CalibrationOperationOutcome>(args[0])));
            }
            else
            {
                TecClient.Raise(Changed, new CalibrationChangedEventArgs(ToClient(args[0])));
            }
        }

        /// <summary>
        /// The server's result in the client's form; the server's empty result (or none) is
        /// CalibrationResult.Empty.
        /// </summary>
        private static CalibrationResult ToClient(object result)
        {
            var server = result as Common.Data.CalibrationResult;
            if (server == null || server.CalibPoints == null || server.CalibPoints.Count == 0)
            {
                return CalibrationResult.Empty;
            }
            return new CalibrationResult
            {
                CalibrationPoints = server.CalibPoints.ToList(),
                DataLeftEye = server.DataLeftEye.ToDictionary(p => p.Key, p => (IList<Point>)p.Value.ToList()),
                DataRightEye = server.DataRightEye.ToDictionary(p => p.Key, p => (IList<Point>)p.Value.ToList()),
                IsOneEyed = server.IsOneEyed,
                DetectedEye = DataMapper.Map<Eye>(server.DetectedEye),
                Grade = server.Grade
            };
        }
    }
}
