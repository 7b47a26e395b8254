using System;
using System.Reflection;
using Tobii.QuavaRia.Server.Interaction;
using Xunit;

namespace Tobii.QuavaRia.Server.Tests
{
    public class AuthorizationCodeTests
    {
        /// <summary>
        /// The check EyeControlService.Register makes of a client's authorization code.
        /// </summary>
        private static bool Verify(string authorizationCode)
        {
            MethodInfo verify = typeof(EyeControlService).GetMethod("VerifyAuthorizationCode", BindingFlags.NonPublic | BindingFlags.Static);
            return (bool)verify.Invoke(null, new object[] { authorizationCode });
        }

        [Fact]
        public void CodeNotSignedWithTheServersKey_IsRefused()
        {
            Assert.False(Verify("MyClient:" + Convert.ToBase64String(new byte[128])));
        }

        [Theory]
        [InlineData("MyClient")]
        [InlineData("MyClient:part:part")]
        [InlineData("MyClient:not base64!")]
        public void MalformedCode_IsRefused(string authorizationCode)
        {
            Assert.False(Verify(authorizationCode));
        }
    }
}
