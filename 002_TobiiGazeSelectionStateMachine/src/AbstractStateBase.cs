/*
 * Holds the name, cutoff flag and outgoing transitions shared by every state. Transitions are only
 * collected here; CoreStateMachine subscribes to them while the state is current.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System.Collections.Generic;

    public abstract class AbstractStateBase : IState
    {
        private readonly List<ITransition> _transitions = new List<ITransition>();

        /// <summary>
        /// Defaults to true, so TrySetWorkflow may replace the workflow while this state is current
        /// unless a caller sets it to false.
        /// </summary>
        private bool _allowsCutoff = true;

        protected AbstractStateBase(string name)
        {
            this.Name = name;
        }

        public bool AllowsCutoff { get { return this._allowsCutoff; } set { this._allowsCutoff = value; } }

        public IEnumerable<ITransition> Transitions { get { return this._transitions; } }

        public string Name { get; private set; }

        public void AddTransition(ITransition transition)
        {
            this._transitions.Add(transition);
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
