using Tobii.EyeTracking;
using Tobii.EyeTracking.Common;
using Tobii.EyeTracking.Utilities;
using Tobii.QuavaRia.Common;

namespace Tobii.QuavaRia.Server.Presentation
{
    /// <summary>
    /// Turns a gaze sample into the positioning guide's track status. An eye counts as found when
    /// the tracker is sure or fairly sure of it (validity 0 or 1); when it cannot tell which eye
    /// it sees (validity 2 on both), one eye is found. The distance is the found eyes' mean
    /// distance from the tracker; the range is the track box's.
    /// </summary>
    public class DranemexTrackStatusDataConverter
    {
        public DranemexTrackStatusDataItem Convert(IDranemexGazeData data)
        {
            bool left = (int)data.ValidityLeftEye <= 1;
            bool right = (int)data.ValidityRightEye <= 1;

            DranemexEye eyes;
            double distance;
            if (left && right)
            {
                eyes = DranemexEye.Both;
                distance = (data.LeftEyePos.Z + data.RightEyePos.Z) / 2;
            }
            else if (left)
            {
                eyes = DranemexEye.Left;
                distance = data.LeftEyePos.Z;
            }
            else if (right)
            {
                eyes = DranemexEye.Right;
                distance = data.RightEyePos.Z;
            }
            else if ((int)data.ValidityLeftEye == 2 && (int)data.ValidityRightEye == 2)
            {
                eyes = DranemexEye.OneEyed;
                distance = (data.LeftEyePos.Z + data.RightEyePos.Z) / 2;
            }
            else
            {
                eyes = DranemexEye.None;
                distance = 0;
            }

            return new DranemexTrackStatusDataItem(eyes,
                new Point2D(data.LeftEyeRelativePos.X, data.LeftEyeRelativePos.Y),
                new Point2D(data.RightEyeRelativePos.X, data.RightEyeRelativePos.Y),
                distance, EyeTrackerInfoHelper.NearLimitOfBox, EyeTrackerInfoHelper.FarLimitOfBox);
        }
    }
}
