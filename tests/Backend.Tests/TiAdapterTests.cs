using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Prilaria.TI.Konnektor;
using Prilaria.TiAdapter;
using Prilaria.TiAdapter.Daten;
using Xunit;

public class TiAdapterTests
{
    // Antwortet anstelle der TI-Lage-API und merkt sich die angefragte Adresse.
    class TiLageHandler : HttpClientHandler
    {
        readonly HttpStatusCode _code;
        readonly string _json;
        public Uri Adresse;
        public TiLageHandler(HttpStatusCode code, string json) { _code = code; _json = json; }
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage r, CancellationToken t)
        {
            Adresse = r.RequestUri;
            return Task.FromResult(new HttpResponseMessage(_code) { Content = new StringContent(_json) });
        }
    }

    static List<FachdienstStatus> Abfragen(TiLageHandler handler, TiUmgebungTyp umgebung)
    {
        var rest = new RestDaten();
        typeof(RestDaten).GetField("_clientHandler", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(rest, handler);
        return rest.AbfragenTiFachdienstStatus(umgebung);
    }

    [Fact]
    public void FachdienstStatusAusTiLage()
    {
        var handler = new TiLageHandler(HttpStatusCode.OK,
            "[{\"time\":\"2024-05-02T10:00:00\",\"ci\":\"CI-0000471\",\"bu\":\"RU\",\"organization\":\"gematik\",\"product\":\"E-Rezept\",\"pdt\":\"erp\",\"availability\":1,\"comment\":\"ok\"}," +
            "{\"time\":\"2024-05-02T10:00:00\",\"ci\":\"CI-0000472\",\"bu\":\"INT\",\"availability\":0}]");
        var status = Abfragen(handler, TiUmgebungTyp.RU);

        Assert.EndsWith("/tilage/bu/RU", handler.Adresse.AbsoluteUri);
        Assert.Equal(2, status.Count);
        Assert.Equal("CI-0000471", status[0].FachdienstId);
        Assert.True(status[0].IstVerfuegbar);
        Assert.Equal(TiUmgebungTyp.RU, status[0].Umgebung);
        Assert.Equal("ok", status[0].Kommentar);
        Assert.False(status[1].IstVerfuegbar);
        Assert.Equal(TiUmgebungTyp.Intern, status[1].Umgebung);
        Assert.Equal("", status[1].Kommentar);
    }

    [Fact]
    public void FachdienstStatusUnbekannteAdresse()
    {
        var ex = Assert.Throws<TiAdapterException>(() => Abfragen(new TiLageHandler(HttpStatusCode.NotFound, ""), TiUmgebungTyp.PU));
        Assert.Contains("nicht bekannt", ex.Message);
    }

    [Fact]
    public void PasswortVerschluesselnUndEntschluesseln()
    {
        string gespeichert = Hilfsfunktionen.VerschluesselnPasswort("Konnektor-Pw1");
        Assert.NotEqual("Konnektor-Pw1", gespeichert);
        Assert.Equal("Konnektor-Pw1", Hilfsfunktionen.EntschluesselnPasswort(gespeichert));
        Assert.Equal("", Hilfsfunktionen.EntschluesselnPasswort(""));
    }

    [Fact]
    public void KonnektorErgebnisseAufAdapterTypen()
    {
        object tiDaten = FormatterServices.GetUninitializedObject(typeof(TiDaten));
        object Rufe(string methode, object arg) => typeof(TiDaten).GetMethod(methode, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tiDaten, new[] { arg });

        var karte = (Karte)Rufe("GibKartenInformationen", new KartenInfo { CardHandle = "H1", CardType = "HBAx", SlotId = "x", ObjectSystemVersion = "4.4.0" });
        Assert.Equal(KarteTyp.Hba, karte.Typ);
        Assert.Equal("H1", karte.Handle);
        Assert.Equal(new Version(4, 4, 0), karte.ObjektVersion);
        Assert.Equal(KarteTyp.Smcb, ((Karte)Rufe("GibKartenInformationen", new KartenInfo { CardType = "HSMB" })).Typ);
        Assert.Equal(KarteTyp.Unbekannt, ((Karte)Rufe("GibKartenInformationen", new KartenInfo { CardType = "ZOD_2.0" })).Typ);

        Assert.Equal(PinErgebnisTyp.IstBlockiert, Rufe("GibPinErgbnis", "nowblocked"));
        Assert.Equal(PinErgebnisTyp.PinFalsch, Rufe("GibPinErgbnis", "REJECTED"));
    }
}
