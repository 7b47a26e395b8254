using Tobii.GazeSelection.Common.InputArgument;
using Xunit;

namespace Tobii.GazeSelection.Common.Tests
{
    public class InputArgumentsTests
    {
        private sealed class Arguments : InputArgumentsParser
        {
            public static bool Contain(params string[] args) => ArgumentsContain(args, GlobalCommandLineOptions.LanguageOptions);

            public static string Language(params string[] args) => GetArgumentValue(args, GlobalCommandLineOptions.LanguageOptions);
        }

        [Fact]
        public void AnOptionIsFoundInAnyCaseAndItsValueIsTheNextArgument()
        {
            Assert.True(Arguments.Contain("-s", "-LANG", "sv-SE"));
            Assert.False(Arguments.Contain("-s", "sv-SE"));
            Assert.Equal("sv-SE", Arguments.Language("-s", "-LANG", "sv-SE", "-l", "de-DE"));
        }

        [Theory]
        [InlineData("-s")]
        [InlineData("-s", "-l")]
        public void AnOptionMissingOrLastHasAnEmptyValue(params string[] args)
        {
            Assert.Equal(string.Empty, Arguments.Language(args));
        }
    }
}
