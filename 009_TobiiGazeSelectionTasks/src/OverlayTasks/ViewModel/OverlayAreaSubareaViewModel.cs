/*
 * Holds the state of one subarea inside an overlay area: its drawing and hit-test shapes, a status
 * that drives its look, and the opacity used when it is highlighted. Three commands bound to mouse
 * input update HasMouseOver and raise MouseStatusChanged, tagged with the subarea's index. A
 * single listener can then tell which subarea changed and in what way. Status notifies only on a
 * real change.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using Tobii.GazeSelection.Common;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.ViewModel
{
    public class OverlayAreaSubareaViewModel : ViewModelBase
    {
        private OverlayAreaSubareaStatus _overlayAreaSubareaStatus;
        private double _highlightedSubareaOpacity;

        public OverlayAreaSubareaViewModel(int identifyingIndex, Geometry visibleGeometry, Geometry hitTestGeometry, double areaHighlightedOpacity)
        {
            IdentifyingIndex = identifyingIndex;
            OverlayGeometry = visibleGeometry;
            HitTestGeometry = hitTestGeometry;
            Status = OverlayAreaSubareaStatus.Idle;
            HighlightedSubareaOpacity = areaHighlightedOpacity;

            // Enter and click both mark the pointer as over the subarea, and only leave clears it.
            // HasMouseOver raises no property-changed notification, so readers get whatever value
            // it holds when they ask.
            MouseEnter = new DelegateCommand(o =>
            {
                HasMouseOver = true;
                OnMouseStatusChanged(OverlayAreaSubareaMouseStatusChange.Enter);
            });

            MouseLeave = new DelegateCommand(o =>
            {
                HasMouseOver = false;
                OnMouseStatusChanged(OverlayAreaSubareaMouseStatusChange.Leave);
            });

            MouseDownCommand = new DelegateCommand(o =>
            {
                HasMouseOver = true;
                OnMouseStatusChanged(OverlayAreaSubareaMouseStatusChange.Click);
            });
        }

        public event EventHandler<OverlayAreaSubareaMouseStatusChangedEventArgs> MouseStatusChanged;

        public OverlayAreaSubareaStatus Status
        {
            get { return _overlayAreaSubareaStatus; }
            set
            {
                // Setting the same status again returns early, so repeated sets raise no
                // notification.
                if (_overlayAreaSubareaStatus == value)
                {
                    return;
                }
                _overlayAreaSubareaStatus = value;
                NotifyPropertyChanged(() => Status);
            }
        }

        public double HighlightedSubareaOpacity
        {
            get { return _highlightedSubareaOpacity; }
            // Unlike Status, this notifies on every set, even when the value is unchanged.
            set { _highlightedSubareaOpacity = value;  NotifyPropertyChanged(() => HighlightedSubareaOpacity); }
        }

        public bool HasMouseOver { get; private set; }

        /// <summary>
        /// Passed in the event args so handlers can identify the subarea without keeping a
        /// reference to it.
        /// </summary>
        public int IdentifyingIndex { get; private set; }
        public ICommand MouseEnter { get; private set; }
        public ICommand MouseLeave { get; private set; }
        public ICommand MouseDownCommand { get; private set; }
        public Geometry OverlayGeometry { get; private set; }
        public Geometry HitTestGeometry { get; private set; }

        private void OnMouseStatusChanged(OverlayAreaSubareaMouseStatusChange change)
        {
            // The handler is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null reference.
            var handler = MouseStatusChanged;
            if (handler != null) handler(this, new OverlayAreaSubareaMouseStatusChangedEventArgs(IdentifyingIndex, change));
        }
    }
}
