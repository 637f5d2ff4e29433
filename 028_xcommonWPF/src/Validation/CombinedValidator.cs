/*
 * Runs several validators on one value and yields all their messages in validator order, skipping
 * any validator that returns null.
 */
using System.Collections.Generic;
using x.common.WPF.Interfaces;

namespace x.common.WPF.Validation
{
    public class CombinedValidator<T> : IValidator<T>
    {
        public CombinedValidator(params IValidator<T>[] validators)
        {
            // Copies the params array, so later edits to Validators leave the caller's array
            // alone.
            Validators = new List<IValidator<T>>(validators);
        }

        public List<IValidator<T>> Validators { get; private set; }

        /// <summary>
        /// Lazy: validators run only while the result is enumerated, and again on each enumeration.
        /// </summary>
        public virtual IEnumerable<string> GetValueValidationErrors(T value)
        {
            foreach (var validator in Validators)
            {
                var errors = validator.GetValueValidationErrors(value);
                if (!(errors is null))
                {
                    foreach (var error in errors)
                    {
                        yield return error;
                    }
                }
            }
        }
    }
}
