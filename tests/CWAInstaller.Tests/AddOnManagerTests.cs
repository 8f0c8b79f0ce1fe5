using CWAInstaller.UI;
using CWAInstaller.Utility;
using CWAInstallerHelper;
using Xunit;

namespace CWAInstaller.Tests
{
    public class AddOnManagerTests
    {
        [Fact]
        public void ListsAppProtectionTeamsPluginAndSingleSignOnInOrder()
        {
            CommandLineParser.Instance.Parse(new string[0]);
            var dataContext = new DataContextWrapper(new[] { new ComponentWrapper("AppProtection", "1.0") });
            var manager = new AddOnManager(dataContext, new InstallerInitilizationData(true, true, false));

            var titles = manager.GetListOfAddOns().Select(x => x.Title).ToArray();

            Assert.Equal(new[] { "App Protection", "Microsoft Teams plugin", "Single sign-on" }, titles);
        }
    }
}
