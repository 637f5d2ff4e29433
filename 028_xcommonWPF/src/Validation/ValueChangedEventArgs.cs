/*
 * Carries the old and new value of a change; both are set only by the constructor.
 */
namespace x.common.WPF.Validation
{
    public class ValueChangedEventArgs<T>
    {
        public T OldValue { get; private set; }
        public T NewValue { get; private set; }

        public ValueChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
