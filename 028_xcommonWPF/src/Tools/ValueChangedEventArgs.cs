/*
 * An immutable pair of a previous and a current value of type T, set once in the constructor.
 */
namespace x.common.WPF.Tools
{
    public class ValueChangedEventArgs<T>
    {
        public ValueChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue
        {
            get;
            private set;
        }

        public T NewValue
        {
            get;
            private set;
        }
    }
}
