// Stand-in for the host's view-model base types (Maps.Plugins.ViewModels).
using System;
using System.ComponentModel;

namespace Maps.Plugins.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message)
        {
        }
    }
}

namespace Maps.Plugins.ViewModels.Interfaces
{
    /// <summary>
    /// A settings page of the host; the library calls none of its members through it.
    /// </summary>
    public interface ISettings
    {
    }

    public enum ApplySettingsResult
    {
        Success
    }
}
