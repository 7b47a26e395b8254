/*
 * Holds one page of taskbar buttons, sizes them to the available height and replaces a button with
 * one of its additional tasks when that task is activated. The full constructor wires each button
 * and each of its additional tasks to two handlers: one hides the other buttons' additional-task
 * menus, the other swaps the activated task into place and raises TasksUpdated. Views bind to
 * TaskButtonsInUse, a fresh filtered list built on every read, so raising a notification for it is
 * how order, enabling and replacement reach the UI. The button collection is created in the
 * constructor and again before data contract deserialization.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Keyboard;
using ZalreRia.SharedComponents.Extensions;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    [DataContract( Namespace = "", Name = "Page" )]
    public class TaskPageViewModel : ViewModelBase
    {
        private readonly IDisplayAreaProvider _displayAreaProvider;
        /// <summary>
        /// Kept in original order; TaskButtons may present it reversed, but layout and replacement
        /// work on this collection directly.
        /// </summary>
        private Collection<TaskButtonViewModel> _taskButtons;

        private bool _taskButtonsReversedOrder = false;

        public TaskPageViewModel(IDisplayAreaProvider displayAreaProvider )
        {
            _displayAreaProvider = displayAreaProvider;

            // Must run before any button is added, because the other constructor adds to
            // _taskButtons right after this one returns.
            InitializingProperties();
        }

        public TaskPageViewModel( IDisplayAreaProvider displayAreaProvider, IEnumerable<TaskButtonViewModel> taskButtons, string pageSetName, bool considerKeyboard ) : this(displayAreaProvider)
        {
            PageSetName = pageSetName;
            ConsiderKeyboard = considerKeyboard;

            foreach( var taskButton in taskButtons )
            {

                // Both top-level buttons and their additional tasks are subscribed, so a task
                // swapped in later already routes its events to this page.
                taskButton.AdditionalTasksShown += TasksButtonOnAdditionalTasksShown;
                taskButton.AdditionalTaskActivated+=TaskButtonOnAdditionalTaskActivated;

                foreach ( var additionalTask in taskButton.AdditionalTasks )
                {
                    additionalTask.AdditionalTasksShown += TasksButtonOnAdditionalTasksShown;
                    additionalTask.AdditionalTaskActivated+=TaskButtonOnAdditionalTaskActivated;
                }

                _taskButtons.Add( taskButton );
            }

            // Passing 0 makes GetAvailableScreenHeight fall back to the display area height.
            UpdateButtonLayout( 0 );
        }

        public event EventHandler<EventArgs> TasksUpdated;

        #region Properties
        [DataMember( Name = "PageSetName" )]
        public string PageSetName { get; set; }

        [DataMember( Name="Tasks" )]
        public Collection<TaskButtonViewModel> TaskButtons
        {
            get
            {
                if( !TaskButtonsReversedOrder )
                { 
                    return _taskButtons;
                }
               
                // Reversed order yields a new copy, so adding to the returned collection then
                // leaves the stored buttons unchanged.
                return new Collection< TaskButtonViewModel >( _taskButtons.Reverse().ToArray() );
            }
        }

        public IEnumerable<TaskButtonViewModel> TaskButtonsInUse
        {
            get
            {
                //Sending new instance of list to keep the dynamic ordering in the XAML.
                var newTaskButtons = new List<TaskButtonViewModel>();

                // Reads through TaskButtons so the reversed setting applies; disabled buttons are
                // left out.
                foreach(var taskButton in TaskButtons)
                {
                    if (taskButton.IsTaskEnabled)
                    {
                        newTaskButtons.Add(taskButton);
                    }
                }

                return newTaskButtons;
            }
        }

        public bool TaskButtonsReversedOrder
        {
            get
            {
                return _taskButtonsReversedOrder;
            }
            set
            {
                _taskButtonsReversedOrder = value;
                // Only TaskButtonsInUse is notified, since that is the property that rebuilds the
                // list in the new order.
                NotifyPropertyChanged( () => TaskButtonsInUse );

            }
        }
        [DataMember( Name = "ConsiderKeyboard" )]
        public bool ConsiderKeyboard { get; set; }

        #endregion
        public void RefreshTaskButtons()
        {
            // Off the UI thread the method queues itself on the dispatcher and returns, so when an
            // application exists the notification is raised on the UI thread.
            if( Application.Current != null && !Application.Current.Dispatcher.CheckAccess() )
            {
                Application.Current.Dispatcher.BeginInvoke( (System.Action) RefreshTaskButtons );
                return;
            }

            NotifyPropertyChanged( () => TaskButtonsInUse );
        }

        public void UpdateButtonLayout( double taskbarHeight )
        {
            double screenHeight = GetAvailableScreenHeight(taskbarHeight);

            // With this setting on, expandable buttons get a larger share of the height; otherwise
            // every button gets the same height.
            if (SettingsStore.Instance.GetValueOrDefault(GazeSelectionSettings.MaximizeExpandableTasks))
            {
                //Extendable
                var numNormalTasks = 0; //all buttons that are not expandable
                var numExtendableTasks = 0;
                foreach( var taskButton in _taskButtons )
                {
                    if( taskButton.IsTaskEnabled )
                    {
                        if( taskButton.Expandable )
                        {
                            numExtendableTasks++;
                        }
                        else
                        {
                            numNormalTasks++;
                        }
                    }
                }

                // Each enabled expandable button counts as three normal ones; for example 900 of
                // height with 2 normal and 1 expandable gives 900 / 5 = 180 for normal and 540 for
                // expandable. Math.Max keeps the divisor at least 1 when nothing is enabled.
                var maximumNormalButtonHeight = screenHeight / Math.Max( numNormalTasks + numExtendableTasks * 3.0, 1 );

                var maximumExpandableButtonHeight = maximumNormalButtonHeight * 3.0;
                // Example: 600 of height with 4 normal and 2 expandable gives 60, so normal
                // becomes 100 and expandable gets (600 - 400) / 2 = 100.
                if( maximumNormalButtonHeight < 100 )
                {
                    //if size gets too small, make normal buttons 100 and expandable part of rest
                    maximumNormalButtonHeight = 100.0;
                    maximumExpandableButtonHeight = (screenHeight - numNormalTasks * maximumNormalButtonHeight) / numExtendableTasks;

                    // This floor also covers a negative remainder, which occurs when the normal
                    // buttons alone take more than the available height.
                    if( maximumExpandableButtonHeight < 100 )
                    {
                        maximumExpandableButtonHeight = 100;
                    }
                }


                // Disabled buttons also receive a height here even though they were not counted
                // above.
                foreach( var taskButton in _taskButtons )
                {
                    taskButton.ReservedHeight = taskButton.Expandable ? maximumExpandableButtonHeight : maximumNormalButtonHeight;
                }
            }
            else
            {
                //Not extendable
                var numTasks = _taskButtons.Count( taskButton => taskButton.IsTaskEnabled );
                // Example: 800 of height with 5 enabled buttons gives 160 each; with 12 buttons it
                // gives about 67, which is raised to 100.
                var height = screenHeight / Math.Max( numTasks, 1 );
                if( height < 100.0 )
                {
                    height = 100.0;
                }

                foreach( var taskButton in _taskButtons )
                {
                    taskButton.ReservedHeight = height;
                }
            }
        }

        public double GetAvailableScreenHeight( double taskbarHeight )
        {
            // A taskbar height within 0.001 of zero counts as not given and is replaced by the
            // display area height.
            var screenHeight = System.Math.Abs(taskbarHeight) < 0.001 ? this.GetScreenHeight() : taskbarHeight;

            double keyboardHeight = 0;

            if( ConsiderKeyboard )
            {
                // The keyboard height plus its calculated top margin is subtracted from the height
                // the buttons may use.
                keyboardHeight = GetKeyboardHeight();
            }

            return screenHeight - keyboardHeight;
        }

        private static double GetKeyboardHeight()
        {
            return KeyboardSizeCalculator.KeyboardHeight + KeyboardSizeCalculator.CalculatedTopMargin;
        }

        /// <summary>
        /// Moves the first task whose id starts with "Sticky" and then the first starting with
        /// "Safe" (ignoring case) to the end, keeping the rest in original order in front; for
        /// example [A, Safe1, B, Sticky1] becomes [A, B, Sticky1, Safe1]. The break right after
        /// each Remove is what allows removing from the list being enumerated. The input list is
        /// modified.
        /// </summary>
        private static IEnumerable<TaskButtonViewModel> OrderAdditionalTasks( List< TaskButtonViewModel > unorderedAdditionalTasks )
        {
            var orderedAdditionalTasks = new List<TaskButtonViewModel>();

            foreach( TaskButtonViewModel additionalTask in unorderedAdditionalTasks )
            {
                if( additionalTask.Id.StartsWith( "Sticky", StringComparison.OrdinalIgnoreCase ) )
                {
                    orderedAdditionalTasks.Add( additionalTask );
                    unorderedAdditionalTasks.Remove( additionalTask );
                    break;
                }
            }

            foreach( TaskButtonViewModel additionalTask in unorderedAdditionalTasks )
            {
                if( additionalTask.Id.StartsWith( "Safe", StringComparison.OrdinalIgnoreCase ) )
                {
                    orderedAdditionalTasks.Add( additionalTask );
                    unorderedAdditionalTasks.Remove( additionalTask );
                    break;
                }
            }

            orderedAdditionalTasks.InsertRange( 0, unorderedAdditionalTasks );

            return orderedAdditionalTasks;
        }

        private double GetScreenHeight()
        {
            return _displayAreaProvider.DiuHeight;
        }

        /// <summary>
        /// The Tasks member has no setter, so the serializer fills the collection returned by the
        /// getter, and that collection must exist before members are read.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing( StreamingContext context )
        {
            InitializingProperties();
        }

        private void InitializingProperties()
        {
            _taskButtons = new Collection< TaskButtonViewModel >();
        }

        /// <summary>
        /// When a button shows its additional tasks, every other button's menu is hidden; only the
        /// button whose id matches the event's task id is left as it is.
        /// </summary>
        private void TasksButtonOnAdditionalTasksShown(object sender, AdditionalTasksShownEventArgs eventArgs)
        {
            foreach (TaskButtonViewModel taskButton in TaskButtons)
            {
                if (taskButton.Id == eventArgs.TaskId)          
                {
                    continue;
                }

                taskButton.IsAdditionalTasksMenuVisible = false;                
            }
        }

        private void TaskButtonOnAdditionalTaskActivated(object sender, AdditionalTaskActivatedEventArgs eventArgs)
        {
            // Only top-level buttons are searched for the previous id, and the new task must be
            // one of that button's additional tasks; if either lookup fails, nothing changes.
            TaskButtonViewModel previousTaskButton = _taskButtons.FirstOrDefault( t => t.Id.Equals( eventArgs.PreviousTaskId ) );
            if (previousTaskButton == null)
            {
                return;
            }
            var newTaskButton = previousTaskButton.AdditionalTasks.FirstOrDefault( t => t.Id.Equals( eventArgs.NewTaskId ) );
            if (newTaskButton == null)
            {
                return;
            }

            var index = _taskButtons.IndexOf( previousTaskButton );

            // The replaced button and its remaining additional tasks become the new button's
            // additional tasks; for example button A with [B, C], where C is activated, puts C at
            // A's index with additional tasks ordered from [A, B].
            var oldTaskIds = new List<TaskButtonViewModel>();
            oldTaskIds.Add( _taskButtons[ index ] );
            oldTaskIds.AddRange( _taskButtons[ index ].AdditionalTasks.Where( t => !t.Id.Equals( newTaskButton.Id ) ) );

            // The old button is now itself an additional task, so its former siblings are removed
            // from it.
            _taskButtons[ index ].AdditionalTasks = new List< TaskButtonViewModel >();

            // The new button takes over the dock side and reserved height so it fills the old slot
            // without a new layout pass.
            newTaskButton.DockSide = _taskButtons[ index ].DockSide;            
            newTaskButton.ReservedHeight = _taskButtons[ index ].ReservedHeight;
            newTaskButton.AdditionalTasks = OrderAdditionalTasks( oldTaskIds );
            _taskButtons[ index ] = newTaskButton;

            NotifyPropertyChanged( () => TaskButtonsInUse );

            // Raised after the view has been notified, so listeners see the page with the swap
            // already applied.
            TasksUpdated.Raise(this, new EventArgs());
        }
    }
}
