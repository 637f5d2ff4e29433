/*
 * Getter and setter pair that UndoStep uses to capture a value and restore it.
 */
using System;

namespace x.common.WPF.Undo
{
    internal class UndoTrackedProperty
    {
        public Action<object> Setter { get; set; }
        public Func<object> Getter { get; set; }
    }
}
