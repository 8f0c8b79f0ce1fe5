/*
 * Checks three things: parsed switches are found by name in any case, a switch without '=' has an
 * empty value, and each new Parse drops everything parsed before it.
 */
using CWAInstaller.Utility;
using Xunit;

namespace CWAInstaller.Tests
{
    public class CommandLineParserTests
    {
        [Fact]
        public void SwitchesAreReadByNameInAnyCase()
        {
            var parser = CommandLineParser.Instance;
            // The leading / and - are stripped before the names are stored.
            parser.Parse(new[] { "/ADDLOCAL=ReceiverInside,SSON", "-includeSSON" });

            Assert.True(parser.GetParameterValue("addlocal", out string value));
            Assert.Equal("ReceiverInside,SSON", value);
            Assert.True(parser.GetParameterValue("INCLUDESSON", out value));
            Assert.Equal(string.Empty, value);
            Assert.False(parser.IsValidParamaeter("startappprotection"));

            parser.Parse(new string[0]);
            Assert.False(parser.IsValidParamaeter("ADDLOCAL"));
        }
    }
}
