using System.Threading;

namespace Prilaria.Dokumentverwaltung.DataClasses
{
    /// <summary>Hands out ids that pair a busy toast with the toast that ends it.</summary>
    public static class IdGenerator
    {
        private static int _letzteId;

        public static int GibId()
        {
            return Interlocked.Increment(ref _letzteId);
        }
    }
}
