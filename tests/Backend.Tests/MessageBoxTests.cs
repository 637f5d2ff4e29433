/*
 * Checks how the two dialog controllers validate button pairs, and what error-report data is built
 * from an exception chain, reaching their private ValidiereListe by reflection. The message window
 * rejects an invalid list by throwing MessageBoxException with a specific error code. The error
 * window instead replaces the list with a single OK button.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Prilaria.Logger;
using Prilaria.MessageBox.Controller;
using Prilaria.MessageBox.Kontrakt.Ausnahmen;
using Prilaria.MessageBox.Kontrakt.DTOs;
using Prilaria.MessageBox.Model;
using Xunit;
using static Prilaria.MessageBox.Kontrakt.Aufzaehlungen;

namespace Backend.Tests
{
    // The windows and the MessageBoxButton/-Result mapping are WPF types, which Mono lacks: these tests stop before the window.
    public class MessageBoxTests
    {
        /// <summary>
        /// Binding flags for the controllers' private instance methods.
        /// </summary>
        private const BindingFlags Intern = BindingFlags.NonPublic | BindingFlags.Instance;

        [Fact]
        public void NachrichtenFenster_WeistUngueltigeTastenMitFehlercodeAb()
        {
            var controller = new NachrichtenFensterController(new NLogger());
            var pruefen = typeof(NachrichtenFensterController).GetMethod("ValidiereListe", Intern);
            // Invoke wraps the thrown exception in TargetInvocationException, so the helper
            // unwraps InnerException to read its DialogFehlerCode.
            Func<TastenPaar[], MessageBoxFehlerCode> code = paare => ((MessageBoxException)Assert.Throws<TargetInvocationException>(
                () => pruefen.Invoke(controller, new object[] { new List<TastenPaar>(paare) })).InnerException).DialogFehlerCode;

            // Three rejected inputs: an empty list, a pair using None, and two pairs with the same
            // answer type.
            Assert.Equal(MessageBoxFehlerCode.TastenPaareLeer, code(new TastenPaar[0]));
            Assert.Equal(MessageBoxFehlerCode.VerwendungDialogAntwortTypNone, code(new[] { new TastenPaar(DialogAntwortTyp.None, "x") }));
            Assert.Equal(MessageBoxFehlerCode.GleicherDialogAntwortTypInTastenPaare, code(new[] { new TastenPaar(DialogAntwortTyp.Ja, "1"), new TastenPaar(DialogAntwortTyp.Ja, "2") }));
        }

        [Fact]
        public void FehlerFenster_ErsetztUngueltigeTastenUndFuelltDieReportDaten()
        {
            var controller = new FehlerFensterController(new NLogger());
            var doppelt = new List<TastenPaar> { new TastenPaar(DialogAntwortTyp.Ja, "1"), new TastenPaar(DialogAntwortTyp.Ja, "2") };
            // The same duplicate list does not throw here; it comes back as a list holding one OK
            // pair.
            var tasten = (List<TastenPaar>)typeof(FehlerFensterController).GetMethod("ValidiereListe", Intern).Invoke(controller, new object[] { doppelt });
            Assert.Equal(DialogAntwortTyp.OK, Assert.Single(tasten).Antwort);

            Exception fehler;
            // Throwing and catching gives fehler a StackTrace, which an exception that was never
            // thrown would leave null.
            try { throw new InvalidOperationException("Laden fehlgeschlagen.", new System.IO.FileNotFoundException("Datei fehlt")); }
            catch (Exception e) { fehler = e; }
            var meldungen = controller.SammelAlleFehlerNachrichten(fehler);
            var daten = Umwandlung.WandelFRParameterInFRDatenUm(
                new FehlerReportParameter("1", "123", "AP1", "", "/el", "/lokal", "", "", "Kopf", false), fehler, meldungen);

            // The outer message's final period becomes ", weil", followed by the inner message and
            // then the outer stack trace.
            Assert.Equal(new[] { "Laden fehlgeschlagen, weil", "Datei fehlt", fehler.StackTrace }, daten.Meldungen);
            // From the parameter positions, the third value becomes Arbeistplatz and the sixth
            // becomes ElLokalPfad.
            Assert.Equal("AP1", daten.Arbeistplatz);
            Assert.Equal("/lokal", daten.ElLokalPfad);
        }
    }
}
