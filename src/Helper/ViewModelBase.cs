/*
 * Base class for view models that raise PropertyChanged. Derived setters call the helper with
 * their own name, filled in by CallerMemberName.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DeepL.ViewModels.Helper
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Sets the field and raises PropertyChanged; returns false when the value was already set.
        /// </summary>
        protected bool SetAndRaisePropertyChanged<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            // Uses the type's default equality, so assigning an equal value changes nothing and
            // raises no event.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            // Raised after the assignment, so handlers read the new value.
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
