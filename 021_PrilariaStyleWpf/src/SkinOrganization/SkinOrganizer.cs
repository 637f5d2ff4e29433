using Prilaria.Common;
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace Prilaria.Style.Wpf.SkinOrganization
{
    /// <summary>
    /// Skin des Arbeitsplatzes: steht in der elwin.ini unter [&lt;Arbeitsplatz&gt;-SysOptions] als Skin=&lt;Name&gt;.
    /// </summary>
    public static class SkinOrganizer
    {
        /// <summary>
        /// Zuletzt gelesener oder gesetzter Skin; EASY, solange keiner gelesen wurde.
        /// </summary>
        public static Skin ActiveSkin { get; private set; } = Skin.EASY;

        /// <summary>
        /// Liest den Skin des Arbeitsplatzes aus ElPfad\elwin.ini. Fehlt die Datei, der Eintrag oder
        /// ist der Name unbekannt, gilt EASY.
        /// </summary>
        public static void ReadSkinValueFromIni(string elPfad, string arbeitsplatz)
        {
            string wert = ElwinIni.LeseWert(elPfad, arbeitsplatz + "-SysOptions", "Skin");
            ActiveSkin = Enum.TryParse(wert, true, out Skin skin) && Enum.IsDefined(typeof(Skin), skin) ? skin : Skin.EASY;
        }

        /// <summary>
        /// Setzt den Skin des Fensters als aktiven Skin.
        /// </summary>
        public static void ChangeSkin(Skin skin, Window window)
        {
            ActiveSkin = skin;
        }
    }
}
