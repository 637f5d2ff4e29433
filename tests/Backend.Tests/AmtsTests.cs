using System;
using System.Text;
using Prilaria.Amts.Bo;
using Prilaria.Amts.Helper;
using Xunit;

public class AmtsTests
{
    /// <summary>
    /// The header values read back below: U is compared with Id, egk with Kvnr and t with
    /// LetzteAenderung.
    /// </summary>
    const string EmpXml = "<?xml version=\"1.0\" encoding=\"ISO-8859-15\"?>\n<MP v=\"026\" U=\"0A1B2C\" iv=\"1.0.6\">\n  <P egk=\"A123456789\" g=\"Jürgen\"/>\n  <A t=\"2024-03-05T10:20:00\"/>\n  <S><M p=\"01234567\" m=\"1\"/></S>\n</MP>";

    [Fact]
    public void EmpLiestKopfdatenUndBewertetKomprimierteGroesse()
    {
        var emp = new Emp { Xml = EmpXml };
        Assert.Equal("0A1B2C", emp.Id);
        Assert.Equal("A123456789", emp.Kvnr);
        Assert.Equal(new DateTime(2024, 3, 5, 10, 20, 0), emp.LetzteAenderung);
        Assert.Equal(EmpAuslastung.Frei, emp.Auslastung);
        // An empty text counts as compressed size 0.
        Assert.Equal(0, Gzip.GibGroesseKomprimiert(""));

        // Zufallstext lässt sich kaum komprimieren: über 101 % der 13560 Byte der eGK.
        var zufall = new Random(7);
        var sb = new StringBuilder("<MP v=\"026\" U=\"x\" iv=\"1.0.6\"><P egk=\"A1\"/><A t=\"2024-01-01\"/><S>");
        // The fixed seed keeps the text reproducible. 3000 entries of about 16 characters give
        // roughly 48 000 characters, mostly random digits.
        for (int i = 0; i < 3000; i++) sb.Append("<X a=\"").Append((char)('a' + zufall.Next(26))).Append(zufall.Next(1000000)).Append("\"/>");
        emp.Xml = sb.Append("</S></MP>").ToString();
        Assert.Equal(EmpAuslastung.ZuGross, emp.Auslastung);

        // A null XML makes the plan empty, and its load becomes unknown rather than free.
        emp.Xml = null;
        Assert.True(emp.IstLeer);
        Assert.Equal(EmpAuslastung.Unbekannt, emp.Auslastung);
    }

    [Fact]
    public void EinwilligungXmlHinUndZurueck()
    {
        var einwilligung = new Einwilligung
        {
            Vorname = "Jörg", Nachname = new string('N', 50), Plz = "12345", Ort = "Köln",
            Strasse = "Hauptstr.", Hausnummer = "1a", LaenderCode = "de", Datum = new DateTime(2024, 3, 5)
        };
        // A null return means no error; the XML comes through the out parameter.
        Assert.Null(einwilligung.GibXml(out string xml));
        Assert.Contains("encoding=\"ISO-8859-15\"", xml, StringComparison.OrdinalIgnoreCase);
        // The country code is mapped, not copied: "de" is written as D.
        Assert.Contains("<Wohnsitzlaendercode>D</Wohnsitzlaendercode>", xml);

        var gelesen = new Einwilligung();
        Assert.Null(gelesen.LesenXml(xml));
        Assert.Equal(einwilligung, gelesen);
        Assert.Equal("Jörg", gelesen.Vorname);
        // The 50-letter surname comes back with 45 letters.
        Assert.Equal(45, gelesen.Nachname.Length);
        Assert.Equal("2024-03-05", gelesen.Einwilligungsdatum);
        Assert.Equal("", gelesen.CheckEinwilligung());

        Assert.NotNull(new Einwilligung().LesenXml("<kein xml"));
        // Missing fields are named in this order; the fields set here are not mentioned.
        Assert.Equal("Die Daten für die Einwilligung sind nicht vollständig, es fehlen die Angaben für Vorname, Ort und Plz.",
            new Einwilligung { Nachname = "A", Strasse = "B", Hausnummer = "1" }.CheckEinwilligung());
    }

    [Fact]
    public void AmtsDatenStatusUndKartenfehler()
    {
        var daten = new AmtsDaten { StatusLokal = EmpStatus.Erstellt };
        Assert.Equal(EmpStatus.Erstellt, daten.StatusGesamt);

        daten.MedPlanEgk = new Emp { Xml = EmpXml };
        // Assigning a plan read from the card lifts the overall status to Gelesen and marks the
        // plan as changed.
        Assert.Equal(EmpStatus.Gelesen, daten.StatusGesamt);
        Assert.True(daten.EmpWurdeGeandert);

        daten.EmpAufKarte = true;
        // Code 6010 sets the consent flag; 6063 below clears both card flags.
        daten.SetzenAufKarteNachFehlercode(6010);
        Assert.True(daten.EinwilligungAufKarte);
        daten.SetzenAufKarteNachFehlercode(6063);
        Assert.False(daten.EmpAufKarte);
        Assert.False(daten.EinwilligungAufKarte);

        daten.DurchgefuehrtAktionen = AktionenTyp.EmpGelesen;
        // Deleting adds EmpGeloescht to the actions already recorded instead of replacing them,
        // and the overall status falls back to the local one.
        daten.LoeschenDaten(true);
        Assert.True(daten.MedPlanEgk.IstLeer);
        Assert.Equal(EmpStatus.Geloescht, daten.StatusEgk);
        Assert.Equal(EmpStatus.Erstellt, daten.StatusGesamt);
        Assert.Equal(AktionenTyp.EmpGelesen | AktionenTyp.EmpGeloescht, daten.DurchgefuehrtAktionen);
        Assert.False(daten.EmpWurdeGeandert);
        // Ohne Datenbank wird nichts gespeichert.
        Assert.False(daten.SchreibenAktuelleAmtsDaten(true));
    }
}
