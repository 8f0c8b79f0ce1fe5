using CWAInstaller;
using CWAInstaller.UI;
using CWAInstallerHelper;

namespace AddOnList
{
    /// <summary>
    /// Does the add-on screen's part: lists the add-ons for the installer switches given on this
    /// program's command line, which CommandLineParser.Instance reads, then chooses the checked ones.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            // An admin on a domain-joined machine running an upgrade, so that every add-on can be
            // offered and the upgrade checks read the registry.
            var data = new InstallerInitilizationData(true, true, true);
            var package = new DataContextWrapper(new[] { new ComponentWrapper("AppProtection", "24.3.0") });
            var manager = new AddOnManager(package, data);

            var items = manager.GetListOfAddOns()
                .Select(addOn => new AddOnItem(addOn, () => Console.WriteLine($"(selection changed: {addOn.Title})")))
                .ToList();
            foreach (var item in items)
            {
                Console.WriteLine($"{item.Title}: available={item.AddOn.IsAvailable()}, checked={item.IsChecked}, installed={item.IsInstalled}, " +
                    $"access key={item.AccessKey}, third-party={item.AddOn.IsThirdParty()}, agreement={item.AddOn.Agreement?.Title ?? "none"}");
            }

            foreach (var item in items.Where(x => x.IsChecked))
                item.AddOn.SelectForInstallation();
            Console.WriteLine($"AppP active={data.AppPActiveInstallCheckBoxSelected}, AppP dormant={data.AppPDormantInstall}, " +
                $"Teams plugin={data.MsTeamsPluginInstallCheckBoxSelected}, SSON={data.SsonInstallCheckBoxSelected}");
        }
    }
}
