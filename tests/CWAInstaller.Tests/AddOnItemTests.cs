/*
 * Tests AddOnItem: when its change callback runs, when PropertyChanged is raised, and how its
 * access key is chosen. Each test first resets the switches in CommandLineParser.Instance, because
 * preselection reads them.
 */
using CWAInstaller.UI;
using Xunit;
using static CWAInstaller.Tests.AddOnManagerTests;

namespace CWAInstaller.Tests
{
    public class AddOnItemTests
    {
        [Fact]
        public void APreselectedAddOnRunsTheCallbackOnceWhileItsItemIsBuilt()
        {
            // This switch preselects App Protection, so building the item already counts as one
            // change of IsChecked.
            Switches("/startAppProtection");
            int calls = 0;

            var item = new AddOnItem(new AppProtection(Package(), Data()), () => calls++);

            Assert.Equal(1, calls);
            Assert.True(item.IsChecked);
        }

        [Fact]
        public void OnlyAChangeOfIsCheckedRunsTheCallbackAndNotifies()
        {
            Switches();
            int calls = 0;
            var changed = new List<string>();
            var item = new AddOnItem(new SSOn(Data()), () => calls++);
            item.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            // With no switches and no upgrade, single sign-on starts unchecked. Setting false is
            // therefore no change and must neither call back nor notify.
            item.IsChecked = false;
            Assert.Equal(0, calls);
            Assert.Empty(changed);

            item.IsChecked = true;
            Assert.Equal(1, calls);
            Assert.Equal(new[] { "IsChecked" }, changed);
        }

        [Fact]
        public void EachAddOnGetsItsAccessKeyByTitleUnlessDisabled()
        {
            Switches();
            var items = new AddOnManager(Package(), Data()).GetListOfAddOns().Select(x => new AddOnItem(x, null)).ToList();

            // The expected keys are the first letters of the three titles, in list order.
            Assert.Equal(new[] { "A", "M", "S" }, items.Select(x => x.AccessKey));

            items[1].DisableAccessKey(true);
            Assert.Null(items[1].AccessKey);
            items[1].DisableAccessKey(false);
            Assert.Equal("M", items[1].AccessKey);
        }
    }
}
