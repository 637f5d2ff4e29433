using System;

namespace x.common.Net.Tools
{
    /// <summary>
    /// Ein Flag, das für die Dauer eines using-Blocks gesetzt ist (<c>using (flag.Set()) { … }</c>).
    /// Verschachtelte Set-Aufrufe zählen mit; erst das letzte Dispose setzt es zurück.
    /// </summary>
    public class TemporaryFlag
    {
        private int _count;

        public TemporaryFlag(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool IsSet => _count > 0;

        public IDisposable Set()
        {
            _count++;
            return new Resetter(this);
        }

        public static implicit operator bool(TemporaryFlag flag) => flag.IsSet;

        public override string ToString() => Name + "=" + IsSet;

        private sealed class Resetter : IDisposable
        {
            private TemporaryFlag _flag;

            public Resetter(TemporaryFlag flag) { _flag = flag; }

            public void Dispose()
            {
                // Ein zweites Dispose desselben Set-Aufrufs zählt nicht noch einmal herunter.
                if (_flag != null)
                {
                    _flag._count--;
                    _flag = null;
                }
            }
        }
    }
}
