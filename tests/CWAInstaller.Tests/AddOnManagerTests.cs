/*
 * Tests AddOnManager and the three add-ons it lists, each against a fresh parse of the switches
 * and, where needed, values written under HKEY_LOCAL_MACHINE. The constructor clears the switches
 * before each test, and Dispose deletes both registry keys after it, so no test sees another's
 * setup. The assembly attribute stops tests running in parallel over that shared state. Package
 * and Data build the inputs, and Preselected reads back which of the three add-ons start selected,
 * in list order.
 */
using CWAInstaller.UI;
using CWAInstaller.Utility;
using CWAInstallerHelper;
using Microsoft.Win32;
using Xunit;

// CommandLineParser.Instance and the registry are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CWAInstaller.Tests
{
    public class AddOnManagerTests : IDisposable
    {
        public AddOnManagerTests()
        {
            Switches();
        }

        public void Dispose()
        {
            // The false argument makes deleting a key that no test created a no-op instead of an
            // exception.
            Registry.LocalMachine.DeleteSubKeyTree(Constants.MTOP_REGKEY, false);
            Registry.LocalMachine.DeleteSubKeyTree(Constants.SSON_REGKEY, false);
        }

        internal static void Switches(params string[] args)
        {
            // Parse replaces the whole set, so a call with no arguments clears every switch.
            CommandLineParser.Instance.Parse(args);
        }

        /// <summary>
        /// A package that lists App Protection 2.0, with the given version installed.
        /// </summary>
        internal static DataContextWrapper Package(string installedVersion = "")
        {
            // An empty installed version means not installed; passing "2.0" makes the installed
            // version equal to the package's.
            return new DataContextWrapper(new[] { new ComponentWrapper("AppProtection", "2.0", installedVersion) });
        }

        /// <summary>
        /// The defaults give an admin on a domain-joined machine, not upgrading, so the Teams
        /// plugin and single sign-on are both offered but no upgrade preselection applies.
        /// </summary>
        internal static InstallerInitilizationData Data(bool admin = true, bool domain = true, bool upgrade = false)
        {
            return new InstallerInitilizationData(admin, domain, upgrade);
        }

        private static void SetValue(string key, string name, string value)
        {
            // CreateSubKey also opens an existing key, so a second write to the same name
            // overwrites the value.
            using (var regKey = Registry.LocalMachine.CreateSubKey(key))
            {
                regKey.SetValue(name, value);
            }
        }

        private static bool[] Preselected(InstallerInitilizationData data)
        {
            // Index 0 is App Protection, 1 the Teams plugin and 2 single sign-on, the order the
            // listing test fixes.
            return new AddOnManager(Package(), data).GetListOfAddOns().Select(x => x.IsSelectedForInstallation).ToArray();
        }

        [Fact]
        public void ListsAppProtectionTeamsPluginAndSingleSignOnInOrder()
        {
            var manager = new AddOnManager(Package(), Data());

            var titles = manager.GetListOfAddOns().Select(x => x.Title).ToArray();

            Assert.Equal(new[] { "App Protection", "Microsoft Teams plugin", "Single sign-on" }, titles);
        }

        [Fact]
        public void AddOnsAreAvailableWhenAnyOneCanBeOffered()
        {
            // Without the App Protection component, a non-admin can be offered none of the three.
            // With the package listed, App Protection alone makes add-ons available.
            var noAppProtection = new DataContextWrapper(new ComponentWrapper[0]);

            Assert.False(new AddOnManager(noAppProtection, Data(admin: false)).IsAddOnsAvailable());
            Assert.True(new AddOnManager(Package(), Data(admin: false)).IsAddOnsAvailable());
        }

        [Fact]
        public void AppProtectionIsOfferedUnlessThePackagesVersionIsInstalled()
        {
            Assert.True(new AppProtection(Package("1.0"), Data()).IsAvailable());
            // An installed 2.0 equals the package's 2.0, so it is hidden; an installed 1.0 differs
            // and is offered.
            Assert.False(new AppProtection(Package("2.0"), Data()).IsAvailable());
        }

        [Fact]
        public void TeamsPluginIsOfferedToAdminsOnly()
        {
            Assert.True(new MTOPBootStrapperInstaller(Data(admin: true)).IsAvailable());
            Assert.False(new MTOPBootStrapperInstaller(Data(admin: false)).IsAvailable());
        }

        [Fact]
        public void SingleSignOnIsOfferedToAdminsOnDomainJoinedMachinesOnly()
        {
            Assert.True(new SSOn(Data(admin: true, domain: true)).IsAvailable());
            Assert.False(new SSOn(Data(admin: true, domain: false)).IsAvailable());
            Assert.False(new SSOn(Data(admin: false, domain: true)).IsAvailable());
        }

        [Theory]
        [InlineData("/startAppProtection", 0)]
        [InlineData("INSTALLMSTEAMSPLUGIN=1", 1)]
        [InlineData("ADDLOCAL=ReceiverInside,MTOPBootStrapperInstaller", 1)]
        [InlineData("ADDLOCAL=ReceiverInside,SSON", 2)]
        [InlineData("/includeSSON", 2)]
        public void ASwitchPreselectsItsAddOnOnly(string switchGiven, int addOn)
        {
            // Each case expects only the entry at its index to be true; for example, addOn 2 gives
            // false, false, true. The ADDLOCAL cases name the feature inside a comma-separated
            // list.
            Switches(switchGiven);

            Assert.Equal(new[] { addOn == 0, addOn == 1, addOn == 2 }, Preselected(Data()));
        }

        [Fact]
        public void IncludeSsonFalseOverridesAddLocal()
        {
            // With both switches given, includeSSON=false wins even though ADDLOCAL names SSON.
            Switches("ADDLOCAL=SSON", "includeSSON=false");

            Assert.False(Preselected(Data())[2]);
        }

        [Fact]
        public void TeamsPluginIsPreselectedOnAnUpgradeOnlyWhenItsDllIsRegistered()
        {
            // Preselection needs both an upgrade and a registered value equal to the plugin's DLL
            // name; any other name fails.
            SetValue(Constants.MTOP_REGKEY, Constants.MTOP_REGKEY_NAME, Constants.MTOP_DLL_NAME);
            Assert.True(Preselected(Data(upgrade: true))[1]);
            Assert.False(Preselected(Data(upgrade: false))[1]);

            SetValue(Constants.MTOP_REGKEY, Constants.MTOP_REGKEY_NAME, "Other.dll");
            Assert.False(Preselected(Data(upgrade: true))[1]);
        }

        [Fact]
        public void SingleSignOnIsPreselectedOnAnUpgradeWhenAnyValueIsRegistered()
        {
            // With no SSON key written yet, even an upgrade does not preselect.
            Assert.False(Preselected(Data(upgrade: true))[2]);

            SetValue(Constants.SSON_REGKEY, Constants.SSON_REGKEY_NAME, "anything");
            Assert.True(Preselected(Data(upgrade: true))[2]);
            Assert.False(Preselected(Data(upgrade: false))[2]);
        }

        [Fact]
        public void AppProtectionIsPreselectedWhenItRunsOnAnUpgrade()
        {
            Assert.True(new AppProtection(Package("1.0"), Data(upgrade: true)).IsSelectedForInstallation);
            Assert.False(new AppProtection(Package("1.0"), Data(upgrade: false)).IsSelectedForInstallation);
            Assert.False(new AppProtection(Package(), Data(upgrade: true)).IsSelectedForInstallation);
        }

        [Fact]
        public void ChoosingAnAddOnSetsOnlyItsOwnFlag()
        {
            var data = Data();
            // Dormant is set beforehand to show which choice clears it: choosing the Teams plugin
            // leaves it true, and choosing App Protection resets it to false.
            data.SetAppPDormantInstall(true);
            var addOns = new AddOnManager(Package(), data).GetListOfAddOns();

            addOns[1].SelectForInstallation();
            Assert.Equal((false, true, true, false), (data.AppPActiveInstallCheckBoxSelected, data.AppPDormantInstall, data.MsTeamsPluginInstallCheckBoxSelected, data.SsonInstallCheckBoxSelected));

            addOns[2].SelectForInstallation();
            Assert.True(data.SsonInstallCheckBoxSelected);

            addOns[0].SelectForInstallation();
            Assert.True(data.AppPActiveInstallCheckBoxSelected);
            Assert.False(data.AppPDormantInstall);
        }
    }
}
