/*
 * Holds the width and dock side of a splash bar for data binding, raising a change notification on
 * every set, even when the new value equals the old one.
 */
using System.Windows;
using Tobii.GazeSelection.Common;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    public class SplashBarViewModel : ViewModelBase
    {
        private double m_Width;
        private TaskbarDockSide m_DockSide;

        public double Width
        {
            get { return m_Width; }
            set
            {
                m_Width = value;
                NotifyPropertyChanged( () => Width );
            }
        }

        public TaskbarDockSide DockSide
        {
            get { return m_DockSide; }
            set
            {
                m_DockSide = value;
                NotifyPropertyChanged( () => DockSide );
            }
        }        
    }
}
