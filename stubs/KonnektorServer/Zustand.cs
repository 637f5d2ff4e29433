// Part of the Konnektor stand-in (see KonnektorServer.cs): its state in memory (card terminals, cards with their PINs,
// the insured person's data and what was written to a card, subscriptions), read from KonnektorDaten.ini beside the
// assembly, and the calls through which a person at a terminal acts: put a card in, pull it, type a PIN.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace KonnektorServer
{
    public sealed class Terminal
    {
        public string CtId, Name, IpAdresse, Mac;
        public int Slots;
        public string[] Arbeitsplaetze;
        public Dictionary<string, string> Produkt = new Dictionary<string, string>();
        /// <summary>What the person at the terminal types when the Konnektor asks for a PIN, in order.</summary>
        public Queue<string> PinEingaben = new Queue<string>();
    }

    public sealed class Pin
    {
        public string Wert, Puk, Status = "VERIFIABLE";
        public int Zaehler = 3, PukZaehler = 10;
    }

    public sealed class Komfort
    {
        public string UserId;
        public int Rest;
        public DateTime Ende;
    }

    public sealed class Karte
    {
        public string Id, Typ, Inhaber, CtId, Handle, Rolle;
        /// <summary>0 while the card lies beside its terminal.</summary>
        public int Slot;
        public DateTime Eingesteckt, GueltigBis;
        public Dictionary<string, Pin> Pins = new Dictionary<string, Pin>();
        /// <summary>The insured person's data (KVNR, Vorname, …) as the data file gives it.</summary>
        public Dictionary<string, string> Daten = new Dictionary<string, string>();
        /// <summary>What was written to the card; null where nothing is.</summary>
        public byte[] Nfd, Dpe, Mp, Einwilligung, Pruefungsnachweis;
        public Komfort Komfort;

        public string Kvnr => Daten.TryGetValue("KVNR", out var k) ? k : null;
        public string Iccsn => Typ == "KVK" ? null : Id;
        public bool Gesteckt => Slot > 0;
    }

    sealed class Abo
    {
        public string Id, EventTo, Topic, Filter;
        public DateTime Ende;
    }

    /// <summary>An error the Konnektor answers with a SOAP fault (gematik error code and text).</summary>
    sealed class KonnektorFehler : Exception
    {
        public readonly int Code;
        public KonnektorFehler(int code, string text) : base(text) { Code = code; }
    }

    public sealed partial class KonnektorServer
    {
        // Every request is answered under this lock, so the state is changed by one request at a time.
        private readonly object _sperre = new object();
        private readonly Dictionary<string, string> _konnektor = new Dictionary<string, string>();
        private readonly List<Terminal> _terminals = new List<Terminal>();
        private readonly List<Karte> _karten = new List<Karte>();
        private readonly List<Abo> _abos = new List<Abo>();
        private readonly DateTime _gestartet = DateTime.UtcNow;
        private int _zaehler;

        public KonnektorServer()
        {
            // CodeBase: where the assembly lies, also when a test runner runs a shadow copy of it
            Laden(Path.Combine(Path.GetDirectoryName(new Uri(typeof(KonnektorServer).Assembly.CodeBase).LocalPath), "KonnektorDaten.ini"));
            ErstellenSchluessel();
        }

        /// <summary>The cards as the data file and the calls left them (for the ePA services as well).</summary>
        public IReadOnlyList<Karte> Karten => _karten;

        private void Laden(string datei)
        {
            Dictionary<string, string> abschnitt = null;
            var abschnitte = new List<KeyValuePair<string, Dictionary<string, string>>>();
            foreach (var roh in File.ReadAllLines(datei))
            {
                var zeile = roh.Trim();
                if (zeile.Length == 0 || zeile.StartsWith("#")) continue;
                if (zeile.StartsWith("["))
                {
                    abschnitt = new Dictionary<string, string>();
                    abschnitte.Add(new KeyValuePair<string, Dictionary<string, string>>(zeile.Trim('[', ']'), abschnitt));
                }
                else
                {
                    int gleich = zeile.IndexOf('=');
                    abschnitt[zeile.Substring(0, gleich).Trim()] = zeile.Substring(gleich + 1).Trim();
                }
            }
            foreach (var a in abschnitte)
            {
                var name = a.Key.Split(' ');
                var w = a.Value;
                if (name[0] == "Konnektor")
                    foreach (var e in w) _konnektor[e.Key] = e.Value;
                else if (name[0] == "Terminal")
                    _terminals.Add(new Terminal
                    {
                        CtId = name[1], Name = w["Name"], IpAdresse = w["IPAdresse"], Mac = w["MAC"], Slots = int.Parse(w["Slots"]),
                        Arbeitsplaetze = w["Arbeitsplaetze"].Split(',').Select(x => x.Trim()).ToArray(), Produkt = w
                    });
                else if (name[0] == "Karte")
                {
                    var karte = new Karte { Id = name[1], Typ = w["Typ"], Inhaber = w["Inhaber"], CtId = w["Terminal"] };
                    karte.Rolle = w.TryGetValue("Rolle", out var rolle) ? rolle : null;
                    karte.GueltigBis = w.TryGetValue("GueltigBis", out var bis) && bis.Contains("-")
                        ? DateTime.ParseExact(bis, "yyyy-MM-dd", CultureInfo.InvariantCulture) : DateTime.UtcNow.Date.AddYears(5);
                    foreach (var e in w.Where(e => e.Key.StartsWith("PIN.") || e.Key.StartsWith("MRPIN.")))
                    {
                        var teile = e.Value.Split('/');
                        karte.Pins[e.Key] = new Pin { Wert = teile[0], Puk = teile[1] };
                    }
                    foreach (var e in w.Where(e => !e.Key.Contains(".")))
                        karte.Daten[e.Key] = e.Value;
                    _karten.Add(karte);
                    if (w.TryGetValue("Slot", out var slot)) Einstecken(karte, int.Parse(slot));
                }
                else if (name[0] == "Ordner")
                    _epaOrdner.Add(new EpaOrdnerVorlage { Code = name[1], Name = w["Name"],
                        Klassen = w.TryGetValue("Klassen", out var klassen) ? klassen.Split(',').Select(x => x.Trim()).ToArray() : new string[0] });
            }
        }

        /// <summary>A person puts the card (ICCSN, or the name of a KVK in the data file) into a slot of a terminal.</summary>
        public string KarteStecken(string id, string ctId, int slot)
        {
            lock (_sperre)
            {
                var karte = _karten.FirstOrDefault(k => k.Id == id) ?? throw new ArgumentException("Keine Karte " + id);
                if (karte.Gesteckt) Ziehen(karte);
                karte.CtId = GibTerminal(ctId).CtId;
                Einstecken(karte, slot);
                return karte.Handle;
            }
        }

        /// <summary>A person pulls the card out of its terminal; it stays beside it.</summary>
        public void KarteZiehen(string id)
        {
            lock (_sperre)
            {
                var karte = _karten.FirstOrDefault(k => k.Id == id && k.Gesteckt) ?? throw new ArgumentException("Keine gesteckte Karte " + id);
                Ziehen(karte);
            }
        }

        /// <summary>A person types a PIN on the terminal's PIN pad; the next PIN the Konnektor asks for there takes it.</summary>
        public void PinEingeben(string ctId, string pin)
        {
            lock (_sperre) GibTerminal(ctId).PinEingaben.Enqueue(pin);
        }

        private Terminal GibTerminal(string ctId) =>
            _terminals.FirstOrDefault(t => t.CtId == ctId) ?? throw new KonnektorFehler(4009, "Ungültige Kartenterminal-ID " + ctId);

        private void Einstecken(Karte karte, int slot)
        {
            var terminal = GibTerminal(karte.CtId);
            if (slot < 1 || slot > terminal.Slots || _karten.Any(k => k.CtId == karte.CtId && k.Slot == slot))
                throw new KonnektorFehler(4203, "Slot " + slot + " an " + karte.CtId + " ist nicht frei");
            karte.Slot = slot;
            karte.Eingesteckt = DateTime.UtcNow;
            karte.Handle = karte.Typ.ToLowerInvariant().Replace("-", "") + "-" + (++_zaehler);
            Melden("CARD/INSERTED", karte);
        }

        private void Ziehen(Karte karte)
        {
            Melden("CARD/REMOVED", karte);
            karte.Slot = 0;
            karte.Handle = null;
            karte.Komfort = null;
            // Pulled out, the card forgets which PINs were verified.
            foreach (var pin in karte.Pins.Values.Where(p => p.Status == "VERIFIED")) pin.Status = "VERIFIABLE";
        }

        /// <summary>The inserted card with this handle (for the ePA services as well).</summary>
        internal Karte GibKarte(string handle, params string[] typen)
        {
            var karte = _karten.FirstOrDefault(k => k.Gesteckt && k.Handle == handle) ?? throw new KonnektorFehler(4101, "Kartenhandle ungültig: " + handle);
            if (typen.Length > 0 && !typen.Contains(karte.Typ))
                throw new KonnektorFehler(4209, "Karte " + handle + " ist " + karte.Typ + ", erwartet " + string.Join(" oder ", typen));
            return karte;
        }

        /// <summary>
        /// Asks for a PIN at the card's terminal as the Konnektor does: a PIN that is verified (or disabled) needs no
        /// entry unless <paramref name="erneut"/>; else the next entry typed there is checked, a wrong one counts down
        /// the retry counter and at 0 blocks the PIN. Gives the PinResult (OK, REJECTED, NOWBLOCKED, WASBLOCKED).
        /// </summary>
        private string PinAbfragen(Karte karte, string pinTyp, bool erneut = false)
        {
            var pin = GibPin(karte, pinTyp);
            if (pin.Status == "BLOCKED") return "WASBLOCKED";
            if (!erneut && (pin.Status == "VERIFIED" || pin.Status == "DISABLED")) return "OK";
            if (Eingabe(karte) != pin.Wert)
            {
                pin.Zaehler--;
                pin.Status = pin.Zaehler > 0 ? "VERIFIABLE" : "BLOCKED";
                return pin.Zaehler > 0 ? "REJECTED" : "NOWBLOCKED";
            }
            pin.Zaehler = 3;
            pin.Status = "VERIFIED";
            return "OK";
        }

        /// <summary>As PinAbfragen, for a step that cannot go on without the PIN: anything but OK is a fault.</summary>
        private void PinVerlangen(Karte karte, string pinTyp)
        {
            var ergebnis = PinAbfragen(karte, pinTyp);
            if (ergebnis != "OK")
                throw new KonnektorFehler(4085, pinTyp + " von " + karte.Handle + ": " + ergebnis + ", noch " + karte.Pins[pinTyp].Zaehler + " Versuche");
        }

        private Pin GibPin(Karte karte, string pinTyp) =>
            karte.Pins.TryGetValue(pinTyp ?? "", out var pin) ? pin : throw new KonnektorFehler(4072, "PIN-Typ " + pinTyp + " gibt es auf " + karte.Typ + " nicht");

        private string Eingabe(Karte karte)
        {
            var eingaben = GibTerminal(karte.CtId).PinEingaben;
            if (eingaben.Count == 0) throw new KonnektorFehler(4067, "Keine PIN-Eingabe an " + karte.CtId + " (Zeitüberschreitung)");
            return eingaben.Dequeue();
        }
    }
}
