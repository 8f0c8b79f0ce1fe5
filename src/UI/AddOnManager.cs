/*
 * Builds the fixed set of three add-ons from shared installer data, reports whether any of them
 * can be offered, and hands out that list.
 */
using CWAInstallerHelper;

namespace CWAInstaller.UI
{
    class AddOnManager
    {
        private List<AddOnComponent> addOnList = new List<AddOnComponent>();

        public AddOnManager(DataContextWrapper dataContext, InstallerInitilizationData initializationData)
        {
            addOnList = new List<AddOnComponent>() {
                new AppProtection(dataContext, initializationData),
                new MTOPBootStrapperInstaller(initializationData),
                new SSOn(initializationData),
            };
        }

        public bool IsAddOnsAvailable()
        {
            return addOnList.Any(x => x.IsAvailable());
        }

        public List<AddOnComponent> GetListOfAddOns()
        {
            // Returns the manager's own list rather than a copy, so callers' changes affect it.
            return addOnList;
        }
    }
}
