/*
 * Disposable handle that ends a composite undo action on its UndoManager; _active makes any second
 * Dispose a no-op, so EndCompositeAction runs at most once per token.
 */
using System;

namespace x.common.WPF.Undo
{
    public class CompositeActionToken : IDisposable
    {
        private readonly UndoManager _manager;
        private bool _active = false;

        internal CompositeActionToken(UndoManager manager)
        {
            _manager = manager;
            _active = true;
        }

        public void Dispose()
        {
            if (_active)
            {
                _active = false;
                _manager.EndCompositeAction();
            }
        }
    }
}
