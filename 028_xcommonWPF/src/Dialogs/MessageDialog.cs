/*
 * Builds a configurable message dialog and shows it, either blocking or as a task. Static
 * factories pick a dialog type and a fixed or caller-supplied button set, and setter methods add
 * optional content, images, default buttons and close results. Show and ShowAsync then hand the
 * configured object to MessageDialogInternal. CreateDialog is the shared step: it rewrites button
 * titles, picks the default and cancel buttons, presets the result for closing without a button
 * and, when XAML content is present, registers named elements and hooks the variable callbacks.
 * Extra text is either a plain string or a list of inline objects, and the clipboard text is
 * rebuilt whenever that list changes. Changes made after CreateDialog are not reflected in the
 * defaults, cancel flag and preset result it computes.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using x.common.WPF.Controls;
using x.common.WPF.Dialogs.MessageDialogXaml;
using x.common.WPF.Tools;
using x.common.WPF.ViewModel;

namespace x.common.WPF.Dialogs
{
    /// <summary>
    /// Holds the dialog's content and options; CreateDialog passes this instance itself to
    /// MessageDialogInternal when the window is built.
    /// </summary>
    public class MessageDialog : INotifyPropertyChanged
    {
        public string Message { get; private set; }

        public string AdditionalText { get; private set; }

        /// <summary>
        /// Set only by the inline constructor and SetXamlContent; it stays null when the extra text
        /// is a plain string or an empty list was passed.
        /// </summary>
        public List<object> AdditionalTextInlines { get; private set; }

        public string Title { get; private set; }

        public DialogType DlgType { get; private set; }

        /// <summary>
        /// Order matters here: unless set otherwise, CreateDialog makes the first entry the default
        /// and the last one the cancel button, and UpdateButtonEnablement maps the first three
        /// entries by index.
        /// </summary>
        public List<ButtonInfo> Buttons { get; private set; }

        /// <summary>
        /// Filled only by SetUseCommandLinks(true); when no default is set explicitly, its first
        /// entry takes precedence over Buttons.
        /// </summary>
        public List<CommandLinkInfo> CommandLinks { get; private set; }

        public object LowerAreaContent { get; private set; }

        public object ButtonAreaContent { get; private set; }

        public ImageSource CustomImageSource { get; private set; }

        public double CustomImageWidth { get; private set; }

        /// <summary>
        /// Plain-text form of the extra text. The string constructor copies the string, while the
        /// inline constructor and SetXamlContent rebuild it from the inlines.
        /// </summary>
        public string AdditionalTextForClipboard { get; set; }

        /// <summary>
        /// Handlers are neither stored nor invoked, so this class raises no change notification of
        /// its own.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Receives the dialog window's handle and a parameter string; InvokeButtonClickCallback
        /// raises it only after all variable values have been reported.
        /// </summary>
        public event Action<IntPtr, string> ButtonClickCallback;

        /// <summary>
        /// Receives a variable name and its value for every element in the window that carries a
        /// variable name; a null value arrives as an empty string.
        /// </summary>
        public event Action<string, string> VariableValueCallback;

        private string _automationId = "MessageDialog";

        /// <summary>
        /// Null means the last button decides: CreateDialog then marks that button as cancel and
        /// uses its result when the window is closed without a button.
        /// </summary>
        private DialogResult? _resultForCloseButton = null;

        /// <summary>
        /// Passed to the MessageDialogInternal constructor; SizeToContent sets it and nothing
        /// resets it.
        /// </summary>
        private bool _sizeToContent = false;
        /// <summary>
        /// Set by SetXamlContent; it makes CreateDialog hook Closing for the variable callbacks and
        /// register named elements with the window.
        /// </summary>
        private bool _hasXamlContent = false;

        public static MessageDialog CreateError(string message, string additionalText, string title)
        {
            return CreateErrorInternal(message, title, additionalText);
        }

        public static MessageDialog CreateErrorWithInlines(string message, List<object> additionalText, string title)
        {
            return CreateErrorInternal(message, title, additionalTextInlines: additionalText);
        }

        private static MessageDialog CreateErrorInternal(string message, string title, string additionalText = "",
            List<object> additionalTextInlines = null)
        {
            // A non-null list selects the inline constructor, which still treats an empty list as
            // having no extra text.
            MessageDialog dialog = additionalTextInlines != null
                ? new MessageDialog(message, additionalTextInlines, title, DialogType.Error)
                : new MessageDialog(message, additionalText, title, DialogType.Error);
            dialog.Buttons.Add(new ButtonInfo("Schließen", DialogResult.Schliessen));
            return dialog;
        }

        public static MessageDialog CreateWarning(string message, string additionalText, string title, WarningButtons buttons, params string[] customButtons)
        {
            return CreateWarningInternal(message, title, buttons, additionalText, null, customButtons);
        }

        public static MessageDialog CreateWarningWithInlines(string message, List<object> additionalText, string title, WarningButtons buttons, params string[] customButtons)
        {
            return CreateWarningInternal(message, title, buttons, "", additionalText, customButtons);
        }

        private static MessageDialog CreateWarningInternal(string message, string title, WarningButtons buttons,
            string additionalText = "", List<object> additionalTextInlines = null, params string[] customButtons)
        {
            MessageDialog dialog = additionalTextInlines != null
                ? new MessageDialog(message, additionalTextInlines, title, DialogType.Warning)
                : new MessageDialog(message, additionalText, title, DialogType.Warning);

            // customButtons must hold as many labels as the chosen set reads: one for
            // CustomAbbrechen and two for CustomCustomAbbrechen, otherwise indexing throws. A
            // value that matches no case leaves Buttons empty, and CreateDialog then fails on
            // First and Last.
            switch (buttons)
            {
                case WarningButtons.JaNein:
                    dialog.Buttons.Add(new ButtonInfo("&Ja", DialogResult.Ja));
                    dialog.Buttons.Add(new ButtonInfo("&Nein", DialogResult.Nein));
                    break;
                case WarningButtons.CustomAbbrechen:
                    dialog.Buttons.Add(new ButtonInfo(customButtons[0], DialogResult.Custom1));
                    dialog.Buttons.Add(new ButtonInfo("Abbrechen", DialogResult.Abbrechen));
                    break;
                case WarningButtons.CustomCustomAbbrechen:
                    dialog.Buttons.Add(new ButtonInfo(customButtons[0], DialogResult.Custom1));
                    dialog.Buttons.Add(new ButtonInfo(customButtons[1], DialogResult.Custom2));
                    dialog.Buttons.Add(new ButtonInfo("Abbrechen", DialogResult.Abbrechen));
                    break;
                case WarningButtons.OkAbbrechen:
                    dialog.Buttons.Add(new ButtonInfo("OK", DialogResult.Ok));
                    dialog.Buttons.Add(new ButtonInfo("Abbrechen", DialogResult.Abbrechen));
                    break;
            }

            return dialog;
        }

        public static MessageDialog CreateNotification(string message, string additionalText, string title)
        {
            return CreateNotificationInternal(message, title, additionalText);
        }

        public static MessageDialog CreateNotificationWithInlines(string message, List<object> additionalText, string title)
        {
            return CreateNotificationInternal(message, title, additionalTextInlines: additionalText);
        }

        private static MessageDialog CreateNotificationInternal(string message, string title, string additionalText = "",
            List<object> additionalTextInlines = null)
        {
            MessageDialog dialog = additionalTextInlines != null
                ? new MessageDialog(message, additionalTextInlines, title, DialogType.Notification)
                : new MessageDialog(message, additionalText, title, DialogType.Notification);
            dialog.Buttons.Add(new ButtonInfo("OK", DialogResult.Ok));
            return dialog;
        }

        public static MessageDialog CreateConfirmation(string message, string additionalText, string title, ConfirmationButtons buttons, params string[] customButtons)
        {
            return CreateConfirmationInternal(message, title, buttons, additionalText, null, customButtons);
        }

        public static MessageDialog CreateConfirmationWithInlines(string message, List<object> additionalText, string title, ConfirmationButtons buttons, params string[] customButtons)
        {
            return CreateConfirmationInternal(message, title, buttons, "", additionalText, customButtons);
        }

        private static MessageDialog CreateConfirmationInternal(string message, string title, ConfirmationButtons buttons,
            string additionalText = "", List<object> additionalTextInlines = null, params string[] customButtons)
        {
            MessageDialog dialog = additionalTextInlines != null
                ? new MessageDialog(message, additionalTextInlines, title, DialogType.Confirmation)
                : new MessageDialog(message, additionalText, title, DialogType.Confirmation);

            // Custom labels are read by position, so CustomCustomCustom and
            // CustomCustomCustomAbbrechen need three. Where a fixed cancel button is appended
            // last, it also becomes the default close result.
            switch (buttons)
            {
                case ConfirmationButtons.JaNein:
                    dialog.Buttons.Add(new ButtonInfo("&Ja", DialogResult.Ja));
                    dialog.Buttons.Add(new ButtonInfo("&Nein", DialogResult.Nein));
                    break;
                case ConfirmationButtons.CustomAbbrechen:
                    dialog.Buttons.Add(new ButtonInfo(customButtons[0], DialogResult.Custom1));
                    dialog.Buttons.Add(new ButtonInfo("Abbrechen", DialogResult.Abbrechen));
                    break;
                case ConfirmationButtons.CustomCustomAbbrechen:
                    dialog.Buttons.Add(new ButtonInfo(customButtons[0], DialogResult.Custom1));
                    dialog.Buttons.Add(new ButtonInfo(customButtons[1], DialogResult.Custom2));
                    dialog.Buttons.Add(new ButtonInfo("Abbrechen", DialogResult.Abbrechen));
                    break;
                case ConfirmationButtons.CustomCustom:
                    dialog.Buttons.Add(new ButtonInfo(customButtons[0], DialogResult.Custom1));
                    dialog.Buttons.Add(new ButtonInfo(customButtons[1], DialogResult.Custom2));
                    break;
                case ConfirmationButtons.SpeichernNichtSpeichernAbbrechen:
                    dialog.Buttons.Add(new ButtonInfo("&Speichern", DialogResult.Speichern));
                    dialog.Buttons.Add(new ButtonInfo("&Nicht speichern", DialogResult.NichtSpeichern));
                    dialog.Buttons.Add(new ButtonInfo("Abbrechen", DialogResult.Abbrechen));
                    break;
                case ConfirmationButtons.CustomCustomCustom:
                    dialog.Buttons.Add(new ButtonInfo(customButtons[0], DialogResult.Custom1));
                    dialog.Buttons.Add(new ButtonInfo(customButtons[1], DialogResult.Custom2));
                    dialog.Buttons.Add(new ButtonInfo(customButtons[2], DialogResult.Custom3));
                    break;
                case ConfirmationButtons.CustomCustomCustomAbbrechen:
                    dialog.Buttons.Add(new ButtonInfo(customButtons[0], DialogResult.Custom1));
                    dialog.Buttons.Add(new ButtonInfo(customButtons[1], DialogResult.Custom2));
                    dialog.Buttons.Add(new ButtonInfo(customButtons[2], DialogResult.Custom3));
                    dialog.Buttons.Add(new ButtonInfo("Abbrechen", DialogResult.Abbrechen));
                    break;
            }

            return dialog;
        }

        /// <summary>
        /// Returned by Show and ShowAsync; it also identifies buttons for SetDefaultButton and
        /// SetResultForCloseButton.
        /// </summary>
        public enum DialogResult
        {
            Abbrechen,
            Schliessen,
            Ja,
            Nein,
            Custom1,
            Custom2,
            Ok,
            Speichern,
            NichtSpeichern,
            Custom3
        }

        public enum DialogType
        {
            Error,
            Warning,
            Notification,
            Confirmation
        }

        public enum WarningButtons
        {
            JaNein,
            CustomAbbrechen,
            CustomCustomAbbrechen,
            OkAbbrechen
        }

        public enum ConfirmationButtons
        {
            JaNein,
            CustomAbbrechen,
            CustomCustomAbbrechen,
            CustomCustom,
            SpeichernNichtSpeichernAbbrechen,
            CustomCustomCustom,
            CustomCustomCustomAbbrechen,
        }

        /// <summary>
        /// Describes one dialog button. Only IsEnabled raises change notification, through
        /// SetProperty from ViewModelBase; the other setters are plain auto-properties.
        /// </summary>
        public class ButtonInfo : ViewModelBase
        {

            public ButtonInfo(string title, DialogResult result)
            {
                Title = title;
                Result = result;
            }

            public string Title { get; set; }

            public DialogResult Result { get; set; }

            public bool IsDefault { get; set; }

            private bool _isEnabled = true;
            public bool IsEnabled
            {
                get
                {
                    return _isEnabled;
                }

                set
                {
                    SetProperty(nameof(IsEnabled), ref _isEnabled, value);
                }
            }

            public bool IsCancel { get; set; }
        }

        public class CommandLinkInfo : ButtonInfo
        {
            public string AdditionalText { get; set; }

            internal CommandLinkInfo(string title, DialogResult result)
                : base(title, result)
            {
                // Alles bis zum ersten Zeilenumbruch ist der Titel, danach die Zusatzinformation
                int idx = title.IndexOfAny(new char[] { '\r', '\n' });
                // Example: "Open\r\nMore info" gives idx 4, so Title becomes "Open" and
                // Substring(5), which is "\nMore info", is trimmed to "More info". Without a line
                // break the whole title is kept and AdditionalText stays null.
                if (idx != -1)
                {
                    Title = title.Substring(0, idx);
                    AdditionalText = title.Substring(idx + 1).TrimStart(new char[] { '\r', '\n' });
                }
            }
        }

        /// <summary>
        /// Plain-text constructor: the same string becomes both AdditionalText and the clipboard
        /// text.
        /// </summary>
        private MessageDialog(string message, string additionalText, string title, DialogType type)
        {
            Message = message;
            AdditionalText = additionalText;
            AdditionalTextInlines = null;
            AdditionalTextForClipboard = additionalText;
            Title = title;
            DlgType = type;
            Buttons = new List<ButtonInfo>();
            CommandLinks = new List<CommandLinkInfo>();

            // Any dialog with exactly this title is rejected by throwing, after all the fields
            // have already been set.
            if (title == "Meldung")
            {
                throw new Exception("Ungültiger Titel");
            }
        }

        private MessageDialog(string message, List<object> additionalText, string title, DialogType type)
        {
            Message = message;
            AdditionalText = string.Empty;
            // An empty list is turned into null, so later checks for inline content need only a
            // null test; in that case the clipboard text also stays null.
            AdditionalTextInlines = additionalText is { Count: > 0 } ? additionalText : null;
            if (AdditionalTextInlines != null)
            {
                // Each inline is turned into text by GetTextOfInline and the results are joined
                // without separators; string.Join treats null results as empty.
                AdditionalTextForClipboard = string.Join(string.Empty, AdditionalTextInlines.Select(GetTextOfInline));
            }
            Title = title;
            DlgType = type;
            Buttons = new List<ButtonInfo>();
            CommandLinks = new List<CommandLinkInfo>();

            if (title == "Meldung")
            {
                throw new Exception("Ungültiger Titel");
            }
        }

        /// <summary>
        /// Hyperlinks recurse over their own inlines. HyperlinkButton and Label yield text only
        /// when their content is a string. Any other type, including the Span and Decorator
        /// wrappers that SetXamlContent adds, yields null.
        /// </summary>
        private string GetTextOfInline(object arg)
        {
            if (arg is string str)
            {
                return str;
            }

            if (arg is Run run)
            {
                return run.Text;
            }

            if (arg is Hyperlink hyperlink)
            {
                return string.Join(string.Empty, hyperlink.Inlines.Select(GetTextOfInline));
            }

            if (arg is LineBreak)
            {
                return Environment.NewLine;
            }

            if (arg is HyperlinkButton hyperlinkButton)
            {
                return hyperlinkButton.Content as string;
            }

            if (arg is Label label)
            {
                return label.Content as string;
            }

            if (arg is TextBlock textBlock)
            {
                return textBlock.Text;
            }

            return null;
        }

        /// <summary>
        /// Only records the choice; it takes effect when CreateDialog next builds a window.
        /// </summary>
        public void SizeToContent()
        {
            _sizeToContent = true;
        }

        public void SetLowerAreaContent(object content)
        {
            LowerAreaContent = content;
        }

        /// <summary>
        /// Replaces any earlier lower-area content; IsLowerAreaCheckBoxChecked reads the state back
        /// from this same control.
        /// </summary>
        public void SetLowerAreaCheckBox(string text, bool isChecked)
        {
            LowerAreaContent = new AdvancedCheckBox() { Content = text, IsChecked = isChecked };
        }

        public bool IsLowerAreaCheckBoxChecked()
        {
            // Returns false when the lower area is empty, holds other content, or the check box is
            // not checked.
            return LowerAreaContent is AdvancedCheckBox { IsChecked: true };
        }

        public void SetButtonAreaContent(object content)
        {
            ButtonAreaContent = content;
        }

        /// <summary>
        /// Sets IsDefault on every matching entry in both lists and clears it on all others. If
        /// nothing matches, CreateDialog falls back to the first command link, or else the first
        /// button.
        /// </summary>
        public void SetDefaultButton(DialogResult defaultDialogResult)
        {
            foreach (var btn in Buttons)
            {
                btn.IsDefault = btn.Result == defaultDialogResult;
            }

            foreach (var btn in CommandLinks)
            {
                btn.IsDefault = btn.Result == defaultDialogResult;
            }
        }

        /// <summary>
        /// Only Buttons receive IsCancel; command links are never marked. The stored result becomes
        /// the preset dialog result even if no button carries it.
        /// </summary>
        public void SetResultForCloseButton(DialogResult resultForCloseButton)
        {
            _resultForCloseButton = resultForCloseButton;
            foreach (var btn in Buttons)
            {
                btn.IsCancel = btn.Result == resultForCloseButton;
            }
        }

        public DialogResult Show(Window? owner)
        {
            // EnsureHandle creates the owner's window handle if it does not exist yet, so a real
            // handle reaches MessageDialogInternal.
            var ownerHandle = owner is null ? IntPtr.Zero : new WindowInteropHelper(owner).EnsureHandle();
            // Here the owner link goes through the WPF Owner property, whereas Show(IntPtr) links
            // a native handle instead.
            return ShowInternal(ownerHandle, (dialog) => dialog.Owner = owner);
        }

        public DialogResult Show(IntPtr owner)
        {
            return ShowInternal(owner, (dialog) =>
            {
                if (owner != IntPtr.Zero)
                {
                    // Centering runs in SourceInitialized, the point where the dialog's own handle
                    // first exists. The handler is attached before ShowDialog so it is in place
                    // when the event fires. A zero handle skips both steps and leaves the dialog
                    // without an owner.
                    dialog.SourceInitialized += (o, e) => { WindowTools.CenterWindowOnOwner(dialog, owner); };
                    new WindowInteropHelper(dialog).Owner = owner;
                }
            });
        }

        // Variante für den Aufruf aus C++.
        public DialogResult ShowFromCPlusPlus(IntPtr owner)
        {
            return Show(owner);
        }

        /// <summary>
        /// CacheOption OnLoad decodes the whole stream during EndInit, so the using declaration may
        /// dispose the MemoryStream when the method ends. Freeze makes the image read-only and
        /// usable from other threads. Any failure, including the rejection by SetCustomImage for
        /// error and warning dialogs, is only written to Trace.
        /// </summary>
        public void SetCustomImageData(byte[] data, double width)
        {
            try
            {
                using MemoryStream ms = new MemoryStream(data);

                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();

                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = ms;

                bitmapImage.EndInit();
                bitmapImage.Freeze();

                SetCustomImage(bitmapImage, width);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("MessageDialog.SetCustomImage: Fehler beim Laden von Byte-Stream: " + ex);
            }
        }

        public void SetCustomImageFile(string fileName, double width)
        {
            try
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();

                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                // new Uri needs an absolute path or URI; a relative name throws, and that
                // exception is traced like any other load error.
                bitmapImage.UriSource = new Uri(fileName);

                bitmapImage.EndInit();
                bitmapImage.Freeze();

                SetCustomImage(bitmapImage, width);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("MessageDialog.SetCustomImage: Fehler beim Laden von \"" + fileName + "\": " + ex);
            }
        }

        public void SetCustomImage(ImageSource imageSource, double width)
        {
            // When called directly this throws for error and warning dialogs; through
            // SetCustomImageData or SetCustomImageFile the exception is caught and traced instead.
            if (DlgType == DialogType.Error || DlgType == DialogType.Warning)
            {
                throw new Exception("Custom Image kann nicht mit Warn- oder Fehlerdialogen verwendet werden");
            }

            CustomImageSource = imageSource;
            CustomImageWidth = width;
        }

        /// <summary>
        /// setOwner runs after CreateDialog and before ShowDialog, so the owner link exists when
        /// the modal loop starts. The method returns whatever Result holds at close, starting from
        /// the value CreateDialog presets.
        /// </summary>
        private DialogResult ShowInternal(IntPtr owner, Action<Window> setOwner)
        {
            var dialog = CreateDialog(owner);

            setOwner(dialog);

            dialog.ShowDialog();

            return dialog.Result;
        }

        // Eigene Methode, um den Dialog auch außerhalb von ShowInternal() / ShowDialog() zu erstellen.
        private MessageDialogInternal CreateDialog(IntPtr owner)
        {
            // Titles are rewritten in place on every call, so showing the same object twice
            // converts them again: "&&" becomes "&" the first time and "_" the second time.
            Buttons.ForEach(b => b.Title = ReplaceAmpersand(b.Title));
            CommandLinks.ForEach(b => b.Title = ReplaceAmpersand(b.Title));

            // Wenn kein Button auf IsDefault=true gesetzt ist, dann ersten Button als IsDefault.
            bool isDefaultButtonSet = Buttons.Any(b => b.IsDefault) || CommandLinks.Any(b => b.IsDefault);
            if (!isDefaultButtonSet)
            {
                if (CommandLinks.Any())
                {
                    CommandLinks.First().IsDefault = true;
                }
                else
                {
                    // First throws when both lists are empty, so at least one button or command
                    // link is required.
                    Buttons.First().IsDefault = true;
                }
            }

            // Without an explicit close result, the last button is marked as cancel. Last also
            // requires Buttons to be non-empty, even when command links exist.
            if (!_resultForCloseButton.HasValue)
            {
                // Default ist der letzte Button
                Buttons.Last().IsCancel = true;
            }

            // The window is given this object, together with the size flag and the owner handle.
            var dialog = new MessageDialogInternal(_sizeToContent, owner, this);

            //Damit der Dialog über die Windows-Automation-APIs einfach gefunden werden kann, wird hier der entsprechende Wert gesetzt.
            AutomationProperties.SetAutomationId(dialog, _automationId);


            // Wenn kein Ergebnis für das Schließen vorgegeben ist, so ist das Ergebnis des letzen Buttons zu verwenden.
            dialog.Result = _resultForCloseButton ?? Buttons.Last().Result;

            if (_hasXamlContent)
            {
                // Variable values are reported on every close, including one that follows a button
                // click.
                dialog.Closing += (d, _) => InvokeVariableValueCallbacks((Window)d);

                if (AdditionalTextInlines != null)
                {
                    // Only UIElements are searched, so plain strings and Span wrappers are
                    // skipped. Named descendants are registered in the window's name scope so
                    // lookups by name can find them. A name used twice makes RegisterName throw.
                    foreach (var element in AdditionalTextInlines.OfType<UIElement>())
                    {
                        element.ForEachVisualChild<FrameworkElement>(e =>
                        {
                            if (!string.IsNullOrEmpty(e.Name))
                            {
                                dialog.RegisterName(e.Name, e);
                            }
                        });
                    }
                }
            }

            // Applies the enable flags from the inline content before the window is returned.
            UpdateButtonEnablement();

            return dialog;
        }

        public Task<DialogResult> ShowAsync(Window? owner)
        {
            var ownerHandle = owner is null ? IntPtr.Zero : new WindowInteropHelper(owner).EnsureHandle();
            return ShowAsync(ownerHandle);
        }

        public Task<DialogResult> ShowAsync(IntPtr owner)
        {
            // The task completes on the Closed event with the dialog's Result, so the caller is
            // not blocked while the dialog is open.
            var completionSource = new TaskCompletionSource<DialogResult>();

            var dialog = CreateDialog(owner);

            if (owner == IntPtr.Zero)
            {
                // Without an owner the dialog is modeless, shows in the taskbar and is centered on
                // the screen.
                dialog.ShowInTaskbar = true;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                dialog.Show();
            }
            else
            {
                dialog.ShowModalToOwner(owner);
            }

            dialog.Closed += (o, e) => { completionSource.SetResult(dialog.Result); };

            return completionSource.Task;
        }

        // Einzelnes & wird zur Zugriffstaste (_), && wird zu einem einfachen &.
        private static string ReplaceAmpersand(string text)
        {
            // Example: "Drag && &Drop" becomes "Drag \0 &Drop", then "Drag \0 _Drop", then "Drag &
            // _Drop". The NUL character serves as a placeholder, so a NUL already present in the
            // text also ends up as "&".
            return text.Replace("&&", "\0").Replace('&', '_').Replace('\0', '&');
        }

        /// <summary>
        /// true moves every button except the last into CommandLinks, keeping their order and
        /// IsDefault; for example, Ja and Nein become command link Ja and button Nein, and each
        /// title is split at its first line break. false puts the command links back in front of
        /// the buttons in order, carrying only Title and IsDefault, so the split extra text is
        /// lost. In both directions IsEnabled and IsCancel are not copied.
        /// </summary>
        public void SetUseCommandLinks(bool useCommandLinks)
        {
            if (useCommandLinks)
            {
                while (Buttons.Count > 1)
                {
                    var commandLink = new CommandLinkInfo(Buttons[0].Title, Buttons[0].Result) { IsDefault = Buttons[0].IsDefault };
                    Buttons.RemoveAt(0);
                    CommandLinks.Add(commandLink);
                }
            }
            else
            {
                for (var i = 0; i < CommandLinks.Count; i++)
                {
                    var button = new ButtonInfo(CommandLinks[i].Title, CommandLinks[i].Result) { IsDefault = CommandLinks[i].IsDefault };
                    Buttons.Insert(i, button);
                }
                CommandLinks.Clear();
            }
        }

        /// <summary>
        /// CreateDialog reads this value, so it must be set before showing.
        /// </summary>
        public void SetAutomationId(string automationId)
        {
            _automationId = automationId;
        }

        /// <summary>
        /// Variable values are reported before the click event, so a ButtonClickCallback listener
        /// has already received the current values. The handle passed on is that of the given
        /// window.
        /// </summary>
        internal void InvokeButtonClickCallback(Window window, string parameter)
        {
            InvokeVariableValueCallbacks(window);
            ButtonClickCallback?.Invoke(new WindowInteropHelper(window).Handle, parameter);
        }

        public void SetXamlContent(string xamlContent)
        {
            // Existing extra text is kept and the parsed inlines are appended to it. An inline
            // list is copied; otherwise a non-empty plain string becomes the first item, or the
            // list starts empty.
            var originalAdditionalContent = AdditionalTextInlines == null
                ? string.IsNullOrEmpty(AdditionalText) ? new List<object>() : new List<object> { AdditionalText }
                : new List<object>(AdditionalTextInlines);

            TextBlock textBlock;
            // The fragment is wrapped in a TextBlock root that declares the WPF namespaces and the
            // library namespaces with prefixes x, c, t, v and m, so xamlContent can use those
            // prefixes without declaring them. It must be valid inline content for a TextBlock.
            using (var stringReader = new StringReader("<TextBlock xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"" +
                 " xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"" +
                 " xmlns:c=\"clr-namespace:x.common.WPF.Controls;assembly=x.common.wpf\"" +
                 " xmlns:t=\"clr-namespace:x.common.WPF.Tools;assembly=x.common.wpf\"" +
                 " xmlns:v=\"clr-namespace:x.common.WPF.Converters;assembly=x.common.wpf\"" +
                 " xmlns:m=\"clr-namespace:x.common.WPF.Dialogs.MessageDialogXaml;assembly=x.common.wpf\"" +
                 ">"
                 + xamlContent + "</TextBlock>"))
            using (var xmlReader = XmlReader.Create(stringReader))
            {
                // Parse errors propagate to the caller; no state of this object has changed at
                // that point.
                textBlock = (TextBlock)XamlReader.Load(xmlReader);
            }

            XmlLanguage xmlLanguage = XmlLanguage.GetLanguage("de-DE");

            // The inlines are copied into a list first because the loop removes items from
            // textBlock.Inlines while it runs.
            foreach (var inline in new List<Inline>(textBlock.Inlines.OfType<Inline>()))
            {
                if (inline is InlineUIContainer container)
                {
                    Decorator decorator = new Decorator();
                    decorator.Language = xmlLanguage; // Sprache für das innere Element setzen, sonst wird sie nicht übernommen.

                    var child = container.Child;
                    // The child is detached first because a visual element can have only one
                    // parent; the emptied container remains in the discarded TextBlock.
                    container.Child = null;

                    decorator.Child = child;
                    originalAdditionalContent.Add(decorator);
                }
                else
                {
                    // Ein Inline kann nur ein Elternelement haben, daher wickeln wir alle Elemente in ein wiederverwendbares Span
                    Span inlineContainer = new Span();

                    textBlock.Inlines.Remove(inline);

                    inlineContainer.Inlines.Add(inline);
                    originalAdditionalContent.Add(inlineContainer);
                }
            }

            AdditionalText = string.Empty;
            AdditionalTextInlines = originalAdditionalContent;
            // The clipboard text is rebuilt from the combined list, but the new wrappers add
            // nothing to it because GetTextOfInline returns null for Span and Decorator.
            AdditionalTextForClipboard = string.Join(string.Empty, originalAdditionalContent.Select(GetTextOfInline));
            _hasXamlContent = true;
        }

        private void InvokeVariableValueCallbacks(Window window)
        {
            // Walks the window's whole visual tree, so values from nested controls are reported
            // too, once for each element that has a variable name.
            window.ForEachVisualChild<UIElement>(c =>
            {
                var name = Return.GetVariable(c);
                if (!string.IsNullOrEmpty(name))
                {
                    // Elements without a variable name from Return.GetVariable are skipped.
                    VariableValueCallback?.Invoke(name, Return.GetValue(c) ?? string.Empty);
                }
            });
        }

        /// <summary>
        /// Each flag starts as true and is cleared as soon as any visual descendant of any
        /// UIElement in the inlines returns false from the matching Buttons getter, so a single
        /// false disables that item. Example: one element returning false for button 2 disables
        /// only Buttons[1]. Only three buttons and two command links are mapped, and without
        /// inlines nothing is touched.
        /// </summary>
        internal void UpdateButtonEnablement()
        {
            if (AdditionalTextInlines != null)
            {
                bool isButton1Enabled = true;
                bool isButton2Enabled = true;
                bool isButton3Enabled = true;
                bool isCommandLink1Enabled = true;
                bool isCommandLink2Enabled = true;

                foreach (var element in AdditionalTextInlines.OfType<UIElement>())
                {
                    element.ForEachVisualChild<FrameworkElement>(e =>
                    {
                        if (!MessageDialogXaml.Buttons.GetIsButton1Enabled(e)) { isButton1Enabled = false; }
                        if (!MessageDialogXaml.Buttons.GetIsButton2Enabled(e)) { isButton2Enabled = false; }
                        if (!MessageDialogXaml.Buttons.GetIsButton3Enabled(e)) { isButton3Enabled = false; }
                        if (!MessageDialogXaml.Buttons.GetIsCommandLink1Enabled(e)) { isCommandLink1Enabled = false; }
                        if (!MessageDialogXaml.Buttons.GetIsCommandLink2Enabled(e)) { isCommandLink2Enabled = false; }
                    });
                }

                // The count checks skip items that do not exist, so flags for missing buttons or
                // command links are ignored.
                if (Buttons?.Count > 0) { Buttons[0].IsEnabled = isButton1Enabled; }
                if (Buttons?.Count > 1) { Buttons[1].IsEnabled = isButton2Enabled; }
                if (Buttons?.Count > 2) { Buttons[2].IsEnabled = isButton3Enabled; }
                if (CommandLinks?.Count > 0) { CommandLinks[0].IsEnabled = isCommandLink1Enabled; }
                if (CommandLinks?.Count > 1) { CommandLinks[1].IsEnabled = isCommandLink2Enabled; }
            }
        }
    }
}
