/*
 * Gives list items change notification: SetProperty stores a new value and raises PropertyChanged
 * with the calling property's name. When the new value equals the old one by default equality, it
 * does nothing and returns false.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LanroTec.ViewItems
{
    /// <summary>
    /// Base of list items whose properties change while they are shown.
    /// </summary>
    public class ViewModelItemBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
