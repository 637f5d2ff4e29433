namespace Prilaria.TiAdapter
{

  public enum KarteTyp
  {
    /// <summary>
    /// Unbekannt comes first, so it is the default value of an uninitialised field.
    /// </summary>
    Unbekannt, Egk, Kvk, Hba, Smcb, Terminal,
    /// <summary>
    /// SMC-B-Variante, die wie eine SMC-B zu den SMC-Bs gezählt wird.
    /// </summary>
    SmcbEsa
  }
  /// <summary>
  /// KIM-Version.
  /// KIM 1.0 hat TLS
  /// KIM 1.5 hat Sicherheit auf Inhaltsebene (Nachrichtenebene); 
  /// d.h. zusätzl. müssen verschlüsselte Inhalte entschlüsselt (mit ERP-Zertifikat) und signierte Inhalte geprüft werden
  /// </summary>
  public enum KimVersionTyp
  {
    Unbekannt, Kim10, Kim15
  }
  public enum KontoStatusTyp
  {
    Unbekannt, Angelegt, Gesperrt, Registriert, Deregistriert, Gekuendigt
  }
  /// <summary>
  /// Kontotyp:
  /// KIM-Konto
  /// Kontaktverzeichnisdienst-Konto
  /// </summary>
  public enum KontoTyp
  {
    Unbekannt, Kim, Kvc
  }
  /// <summary>
  /// PIN-Art:
  /// Card Holder PIN
  /// Qualifizierte Elektronische Signatur
  /// Smartcard
  /// NFDM-PIN
  /// Notfalldaten PIN Read
  /// Datenträgerexport-PIN
  /// Datenträgerexport PIN read
  /// Amtssignatur PIN
  /// Amtsebene-Replikat-Smartcard PIN
  /// </summary>
  public enum PinArtTyp
  {
    /// <summary>
    /// There is no Unbekannt member here, so the default value is Ch.
    /// </summary>
    Ch, Qes, Smc, Nfd, NfdRead, Dpe, DpeRead, Amts, AmtsRep,
    /// <summary>
    /// Mobile PIN: wird wie die PIN des HBA mit der User-ID der Karte entsperrt; der Konnektor kennt dafür keine PIN-Referenz.
    /// </summary>
    MobilePin
  }
  /// <summary>
  /// PIN-Ergebnis
  /// ok
  /// fehlerhaft
  /// PIN falsch
  /// PIN war blockiert
  /// PIN ist blockiert
  /// PIN im Transport
  /// </summary>
  public enum PinErgebnisTyp
  {
    /// <summary>
    /// WarBlockiert and IstBlockiert are separate: the PIN was blocked before the call, or is
    /// blocked after it.
    /// </summary>
    Unbekannt, Ok, Fehler, PinFalsch, WarBlockiert, IstBlockiert, Transport
  }
  /// <summary>
  /// PIN-Status:
  /// verifiziert
  /// Transport-PIN
  /// leer
  /// gesperrt
  /// verifizierbar
  /// ausgeschaltet
  /// </summary>
  public enum PinStatusTyp
  {
    Unbekannt, Verifiziert, Transport, Leer, Gesperrt, Verifizierbar, Ausgeschaltet,
    /// <summary>
    /// Stati, in denen die Karte nicht bearbeitet werden darf: PIN wartet auf Offline- bzw. Online-Prüfung, Signatur abgelaufen.
    /// </summary>
    WartetAufOfflinePruefung, WartetAufOnlinePruefung, SignaturAbgelaufen
  }

  public enum SignaturCryptTyp
  {
    /// <summary>
    /// RsaEcc is a separate value for both kinds at once, not a combination of flags.
    /// </summary>
    NichtGesetzt, Rsa, Ecc, RsaEcc
  }
  /// <summary>
  /// Signaturtyp
  /// XML
  /// CMS
  /// S/Mime
  /// PDF
  /// </summary>
  public enum SignaturTypTyp
  {
    NichtGesetzt, Xml, Cms, Smime, Pdf
  }
  /// <summary>
  /// Umgebung:
  /// PU = Produktivumgebung
  /// RU = Referenzumgebung
  /// TU = Testumgebung
  /// Intern = Intern (Entwicklung)
  /// </summary>
  public enum TiUmgebungTyp
  {
    /// <summary>
    /// NichtGesetzt is 0 and is what an unset field holds.
    /// </summary>
    NichtGesetzt, PU, RU, TU, Intern
  }
  /// <summary>
  /// Verbindungstyp
  /// 
  /// KeinTls = 1, ServerTls = 2,
  /// ServerTlsClientPasswort = 3, ServerTlsClientTls = 4
  /// </summary>
  public enum TiVerbindungTyp
  {
    /// <summary>
    /// Numbering starts at 1, so a default of 0 matches no member.
    /// </summary>
    KeinTls = 1, ServerTls = 2, ServerTlsClientPasswort = 3, ServerTlsClientTls = 4
  }
  /// <summary>
  /// VSDM-OnlineCheckTyp:
  /// Im Parameter wird der Prüfungsturnus für Online-Prüfungen gesetzt welche mittels VSDService durchgeführt werden.
  /// Der Grund: Manche Karten (z.B. KVK) werden immer online geprüft, andere (z.B. E-GK) werden evtl. nur quartalsweise geprüft.
  /// Bei Offline-Prüfung sind Prüfungen gegen die jeweilige CRL und OCSP zu prüfen.
  /// </summary>
  public enum VsdmOnlineCheckTyp
  {
    /// <summary>
    /// Nutzer is a setting of its own beside the three fixed intervals.
    /// </summary>
    Immer, Quartal, Niemals, Nutzer
  }

  public enum ZertifikatCryptTyp
  {
    Unbekannt, Rsa, Ecc
  }
  public enum ZertifikatErgebnisTyp
  {
    Unbekannt, Gueltig, Ungueltig, Uneindeutig
  }
  public enum ZertifikatTyp
  {
    /// <summary>
    /// No Unbekannt member; the default value is Authentisierung.
    /// </summary>
    Authentisierung, Verschluesselung, NichtQes, Qes
  }

  public enum EaSignaturSchema
  {
    /// <summary>
    /// Pkcs15 and Pss are separate signature schemes.
    /// </summary>
    Pss, Pkcs15, Standard
  }

  public enum EaSignaturTyp
  {
    Pkcs1, Ecdsa
  }
}
