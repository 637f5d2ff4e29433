// Part of the Konnektor stand-in (see KonnektorServer.cs): EventService v7.2 (terminals, cards, resource information,
// subscriptions), CardTerminalService v1.1 (RequestCard, EjectCard), CardService v8.1 (the PIN operations) and the CETP
// events: "CETP", the length as 4 bytes big-endian, then the Event, sent to each subscriber's EventTo whose topic matches.
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;

namespace KonnektorServer
{
    public sealed partial class KonnektorServer
    {
        /// <summary>
        /// Builds the card and terminal elements that the event and card terminal services answer
        /// with, shows a workplace only the terminals that serve it unless the request is
        /// mandant-wide, and keeps subscriptions in _abos, which Melden reads when it sends a card
        /// event. Terminal, connection and connector states are fixed here, where a Konnektor
        /// reports them as they are.
        /// </summary>
        private XElement KarteXml(Karte k, XName name = null) =>
            new XElement(name ?? Ns.Card + "Card",
                new XElement(Ns.Conn + "CardHandle", k.Handle),
                new XElement(Ns.CardCmn + "CardType", k.Typ),
                k.Iccsn != null ? new XElement(Ns.CardCmn + "Iccsn", k.Iccsn) : null,
                new XElement(Ns.CardCmn + "CtId", k.CtId),
                new XElement(Ns.CardCmn + "SlotId", k.Slot),
                new XElement(Ns.Card + "InsertTime", k.Eingesteckt),
                new XElement(Ns.Card + "CardHolderName", k.Inhaber),
                k.Kvnr != null ? new XElement(Ns.Card + "Kvnr", k.Kvnr) : null,
                k.Typ == "KVK" ? null : new XElement(Ns.Card + "CertificateExpirationDate", k.GueltigBis.ToString("yyyy-MM-dd")));

        /// <summary>
        /// IS_PHYSICAL and Connected are always true in this stub, whereas a Konnektor reports
        /// whether each terminal is physical and reachable.
        /// </summary>
        private XElement TerminalXml(Terminal t) =>
            new XElement(Ns.Cti + "CardTerminal",
                Produktinformation(t.Produkt, "KT"),
                new XElement(Ns.CardCmn + "CtId", t.CtId),
                new XElement(Ns.Conn + "WorkplaceIds", t.Arbeitsplaetze.Select(a => new XElement(Ns.Conn + "WorkplaceId", a))),
                new XElement(Ns.Cti + "Name", t.Name),
                new XElement(Ns.Cti + "MacAddress", t.Mac),
                new XElement(Ns.Cti + "IPAddress", new XElement(Ns.Cti + "IPV4Address", t.IpAdresse)),
                new XElement(Ns.Cti + "Slots", t.Slots),
                new XElement(Ns.Cti + "IS_PHYSICAL", true),
                new XElement(Ns.Cti + "Connected", true));

        /// <summary>Without mandant-wide, only the terminals that serve the caller's workplace.</summary>
        private bool Sichtbar(XElement op, Terminal t) =>
            (bool?)op.Attribute("mandant-wide") == true || t.Arbeitsplaetze.Contains(Text(op, Ns.Conn + "WorkplaceId"));

        private XElement GetCardTerminals(XElement op) =>
            Antwort(op, true, new XElement(Ns.Cti + "CardTerminals", _terminals.Where(t => Sichtbar(op, t)).Select(TerminalXml)));

        private XElement GetCards(XElement op)
        {
            string ctId = Text(op, Ns.CardCmn + "CtId"), slot = Text(op, Ns.CardCmn + "SlotId"), typ = Text(op, Ns.CardCmn + "CardType");
            var karten = _karten.Where(k => k.Gesteckt && Sichtbar(op, GibTerminal(k.CtId))
                && (ctId == null || k.CtId == ctId) && (slot == null || k.Slot.ToString() == slot) && (typ == null || k.Typ == typ));
            return Antwort(op, true, new XElement(Ns.Card + "Cards", karten.Select(k => KarteXml(k))));
        }

        private XElement GetResourceInformation(XElement op)
        {
            string handle = Text(op, Ns.Conn + "CardHandle"), iccsn = Text(op, Ns.CardCmn + "Iccsn");
            string ctId = Text(op, Ns.CardCmn + "CtId"), slot = Text(op, Ns.CardCmn + "SlotId");
            Karte karte = handle != null ? GibKarte(handle)
                : _karten.FirstOrDefault(k => k.Gesteckt && (iccsn != null ? k.Iccsn == iccsn : ctId != null && slot != null && k.CtId == ctId && k.Slot.ToString() == slot));
            if (iccsn != null && karte == null) throw new KonnektorFehler(4008, "Keine gesteckte Karte mit ICCSN " + iccsn);
            var terminal = karte != null ? GibTerminal(karte.CtId) : ctId != null ? GibTerminal(ctId) : null;
            // The connector part is fixed: the same VPN statuses, and one inactive error state
            // stamped with the start time, whatever the terminals do. A Konnektor reports its
            // current states here.
            return Antwort(op, true, karte != null ? KarteXml(karte) : null, terminal != null ? TerminalXml(terminal) : null,
                new XElement(Ns.Conn + "Connector",
                    // The stand-in answers the TI's services (VSD check, ePA) itself; it has no SIS.
                    new XElement(Ns.Conn + "VPNTIStatus", new XElement(Ns.Conn + "ConnectionStatus", "Online"), new XElement(Ns.Conn + "Timestamp", _gestartet)),
                    new XElement(Ns.Conn + "VPNSISStatus", new XElement(Ns.Conn + "ConnectionStatus", "Offline"), new XElement(Ns.Conn + "Timestamp", _gestartet)),
                    new XElement(Ns.Conn + "OperatingState", new XElement(Ns.Conn + "ErrorState",
                        new XElement(Ns.Conn + "ErrorCondition", "EC_CardTerminal_Not_Available"),
                        new XElement(Ns.Conn + "Severity", "Error"), new XElement(Ns.Conn + "Type", "Operation"),
                        new XElement(Ns.Conn + "Value", false), new XElement(Ns.Conn + "ValidFrom", _gestartet)))));
        }

        private XElement Subscribe(XElement op)
        {
            var abo = new Abo
            {
                Id = Guid.NewGuid().ToString(), EventTo = Text(op, Ns.Evt + "EventTo"), Topic = Text(op, Ns.Evt + "Topic"),
                Filter = Text(op, Ns.Evt + "Filter"), Ende = DateTime.UtcNow.AddDays(1)
            };
            _abos.Add(abo);
            return Antwort(op, true, new XElement(Ns.Evt + "SubscriptionID", abo.Id), new XElement(Ns.Evt + "TerminationTime", abo.Ende));
        }

        private XElement Unsubscribe(XElement op)
        {
            string id = Text(op, Ns.Evt + "SubscriptionID"), eventTo = Text(op, Ns.Evt + "EventTo");
            if (_abos.RemoveAll(a => id != null ? a.Id == id : a.EventTo == eventTo) == 0 && id != null)
                throw new KonnektorFehler(4102, "Unbekannte SubscriptionID " + id);
            return Antwort(op, true);
        }

        private XElement GetSubscription(XElement op)
        {
            var id = Text(op, Ns.Evt + "SubscriptionID");
            return Antwort(op, true, new XElement(Ns.Evt + "Subscriptions", _abos.Where(a => id == null || a.Id == id).Select(a =>
                new XElement(Ns.Evt + "Subscription", new XElement(Ns.Evt + "SubscriptionID", a.Id), new XElement(Ns.Evt + "TerminationTime", a.Ende),
                    new XElement(Ns.Evt + "EventTo", a.EventTo), new XElement(Ns.Evt + "Topic", a.Topic),
                    a.Filter != null ? new XElement(Ns.Evt + "Filter", a.Filter) : null))));
        }

        private XElement RenewSubscriptions(XElement op)
        {
            var erneuert = op.Elements(Ns.Evt + "SubscriptionID").Select(e =>
            {
                var abo = _abos.FirstOrDefault(a => a.Id == e.Value) ?? throw new KonnektorFehler(4102, "Unbekannte SubscriptionID " + e.Value);
                abo.Ende = DateTime.UtcNow.AddDays(1);
                return new XElement(Ns.Evt + "SubscriptionRenewal", new XElement(Ns.Evt + "SubscriptionID", abo.Id), new XElement(Ns.Evt + "TerminationTime", abo.Ende));
            }).ToList();
            return Antwort(op, true, new XElement(Ns.Evt + "SubscribeRenewals", erneuert));
        }

        /// <summary>The card in the slot, else the first matching card beside the terminal is put in (as a person would).</summary>
        private XElement RequestCard(XElement op)
        {
            var terminal = GibTerminal(Text(op, Ns.CardCmn + "CtId"));
            int slot = int.Parse(Text(op, Ns.CardCmn + "SlotId"));
            var typ = Text(op, Ns.CardCmn + "CardType");
            var karte = _karten.FirstOrDefault(k => k.CtId == terminal.CtId && k.Slot == slot);
            bool schonDa = karte != null;
            if (!schonDa)
            {
                // When no matching card lies beside the terminal, this stub throws at once, unlike
                // a Konnektor, which waits up to the request's timeout for someone to insert a
                // card.
                karte = _karten.FirstOrDefault(k => k.CtId == terminal.CtId && !k.Gesteckt && (typ == null || k.Typ == typ))
                    ?? throw new KonnektorFehler(4008, "Keine Karte" + (typ != null ? " " + typ : "") + " an " + terminal.CtId + " gesteckt (Zeitüberschreitung)");
                Einstecken(karte, slot);
            }
            return Antwort(op, true, new XElement(Ns.Ct + "AlreadyInserted", schonDa), KarteXml(karte));
        }

        private XElement EjectCard(XElement op)
        {
            var handle = op.Element(Ns.Conn + "CardHandle")?.Value;
            string ctId = Text(op, Ns.CardCmn + "CtId"), slot = Text(op, Ns.CardCmn + "SlotId");
            var karte = handle != null ? GibKarte(handle)
                : _karten.FirstOrDefault(k => k.Gesteckt && k.CtId == ctId && k.Slot.ToString() == slot)
                  ?? throw new KonnektorFehler(4203, "Die Karte konnte nicht entnommen werden, da die Parameterkombination falsch ist");
            Ziehen(karte);
            return Antwort(op, true);
        }

        private XElement GetPinStatus(XElement op)
        {
            var karte = GibKarte(Text(op, Ns.Conn + "CardHandle"));
            var pin = GibPin(karte, Text(op, Ns.CardCmn + "PinTyp"));
            return Antwort(op, true, new XElement(Ns.Card + "PinStatus", pin.Status), new XElement(Ns.Card + "LeftTries", pin.Zaehler));
        }

        /// <summary>VerifyPin, ChangePin, UnblockPin, EnablePin, DisablePin, each with the entries typed at the terminal.</summary>
        private XElement PinOperation(XElement op)
        {
            var karte = GibKarte(Text(op, Ns.Conn + "CardHandle"));
            var pinTyp = Text(op, Ns.CardCmn + "PinTyp");
            var pin = GibPin(karte, pinTyp);
            string ergebnis;
            int uebrig;
            switch (op.Name.LocalName)
            {
                case "UnblockPin":
                    // The PUK unblocks; with SetNewPin the next entry is the new PIN.
                    if (pin.PukZaehler == 0) ergebnis = "WASBLOCKED";
                    else if (Eingabe(karte) != pin.Puk) ergebnis = --pin.PukZaehler == 0 ? "NOWBLOCKED" : "REJECTED";
                    else
                    {
                        ergebnis = "OK";
                        pin.PukZaehler--;
                        pin.Zaehler = 3;
                        pin.Status = "VERIFIABLE";
                        if ((bool?)op.Element(Ns.Card + "SetNewPin") == true) pin.Wert = Eingabe(karte);
                    }
                    uebrig = ergebnis == "OK" ? pin.Zaehler : pin.PukZaehler;
                    break;
                case "EnablePin":
                case "DisablePin":
                    // The holder confirms with the PIN; a disabled PIN is checked all the same.
                    var vorher = pin.Status;
                    if (vorher == "DISABLED") pin.Status = "VERIFIABLE";
                    ergebnis = PinAbfragen(karte, pinTyp, true);
                    if (ergebnis == "OK") pin.Status = op.Name.LocalName == "EnablePin" ? "VERIFIED" : "DISABLED";
                    else if (pin.Status != "BLOCKED") pin.Status = vorher;
                    uebrig = pin.Zaehler;
                    break;
                default:
                    // VerifyPin always asks; ChangePin asks the old PIN, then takes the next entry as the new one.
                    ergebnis = PinAbfragen(karte, pinTyp, true);
                    if (ergebnis == "OK" && op.Name.LocalName == "ChangePin") pin.Wert = Eingabe(karte);
                    uebrig = pin.Zaehler;
                    break;
            }
            return Antwort(op, true, new XElement(Ns.CardCmn + "PinResult", ergebnis), new XElement(Ns.CardCmn + "LeftTries", uebrig));
        }

        /// <summary>Sends the event about the card to every subscriber whose topic is the event's or above it.</summary>
        private void Melden(string topic, Karte karte)
        {
            foreach (var abo in _abos.Where(a => topic == a.Topic || topic.StartsWith(a.Topic.TrimEnd('/') + "/") || a.Topic == "/").ToList())
            {
                var ereignis = new XElement(Ns.Evt + "Event",
                    new XElement(Ns.Evt + "Topic", topic), new XElement(Ns.Evt + "Type", "Operation"),
                    new XElement(Ns.Evt + "Severity", "Info"), new XElement(Ns.Evt + "SubscriptionID", abo.Id),
                    new XElement(Ns.Evt + "Message", new[]
                    {
                        ("CardHandle", karte.Handle), ("CardType", karte.Typ), ("ICCSN", karte.Iccsn), ("CtID", karte.CtId),
                        ("SlotID", karte.Slot.ToString()), ("InsertTime", karte.Eingesteckt.ToString("yyyy-MM-ddTHH:mm:ssZ")),
                        ("CardHolderName", karte.Inhaber), ("KVNR", karte.Kvnr)
                    }.Select(p => new XElement(Ns.Evt + "Parameter", new XElement(Ns.Evt + "Key", p.Item1), new XElement(Ns.Evt + "Value", p.Item2 ?? "")))));
                var xml = Encoding.UTF8.GetBytes(ereignis.ToString(SaveOptions.DisableFormatting));
                var adresse = new Uri(abo.EventTo);
                try
                {
                    using (var tcp = new TcpClient(adresse.Host, adresse.Port))
                    {
                        var s = tcp.GetStream();
                        var laenge = BitConverter.GetBytes(xml.Length);
                        if (BitConverter.IsLittleEndian) Array.Reverse(laenge);
                        s.Write(Encoding.ASCII.GetBytes("CETP"), 0, 4);
                        s.Write(laenge, 0, 4);
                        s.Write(xml, 0, xml.Length);
                    }
                }
                catch (SocketException)
                {
                    // A subscriber that is not listening misses the event, as with the real Konnektor.
                }
            }
        }
    }
}
