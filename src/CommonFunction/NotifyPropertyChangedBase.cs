/*
 * Gives derived classes one shared way to raise INotifyPropertyChanged notifications for a named
 * property.
 */
namespace SybeZa.CommonFunction
{
    using System;
    using System.ComponentModel;

    [Serializable]
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
