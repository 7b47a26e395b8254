using System;
using System.Collections.Concurrent;
using System.Threading;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Logging;

namespace Tobii.GazeSelection.Tasks.Touch
{
    /// <summary>
    /// Plays touch actions through touch injection, one frame per RefreshInterval. With
    /// HoldWhileIdle a contact that is down is kept alive by repeating its position while the
    /// queue is empty (an injected contact that is not updated is cancelled by the system).
    /// </summary>
    public class TouchPlayer : ITouchPlayer
    {
        private readonly BlockingCollection<TouchAction> _actions = new BlockingCollection<TouchAction>();
        private volatile bool _stopWhenIdle;
        private bool _isDown;
        private PixelPoint _position;

        public TouchPlayer()
        {
            RefreshInterval = TimeSpan.FromMilliseconds(10);
        }

        public bool HoldWhileIdle { get; set; }

        public uint Identifier { get; set; }

        public TimeSpan RefreshInterval { get; set; }

        public bool Started { get; private set; }

        public void EnqueueAction(TouchAction action)
        {
            _actions.Add(action);
        }

        public void StartPlayer()
        {
            if (Started)
            {
                return;
            }

            Started = true;
            _stopWhenIdle = false;
            new Thread(Play) { IsBackground = true, Name = "TouchPlayer" }.Start();
        }

        public void FinishPendingActionsAndStop()
        {
            _stopWhenIdle = true;
        }

        private void Play()
        {
            try
            {
                while (true)
                {
                    TouchAction action;
                    if (_actions.TryTake(out action, RefreshInterval))
                    {
                        PlayAction(action);
                    }
                    else if (_stopWhenIdle)
                    {
                        break;
                    }
                    else if (HoldWhileIdle && _isDown)
                    {
                        TouchInjector.Update(Identifier, _position);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Touch player stopped.", ex);
            }
            finally
            {
                Started = false;
            }
        }

        private void PlayAction(TouchAction action)
        {
            var touchdown = action as Touchdown;
            if (touchdown != null)
            {
                _position = touchdown.TargetPoint;
                _isDown = TouchInjector.Down(Identifier, _position);
                return;
            }

            var move = action as Move;
            if (move != null)
            {
                double dx = move.End.X - move.Start.X;
                double dy = move.End.Y - move.Start.Y;
                int steps = Math.Max(1, (int)Math.Ceiling(Math.Sqrt(dx * dx + dy * dy) / Move.StepLength));
                for (int i = 1; i <= steps; i++)
                {
                    _position = new PixelPoint(move.Start.X + (int)(dx * i / steps), move.Start.Y + (int)(dy * i / steps));
                    TouchInjector.Update(Identifier, _position);
                    Thread.Sleep(RefreshInterval);
                }
                return;
            }

            var lift = action as LiftUp;
            if (lift != null)
            {
                _position = lift.TargetPoint;
                TouchInjector.Up(Identifier, _position);
                _isDown = false;
            }
        }
    }
}
