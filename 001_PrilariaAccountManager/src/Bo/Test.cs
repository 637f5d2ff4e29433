/*
 * Exposes a static IstTest flag that is hard-wired to false.
 */
namespace Prilaria.AccountManager.Bo
{
    class Test
    {
        public static bool IstTest { get { return false; } }

    }
}
