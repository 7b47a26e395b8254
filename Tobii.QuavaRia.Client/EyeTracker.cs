using System;
using System.Windows;
using Tobii.QuavaRia.Client.Services;
using Tobii.QuavaRia.Common.ServiceContracts;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The eye tracker the server uses.
    /// </summary>
    public static class EyeTracker
    {
        public static event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;
        public static event EventHandler<CalibrationPlaneSizeChangedEventArgs> CalibrationPlaneSizeChanged;
        public static event EventHandler<EyeTrackerInformationChangedEventArgs> DeviceInformationChanged;
        public static event EventHandler<FirmwareUpgradeProgressEventArgs> FirmwareUpgradeProgress;
        public static event EventHandler<FirmwareUpgradeEndedEventArgs> FirmwareUpgradeEnded;

        public static bool IsConnected
        {
            get { return TecClient.Call(s => s.IsEyeTrackerConnected); }
        }

        public static bool IsAvailable
        {
            get { return TecClient.Call(s => s.IsEyeTrackerAvailable); }
        }

        public static DeviceInformation DeviceInformation
        {
            get { return DataMapper.Map<DeviceInformation>(TecClient.Call(s => s.EyeTrackerInfo)) ?? new DeviceInformation(); }
        }

        public static Size CalibrationPlaneSize
        {
            get { return TecClient.Call(s => s.CalibrationPlaneSize); }
        }

        public static void BeginFirmwareUpgrade(string firmwareFilePath)
        {
            TecClient.Call(s => s.BeginFirmwareUpgrade(firmwareFilePath));
        }

        internal static void OnServerEvent(EyeControlServiceEventId eventId, object[] args)
        {
            switch (eventId)
            {
                case EyeControlServiceEventId.TrackerConnectionStateChanged:
                    TecClient.Raise(ConnectionStateChanged, new ConnectionStateChangedEventArgs((bool)args[0]));
                    break;
                case EyeControlServiceEventId.CalibrationPlaneChanged:
                    TecClient.Raise(CalibrationPlaneSizeChanged, new CalibrationPlaneSizeChangedEventArgs((Size)args[0]));
                    break;
                case EyeControlServiceEventId.EyeTrackerInfo:
                    var info = DataMapper.Map<DeviceInformation>(args[0]) ?? new DeviceInformation();
                    TecClient.Raise(DeviceInformationChanged, new EyeTrackerInformationChangedEventArgs(info.SerialNumber, info.FirmwareVersion));
                    break;
                case EyeControlServiceEventId.FirmwareUpgradeProgress:
                    TecClient.Raise(FirmwareUpgradeProgress, new FirmwareUpgradeProgressEventArgs(
                        (bool)args[0], (string)args[1], Convert.ToInt32(args[2]), Convert.ToInt32(args[3]), Convert.ToInt32(args[4])));
                    break;
                case EyeControlServiceEventId.FirmwareUpgradeEnded:
                    TecClient.Raise(FirmwareUpgradeEnded, new FirmwareUpgradeEndedEventArgs(DataMapper.Map<FirmwareUpgradeResult>(args[0])));
                    break;
            }
        }
    }
}
