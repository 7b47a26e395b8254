using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Tobii.GazeSelection.TecSuiteInteraction
{
    /// <summary>
    /// Provides functionality for filter positions of eyes.
    /// </summary>
    internal class EyePositionFilter
    {
        /// <summary>
        /// Maximum count of eye points kept for extrapolation.
        /// </summary>
        /// <remarks>
        /// 定位用眼部分布数量
        /// </remarks>
        private const int MaxCountOfExtrapolatedGazeDataPosition = 10;

        /// <summary>
        /// Latest left eye points.
        /// </summary>
        /// <remarks>
        /// 左眼部分布
        /// </remarks>
        private readonly List<Point?> _latestLeftEyePoints = new List<Point?>();
        /// <summary>
        /// Latest right eye points.
        /// </summary>
        /// <remarks>
        /// 右眼部分布
        /// </remarks>
        private readonly List<Point?> _latestRightEyePoints = new List<Point?>();

        /// <summary>
        /// Gets a <see cref="object"/> to protect filter processing.
        /// </summary>
        /// <remarks>
        /// 保护过滤器线程中使用共通变量的锁
        /// </remarks>
        private readonly object _filterLock = new object();

        /// <summary>
        /// Filter position of eyes.
        /// </summary>
        /// <param name="e"><see cref="RawGazeCoordinateEventArgs"/>.</param>
        /// <returns><see cref="Tuple"/> of <see cref="Point"/> of left &amp; right eye.</returns>
        /// <remarks>
        /// 过滤眼部位置。
        /// </remarks>
        internal Tuple<Point, Point> Filter(RawGazeCoordinateEventArgs e)
        {
            // Both eyes start out as readings; the checks below null one or both, and any other
            // validity pair, such as 1 or 3, keeps both readings as they are.
            Point? lefteye = new Point(e.CameraLeftEye.X, e.CameraLeftEye.Y);
            Point? righteye = new Point(e.CameraRightEye.X, e.CameraRightEye.Y);

            // When only left eye is detected.
            // 只检测到左眼
            if (e.ValidityLeftEye == EyeValidity.Validity0 && e.ValidityRightEye == EyeValidity.Validity4)
            {
                // Only the pair 0/4 drops the right eye; a pair such as 0/2 still keeps both
                // points.
                righteye = null;
            }

            // When only right eye is detected.
            // 只检测到右眼
            if (e.ValidityLeftEye == EyeValidity.Validity4 && e.ValidityRightEye == EyeValidity.Validity0)
            {
                lefteye = null;
            }

            // When user can't be tracked.
            // 无法检测出视线
            if (e.ValidityLeftEye == EyeValidity.Validity2 && e.ValidityRightEye == EyeValidity.Validity2 ||
                e.ValidityLeftEye == EyeValidity.Validity4 && e.ValidityRightEye == EyeValidity.Validity4)
            {
                // Both eyes are dropped when both are 2 or both are 4; a mixed pair such as 2/4
                // falls through and keeps both readings.
                righteye = null;
                lefteye = null;
            }

            // Filter may be called from several threads; the two histories and the extrapolation
            // run under one lock so the left and right lists stay in step.
            lock (this._filterLock)
            {
                this._latestLeftEyePoints.Add(lefteye);

                // Each history keeps at most 10 entries, oldest first, so a dropout longer than
                // the window leaves no valid points to extrapolate from.
                while (this._latestLeftEyePoints.Count > MaxCountOfExtrapolatedGazeDataPosition)
                {
                    this._latestLeftEyePoints.RemoveAt(0);
                }

                this._latestRightEyePoints.Add(righteye);

                while (this._latestRightEyePoints.Count > MaxCountOfExtrapolatedGazeDataPosition)
                {
                    this._latestRightEyePoints.RemoveAt(0);
                }

                // A result of (-1, -1) means no position could be given for that eye, either
                // because there are no entries or because fewer than two valid points are in the
                // window.
                Point rightresult = ExtrapolatePosition(this._latestRightEyePoints) ?? new Point(-1, -1);
                Point leftresult = ExtrapolatePosition(this._latestLeftEyePoints) ?? new Point(-1, -1);

                return new Tuple<Point, Point>(leftresult, rightresult);
            }
        }

        /// <summary>
        /// Extrapolates position.
        /// </summary>
        /// <remarks>
        /// 外插眼的坐标
        /// </remarks>
        /// <param name="latestPoints"><see cref="List{T}" /> of <see cref="Nullable{T}" /> of <see cref="Point"/>.</param>
        /// <returns>New <see cref="Point"/> inserted.</returns>
        private static Point? ExtrapolatePosition(List<Point?> latestPoints)
        {
            // Filter always adds before calling, so an empty list only comes from some other
            // caller.
            if (latestPoints.Count == 0)
            {
                return null;
            }

            // A valid newest reading is returned unchanged; extrapolation only happens during a
            // dropout.
            if (latestPoints.Last() != null)
            {
                return latestPoints.Last();
            }

            List<Point> resultPoints = latestPoints.Where(p => p != null).Select(p => (Point)p).ToList();

            if (resultPoints.Count <= 1)
            {
                return null;
            }

            // Distinct latest point and the point one before.
            // 分离最后一个有效点和其前一个有效点
            Point lastPoint = resultPoints.Last();
            // The second-to-last valid point is the one used for the slope.
            Point beforeLastPoint = resultPoints.ElementAt(resultPoints.Count - 2);

            // Points are found again by value, because the index is lost after the nulls are
            // removed.
            int lastIndexOfLastPoint = latestPoints.FindLastIndex(p => p != null && p.Value.X.Equals(lastPoint.X) && p.Value.Y.Equals(lastPoint.Y));

            // The search runs backward from just before lastIndexOfLastPoint, so
            // indexOfBeforeLastPoint is the nearest earlier match. If both points are equal, the
            // difference is 0, so the result is just that point.
            int indexOfBeforeLastPoint = latestPoints.FindLastIndex(lastIndexOfLastPoint - 1, p => p != null && p.Value.X.Equals(beforeLastPoint.X) && p.Value.Y.Equals(beforeLastPoint.Y));

            // Lag estimate.
            // 过滤器处理误差。
            int filterLag = latestPoints.Count - 1 - lastIndexOfLastPoint;

            // Interval between the two points.
            // 两点之间的间隔
            int distance = lastIndexOfLastPoint - indexOfBeforeLastPoint;

            // Linear extrapolation. Example: valid points (10,0) at index 5 and (14,0) at index 7,
            // and 10 entries in all. filterLag is 2 and distance is 2, so X = 14 + 4*2/2 = 18.
            double finalXpos = lastPoint.X + (lastPoint.X - beforeLastPoint.X) * filterLag / distance;
            double finalYpos = lastPoint.Y + (lastPoint.Y - beforeLastPoint.Y) * filterLag / distance;

            return new Point(finalXpos, finalYpos);
        }
    }
}
