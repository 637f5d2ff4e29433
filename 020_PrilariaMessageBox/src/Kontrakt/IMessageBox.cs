/*
 * Declares a contract for showing message dialogs, built on the WPF MessageBoxResult,
 * MessageBoxButton and MessageBoxImage types from System.Windows. Every overload except two comes
 * in a pair: one without an owner and one with a leading Window owner, which otherwise match. One
 * family of overloads grows a plain message with titel, answer buttons, an icon and a default
 * answer. A second family centres on an Exception and adds meldung, titel, buttons, anweisung,
 * fehlercode and, last, a FehlerReportParameter. The two unpaired members take one parameter
 * object from the DTOs namespace and return Aufzaehlungen.DialogAntwortTyp instead of
 * MessageBoxResult.
 */
using System;
using System.Windows;
using Prilaria.MessageBox.Kontrakt.DTOs;

namespace Prilaria.MessageBox.Kontrakt
{
    /// <summary>
    /// Only signatures live here, so any change to a member breaks every implementing class and
    /// every caller. Because so many overloads share leading String and reference-type parameters,
    /// a caller passing a bare null literal, e.g. Show(null, "x"), matches Show(String, String),
    /// Show(Window, String) and Show(Exception, String) together. That makes the call ambiguous and
    /// it will not compile until the null is cast.
    /// </summary>
    public interface IMessageBox
    {
        /// <summary>
        /// Each plain overload returns the WPF MessageBoxResult, so callers compare against values
        /// such as MessageBoxResult.OK or Yes. The owner variant on the next line is otherwise
        /// identical.
        /// </summary>
        MessageBoxResult Show(String meldung);
        MessageBoxResult Show(Window owner, String meldung);

        MessageBoxResult Show(String meldung, String titel);
        MessageBoxResult Show(Window owner, String meldung, String titel);

        /// <summary>
        /// antwortMoeglichkeiten is a MessageBoxButton, so the set of buttons an implementation can
        /// offer is bounded by that enum's values.
        /// </summary>
        MessageBoxResult Show(String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten);

        MessageBoxResult Show(Window owner,
                              String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten);

        /// <summary>
        /// defaultAntwort is itself a MessageBoxResult. Only a value that one of the chosen buttons
        /// can produce is meaningful, but the signature does not enforce this.
        /// </summary>
        MessageBoxResult Show(String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten,
                              MessageBoxResult defaultAntwort);

        MessageBoxResult Show(Window owner,
                              String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten,
                              MessageBoxResult defaultAntwort);

        /// <summary>
        /// This overload and the one at 25 both take four arguments and differ only in the enum
        /// type of the last one. Passing MessageBoxImage.Warning selects this member, and
        /// MessageBoxResult.No selects the other.
        /// </summary>
        MessageBoxResult Show(String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten,
                              MessageBoxImage icon);

        MessageBoxResult Show(Window owner,
                              String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten,
                              MessageBoxImage icon);

        /// <summary>
        /// This is the widest plain overload. No exception overload accepts a MessageBoxImage or a
        /// default answer, so an error dialog cannot pick those through this interface.
        /// </summary>
        MessageBoxResult Show(String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten,
                              MessageBoxImage icon,
                              MessageBoxResult defaultAntwort);

        MessageBoxResult Show(Window owner,
                              String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten,
                              MessageBoxImage icon,
                              MessageBoxResult defaultAntwort);

        /// <summary>
        /// This unpaired member is the only plain-message entry point without a Window parameter.
        /// Whatever owner or options it needs must come from the parameter object. It also returns
        /// DialogAntwortTyp, so its result cannot be compared with MessageBoxResult values
        /// directly.
        /// </summary>
        Aufzaehlungen.DialogAntwortTyp Show(NachrichtenFensterParameter parameter);

        /// <summary>
        /// The exception family begins here. None of these overloads takes buttons until 89, so the
        /// choice of buttons for shorter calls is left to the implementation.
        /// </summary>
        MessageBoxResult Show(Exception fehler);
        MessageBoxResult Show(Window owner, Exception fehler);

        /// <summary>
        /// When the Exception comes first, the strings that follow are anweisung and then
        /// fehlercode. Compare 80, where the strings before the Exception are meldung and titel.
        /// The position of the Exception therefore decides what each string means, and a call like
        /// Show(ex, "a", "b") lands at 68, not 80.
        /// </summary>
        MessageBoxResult Show(Exception fehler, String anweisung);
        MessageBoxResult Show(Window owner, Exception fehler, String anweisung);

        MessageBoxResult Show(Exception fehler, String anweisung, String fehlercode);
        MessageBoxResult Show(Window owner, Exception fehler, String anweisung, String fehlercode);

        /// <summary>
        /// A String before the Exception is always meldung. Here a single leading string differs
        /// from 65 only by argument order, so swapping the two arguments silently calls a different
        /// member.
        /// </summary>
        MessageBoxResult Show(String meldung, Exception fehler);
        MessageBoxResult Show(Window owner, String meldung, Exception fehler);

        MessageBoxResult Show(String meldung, Exception fehler, String anweisung);
        MessageBoxResult Show(Window owner, String meldung, Exception fehler, String anweisung);

        MessageBoxResult Show(String meldung, Exception fehler, String anweisung, String fehlercode);
        MessageBoxResult Show(Window owner, String meldung, Exception fehler, String anweisung, String fehlercode);

        /// <summary>
        /// The first two strings are meldung and titel, and the trailing strings after the
        /// Exception are anweisung and fehlercode, as at 65.
        /// </summary>
        MessageBoxResult Show(String meldung, String titel, Exception fehler);
        MessageBoxResult Show(Window owner, String meldung, String titel, Exception fehler);

        MessageBoxResult Show(String meldung, String titel, Exception fehler, String anweisung);
        MessageBoxResult Show(Window owner, String meldung, String titel, Exception fehler, String anweisung);

        MessageBoxResult Show(String meldung, String titel, Exception fehler, String anweisung, String fehlercode);
        MessageBoxResult Show(Window owner, String meldung, String titel, Exception fehler, String anweisung, String fehlercode);

        /// <summary>
        /// From here on the exception overloads place MessageBoxButton between titel and the
        /// Exception. That keeps the same String, String, ... prefix as the plain overloads at 16.
        /// </summary>
        MessageBoxResult Show(String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten,
                              Exception fehler);

        MessageBoxResult Show(Window owner,
                              String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten,
                              Exception fehler);

        MessageBoxResult Show(String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten,
                              Exception fehler,
                              String anweisung);

        MessageBoxResult Show(Window owner,
                              String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten,
                              Exception fehler,
                              String anweisung);

        /// <summary>
        /// This is the widest overload without a report parameter. Each shorter exception overload
        /// above drops trailing or leading arguments from this shape without reordering the rest.
        /// </summary>
        MessageBoxResult Show(String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten,
                              Exception fehler,
                              String anweisung,
                              String fehlercode);

        MessageBoxResult Show(Window owner,
                              String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten,
                              Exception fehler,
                              String anweisung,
                              String fehlercode);

        /// <summary>
        /// The overloads from here to 263 repeat the exception family above, each with a
        /// FehlerReportParameter appended as the final argument. Adding it never moves any other
        /// parameter.
        /// </summary>
        MessageBoxResult Show(Exception fehler,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(Window owner,
                              Exception fehler,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(Exception fehler,
                              String anweisung,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(Window owner,
                              Exception fehler,
                              String anweisung,
                              FehlerReportParameter fehlerReportParameter);

        /// <summary>
        /// The lowercase string here and the String used elsewhere are the same type, so this
        /// member has the same parameter types as a String-based signature would.
        /// </summary>
        MessageBoxResult Show(Exception fehler,
                              string anweisung,
                              string fehlercode,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(Window owner,
                              Exception fehler,
                              string anweisung,
                              string fehlercode,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(String meldung,
                              Exception fehler,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(Window owner,
                              String meldung,
                              Exception fehler,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(String meldung,
                              Exception fehler,
                              String anweisung,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(Window owner,
                              String meldung,
                              Exception fehler,
                              String anweisung,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(String meldung,
                              Exception fehler,
                              String anweisung,
                              string fehlercode,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(Window owner,
                              String meldung,
                              Exception fehler,
                              String anweisung,
                              string fehlercode,
                              FehlerReportParameter fehlerReportParameter);

        /// <summary>
        /// This matches 80 with the report parameter appended. A call that omits the report
        /// parameter resolves to 80, not here.
        /// </summary>
        MessageBoxResult Show(String meldung,
                              String titel,
                              Exception fehler,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(Window owner,
                              String meldung,
                              String titel,
                              Exception fehler,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(String meldung,
                              String titel,
                              Exception fehler,
                              String anweisung,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(Window owner,
                              String meldung,
                              String titel,
                              Exception fehler,
                              String anweisung,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(String meldung,
                              String titel,
                              Exception fehler,
                              String anweisung,
                              string fehlercode,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(Window owner,
                              String meldung,
                              String titel,
                              Exception fehler,
                              String anweisung,
                              string fehlercode,
                              FehlerReportParameter fehlerReportParameter);

        /// <summary>
        /// This matches 89 plus the report parameter. The buttons still sit right after titel.
        /// </summary>
        MessageBoxResult Show(String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten,
                              Exception fehler,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(Window owner,
                              String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten,
                              Exception fehler,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten,
                              Exception fehler,
                              String anweisung,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(Window owner,
                              String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten,
                              Exception fehler,
                              String anweisung,
                              FehlerReportParameter fehlerReportParameter);

        /// <summary>
        /// This is the widest String-based overload in the interface, covering every argument that
        /// the exception family can take.
        /// </summary>
        MessageBoxResult Show(String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten,
                              Exception fehler,
                              String anweisung,
                              String fehlercode,
                              FehlerReportParameter fehlerReportParameter);

        MessageBoxResult Show(Window owner,
                              String meldung,
                              String titel,
                              MessageBoxButton antwortMoeglichkeiten,
                              Exception fehler,
                              String anweisung,
                              String fehlercode,
                              FehlerReportParameter fehlerReportParameter);

        /// <summary>
        /// Like 60, this member stands alone, without an owner twin, and returns DialogAntwortTyp.
        /// It is the error counterpart that takes all its inputs from one FehlerFensterParameter
        /// object.
        /// </summary>
        Aufzaehlungen.DialogAntwortTyp Show(FehlerFensterParameter parameter);
    }
}
