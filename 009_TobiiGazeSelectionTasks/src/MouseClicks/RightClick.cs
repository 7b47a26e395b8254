using System.Windows.Input;
using System.Threading;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.MouseClicks {
    public class RightClick : MousePointActionBase {
        public RightClick(IUserInteraction userInteraction)
            : base(userInteraction) {
        }

        protected override void MouseCommand(DiuPoint targetPoint) {
            UserInteraction.SetPosition(targetPoint);
            Thread.Sleep(100);
            UserInteraction.Click(MouseButton.Right);
        }
    }
}
