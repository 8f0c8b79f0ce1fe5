/*
 * Read-only carrier for a dialog's message text, button set, state and installation type. All
 * values are fixed in the constructor and exposed through getters only.
 */
namespace CWAInstaller.ViewModel
{
    public class DialogDetails
    {
        private InstallationType installationType;
        private string description;
        private Buttons button;
        private DialogState state;
        /// <summary>
        /// installationType defaults to Install when omitted. No argument is checked, so a null
        /// description is stored as given.
        /// </summary>
        public DialogDetails(string description, Buttons button, DialogState state, InstallationType installationType = InstallationType.Install)
        {
            this.description = description;
            this.button = button;
            this.state = state;
            this.installationType = installationType;
        }
        public string Description
        {
            get { return this.description; }
        }
        public Buttons MessageButton
        {
            get { return this.button; }
        }
        public DialogState State
        {
            get { return this.state; }
        }
        public InstallationType InstallationType
        {
            get { return this.installationType; }
        }
    }
}
