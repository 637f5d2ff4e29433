/*
 * An internal attribute in System.Diagnostics.CodeAnalysis that tells nullable analysis a marked
 * method never returns normally.
 */
using System;

namespace System.Diagnostics.CodeAnalysis
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    [ExcludeFromCodeCoverage]
    [System.Diagnostics.DebuggerNonUserCode]
    internal sealed class DoesNotReturnAttribute : Attribute
    {
        public DoesNotReturnAttribute() { }
    }
}
