/*
 * View model for editing connection settings, with values kept in local fields until Apply writes
 * them to the IConnectionSettings store and ImportSettings reads them back. Each setter marks the
 * model dirty and raises property notifications for itself and for the derived CanVerifyConnection
 * and IsValid. It also raises AreVerifyConnectionChanged and AreSettingsChanged so a host can
 * refresh its verify and apply controls. Folder setters throw a ValidationException on a blank
 * value, and the IDataErrorInfo indexer reports a Maps folder that does not exist.
 */
using System.ComponentModel;
using System.IO;
using Maps.Avizo.Common.Interfaces;
using Maps.Plugins.Interfaces;
using Maps.Plugins.ViewModels;
using Maps.Plugins.ViewModels.Interfaces;

namespace Maps.Avizo.Common.ViewModels
{
    public class SettingsViewModel : ViewModelBase, IDataErrorInfo, ISettings
    {
        /// <summary>
        /// The backing store; only Apply and ImportSettings touch it.
        /// </summary>
        readonly IConnectionSettings settings;
        protected bool isDirty;
        bool isAvizoIpAddressValid = true;
        bool isMapsIpAddressValid = true;
        string avizoIpAddress;
        string avizoSharedFolder;
        string mapsIpAddress;
        string mapsSharedFolder;

        /// <summary>
        /// Does nothing when the value is unchanged. Otherwise it notifies the dependent
        /// CanVerifyConnection and IsValid and raises both events.
        /// </summary>
        bool IsAvizoIpAddressValid
        {
            get => isAvizoIpAddressValid;
            set
            {
                if (isAvizoIpAddressValid == value) return;
                isAvizoIpAddressValid = value;
                OnPropertyChanged(nameof(IsAvizoIpAddressValid));
                OnPropertyChanged(nameof(CanVerifyConnection));
                OnPropertyChanged(nameof(IsValid));
                OnAreSettingsChanged();
                OnAreVerifyConnectionChanged();
            }
        }

        bool IsMapsIpAddressValid
        {
            get => isMapsIpAddressValid;
            set
            {
                if (isMapsIpAddressValid == value) return;
                isMapsIpAddressValid = value;
                OnPropertyChanged(nameof(IsMapsIpAddressValid));
                OnPropertyChanged(nameof(CanVerifyConnection));
                OnPropertyChanged(nameof(IsValid));
                OnAreSettingsChanged();
                OnAreVerifyConnectionChanged();
            }
        }

        public SettingsViewModel(IConnectionSettings connectionSettings)
        {
            settings = connectionSettings;
        }

        public event System.EventHandler AreVerifyConnectionChanged;
        public event System.EventHandler AreSettingsChanged;

        public virtual bool CanVerifyConnection => IsAvizoIpAddressValid && IsMapsIpAddressValid;

        /// <summary>
        /// With all four fields blank the settings count as valid, meaning nothing is configured.
        /// The Maps address check uses IsNullOrEmpty, so a Maps address of only whitespace counts
        /// as filled in. Otherwise both address flags must hold, both folders must be set, and the
        /// Maps folder must exist on this machine.
        /// </summary>
        public virtual bool IsValid
        {
            get
            {
                if (string.IsNullOrWhiteSpace(MapsSharedFolder)
                    && string.IsNullOrWhiteSpace(AvizoSharedFolder)
                    && string.IsNullOrWhiteSpace(AvizoIpAddress)
                    && string.IsNullOrEmpty(MapsIpAddress)) return true;
                return CanVerifyConnection
                       && !string.IsNullOrWhiteSpace(MapsSharedFolder)
                       && !string.IsNullOrWhiteSpace(AvizoSharedFolder)
                       && Directory.Exists(MapsSharedFolder);
            }
        }


        public string AvizoIpAddress
        {
            get => avizoIpAddress;
            set
            {
                // Marks the model dirty on every assignment, even with the same value.
                IsAvizoIpAddressValid = true;
                IsDirty = true;
                avizoIpAddress = value;
                OnPropertyChanged(nameof(AvizoIpAddress));
                OnPropertyChanged(nameof(CanVerifyConnection));
                OnAreVerifyConnectionChanged();
                OnPropertyChanged(nameof(IsValid));
                OnAreSettingsChanged();
            }
        }

        public string AvizoSharedFolder
        {
            get => avizoSharedFolder;
            set
            {
                // Only a change to a blank value takes this path. The value is kept and
                // notifications are raised, dirty is cleared, and then the exception reports the
                // empty field to the binding. Assigning the same blank value again skips this
                // branch and marks the model dirty.
                if (avizoSharedFolder != value && string.IsNullOrWhiteSpace(value))
                {
                    avizoSharedFolder = value;
                    IsDirty = false;
                    OnPropertyChanged(nameof(AvizoSharedFolder));
                    OnPropertyChanged(nameof(CanVerifyConnection));
                    OnAreVerifyConnectionChanged();
                    OnPropertyChanged(nameof(IsValid));
                    OnAreSettingsChanged();
                    throw new ValidationException("Field must be filled-in.");
                }

                avizoSharedFolder = value;
                IsDirty = true;
                OnPropertyChanged(nameof(AvizoSharedFolder));
                OnPropertyChanged(nameof(CanVerifyConnection));
                OnAreVerifyConnectionChanged();
                OnPropertyChanged(nameof(IsValid));
                OnAreSettingsChanged();
            }
        }

        /// <summary>
        /// Every assignment raises AreSettingsChanged, even when the value does not change.
        /// </summary>
        public virtual bool IsDirty
        {
            get => isDirty;
            protected set
            {
                isDirty = value;
                OnAreSettingsChanged();
            }
        }

        public string MapsIpAddress
        {
            get => mapsIpAddress;
            set
            {
                IsMapsIpAddressValid = true;
                IsDirty = true;
                mapsIpAddress = value;
                OnPropertyChanged(nameof(MapsIpAddress));
                OnPropertyChanged(nameof(CanVerifyConnection));
                OnAreVerifyConnectionChanged();
                OnPropertyChanged(nameof(IsValid));
                OnAreSettingsChanged();
            }
        }

        public string MapsSharedFolder
        {
            get => mapsSharedFolder;
            set
            {
                if (mapsSharedFolder != value && string.IsNullOrWhiteSpace(value))
                {
                    mapsSharedFolder = value;
                    IsDirty = false;
                    OnPropertyChanged(nameof(MapsSharedFolder));
                    OnPropertyChanged(nameof(CanVerifyConnection));
                    OnAreVerifyConnectionChanged();
                    OnPropertyChanged(nameof(IsValid));
                    OnAreSettingsChanged();
                    throw new ValidationException("Field must be filled-in.");
                }

                mapsSharedFolder = value;
                IsDirty = true;
                // The hook runs only for a non-blank Maps folder, after the value is stored and
                // before notifications, so derived classes can update related fields first.
                SynchronizeProperties();
                OnPropertyChanged(nameof(MapsSharedFolder));
                OnPropertyChanged(nameof(CanVerifyConnection));
                OnAreVerifyConnectionChanged();
                OnPropertyChanged(nameof(IsValid));
                OnAreSettingsChanged();
            }
        }

        /// <summary>
        /// No object-level error; errors are reported per property through the indexer.
        /// </summary>
        public string Error => null;

        public string this[string name] => Validate(name);

        /// <summary>
        /// Copies the four edited values into the store, clears dirty and always reports success.
        /// </summary>
        public virtual ApplySettingsResult Apply()
        {
            settings.MapsHost = MapsIpAddress;
            settings.AvizoHost = AvizoIpAddress;
            settings.AvizoHostSharedPath = AvizoSharedFolder;
            settings.MapsHostSharedPath = MapsSharedFolder;
            IsDirty = false;
            return ApplySettingsResult.Success;
        }

        /// <summary>
        /// Writes the backing fields directly to skip the setters, so loading neither marks the
        /// model dirty nor throws on blank folders. Flags and dirty are reset afterwards.
        /// </summary>
        public virtual void ImportSettings()
        {
            mapsIpAddress = settings.MapsHost;
            avizoIpAddress = settings.AvizoHost;
            avizoSharedFolder = settings.AvizoHostSharedPath;
            mapsSharedFolder = settings.MapsHostSharedPath;
            OnPropertyChanged(nameof(MapsSharedFolder));
            OnPropertyChanged(nameof(MapsIpAddress));
            OnPropertyChanged(nameof(AvizoIpAddress));
            OnPropertyChanged(nameof(AvizoSharedFolder));
            IsMapsIpAddressValid = true;
            IsAvizoIpAddressValid = true;
            IsDirty = false;
        }

        public void RefreshSettings()
        {
        }

        /// <summary>
        /// Only the Maps shared folder is checked here, and an empty string means no error. A blank
        /// folder passes, since the setter already rejects it.
        /// </summary>
        string Validate(string propertyName)
        {
            string errorMessage = string.Empty;
            if (propertyName == nameof(MapsSharedFolder))
            {
                if (!string.IsNullOrWhiteSpace(mapsSharedFolder) && !Directory.Exists(mapsSharedFolder)) errorMessage = "Folder path is not accessible.";
            }

            return errorMessage;
        }

        protected virtual void OnAreVerifyConnectionChanged()
        {
            AreVerifyConnectionChanged?.Invoke(this, System.EventArgs.Empty);
        }

        protected virtual void OnAreSettingsChanged()
        {
            AreSettingsChanged?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Empty hook that derived classes can override.
        /// </summary>
        protected virtual void SynchronizeProperties() { }
    }
}
