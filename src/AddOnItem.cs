/*
 * Wraps an add-on component as a bindable list item. Title, description and link are read straight
 * from the component, while the checked, installed and access-key state is held here and announced
 * through PropertyChanged. The constructor seeds that state from the component, and each real
 * change of the checked state also runs the owner's callback.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CWAInstaller
{
    public class AddOnItem : INotifyPropertyChanged
    {
        Action _onSelectionChange;
        bool _isChecked;
        bool _isInstalled;
        private CWAInstaller.UI.AddOnComponent _addOn;
        private string _accesskey;

        public AddOnItem(CWAInstaller.UI.AddOnComponent addon, Action onSelectionChange)
        {
            // The callback is stored before IsChecked is set, so a component that starts selected
            // flips the field from false to true and runs the callback here.
            _onSelectionChange = onSelectionChange;
            this.AddOn = addon;
            // This must follow the AddOn assignment, because the lookup reads Title from the
            // component.
            this.AccessKey = DetermineAccessKey();
            IsChecked = addon.IsSelectedForInstallation;
            IsInstalled = addon.IsInstalled();
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set 
            {
                // Assigning the same value again neither runs the callback nor raises a
                // notification.
                if(_isChecked != value)
                {
                    _isChecked = value;
                    _onSelectionChange?.Invoke();
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        public bool IsInstalled
        {
            get { return _isInstalled; }
            set
            {
                _isInstalled = value;
                OnPropertyChanged("IsInstalled");
            }
        }

        public String Title
        {
            get { return this.AddOn.Title; }
        }

        public String Description
        {
            get { return this.AddOn.Description; }
        }

        public string AppTittleImageIcon1
        {
            get
            {
                return @"..\Assets\information-circle-outline.png";
            }
        }

        public string KnowMore
        {
            get
            {
                return InstallerResources.Resources.Know_More;
            }
        }

        public string URL
        {
            get { return AddOn.URL; }
        }

        public CWAInstaller.UI.AddOnComponent AddOn
        {
            get { return _addOn; }
            set
            {
                _addOn = value; 
                OnPropertyChanged("AddOn");
            }
        }

        public string AccessKey
        {
            get { return _accesskey; }
            set
            {
                _accesskey = value; 
                OnPropertyChanged("AccessKey");
            }
        }

        private string DetermineAccessKey()
        {
            string key = null;
            // When the title has no entry, TryGetValue leaves key null and the item gets no access
            // key.
            Utility.AccessKeyHelper.AcessKeys.TryGetValue(this.Title, out key);
            return key;
        }

        public void DisableAccessKey(bool disable)
        {
            // Passing false restores the key from the shared table rather than from a saved copy.
            AccessKey = disable ? null : DetermineAccessKey();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
