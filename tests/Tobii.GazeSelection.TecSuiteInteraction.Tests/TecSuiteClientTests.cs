namespace Tobii.GazeSelection.TecSuiteInteraction.Tests
{
    using System;
    using Tobii.GazeSelection.Common.LowLevelHooks;
    using Tobii.GazeSelection.InputMethods.Tests;
    using Xunit;

    public class TecSuiteClientTests
    {
        /// <summary>
        /// No eye control server runs here, so the licence the client presents is never accepted.
        /// The client either reports failure or, where the client library's strong-named identity is
        /// not matched, refuses before it even tries.
        /// </summary>
        [WpfFact]
        public void WithoutAServerAcceptingItsLicenceTheClientDoesNotInitialize()
        {
            var client = new TecSuiteClient(new TecSuiteHooksWrapper(null, null, null, null));

            bool initialized;
            try
            {
                initialized = client.TryInitialize();
            }
            catch (InvalidOperationException)
            {
                initialized = false;
            }

            Assert.False(initialized);
            Assert.False(client.IsInitialized);
        }
    }
}
