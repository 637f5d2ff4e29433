/*
 * Gathers immediate-validation messages from the wrapped validators that implement
 * IExtendedValidator<T>, in their order, skipping plain validators and null results. Messages are
 * produced lazily, while the caller enumerates.
 */
using System.Collections.Generic;
using System.Linq;
using x.common.WPF.Interfaces;

namespace x.common.WPF.Validation
{
    public class CombinedExtendedValidator<T> : CombinedValidator<T>, IExtendedValidator<T>
    {
        public CombinedExtendedValidator(params IValidator<T>[] validators)
            : base(validators)
        {
        }

        public virtual IEnumerable<string> GetImmediateValidationErrors(T value)
        {
            foreach (IExtendedValidator<T> validator in Validators.OfType<IExtendedValidator<T>>())
            {
                IEnumerable<string> errors = validator.GetImmediateValidationErrors(value);
                if (errors != null)
                {
                    foreach (string error in errors)
                    {
                        yield return error;
                    }
                }
            }
        }
    }
}
