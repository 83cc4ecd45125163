/*
 * Keeps property values in a name-keyed dictionary so derived view models need no backing fields;
 * Set stores a value and raises PropertyChanged for that name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FTM.Shared.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Yields default(T) when the name was never set or its stored value is not a T.
        /// </summary>
        protected T Get<T>(string name) => _values.TryGetValue(name, out var value) && value is T t ? t : default(T);

        protected void Set<T>(T value, string name)
        {
            // An equal value returns early and raises no event; a first Set of a name always
            // stores and notifies, even for null.
            if (_values.TryGetValue(name, out var old) && Equals(old, value))
            {
                return;
            }
            _values[name] = value;
            RaisePropertyChanged(name);
        }
    }
}
