namespace Tobii.GazeSelection.TecSuiteInteraction.Tests
{
    using Tobii.GazeSelection.Common.LowLevelHooks;
    using Tobii.GazeSelection.InputMethods.Tests;
    using Xunit;

    public class TecSuiteClientTests
    {
        /// <summary>
        /// No eye control server runs here, so the licence the client presents is never accepted.
        /// </summary>
        [WpfFact]
        public void WithoutAServerAcceptingItsLicenceTheClientDoesNotInitialize()
        {
            var client = new TecSuiteClient(new TecSuiteHooksWrapper(null, null, null, null));

            Assert.False(client.TryInitialize());
            Assert.False(client.IsInitialized);
        }
    }
}
