/*
 * Shows a directory service (VZD) lookup for a KIM address, built on VmZustand. The constructor
 * clears the text properties and runs the lookup at once. A hit fills the display properties and
 * raises PropertyChanged for each one. VergleichenTelematikId then checks the found Telematik-ID
 * against the one the AktionManager gives for the current account, and reports the outcome in a
 * message box. Schliessen ends the view through the AktionErgebnis event.
 */
using System;
using System.Windows;
using Prilaria.AccountManager.Daten;
using Prilaria.AccountManager.Interface.Logging;

namespace Prilaria.AccountManager.Gui
{
    /// <summary>
    /// viewmodel für die Abfrage des VZD
    /// </summary>
    internal class VmZustandVzd : VmZustand
    {
        public VmZustandVzd(ViewZustandParameter parameter, IAccountLogger logger)
            : base(parameter, logger)
        {
            TelematikId = "";
            AnzeigeName = "";
            PraxisName = "";
            Adresse = "";
            KimVersion = "";
            Bezeichnung = "";

            // The lookup runs synchronously during construction; if no entry is found or it
            // throws, the properties keep the empty strings set above and OidText stays null.
            AbfragenVerzeichnisDaten();
        }

        public string TelematikId { get; set; }
        public string AnzeigeName { get; set; }
        public string PraxisName { get; set; }
        public string Adresse { get; set; }
        public string KimVersion { get; set; }
        public string Bezeichnung { get; set; }
        public string OidText { get; set; }
        public bool AktivierenIdVergleich { get; set; }

        /// <summary>
        /// schließt die Ansicht
        /// </summary>
        public void Schliessen()
        {
            // Closing reports success with no message and no account change; with no subscriber on
            // AktionErgebnis nothing happens.
            AktionErgebnisArgs eregebnis = new AktionErgebnisArgs();
            eregebnis.Meldung = "";
            eregebnis.IstOk = true;
            eregebnis.IstKontoaenderung = false;
            AktionErgebnis?.Invoke(eregebnis);
        }

        #region Funktionen

        private void AbfragenVerzeichnisDaten()
        {
            try
            {
                LdapSucheErgebnis ergebnis = AktionManager.SuchenVzdDaten(KimAdresse);
                if (ergebnis.WurdeGefunden)
                {
                    AnzeigeName = ergebnis.AnzeigeName;
                    PraxisName = ergebnis.PraxisName;
                    if ((ergebnis.Strasse != "") || (ergebnis.Plz != "") ||
                        (ergebnis.Ort != ""))
                    {
                        // Example: Strasse "Hauptstr. 1", Plz "12345", Ort "Ort" and Land "DE"
                        // give three lines: "Hauptstr. 1", "12345   Ort", "DE"; if street,
                        // postcode and city are all empty, a present Region makes Adresse start
                        // with a line break.
                        Adresse = ergebnis.Strasse + Environment.NewLine +
                                  ergebnis.Plz + @"   " + ergebnis.Ort;
                    }
                    if (ergebnis.Region != "")
                    {
                        Adresse = Adresse + Environment.NewLine + ergebnis.Region;
                    }
                    if (ergebnis.Land != "")
                    {
                        Adresse = Adresse + Environment.NewLine + ergebnis.Land;
                    }

                    TelematikId = ergebnis.TelematikId;
                    // The comparison is offered only when the directory entry carries a
                    // Telematik-ID.
                    AktivierenIdVergleich = !string.IsNullOrEmpty(TelematikId);
                    KimVersion = ergebnis.KimVersion;
                    Bezeichnung = ergebnis.Bezeichnung;
                    // The label depends on whether the current account is an HBA account.
                    OidText = AktuellesKonto.IstHbaAccount ? "Berufsgruppe" : "Betriebsstätte";
                    // The auto-properties raise no notifications themselves, so every changed
                    // value is announced here for the bindings.
                    OnPropertyChanged(@"PraxisName");
                    OnPropertyChanged(@"AnzeigeName");
                    OnPropertyChanged(@"Adresse");
                    OnPropertyChanged(@"TelematikId");
                    OnPropertyChanged(@"KimVersion");
                    OnPropertyChanged(@"Bezeichnung");
                    OnPropertyChanged(@"OidText");
                    OnPropertyChanged(@"AktivierenIdVergleich");
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, not rethrown, so the view still opens with whatever
                // values were already set.
                Logger.Logeintrag(@"Ausnahme bei der VZD-Abfrage für " + AktuellesKonto.Email, ex);
            }
        }

        /// <summary>
        /// vergleicht die im Konto gespeicherte Telematik-ID mit der im VZD gefundenen
        /// </summary>
        public void VergleichenTelematikId()
        {
            try
            {
                var telId = AktionManager.GibTelematikId(AktuellesKonto);
                // An empty result means the ID could not be determined, which is reported before
                // any comparison.
                if (telId == "")
                {
                    NachrichtAnzeige.ShowMessagebox(@"Die Telematik-ID für das Konto " + AktuellesKonto.Email +
                        @" konnte nicht ermittelt werden.", @"Telematik-ID wurde nicht ermittelt", MessageBoxButton.OK,
                        MessageBoxImage.Warning, HauptFenster);
                }
                else if (telId == TelematikId)
                {
                    NachrichtAnzeige.ShowMessagebox(@"Die Telematik-ID im Verzeichnisdienst stimmt mit der Telematik-ID der "
                        + @"Karte zum Konto überein.", @"Telematik-IDs stimmen überein", MessageBoxButton.OK,
                        MessageBoxImage.Asterisk, HauptFenster);
                }
                else
                {
                    NachrichtAnzeige.ShowMessagebox(@"Die Telematik-ID im Verzeichnisdienst (" + TelematikId + @") stimmt NICHT mit der "
                        + @"Telematik-ID (" + telId + @") der Karte zum Konto überein.", @"Telematik-IDs stimmen nicht überein", MessageBoxButton.OK, 
                        MessageBoxImage.Warning, HauptFenster);
                }

            }
            catch (Exception ex)
            {
                // As with the lookup, failures end up only in the log; the user sees no message
                // box.
                Logger.Logeintrag(@"Ausnahme bei der Ermittlung der Telematik-ID für " + AktuellesKonto.Email, ex);
            }
        }

        #endregion
    }
}
