/*
 * Base for view models: the IsBusy and Title setters notify bindings through SetProperty.
 * SetProperty skips equal values and otherwise hands over to SetPropertyNoEqualityCheck, which
 * stores the value and raises PropertyChanged. CallerMemberName supplies the property name, so
 * setters pass none.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace LanroTec.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        bool isBusy = false;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        /// <summary>
        /// The navigation of the page that shows this view model.
        /// </summary>
        public INavigation Navigation { get; set; }

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            // Uses default equality: for a reference type that does not override Equals, another
            // instance with the same contents still counts as a change.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            return SetPropertyNoEqualityCheck(ref backingStore, value, propertyName);
        }

        /// <summary>
        /// Stores the value and raises the change even when the value is the same.
        /// </summary>
        protected bool SetPropertyNoEqualityCheck<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Can also be called directly to notify computed properties that have no backing field.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
