/*
 * Groups the card, terminal and connector data of one resource query in one object; each part is
 * null until set.
 */
using System.Runtime.InteropServices;

namespace Prilaria.TI.Konnektor
{
    [ComVisible(true)]
    [Guid("87605C4F-39CE-4BA3-B382-76FE9CF4415A")]
    [ClassInterface(ClassInterfaceType.None)]
    public class RessourcenInfo : IRessourcenInfo
    {

        public KartenInfo Karte
        {
            get;
            set;
        }


        public KartenTerminal Terminal
        {
            get;
            set;
        }

        public KonnektorInfo KonnektorInfo
        {
            get;
            set;
        }
    }
}
