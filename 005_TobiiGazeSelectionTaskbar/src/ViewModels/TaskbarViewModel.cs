/*
 * Holds the taskbar's two page sets, regular task pages and keyboard task pages, and shows one
 * page at a time from whichever set is active. Next and Previous move an index within the active
 * set, and a change of the KeyboardDockside setting switches sets, resets the index, sets button
 * order and alignment and lays the buttons out again. Dock side reaches the view model from the
 * docked window's animation event and is copied to every button and additional task in both sets.
 * RegisterTaskBarEvents and UnregisterTaskBarEvents must be paired per window so the dock-side and
 * visibility handlers are not left attached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Taskbar.Views;
using Tobii.GazeSelection.Taskbar.Views.BarWindows;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    public class TaskbarViewModel : ViewModelBase
    {
        /// <summary>
        /// Keys looked up in the page-set dictionary passed to the second constructor.
        /// </summary>
        private const string TaskPageSetName = "TaskPageSet";
        private const string KeyboardTaskPageSetName = "KeyboardTaskPageSet";
        
        /// <summary>
        /// Index into _currentPages, kept between 0 and the last page by the command actions and
        /// reset to 0 on a set switch.
        /// </summary>
        private int _pageIndex;
        private bool _shouldShowOverlay;
        private bool _showTrackStatus;
        private TaskbarDockSide _taskbarDockSide;
        /// <summary>
        /// Refers to either TaskPages or KeyboardTaskPages, never a copy, so paging acts on
        /// whichever set is active.
        /// </summary>
        private ObservableCollection<TaskPageViewModel> _currentPages;
        private TaskPageViewModel _currentPage;
        private VerticalAlignment _buttonsAlignment;
        private KeyboardDockSide _keyboardDockSide;

        public TaskbarViewModel()
        {
            TaskPages = new ObservableCollection<TaskPageViewModel>();
            KeyboardTaskPages = new ObservableCollection<TaskPageViewModel>();
            // Starts on the regular set; the keyboard set is chosen only when the KeyboardDockside
            // setting changes afterwards.
            _currentPages = TaskPages;
            // With both sets still empty this leaves CurrentPage null.
            UpdateCurrentPage();
            NextCommand = new DelegateCommand(NextCommandAction);
            PreviousCommand = new DelegateCommand(PreviousCommandAction);
            RecalculateButtonSpacingCommand = new DelegateCommand(RecalculateButtonSpacing);

            var settingsStore = SettingsStore.Instance;

            // Runs before any page is added, so the setter's propagation loops find no buttons
            // here; buttons read the dock side from settings themselves.
            DockSide = settingsStore.GetValueOrDefault(GazeSelectionSettings.TaskbarDockSide);
            ShowTrackStatus = settingsStore.GetValueOrDefault(GazeSelectionSettings.ShowTrackStatusInTaskbar);
            settingsStore.RegisterSettingsChangedListener(GazeSelectionSettings.MaximizeExpandableTasks, (sender, e) => RecalculateButtonSpacing());
            settingsStore.RegisterSettingsChangedListener(GazeSelectionSettings.KeyboardDockside, (sender, e) => ActOnKeyboardChange(e.NewValue));
            settingsStore.RegisterSettingsChangedListener(
                GazeSelectionSettings.ShowTrackStatusInTaskbar,
                (sender, e) => ShowTrackStatus = e.NewValue);

            ButtonsAlignment = VerticalAlignment.Center;
        }

        public TaskbarViewModel(IDictionary<string, List<TaskPageViewModel>> taskPageSets, TrackStatusControlViewModel trackStatus)
            : this()
        {
            // Appends the named set's pages in order; a missing key leaves the target set empty.
            SetPages(TaskPageSetName , taskPageSets, TaskPages);
            SetPages(KeyboardTaskPageSetName, taskPageSets, KeyboardTaskPages);
            // Called again now that pages exist, selecting page 0 of the regular set.
            UpdateCurrentPage();
            TrackStatus = trackStatus;
        }

        public TrackStatusControlViewModel TrackStatus { get; set; }

        public bool ShowTrackStatus
        {
            get { return _showTrackStatus; }
            private set
            {
                if (value != _showTrackStatus)
                {
                    _showTrackStatus = value;
                    NotifyPropertyChanged(() => ShowTrackStatus);
                }
            }
        }

        /// <summary>
        /// Assigns and notifies on every call, even for the same page.
        /// </summary>
        public TaskPageViewModel CurrentPage
        {
            get { return _currentPage; }
            set
            {
                _currentPage = value;
                NotifyPropertyChanged(() => CurrentPage);
            }
        }

        public ICommand NextCommand { get; private set; }

        public ICommand PreviousCommand { get; private set; }

        public ObservableCollection<TaskPageViewModel> TaskPages { get; private set; }

        public ObservableCollection<TaskPageViewModel> KeyboardTaskPages { get; private set; }

        public bool ShouldShowOverlay
        {
            get
            {
                return _shouldShowOverlay;
            }
            set
            {
                if (_shouldShowOverlay == value)
                {
                    return;
                }
                _shouldShowOverlay = value;
                NotifyPropertyChanged(() => ShouldShowOverlay);
            }
        }

        public TaskbarDockSide DockSide
        {
            get
            {
                return _taskbarDockSide;
            }
            private set
            {
                // Propagates only on a real change, to top-level buttons and their additional
                // tasks in both sets, so an inactive set is already correct when it is switched
                // to.
                if (_taskbarDockSide != value)
                {
                    _taskbarDockSide = value;
                    NotifyPropertyChanged(() => DockSide);
                    foreach (var task in TaskPages)
                        foreach (var tpv in task.TaskButtons)
                        {
                            tpv.DockSide = DockSide;

                            foreach(var additionalTask in tpv.AdditionalTasks)
                                additionalTask.DockSide = DockSide;
                        }
                    foreach (var task in KeyboardTaskPages)
                        foreach (var tpv in task.TaskButtons)
                        {
                            tpv.DockSide = DockSide;

                            foreach (var additionalTask in tpv.AdditionalTasks)
                                additionalTask.DockSide = DockSide;
                        }
                }
            }
        }

        public VerticalAlignment ButtonsAlignment
        {
            get
            {
                return _buttonsAlignment;
            }
            set
            {
                _buttonsAlignment = value;
                NotifyPropertyChanged(() => ButtonsAlignment);
            }
        }

        public KeyboardDockSide KeyboardDockSide
        {
            get
            {
                return _keyboardDockSide;
            }

            set
            {
                if (_keyboardDockSide != value)
                {
                    _keyboardDockSide = value;
                    NotifyPropertyChanged(()=>KeyboardDockSide);
                }
            }
        }
        
        public ICommand RecalculateButtonSpacingCommand { get; private set; }

        /// <summary>
        /// Full height in DIP of the taskbar window. Borders included.
        /// </summary>
        public double TaskbarWindowHeight { get; set; }

        /// <summary>
        /// Returns how much space is needed for tasks to be vertically centered
        /// </summary>
        public double GetAvailableScreenHeight
        {
            get
            {
                // Uses TaskbarWindowHeight as last set by the view; CurrentPage must already be
                // assigned.
                return CurrentPage.GetAvailableScreenHeight(TaskbarWindowHeight);
            }
        }

        /// <summary>
        /// Allows for additional totalReservedHeight to be set for taskbar tasks which can potentially be 'maximized', ie, have their reserved vertical space take up
        /// all available screen space. 
        /// </summary>
        public void RecalculateButtonSpacing()
        {
            // Lays out both sets, not only the active one, using the current TaskbarWindowHeight.
            foreach (var task in TaskPages)
            {
                task.UpdateButtonLayout(TaskbarWindowHeight);
            }

            foreach (var task in KeyboardTaskPages)
            {
                task.UpdateButtonLayout(TaskbarWindowHeight);
            }
        }

        /// <summary>
        /// Closes the additional tasks
        /// </summary>
        public void CloseAdditionalTasks()
        {
            // Reaches only top-level buttons in both sets; closing each menu also clears
            // ParentTask on its additional tasks.
            foreach (TaskPageViewModel page in TaskPages)
            {
                foreach (var taskButton in page.TaskButtons)
                {
                    taskButton.IsAdditionalTasksMenuVisible = false;
                }
            }

            foreach (TaskPageViewModel page in KeyboardTaskPages)
            {
                foreach (var taskButton in page.TaskButtons)
                {
                    taskButton.IsAdditionalTasksMenuVisible = false;
                }
            }
        }

        /// <summary>
        /// Subscribes to the window's events; the same window must be passed to
        /// UnregisterTaskBarEvents to detach them.
        /// </summary>
        internal void RegisterTaskBarEvents(DockedTaskbarWindow taskbarWindow)
        {
            taskbarWindow.DockSideChangeAnimationHalfwayComplete += TaskbarWindowOnDockSideChanging;
            taskbarWindow.VisibilityChanging += TaskbarWindowOnVisibilityChanging;
        }

        internal void UnregisterTaskBarEvents(DockedTaskbarWindow taskbarWindow)
        {
            taskbarWindow.DockSideChangeAnimationHalfwayComplete -= TaskbarWindowOnDockSideChanging;
            taskbarWindow.VisibilityChanging -= TaskbarWindowOnVisibilityChanging;
        }

        protected virtual void NextCommandAction()
        {
            // Clamps against the page set shown; with that set empty the index stays 0, which
            // UpdateCurrentPage then ignores because Count is not greater than it.
            _pageIndex = Math.Max(Math.Min(_pageIndex + 1, _currentPages.Count - 1), 0);
            UpdateCurrentPage();
        }

        protected virtual void PreviousCommandAction()
        {
            // Stops at the first page; going back from index 0 keeps 0.
            _pageIndex = Math.Max(_pageIndex - 1, 0);
            UpdateCurrentPage();
        }

        private static void SetPages(string name, IDictionary<string, List<TaskPageViewModel>> allPages,
            ICollection<TaskPageViewModel> targetPageList)
        {
            if (!allPages.ContainsKey(name))
            {
                return;
            }

            foreach (var taskPageViewModel in allPages[name])
            {
                targetPageList.Add(taskPageViewModel);
            }
        }

        private void TaskbarWindowOnDockSideChanging(object sender, DockSideChangeEventArgs e)
        {
            // After construction this handler is the only path that changes DockSide, when the
            // window's dock-side animation reaches its midpoint.
            DockSide = e.NewValue;
        }

        private void TaskbarWindowOnVisibilityChanging(object sender, VisibilityChangeEventArgs e)
        {
            // Only hiding closes the menus; becoming visible changes nothing.
            if (e.NewVisibility)
            {
                return;
            }
            CloseAdditionalTasks();
        }

        private void UpdateCurrentPage()
        {
            // Leaves CurrentPage unchanged when the index is past the end, such as on an empty
            // set.
            if(_currentPages.Count > _pageIndex)
            {
                CurrentPage = _currentPages[_pageIndex];
            }
        }

        private void ActOnKeyboardChange(KeyboardDockSide newDockSide)
        {
            // Bottom shows keyboard pages bottom-aligned with buttons reversed; Top shows them
            // top-aligned in normal order; None returns to the regular pages.
            switch (newDockSide)
            {
                case KeyboardDockSide.Bottom:
                    ButtonsAlignment = VerticalAlignment.Bottom;
                    SetTaskbarPageSet(KeyboardTaskPages, true);
                    break;
                case KeyboardDockSide.Top:
                    ButtonsAlignment = VerticalAlignment.Top;
                    SetTaskbarPageSet(KeyboardTaskPages, false);
                    break;
                // None leaves ButtonsAlignment at whatever the last docked keyboard set it to; only
                // the constructor sets Center.
                case KeyboardDockSide.None:
                    SetTaskbarPageSet(TaskPages, false);
                    break;
            }

            // Assigned after the set switch, so listeners of KeyboardDockSide already see the new
            // CurrentPage; an unhandled value only updates this property.
            KeyboardDockSide = newDockSide;
        }

        private void SetTaskbarPageSet(ObservableCollection<TaskPageViewModel> pageSet, bool taskButtonsInReversedOrder)
        {
            _currentPages = pageSet;
            // Every switch starts at the first page: moving from keyboard page 2 back to the
            // regular set shows page 0.
            _pageIndex = 0;
            // Order is set before layout so RecalculateButtonSpacing works on the final
            // arrangement.
            SetTaskButtonsOrder(taskButtonsInReversedOrder);
            RecalculateButtonSpacing();
            UpdateCurrentPage();
        }

        private void SetTaskButtonsOrder(bool taskButtonsInReversedOrder)
        {
            // Touches only the active set; the other set keeps its last flag until it is switched
            // to again.
            foreach (var taskPageViewModel in _currentPages)
            {
                taskPageViewModel.TaskButtonsReversedOrder = taskButtonsInReversedOrder;
            }
        }
    }
}
