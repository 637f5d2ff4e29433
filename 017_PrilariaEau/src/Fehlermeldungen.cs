/*
 * Maps three-digit error code strings to German notice texts addressed to a medical practice and
 * fills in their placeholders. The static constructor loads all twenty templates into a dictionary
 * once, before first use. GetMeldung looks up a code and substitutes the date, patient name and
 * insurer name. Most codes come in pairs: one text for a sick-note submission and one for its
 * cancellation (Stornomeldung). Every submission text except code 100 adds advice to post the
 * printed copy to the insurer if the fault cannot be fixed by the end of the next working day.
 */
using System;
using System.Collections.Generic;

namespace Prilaria.Eau
{
    public static class Fehlermeldungen
    {
        /// <summary>
        /// Keyed by code string with the default ordinal, case-sensitive comparer, so "100" matches
        /// but " 100" or "0100" do not.
        /// </summary>
        private static Dictionary<string, string> _dic;

        /// <summary>
        /// Runs once before the first access to the class. Add throws on a duplicate key, so
        /// registering a code twice would make the type fail to initialise, and every later call to
        /// GetMeldung would throw. The F fields are compile-time constants, so declaring them below
        /// this constructor does not matter.
        /// </summary>
        static Fehlermeldungen()
        {
            _dic = new Dictionary<string, string>();
            _dic.Add("100", F100);
            _dic.Add("101", F101);
            _dic.Add("102", F102);
            _dic.Add("103", F103);
            _dic.Add("104", F104);
            _dic.Add("105", F105);
            _dic.Add("201", F201);
            _dic.Add("202", F202);
            _dic.Add("203", F203);
            _dic.Add("204", F204);
            _dic.Add("301", F301);
            _dic.Add("303", F303);
            _dic.Add("304", F304);
            _dic.Add("305", F305);
            _dic.Add("307", F307);
            _dic.Add("309", F309);
            _dic.Add("310", F310);
            _dic.Add("311", F311);
            _dic.Add("313", F313);
            _dic.Add("314", F314);
        }

        /// <summary>
        /// Returns the filled-in text for a known code and null for an unknown one. Example:
        /// GetMeldung("201", d, p, k) returns F201 with the date placeholder replaced by d and the
        /// name placeholder replaced by p. k has no effect because F201 has no insurer placeholder.
        /// </summary>
        public static string GetMeldung(string code, string datum, string namePatient, string nameKasse)
        {
            // A null code makes TryGetValue throw ArgumentNullException; it is not turned into a
            // null result.
            if (_dic.TryGetValue(code, out string meldung))
            {
                // String.Replace replaces every occurrence and treats a null new value as empty,
                // so a null datum or name removes the placeholder instead of throwing. The stored
                // template stays unchanged because strings are immutable and only the local copy
                // is reassigned.
                meldung = meldung.Replace("<XX.XX.XXXX>", datum);
                meldung = meldung.Replace("<Vorname und Name>", namePatient);
                // Among the templates, only F100 contains this placeholder, and it contains it
                // twice; both occurrences are replaced.
                meldung = meldung.Replace("<Name der Krankenkasse>", nameKasse);
                return meldung;
            }
            // Codes absent from the table, such as 302, 306, 308 or 312, end up here, so callers
            // must handle null.
            return null;
        }

        /// <summary>
        /// Code 100: the submission went to an insurer where the person is not insured. The text
        /// tells the practice to resend to the responsible insurer once the current health card is
        /// presented. It is the only template that uses the insurer name.
        /// </summary>
        private const string F100 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Arbeitsunfähigkeitsbescheinigung für Ihren Patienten / Ihre Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Arbeitsunfähigkeitsdaten nicht an die korrekte Krankenkasse übermittelt werden konnten. Grund hierfür ist, dass die genannte Person nicht bei der <Name der Krankenkasse> versichert ist. Eventuell wurde eine veraltete elektronische Gesundheitskarte genutzt. Wenn Ihr Patient / Ihre Patientin Ihnen die aktuelle elektronische Gesundheitskarte vorlegt, muss eine erneute Übermittlung der Arbeitsunfähigkeitsdaten an die zuständige Krankenkasse erfolgen. Die Übermittlung der Daten von der <Name der Krankenkasse> an die aktuell zuständige Krankenkasse ist leider aus Datenschutzgründen nicht möglich.";

        /// <summary>
        /// Codes 101 and 102 share one reason: the file does not meet the technical specification.
        /// 101 is for a submission and 102 for a cancellation.
        /// </summary>
        private const string F101 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Arbeitsunfähigkeitsbescheinigung für Ihren Patienten / Ihre Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung der Arbeitsunfähigkeitsdaten aus technischen Gründen fehlgeschlagen ist. Grund hierfür ist, dass die übermittelte Datei nicht den technischen Vorgaben entspricht. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller und senden Sie die Daten danach erneut. Sollte eine Korrektur des Fehlers nach Rücksprache mit ihrem Softwarehersteller nicht bis Ende des nachfolgenden Werktages möglich sein, senden Sie bitte die AU-Bescheinigung (Ausdruck der Ausfertigung Krankenkasse) postalisch an die zuständige Krankenkasse.";

        private const string F102 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Stornomeldung der Arbeitsunfähigkeitsbescheinigung Ihres Patienten / Ihrer Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung der Stornomeldung aus technischen Gründen fehlgeschlagen ist. Grund hierfür ist, dass die übermittelte Datei nicht den technischen Vorgaben entspricht. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller und senden Sie die Daten danach erneut.";

        /// <summary>
        /// Codes 103 and 104: the file does not use the required character set, UTF-8 without BOM.
        /// 103 is for a submission and 104 for a cancellation.
        /// </summary>
        private const string F103 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Arbeitsunfähigkeitsbescheinigung für Ihren Patienten / Ihre Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung der Arbeitsunfähigkeitsdaten aus technischen Gründen fehlgeschlagen ist. Grund hierfür ist, dass die übermittelte Datei nicht den korrekten Zeichensatz „UTF-8 ohne BOM“ verwendet. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller und senden Sie die Daten danach erneut. Sollte eine Korrektur des Fehlers nach Rücksprache mit ihrem Softwarehersteller nicht bis Ende des nachfolgenden Werktages möglich sein, senden Sie bitte die AU-Bescheinigung (Ausdruck der Ausfertigung Krankenkasse) postalisch an die zuständige Krankenkasse.";

        private const string F104 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Stornomeldung der Arbeitsunfähigkeitsbescheinigung Ihres Patienten / Ihrer Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung der Stornomeldung aus technischen Gründen fehlgeschlagen ist. Grund hierfür ist, dass die übermittelte Datei nicht den korrekten Zeichensatz „UTF-8 ohne BOM“ verwendet. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller und senden Sie die Daten danach erneut.";

        /// <summary>
        /// Code 105 has no submission counterpart. A cancellation failed because the message to be
        /// cancelled had already been rejected as faulty, and the text only refers the practice to
        /// its software vendor, without asking for a resend.
        /// </summary>
        private const string F105 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Stornomeldung der Arbeitsunfähigkeitsbescheinigung Ihres Patienten / Ihrer Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung der Stornomeldung aus technischen Gründen fehlgeschlagen ist. Grund hierfür ist, dass die zu stornierende Nachricht im Vorfeld als fehlerhaft abgewiesen worden ist. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller.";


        /// <summary>
        /// The 2xx codes concern the signature on the transmitted data. 201 and 203 mean an invalid
        /// signature; 202 and 204 mean a signature that does not match the data. The first code of
        /// each pair is for a submission, the second for a cancellation.
        /// </summary>
        private const string F201 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Arbeitsunfähigkeitsbescheinigung für Ihren Patienten / Ihre Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung der Arbeitsunfähigkeitsdaten fehlgeschlagen ist. Grund hierfür ist, dass die aufgebrachte Signatur nicht gültig ist. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller und senden Sie die Daten danach erneut. Sollte eine Korrektur des Fehlers nach Rücksprache mit ihrem Softwarehersteller nicht bis Ende des nachfolgenden Werktages möglich sein, senden Sie bitte die AU-Bescheinigung (Ausdruck der Ausfertigung Krankenkasse) postalisch an die zuständige Krankenkasse.";

        private const string F202 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Arbeitsunfähigkeitsbescheinigung für Ihren Patienten / Ihre Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung der Arbeitsunfähigkeitsdaten fehlgeschlagen ist. Grund hierfür ist, dass die aufgebrachte Signatur nicht mit den übermittelten Daten übereinstimmt. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller und senden Sie die Daten danach erneut. Sollte eine Korrektur des Fehlers nach Rücksprache mit ihrem Softwarehersteller nicht bis Ende des nachfolgenden Werktages möglich sein, senden Sie bitte die AU-Bescheinigung (Ausdruck der Ausfertigung Krankenkasse) postalisch an die zuständige Krankenkasse.";

        private const string F203 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Stornomeldung der Arbeitsunfähigkeitsbescheinigung Ihres Patienten / Ihrer Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung der Stornomeldung fehlgeschlagen ist. Grund hierfür ist, dass die aufgebrachte Signatur nicht gültig ist. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller und senden Sie die Daten danach erneut.";

        private const string F204 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Stornomeldung der Arbeitsunfähigkeitsbescheinigung Ihres Patienten / Ihrer Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung der Stornomeldung fehlgeschlagen ist. Grund hierfür ist, dass die aufgebrachte Signatur nicht mit den übermittelten Daten übereinstimmt. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller und senden Sie die Daten danach erneut.";


        /// <summary>
        /// The 3xx codes concern the KIM message itself, and each cancellation text here has a
        /// submission twin with the same reason. 301 and 307: format not decryptable. 303 and 309:
        /// no signature. 304 and 310: signature format not checkable. 305 and 311: content not
        /// matching the signature. 314 and 313: no key available for decryption.
        /// </summary>
        private const string F301 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Stornomeldung der Arbeitsunfähigkeitsbescheinigung Ihres Patienten / Ihrer Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung fehlgeschlagen ist. Grund hierfür ist, dass die KIM-Nachricht zwar als eine verschlüsselte KIM-Nachricht gekennzeichnet wurde, aber auf Grund des falschen Formats nicht von der Krankenkasse entschlüsselt werden konnte. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller und senden Sie die Daten danach erneut.";
        private const string F303 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Stornomeldung der Arbeitsunfähigkeitsbescheinigung Ihres Patienten / Ihrer Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung fehlgeschlagen ist. Grund hierfür ist, dass für die KIM-Nachricht keine Signatur vorhanden ist. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller und senden Sie die Daten danach erneut.";
        private const string F304 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Stornomeldung der Arbeitsunfähigkeitsbescheinigung Ihres Patienten / Ihrer Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung fehlgeschlagen ist. Grund hierfür ist, dass die Signatur für die KIM-Nachricht aufgrund des falschen Formats nicht geprüft werden konnte. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller und senden Sie die Daten danach erneut.";
        private const string F305 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Stornomeldung der Arbeitsunfähigkeitsbescheinigung Ihres Patienten / Ihrer Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung fehlgeschlagen ist. Grund hierfür ist, dass die Signaturprüfung der KIM-Nachricht ergeben hat, dass der Nachrichteninhalt nicht zur Signatur passt. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller und senden Sie die Daten danach erneut.";
        /// <summary>
        /// The submission texts from here to 313 end with the advice to post the printed copy to
        /// the insurer, which their cancellation twins leave out.
        /// </summary>
        private const string F307 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Arbeitsunfähigkeitsbescheinigung Ihres Patienten / Ihrer Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung fehlgeschlagen ist. Grund hierfür ist, dass die KIM-Nachricht zwar als eine verschlüsselte KIM-Nachricht gekennzeichnet wurde, aber auf Grund des falschen Formats nicht von der Krankenkasse entschlüsselt werden konnte. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller und senden Sie die Daten danach erneut. Sollte eine Korrektur des Fehlers nach Rücksprache mit ihrem Softwarehersteller nicht bis Ende des nachfolgenden Werktages möglich sein, senden Sie bitte die AU-Bescheinigung (Ausdruck der Ausfertigung Krankenkasse) postalisch an die zuständige Krankenkasse.";
        private const string F309 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Arbeitsunfähigkeitsbescheinigung Ihres Patienten / Ihrer Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung fehlgeschlagen ist. Grund hierfür ist, dass für die KIM-Nachricht keine Signatur vorhanden ist. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller und senden Sie die Daten danach erneut. Sollte eine Korrektur des Fehlers nach Rücksprache mit ihrem Softwarehersteller nicht bis Ende des nachfolgenden Werktages möglich sein, senden Sie bitte die AU-Bescheinigung (Ausdruck der Ausfertigung Krankenkasse) postalisch an die zuständige Krankenkasse.";
        private const string F310 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Arbeitsunfähigkeitsbescheinigung Ihres Patienten / Ihrer Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung fehlgeschlagen ist. Grund hierfür ist, dass die Signatur für die KIM-Nachricht aufgrund des falschen Formats nicht geprüft werden konnte. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller und senden Sie die Daten danach erneut. Sollte eine Korrektur des Fehlers nach Rücksprache mit ihrem Softwarehersteller nicht bis Ende des nachfolgenden Werktages möglich sein, senden Sie bitte die AU-Bescheinigung (Ausdruck der Ausfertigung Krankenkasse) postalisch an die zuständige Krankenkasse.";
        private const string F311 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Arbeitsunfähigkeitsbescheinigung Ihres Patienten / Ihrer Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung fehlgeschlagen ist. Grund hierfür ist, dass die Signaturprüfung der KIM-Nachricht ergeben hat, dass der Nachrichteninhalt nicht zur Signatur passt. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller und senden Sie die Daten danach erneut. Sollte eine Korrektur des Fehlers nach Rücksprache mit ihrem Softwarehersteller nicht bis Ende des nachfolgenden Werktages möglich sein, senden Sie bitte die AU-Bescheinigung (Ausdruck der Ausfertigung Krankenkasse) postalisch an die zuständige Krankenkasse.";
        private const string F313 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Arbeitsunfähigkeitsbescheinigung Ihres Patienten / Ihrer Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung fehlgeschlagen ist. Grund hierfür ist, dass die KIM-Nachricht aufgrund eines nicht verfügbaren Schlüssels nicht entschlüsselt werden konnte. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller und senden Sie die Daten danach erneut. Sollte eine Korrektur des Fehlers nach Rücksprache mit ihrem Softwarehersteller nicht bis Ende des nachfolgenden Werktages möglich sein, senden Sie bitte die AU-Bescheinigung (Ausdruck der Ausfertigung Krankenkasse) postalisch an die zuständige Krankenkasse.";
        private const string F314 = "Sehr geehrte Arztpraxis, für die am <XX.XX.XXXX> übermittelte Stornomeldung der Arbeitsunfähigkeitsbescheinigung Ihres Patienten / Ihrer Patientin <Vorname und Name> müssen wir Ihnen leider mitteilen, dass die Übermittlung fehlgeschlagen ist. Grund hierfür ist, dass die KIM-Nachricht aufgrund eines nicht verfügbaren Schlüssels nicht entschlüsselt werden konnte. Wenden Sie sich bitte zur Behebung des Problems an Ihren Softwarehersteller und senden Sie die Daten danach erneut.";
    }
}
