using System;

namespace x.common.Net.WeakReferences
{
    /// <summary>
    /// Weak Reference that can be compared based on the value that it is holding, not on the reference ifself
    /// </summary>
    public class EquatableWeakReference
    {
        /// <summary>
        /// The hash is captured once, so the dictionary bucket stays stable after the target has
        /// been collected.
        /// </summary>
        int _targetHashCode;
        WeakReference _weakReferenceToTarget;

        /// <summary>
        /// The target must not be null, because the setter calls GetHashCode on it.
        /// </summary>
        public EquatableWeakReference(object target)
        {
            Target = target; // with this we will get the hashcode and put it in an alive weak reference
        }

        public object Target
        {
            get { return _weakReferenceToTarget.Target; }
            // Assigning a new target replaces both the stored hash and the weak reference. An
            // instance already used as a dictionary key must not be reassigned.
            set
            {
                _targetHashCode = value.GetHashCode();
                _weakReferenceToTarget = new WeakReference(value);
            }
        }

        public bool IsAlive
        {
            get { return _weakReferenceToTarget.IsAlive; }
        }

        public override int GetHashCode()
        {
            return _targetHashCode;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // This cheap hash check rejects most mismatches before the target is resolved.
            if (_targetHashCode != obj.GetHashCode())
                return false;

            // A collected target never compares equal to anything, not even to the same wrapper.
            // Dead entries therefore cannot be found by lookup.
            if (IsAlive)
            {
                object targetOfThis = Target; //we cannnot be sure that after the check Target isn't null, securing with a temp var
                if (targetOfThis != null)
                {
                    //if the object is alive create a new variable with the same value as this
                    if (obj is EquatableWeakReference)
                    {
                        object targetOfPassed = ((EquatableWeakReference)obj).Target; //we cannnot be sure that after the check Target isn't null, securing with a temp var
                        if (targetOfPassed != null)
                            return targetOfThis.Equals(targetOfPassed);
                        else
                            return false;
                    }
                    else //check with target object with the hashcode
                        return obj.Equals(targetOfThis);
                }
            }
            return false; //it is not alive and values were not checked - objects are not really the same
        }
    }
}
