/*
 * Declares the card operations the dialog relies on: listing all cards and HBA data, saving HBA
 * data, and methods that act on one card addressed by a handle string, some also taking a KarteTyp
 * or PinArtTyp and several returning a PinAenderung.
 */
using Prilaria.Konfigurationsdialog.Exceptions;
using Prilaria.Konfigurationsdialog.Model;
using Prilaria.TiAdapter;
using System.Collections.Generic;

namespace Prilaria.Konfigurationsdialog.Data
{
    public interface IKartenManager
    {
        PinAenderung AendernKartePin(string karteHandle, KarteTyp typ);
        PinAenderung AendernKartePinHba(string karteHandle, PinArtTyp pinArt);
        void AktivierenPinEgk(string karteHandle);
        PinAenderung EntsperrenKarte(string karteHandle, PinArtTyp pinArt, bool pinImAnschlussAendern);
        PinAenderung ErhoeheSicherheitszustand(string karteHandle, KarteTyp kartetyp);
        List<HbaDaten> GibAlleHbaDaten();
        List<KarteModel> GibAlleKarten();
        PinStatus GibPinStatus(string kartenHandle, KarteTyp typ, PinArtTyp pinArt);
        void SpeichernHbaDaten(List<HbaDaten> alleHbaDaten);
    }
}
