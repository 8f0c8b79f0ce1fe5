/*
 * Base type for the optional add-ons offered during installation. It holds display text, a link,
 * an optional legal agreement and a selection flag. Its virtual checks (available, third party,
 * installed, requested on the command line) default to yes, no, no, no, and selection does nothing
 * until a subclass overrides it. AddOnAgreement pairs a title with legal text, both fixed when it
 * is built.
 */
using CWAInstaller.Utility;

namespace CWAInstaller.UI
{
    public class AddOnComponent
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string URL { get; set; }
        public bool IsSelectedForInstallation { get; set; }

        public AddOnAgreement Agreement { get; set; }

        public virtual void SelectForInstallation()
        {
            return;
        }

        public virtual bool IsAvailable()
        {
            return true;
        }

        public virtual bool IsThirdParty()
        {
            return false;
        }

        public virtual bool IsInstalled()
        {
            return false;
        }

        public virtual bool IsValidCommandLineParam()
        {
            return false;
        }

        /// <summary>
        /// Returns true only when an ADDLOCAL parameter is valid and its value contains COMID.
        /// </summary>
        public bool IsAddLocalComponentSwitchPresent(string COMID)
        {
            bool result = false;

            if (CommandLineParser.Instance.IsValidParamaeter("ADDLOCAL"))
            {
                string value = string.Empty;
                CommandLineParser.Instance.GetParameterValue("ADDLOCAL", out value);
                // Only the parsed value is upper-cased, so COMID must be given in upper case to
                // match. This is a substring test, so an ID inside any longer listed name also
                // matches.
                if (value.ToUpper().Contains(COMID))
                {
                    result = true;
                }
            }

            return result;
        }
    }

    public class AddOnAgreement
    {
        public AddOnAgreement(string title, string legalText)
        {
            this.Title = title;
            this.LegalText = legalText;
        }

        public string LegalText { get; private set; }

        public string Title { get; private set; }
    }
}
