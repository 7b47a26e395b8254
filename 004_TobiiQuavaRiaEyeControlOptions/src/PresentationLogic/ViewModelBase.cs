/*
 * Base class for the settings pages. Subclasses implement Load, Apply and Revert, may override
 * HasUnappliedChanges (false by default, with a setter that does nothing) and may react to culture
 * changes.
 */
using System.ComponentModel;

namespace Tobii.QuavaRia.EyeControlOptions.PresentationLogic
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        protected void OnPropertyChanged(string propertyName)
        {
            // Copied to a local first, so an unsubscribe between the null check and the call
            // cannot leave it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public abstract void Load();
        public abstract void Apply();
        public abstract void Revert();

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual bool HasUnappliedChanges
        {
            get
            {
                return false;
            }
            protected set
            {
            }
        }

        public virtual void OnCurrentCultureChanged()
        {
        }
    }
}
