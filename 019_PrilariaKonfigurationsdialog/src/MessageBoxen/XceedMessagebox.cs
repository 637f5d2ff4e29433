/*
 * Wraps the Xceed WPF Toolkit message box with fixed buttons and icons for information, error and
 * question prompts. All methods except the last overload attach the box to the shared static
 * ParentWindow, so that field should be assigned before they are called. The three-button variants
 * relabel Yes, No and Cancel through a Style whose setters target the Xceed button-content
 * properties. They return which of those buttons was pressed.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using Xceed.Wpf.Toolkit;
using System.Windows;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace Prilaria.Konfigurationsdialog.MessageBoxen
{
    internal static class XceedMessagebox
    {
        /// <summary>
        /// Owner window for every method except the overload that takes its own parentWindow;
        /// nothing in this class assigns it.
        /// </summary>
        internal static Window ParentWindow;
        
        internal static void NeueInfoMessagebox(String nachricht, String caption)
        {
            MessageBox.Show(ParentWindow, nachricht, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        
        internal static void NeueFehlerMessagebox(String fehlermeldung, String caption, bool nutzerSollErneutVersuchen = true)
        {
            // With the default true, a line asking the user to try again is appended after a
            // newline, so the text "Fehler" is shown as "Fehler\nBitte versuchen Sie es erneut!".
            if (nutzerSollErneutVersuchen)
                MessageBox.Show(ParentWindow, fehlermeldung + "\nBitte versuchen Sie es erneut!", caption, MessageBoxButton.OK, MessageBoxImage.Error);
            else
                MessageBox.Show(ParentWindow, fehlermeldung, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }
        
        /// <summary>
        /// A plain Yes/No question.
        /// </summary>
        internal static MessageBoxResult MessageboxMitEntscheidung(String fragestellung, String caption)
        {
            return MessageBox.Show(ParentWindow, fragestellung, caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        internal static MessageBoxResult MessageboxMitEntscheidung(String fragestellung, String caption, String labelMoeglichkeitA,
                                                                      String labelMoeglichkeitB, String labelMoeglichkeitC = "Abbrechen")
        {            
            // A new Style is built on each call. Yes carries label A, No carries label B and
            // Cancel carries label C, so a result of MessageBoxResult.Yes means option A was
            // chosen. Label C defaults to "Abbrechen".
            Style xceedMessageBox = new Style();

            xceedMessageBox.Setters.Add(new Setter(MessageBox.YesButtonContentProperty, labelMoeglichkeitA)); // set the wording for the Yes Button
            xceedMessageBox.Setters.Add(new Setter(MessageBox.NoButtonContentProperty, labelMoeglichkeitB));  // set the wording for the No Button
            xceedMessageBox.Setters.Add(new Setter(MessageBox.CancelButtonContentProperty, labelMoeglichkeitC));  // set the wording for the Cancel Button

            return MessageBox.Show(ParentWindow, fragestellung, caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, xceedMessageBox);
        }
        
        /// <summary>
        /// Works the same as the overload above, but the box is owned by the given window instead
        /// of the shared ParentWindow.
        /// </summary>
        internal static MessageBoxResult MessageboxMitEntscheidung(Window parentWindow, String fragestellung, String caption, String labelMoeglichkeitA,
                                                                          String labelMoeglichkeitB, String labelMoeglichkeitC = "Abbrechen")
        {
            Style xceedMessageBox = new Style();

            xceedMessageBox.Setters.Add(new Setter(MessageBox.YesButtonContentProperty, labelMoeglichkeitA)); // set the wording for the Yes Button
            xceedMessageBox.Setters.Add(new Setter(MessageBox.NoButtonContentProperty, labelMoeglichkeitB));  // set the wording for the No Button
            xceedMessageBox.Setters.Add(new Setter(MessageBox.CancelButtonContentProperty, labelMoeglichkeitC));  // set the wording for the Cancel Button

            return MessageBox.Show(parentWindow, fragestellung, caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, xceedMessageBox);           
        }
    }
}
