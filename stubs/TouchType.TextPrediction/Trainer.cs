// Stands in for TouchType.TextPrediction.Trainer of the SwiftKey SDK.
using System.Linq;

namespace TouchType.TextPrediction
{
    /// <summary>
    /// Teaches typed text to the loaded dynamic models and writes them to their files.
    /// </summary>
    public sealed class Trainer
    {
        private readonly Session _session;

        internal Trainer(Session session)
        {
            _session = session;
        }

        internal bool LearnsParameters { get; private set; }

        public void AddSequence(Sequence sequence, ModelSelector selector)
        {
            foreach (var model in _session.EnabledModels.Where(m => m.Description.IsDynamic && selector(m.Tags)))
            {
                model.Learn(sequence.Terms);
            }
        }

        public void Write()
        {
            foreach (var model in _session.Models.Where(m => m.Description.IsDynamic))
            {
                model.Write();
            }
        }

        public void SetParameterLearning(bool learnParameter)
        {
            LearnsParameters = learnParameter;
        }

        public void ResetLearnedParameters()
        {
            _session.Parameters.Reset();
        }
    }
}
