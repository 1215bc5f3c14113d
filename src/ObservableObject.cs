using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;

namespace DrateZa
{
    /// <summary>
    /// Helper for the MVVM pattern Model part.
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// The field target keeps the event's backing delegate out of serialization, so subscribers
        /// are not serialized with the object.
        /// </summary>
        [field: NonSerializedAttribute()]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="e">The event data to report in the event.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The handler is copied to a local first so an unsubscribe on another thread between
            // the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the PropertyChanged event by using the property name;
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyExpression"></param>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            // The name is taken from a lambda such as () => Name, so renaming the property keeps
            // the notification in step.
            String propertyName = PropertySupport.ExtractPropertyName(propertyExpression);
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Raises the PropertyChanged event by using the property name;
        /// </summary>
        /// <param name="propertyName"></param>
        protected void RaisePropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// This runs only in DEBUG builds, where calls to it are compiled in. It looks the name up
        /// but does not act on a missing property.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(String propertyName)
        {
            _ = TypeDescriptor.GetProperties(this)[propertyName];
        }
    }
}
