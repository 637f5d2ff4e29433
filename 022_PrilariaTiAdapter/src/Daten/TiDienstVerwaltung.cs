using Prilaria.TI.Konnektor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;


namespace Prilaria.TiAdapter.Daten
{
  /// <summary>
  /// Holds the connector data, workplace, client and user for one adapter session and keeps at most
  /// one entry per service key, the newest version seen.
  /// </summary>
  class TiDienstVerwaltung
  {

    #region "Eigenschaften"

    /// <summary>
    /// Keyed by TiDienst.Id; lookups by name lowercase and trim the name first, so Ids are expected
    /// in that form.
    /// </summary>
    Dictionary<string, TiDienst> _dienste;
    /// <summary>
    /// Keyed by the lowercased, trimmed service name; only the first minimum version added for a
    /// name is kept.
    /// </summary>
    Dictionary<string, Version> _erforderlicheDienste;

    public TiDienstVerwaltung(Konnektor konnektor, string arbeitsPlatz, string tiMandant)
    {
      _dienste = new Dictionary<string, TiDienst>();
      _erforderlicheDienste = new Dictionary<string, Version>();
      KonnektorDaten = konnektor;
      ArbeitsPlatz = arbeitsPlatz;
      TiMandant = tiMandant;
      UserId = "";
      // Starts empty; the first context build fills it from the connector's CETP data and it is
      // then reused.
      Cetp = new CetpKonfiguration();
    }

    /// <summary>
    /// Grunsätzliche Daten zum Konnektor (ClientID, TlsPort, Platzierung...)
    /// </summary>
    public Konnektor KonnektorDaten { get; set; }
    /// <summary>
    /// Der aktuelle Arbeitsplatz
    /// </summary>
    public string ArbeitsPlatz { get; set; }
    /// <summary>
    /// Der aktuelle Mandant
    /// </summary>
    public string TiMandant { get; set; }
    /// <summary>
    /// Die aktuelle UserID, sofern angemeldet
    /// </summary>
    public string UserId { get; set; }
    /// <summary>
    /// Zertifikatsdaten für den Cetp-Kanal
    /// </summary>
    CetpKonfiguration Cetp { get; set; }

    #endregion

    #region "Dienste"
    /// <summary>
    /// Hinzufügen eines erforderlichen Dienstes auf den von der VSDM-Umgebung mindestens erforderliche Dienstversion
    /// </summary>
    /// <param name="dienst">Diensname</param>
    /// <param name="version">Diensversion als String</param>
    public void HinzufuegenErforderlicherDienst(string dienst, string version)
    {
      // Normalised so that "VSDService " and "vsdservice" count as the same requirement.
      string dienstName = dienst.ToLower().Trim();

      // A later call for the same name is ignored, so a minimum can't be raised or lowered
      // afterwards.
      if (!_erforderlicheDienste.ContainsKey(dienstName))
      {
        System.Version vVersion = Hilfsfunktionen.GibVersion(version);
        _erforderlicheDienste.Add(dienstName, vVersion);
      }
    }

    /// <summary>
    /// Übernahme und automatische Prüfung eines Konnektordienstes in den Adapter.
    /// Voraussetzung, der zu übernehmende Dienst ist in der aktuellen Dienstliste 
    /// als erforderliche Dienstversion
    /// enthalten oder ,wenn der zu übernehmende Dienst in der Liste der aktuelle Konnektordienste
    /// 
    /// enthalten ist, muss seine Version größer sein
    /// </summary>
    /// <param name="dienst"></param>
    public void HinzufuegenDienst(TiDienst dienst)
    {
      // prüfen, ob die Dienstversion die erforderliche Mindestversion erreicht
      if (_erforderlicheDienste.ContainsKey(dienst.Id) && dienst.DienstVersion < _erforderlicheDienste[dienst.Id])
        return;
      
      if (_dienste.ContainsKey(dienst.Id))
      {
        // Equal or older versions leave the stored service untouched; only a strictly greater
        // version replaces it.
        if (dienst.DienstVersion > _dienste[dienst.Id].DienstVersion)
        {
          _dienste[dienst.Id] = dienst;
        }
      }
      else
      {
        _dienste.Add(dienst.Id, dienst);
      }
    }

    /// <summary>
    /// Liste der gerade angemeldeten Dienste mit der Dienstversion
    /// </summary>
    public List<string> AlleDienste { get => _dienste.Keys.ToList(); }
    
    /// <summary>
    /// 
    /// Komplettes Setzen der aktuell vom Konnektor angemeldeten Dienste
    /// 
    /// </summary>
    /// <param name="dienste"></param>
    public void SetzenDienste(List<TiDienst> dienste)
    {
      // Replaces the whole list without the minimum-version check; for duplicate Ids the first one
      // in the list wins.
      _dienste.Clear();
      foreach (TiDienst dienst in dienste)
      {
        if (!_dienste.ContainsKey(dienst.Id))
        {
          _dienste.Add(dienst.Id, dienst);
        }

      }
    }
    /// <summary>
    /// Liefert die Version (Major, Minor, Build) eines angemeldeten Dienstes,
    /// 0.0.0, wenn der Dienst nicht bekannt ist
    /// </summary>
    /// <param name="dienstName"></param>
    public Version GibDienstVersion(string dienstName)
    {
      // Lowercased and trimmed so it matches the keys used for stored services.
      dienstName = dienstName.ToLower().Trim();
      Version ergebnis;
      
      if (_dienste.ContainsKey(dienstName))
      {
        Version version = _dienste[dienstName].DienstVersion;
        ergebnis = new Version(version.Major, version.Minor, Math.Max(version.Build, 0));
      }
      else
      {
        // An unknown service gives 0.0.0, which compares lower than any real version.
        ergebnis = new Version(0, 0, 0);
      }

      return ergebnis;
    }

    /// <summary>
    /// Erstellt den Konnektorkontext für einen Dienst aus den einzelnen Parametern
    /// (Client, Mandant, Arbeitsplatz, Adresse und Zertifikate)
    /// </summary>
    /// <param name="dienstName"></param>
    public KonnektorKontext GibDienstKontext(string dienstName)
    {
      KonnektorKontext kontext = new KonnektorKontext();
      // Every field starts as "" so that the catch block can list which ones a failing step left
      // null.
      kontext.ClientSystemId = "";
      kontext.Konnektoradresse = "";
      kontext.MandantId = "";
      kontext.ProduktTypVersion = "";
      kontext.ServerZertifikatsDatei = "";
      kontext.ServiceVersion = "";
      kontext.UserId = "";
      kontext.WorkplaceId = "";
      kontext.ZertifikatsDatei = "";
      kontext.ZertifikatsKennwort = "";
      try
      {
        kontext.ClientSystemId = KonnektorDaten.ClientId;
        kontext.MandantId = TiMandant;
        kontext.UserId = UserId;
        kontext.WorkplaceId = ArbeitsPlatz;
        kontext.ServerZertifikatsDatei = KonnektorDaten.ServerZertifikatPfad;
        // damit die korrekte Version aus dem Trampolin für die Fault-Wrapper genutzt wird!
        kontext.ProduktTypVersion = KonnektorDaten.ProduktTypVersion.ToString();

        kontext.Konnektoradresse = "";
        TiDienst dienst = null;
        dienstName = dienstName.ToLower().Trim();
        if (_dienste.ContainsKey(dienstName))
          dienst = _dienste[dienstName];

        if (dienst != null)
        {
          kontext.ServiceVersion = dienst.DienstVersion.ToString();
          // Only KeinTls uses the plain URL; all three TLS variants use UrlTls.
          if (KonnektorDaten.ServicesVerbindung == TiVerbindungTyp.KeinTls)
          {
            kontext.Konnektoradresse = dienst.Url;
          }
          else
          {
            kontext.Konnektoradresse = dienst.UrlTls;
          }
        }

        // Filled once per instance; later calls reuse the copy even if ArbeitsPlatz changes.
        if (Cetp.Arbeitsplatz == "" && KonnektorDaten.CetpDaten.Count > 0)
        {
          CetpKonfiguration cetpKfg = KonnektorDaten.CetpDaten.FirstOrDefault(c => c.Arbeitsplatz == ArbeitsPlatz);
          if (cetpKfg == null)
            cetpKfg = KonnektorDaten.CetpDaten[0];

          // The current workplace is stored instead of the entry's, so the "" check above is not
          // met again.
          Cetp.Arbeitsplatz = ArbeitsPlatz;
          Cetp.ArbeitsplatzIpv4 = cetpKfg.ArbeitsplatzIpv4;
          Cetp.Port = cetpKfg.Port;
          Cetp.Verbindung = cetpKfg.Verbindung;
          Cetp.ZertifikatPasswort = cetpKfg.ZertifikatPasswort;
          Cetp.ZertifikatPfad = cetpKfg.ZertifikatPfad;
        }
        kontext.ZertifikatsDatei = Cetp.ZertifikatPfad;
        kontext.ZertifikatsKennwort = Cetp.ZertifikatPasswort;
      }
      catch (Exception ex)
      {
        string eMsg = "Ausnahme bei der Erstellung des Dienstkontext: " + ex.Message;

        string leereEigenschaften = "";
        if (kontext.ClientSystemId == null) leereEigenschaften += " Client";
        if (kontext.MandantId == null) leereEigenschaften += " Mandant";
        if (kontext.UserId == null) leereEigenschaften += " UserID";
        if (kontext.WorkplaceId == null) leereEigenschaften += " Platz";
        if (kontext.ServerZertifikatsDatei == null) leereEigenschaften += " Serverzertifikat";
        if (kontext.ProduktTypVersion == null) leereEigenschaften += " ProduktTypVersion";
        if (kontext.ServiceVersion == null) leereEigenschaften += " ServiceVersion";
        // The address starts as "", so empty counts as missing here, unlike the null checks.
        if (string.IsNullOrEmpty(kontext.Konnektoradresse)) leereEigenschaften += " Konnektoradresse";
        if (kontext.ZertifikatsDatei == null) leereEigenschaften += " ZertifikatsDatei";
        if (kontext.ZertifikatsKennwort == null) leereEigenschaften += " ZertifikatsKennwort";

        if (leereEigenschaften != "")
          eMsg = eMsg + Environment.NewLine + "Der Kontext enthält folgende NULL-Werte:" + leereEigenschaften;
        // Any failure is rethrown as TiAdapterException with the partial context described in the
        // message.
        throw new TiAdapterException(eMsg);
      }
      return kontext;
    }

    /// <summary>
    /// Service-Dienst
    /// Adresse des Dienstverzeichnisses, je nach Verbindungstyp mit HTTP/Dienstport oder HTTPS/TLS-Port
    /// </summary>
    public KonnektorKontext GibServiceDienstKontext()
    {
      // Uses the common context, then overwrites the address with the directory URL built from the
      // connector data.
      KonnektorKontext kontext = GibDienstKontext("ServiceDirectoryService");

      string http;
      string port = "";
      // Port wird für Serverservices benötigt
      if (KonnektorDaten.ServicesVerbindung == TiVerbindungTyp.KeinTls)
      {
        http = "http";
        // A port of 0 or less leaves it out, so the scheme's default port applies.
        if (KonnektorDaten.ServiceDienstPort > 0)
          port = ":" + KonnektorDaten.ServiceDienstPort.ToString();
      }
      else
      {
        http = "https";
        if (KonnektorDaten.TlsPort > 0)
          port = ":" + KonnektorDaten.TlsPort.ToString();
      }

      string url = http + "://" + KonnektorDaten.Url + port + "/connector.sds";

      kontext.Konnektoradresse = url;

      return kontext;
    }

    /// <summary>
    /// Ermittelt die lokale IPv4-Adresse.
    /// Gibt es nicht genau eine, wird die Adresse der Verbindung zum Konnektor verwendet.
    /// </summary>
    public string ErmittelnLokaleIp()
    {
      string localIP = "";

      try
      {
        IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
        if (host != null)
        {
          List<IPAddress> validIP = host.AddressList.Where(a => a.AddressFamily == AddressFamily.InterNetwork).ToList();
          // Only one IPv4 address is unambiguous; with none or several the route to the connector
          // decides.
          if (validIP.Count == 1)
          {
            localIP = validIP[0].ToString();
          }
          else
          {
            // Connecting a UDP socket sends no packet but makes the system choose the local
            // address for that route.
            using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
            {
              s.Connect(KonnektorDaten.Url, 8500);

              if (s.LocalEndPoint is IPEndPoint endPoint)
              {
                localIP = endPoint.Address.ToString();
              }
            }
          }
        }
      }
      catch { }

      return localIP;
    }
    #endregion
  }
}
