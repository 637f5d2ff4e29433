using Prilaria.Common;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Prilaria.Style.Wpf.SkinOrganization
{
    /// <summary>
    /// Skin des Arbeitsplatzes: steht in der elwin.ini unter [&lt;Arbeitsplatz&gt;-SysOptions] als Skin=&lt;Name&gt;.
    /// </summary>
    public static class SkinOrganizer
    {
        /// <summary>
        /// Schlüssel des Akzent-Pinsels, den ChangeSkin in die Ressourcen des Fensters legt.
        /// </summary>
        public const string AkzentBrushKey = "SkinAkzentBrush";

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
        /// Setzt den Skin und legt seinen Akzent-Pinsel in die Ressourcen des Fensters.
        /// </summary>
        public static void ChangeSkin(Skin skin, Window window)
        {
            ActiveSkin = skin;
            window.Resources[AkzentBrushKey] = new SolidColorBrush(Akzentfarbe(skin));
        }

        private static Color Akzentfarbe(Skin skin)
        {
            switch (skin)
            {
                case Skin.EAZY:
                    return Color.FromRgb(0x5a, 0x8f, 0x00);
                case Skin.EASYSTYLE_FOR_SOFTSOUND:
                    return Color.FromRgb(0x80, 0x80, 0x80);
                default:
                    return Color.FromRgb(0x81, 0xc7, 0x00);
            }
        }
    }
}
