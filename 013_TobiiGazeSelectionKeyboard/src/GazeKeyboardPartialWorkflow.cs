/*
 * A state-machine fragment that shows the gaze keyboard. Its start state calls StartTyping on the
 * injected IGazeType and then fires the success trigger, which follows the transition added by
 * ChainContinuationOnSuccess. The constructor overload decides the variant: the default plain
 * start, auto-positioning, or a fixed initial dock side. No failure trigger exists, so a failure
 * continuation is never wired.
 */
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Keyboard
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "ShowGazeKeyboardPartial")]
    public class GazeKeyboardPartialWorkflow : DisposableBase, IPartialWorkflow
    {
        private readonly ManualTrigger<object> _successTrigger;

        private IGazeType _gazeType;

        /// <summary>
        /// The container uses this constructor, which starts typing without auto-positioning.
        /// </summary>
        [ImportingConstructor]
        public GazeKeyboardPartialWorkflow(IGazeType gazeType)
            : this(gazeType, false)
        {
        }

        public GazeKeyboardPartialWorkflow(IGazeType gazeType, bool autoPositionKeyboard)
        {
            _gazeType = gazeType;
            _successTrigger = new ManualTrigger<object>();

            // The success trigger fires right after StartTyping returns. StartTyping may only
            // queue itself on the dispatcher, so the keyboard can still be hidden when the next
            // state runs.
            StartState = new DelegateState<object>("GazeKeyboardPartialWorkflow.StartState", obj =>
                                                                                              {
                                                                                                  _gazeType.StartTyping(autoPositionKeyboard);
                                                                                                  _successTrigger.Trigger(null);
                                                                                              });
        }

        /// <summary>
        /// This overload sets DockSide before StartTyping. With auto-positioning off, StartTyping
        /// keeps this side unless it is None, in which case it falls back to Bottom.
        /// </summary>
        public GazeKeyboardPartialWorkflow(IGazeType gazeType, KeyboardDockSide initialDockSide)
        {
            _gazeType = gazeType;
            _successTrigger = new ManualTrigger<object>();

            StartState = new DelegateState<object>("GazeKeyboardPartialWorkflow.StartState",
                obj =>
                {
                    _gazeType.DockSide = initialDockSide;
                    _gazeType.StartTyping(false);
                    _successTrigger.Trigger(null);
                });
        }

        public StateBase<object> StartState { get; set; }

        public void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            // NOTE!!!
            // partial state machines should ONLY have one endstate for success!
            var successTransition = new Transition<object>(_successTrigger, nextState);
            StartState.AddTransition(successTransition);
        }

        /// <summary>
        /// Any failure state passed here is ignored, because this fragment never signals failure.
        /// </summary>
        public void ChainContinuationOnFailure(StateBase<object> failureState)
        {
            // Method intentionally left empty. 
        }

        /// <summary>
        /// Disposes the IGazeType it was given and clears the field. Entering the start state after
        /// disposal would dereference null.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _gazeType.Dispose();
                _gazeType = null;
            }
        }
    }
}
