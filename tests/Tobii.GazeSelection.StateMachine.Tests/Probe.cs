using Xunit;
public class Probe { [Fact] public void Runs() { Assert.True(new Tobii.GazeSelection.StateMachine.WorkflowBuilder() != null); } }
