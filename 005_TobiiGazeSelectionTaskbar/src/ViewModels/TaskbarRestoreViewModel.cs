/*
 * Drives the restore control for a taskbar: it exposes the command that shows the taskbar, the
 * window width, and values derived from the dock side. Setting DockSide is the one place that
 * recomputes the icon name, the transform origin and both trigger-area offsets, each raising its
 * own notification before DockSide's. Until DockSide is set, these derived values keep their
 * defaults.
 */
using System.Windows;
using System.Windows.Input;
using Tobii.GazeSelection.Common;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    public class TaskbarRestoreViewModel : ViewModelBase
    {
        private TaskbarDockSide m_TaskbarDockSide;
        private string m_IconName;
        private Point m_RenderTransformOrigin;
        private int m_WindowWidth;
        private bool m_UseVisualStateTransitions;
        private Thickness m_ActiveTriggerAreaOffset;
        private Thickness m_InactiveTriggerAreaOffset;

        public TaskbarRestoreViewModel(ICommand showCommand, int windowWidth)
        {
            ShowCommand = showCommand;
            WindowWidth = windowWidth;
            UseVisualStateTransitions = true;
        }

        public ICommand ShowCommand { get; private set; }

        public string IconName
        {
            get { return m_IconName; }
            private set
            {
                m_IconName = value;
                NotifyPropertyChanged(() => IconName);
            }
        }

        public Point RenderTransformOrigin
        {
            get { return m_RenderTransformOrigin; }
            private set
            {
                m_RenderTransformOrigin = value;
                NotifyPropertyChanged(() => RenderTransformOrigin);
            }
        }

        public TaskbarDockSide DockSide
        {
            get { return m_TaskbarDockSide; }
            set
            {
                m_TaskbarDockSide = value;
                IconName = m_TaskbarDockSide == TaskbarDockSide.Left ? "BringBackFromLeft" : "BringBackFromRight";
                // The origin is the vertical middle of the docked edge: x 0 for left, and x 1 for
                // every other side.
                RenderTransformOrigin = m_TaskbarDockSide == TaskbarDockSide.Left ? new Point(0.0, 0.5) : new Point(1.0, 0.5);
                UpdateTriggerAreaOffsets();
                NotifyPropertyChanged(() => DockSide);
            }
        }

        public bool UseVisualStateTransitions
        {
            get { return m_UseVisualStateTransitions; }
            set
            {
                m_UseVisualStateTransitions = value;
                NotifyPropertyChanged( () => UseVisualStateTransitions );
            }
        }

        public int WindowWidth
        {
            get { return m_WindowWidth; }
            // The trigger offsets are derived from this width only when DockSide is set, so the
            // width has to be set before the dock side for the offsets to match.
            set
            {
                m_WindowWidth = value;
                NotifyPropertyChanged( () => WindowWidth );
            }
        }

        public int ActiveTriggerAreaWidth
        {
            // Twice the window width, for example 120 for a width of 60; no change notification is
            // raised for it.
            get { return 2*m_WindowWidth; }
        }

        public Thickness InactiveTriggerAreaOffset
        {
            get { return m_InactiveTriggerAreaOffset; }
            private set
            {
                m_InactiveTriggerAreaOffset = value;
                NotifyPropertyChanged( () => InactiveTriggerAreaOffset );
            }
        }

        public Thickness ActiveTriggerAreaOffset
        {
            get { return m_ActiveTriggerAreaOffset; }
            private set
            {
                m_ActiveTriggerAreaOffset = value;
                NotifyPropertyChanged( () => ActiveTriggerAreaOffset );
            }
        }

        private void UpdateTriggerAreaOffsets()
        {
            // Example: width 100 gives 70; docked left, both offsets are (-70, 0, 0, 0); docked on
            // another side, the inactive offset is (70, 0, 0, 0) and the active offset is zero.
            int triggerAreaWidth = m_WindowWidth - 30;
            InactiveTriggerAreaOffset = m_TaskbarDockSide == TaskbarDockSide.Left
                ? new Thickness( -triggerAreaWidth, 0, 0, 0 )
                : new Thickness( triggerAreaWidth, 0, 0, 0 );

            ActiveTriggerAreaOffset = m_TaskbarDockSide == TaskbarDockSide.Left
                ? new Thickness( -triggerAreaWidth, 0, 0, 0 )
                : new Thickness( 0, 0, 0, 0 );
        }
    }
}
