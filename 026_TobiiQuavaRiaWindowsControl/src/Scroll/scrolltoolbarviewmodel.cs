/*
 * Holds the state the scroll toolbar binds to and turns a chosen toolbar action into events.
 * ScrollManager sets the enabled directions, the scroll method, the scroll area and the
 * visibility. Each setter raises PropertyChanged only when the value really changes, and the two
 * direction setters also raise a change for Actions so a bound list is rebuilt. Execute maps Hide
 * to HideToolBar and each scroll action to StartScrolling with the matching direction. Disposing
 * raises Closing before dropping every PropertyChanged and Closing subscriber.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Tobii.QuavaRia.WindowsControl.Scroll
{
    public class ScrollToolBarViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Starts as an empty string rather than null, so a binding reads a string before any
        /// scrollable has supplied a method.
        /// </summary>
        private string _scrollMethod = "";
        private bool _isVisible;
        private Rect _scrollArea;
        private bool _verticalScrollEnabled;
        private bool _horizontalScrollEnabled;

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closing is raised before the handlers are cleared so that listeners still hear it. After
        /// this, later property changes reach no PropertyChanged listener.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                OnClosing();
            }

            PropertyChanged = null;
            Closing = null;
        }

        #endregion

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                if (value != _isVisible)
                {
                    _isVisible = value;
                    OnPropertyChanged(Properties.IsVisible);
                }
            }
        }

        public string ScrollMethod
        {
            get
            {
                return _scrollMethod;
            }
            set
            {
                if (value != _scrollMethod)
                {
                    _scrollMethod = value;
                    OnPropertyChanged(Properties.ScrollMethod);
                }
            }
        }

        /// <summary>
        /// Builds a new list on every read, with horizontal before vertical and Hide always last.
        /// For example, with only vertical scroll enabled it returns VerticalScroll then Hide, and
        /// with neither direction enabled it holds just Hide.
        /// </summary>
        public IList<ToolBarAction> Actions
        {
            get
            {
                List<ToolBarAction> actions = new List<ToolBarAction>();

                if (HorizontalScrollEnabled)
                {
                    actions.Add(ToolBarAction.HorizontalScroll);
                }

                if (VerticalScrollEnabled)
                {
                    actions.Add(ToolBarAction.VerticalScroll);
                }

                actions.Add(ToolBarAction.Hide);

                return actions;
            }
        }

        public bool VerticalScrollEnabled
        {
            get
            {
                return _verticalScrollEnabled;
            }
            set
            {
                if (value != _verticalScrollEnabled)
                {
                    _verticalScrollEnabled = value;
                    OnPropertyChanged(Properties.VerticalScrollEnabled);
                    // Actions has no setter and is computed from these flags, so this extra
                    // notification is how a bound view learns that the list changed.
                    OnPropertyChanged(Properties.Actions);
                }
            }
        }

        public bool HorizontalScrollEnabled
        {
            get
            {
                return _horizontalScrollEnabled;
            }
            set
            {
                if (value != _horizontalScrollEnabled)
                {
                    _horizontalScrollEnabled = value;
                    OnPropertyChanged(Properties.HorizontalScrollEnabled);
                    OnPropertyChanged(Properties.Actions);
                }
            }
        }

        public Rect ScrollArea
        {
            get
            {
                return _scrollArea;
            }
            set
            {
                // Rect is a struct compared by value, so assigning the same bounds again raises no
                // event.
                if (!value.Equals(_scrollArea))
                {
                    _scrollArea = value;
                    OnPropertyChanged(Properties.ScrollArea);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler Closing;

        public event EventHandler HideToolBar;

        public event EventHandler<StartScrollEventArgs> StartScrolling;

        /// <summary>
        /// OnPropertyChanged turns these member names into property names with Enum.GetName, so
        /// each member must spell its property exactly.
        /// </summary>
        public enum Properties
        {
            IsVisible,
            Actions,
            ScrollMethod,
            ScrollArea,
            VerticalScrollEnabled,
            HorizontalScrollEnabled
        }

        public class StartScrollEventArgs : EventArgs
        {
            public bool IsVertical { get; set; }
        }

        /// <summary>
        /// An action with no subscriber does nothing, and an action outside the three handled cases
        /// throws InvalidOperationException.
        /// </summary>
        internal void Execute(ToolBarAction toolBarAction)
        {
            switch (toolBarAction)
            {
                case ToolBarAction.Hide:
                    // The handler is copied to a local before the null check so that an
                    // unsubscribe between the check and the call cannot leave a null delegate to
                    // invoke. The same pattern is used for every event raised in these files.
                    EventHandler hideToolbar = HideToolBar;
                    if (hideToolbar != null)
                    {
                        hideToolbar(this, EventArgs.Empty);
                    }
                    break;
                case ToolBarAction.VerticalScroll:
                    EventHandler<StartScrollEventArgs> startScrollingV = StartScrolling;
                    if (startScrollingV != null)
                    {
                        startScrollingV(this, new StartScrollEventArgs { IsVertical = true });
                    }
                    break;
                case ToolBarAction.HorizontalScroll:
                    EventHandler<StartScrollEventArgs> startScrollingH = StartScrolling;
                    if (startScrollingH != null)
                    {
                        startScrollingH(this, new StartScrollEventArgs { IsVertical = false });
                    }
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        private void OnPropertyChanged(Properties property)
        {
            string propertyName = Enum.GetName(typeof(Properties), property);

            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnClosing()
        {
            EventHandler closing = Closing;
            if (closing != null)
            {
                closing(this, EventArgs.Empty);
            }
        }
    }
}
