/*
 * Builds the whole message window in code from a MessageDialog's settings. The top row holds an
 * icon and the message texts. Below it come the command links as full-width buttons, an optional
 * lower content, and a gray bar with the buttons on the right and optional content on the left.
 * Every button and link, created by CreateButton, binds its enablement to its ButtonInfo. A click
 * stores the result in Result, reports it through the MessageDialog, and then closes the window.
 * Ctrl+C copies the texts through a command binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace x.common.WPF.Dialogs.MessageDialogXaml
{
    /// <summary>
    /// Das Fenster eines MessageDialog: Symbol, Meldung, Zusatztext (Text oder Inlines/Elemente), optionaler Inhalt unten,
    /// Command-Links und Knöpfe. Strg+C kopiert Titel, Meldung und Zusatztext.
    /// </summary>
    internal class MessageDialogInternal : ModalWindow
    {
        /// <summary>
        /// The owner handle is used only to choose the start position; it is not attached to the
        /// window here.
        /// </summary>
        public MessageDialogInternal(bool sizeToContent, IntPtr owner, MessageDialog messageDialog)
        {
            MessageDialog = messageDialog;
            Title = messageDialog.Title;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = owner == IntPtr.Zero ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
            // With sizeToContent both dimensions follow the content. Otherwise the width is fixed
            // at 480 and long texts wrap.
            if (sizeToContent)
                SizeToContent = SizeToContent.WidthAndHeight;
            else
            {
                Width = 480;
                SizeToContent = SizeToContent.Height;
            }

            var text = new StackPanel { Margin = new Thickness(10, 0, 0, 0) };
            text.Children.Add(new TextBlock { Text = messageDialog.Message, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap });
            var additional = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 6, 0, 0) };
            // A set inline list takes precedence, and AdditionalText is then not shown.
            if (messageDialog.AdditionalTextInlines != null)
            {
                foreach (var part in messageDialog.AdditionalTextInlines)
                {
                    // Inlines are added as they are. UI elements are wrapped in an
                    // InlineUIContainer so they can sit in the text flow. Any other object appears
                    // through its ToString, and null entries are skipped.
                    if (part is Inline inline) additional.Inlines.Add(inline);
                    else if (part is UIElement element) additional.Inlines.Add(new InlineUIContainer(element));
                    else if (part != null) additional.Inlines.Add(new Run(part.ToString()));
                }
            }
            else
            {
                additional.Text = messageDialog.AdditionalText;
            }
            text.Children.Add(additional);

            var upper = new DockPanel { Margin = new Thickness(12) };
            // A custom image wins over the icon for the dialog type.
            var image = new Image { Source = messageDialog.CustomImageSource ?? GetIcon(messageDialog.DlgType), VerticalAlignment = VerticalAlignment.Top };
            // System icons are drawn 32 wide, while a custom image uses CustomImageWidth.
            image.Width = messageDialog.CustomImageSource != null ? messageDialog.CustomImageWidth : 32;
            // Docked left, the image leaves the rest of the row to the text panel, which is added
            // last and so fills it.
            DockPanel.SetDock(image, Dock.Left);
            upper.Children.Add(image);
            upper.Children.Add(text);

            var main = new StackPanel();
            main.Children.Add(upper);
            // Command links come before the lower content and the button bar. AccessText lets an
            // underscore in the title mark an access key.
            foreach (var link in messageDialog.CommandLinks)
            {
                var linkText = new StackPanel();
                linkText.Children.Add(new AccessText { Text = link.Title, FontSize = 14 });
                if (!string.IsNullOrEmpty(link.AdditionalText))
                    linkText.Children.Add(new TextBlock { Text = link.AdditionalText, TextWrapping = TextWrapping.Wrap });
                // Passing Stretch makes CreateButton align the link's content to the left.
                main.Children.Add(CreateButton(link, linkText, new Thickness(40, 2, 12, 2), HorizontalAlignment.Stretch));
            }
            if (messageDialog.LowerAreaContent != null)
                main.Children.Add(new ContentControl { Content = messageDialog.LowerAreaContent, Margin = new Thickness(12, 6, 12, 0) });

            // LastChildFill is off, so optional content added after the buttons keeps its own size
            // instead of filling the bar.
            var buttonArea = new DockPanel { Background = SystemColors.ControlBrush, Margin = new Thickness(0, 12, 0, 0), LastChildFill = false };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(12, 10, 6, 10) };
            // Buttons appear left to right in the order of messageDialog.Buttons.
            foreach (var info in messageDialog.Buttons)
                buttons.Children.Add(CreateButton(info, new AccessText { Text = info.Title }, new Thickness(0, 0, 6, 0), HorizontalAlignment.Right));
            DockPanel.SetDock(buttons, Dock.Right);
            buttonArea.Children.Add(buttons);
            if (messageDialog.ButtonAreaContent != null)
                buttonArea.Children.Add(new ContentControl { Content = messageDialog.ButtonAreaContent, Margin = new Thickness(12, 10, 0, 10), VerticalAlignment = VerticalAlignment.Center });
            main.Children.Add(buttonArea);
            Content = main;

            // The copied text is the title, the message, and AdditionalTextForClipboard or else
            // AdditionalText, each on its own line. A null text adds nothing after the last line
            // break.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, (o, e) =>
                Clipboard.SetText(Title + Environment.NewLine + messageDialog.Message + Environment.NewLine
                    + (messageDialog.AdditionalTextForClipboard ?? messageDialog.AdditionalText))));
        }

        /// <summary>
        /// Set once in the constructor. Buttons.OnChanged uses it to reach the dialog from an
        /// element.
        /// </summary>
        internal MessageDialog MessageDialog { get; }

        /// <summary>
        /// Only a button click sets this. If the window is closed any other way, for example
        /// through the title bar, the value stays as it was.
        /// </summary>
        public MessageDialog.DialogResult Result { get; set; }

        private Button CreateButton(MessageDialog.ButtonInfo info, object content, Thickness margin, HorizontalAlignment alignment)
        {
            // IsDefault and IsCancel come from the info, so Enter or Escape raise Click on the
            // matching button.
            var button = new Button
            {
                Content = content,
                IsDefault = info.IsDefault,
                IsCancel = info.IsCancel,
                MinWidth = 80,
                Padding = new Thickness(8, 2, 8, 2),
                Margin = margin,
                HorizontalAlignment = alignment,
                HorizontalContentAlignment = alignment == HorizontalAlignment.Stretch ? HorizontalAlignment.Left : HorizontalAlignment.Center
            };
            // The binding source is the info object itself, not the DataContext, so the button
            // follows ButtonInfo.IsEnabled.
            button.SetBinding(IsEnabledProperty, new Binding(nameof(MessageDialog.ButtonInfo.IsEnabled)) { Source = info });
            // Result is set before the callback runs, so the callback and anyone reading Result
            // after Close see the clicked value. The callback gets the enum name as a string.
            button.Click += (o, e) =>
            {
                Result = info.Result;
                MessageDialog.InvokeButtonClickCallback(this, info.Result.ToString());
                Close();
            };
            return button;
        }

        /// <summary>
        /// Error, Warning and Confirmation each map to their system icon; every other type gets
        /// Information.
        /// </summary>
        private static ImageSource GetIcon(MessageDialog.DialogType type)
        {
            System.Drawing.Icon icon;
            switch (type)
            {
                case MessageDialog.DialogType.Error: icon = System.Drawing.SystemIcons.Error; break;
                case MessageDialog.DialogType.Warning: icon = System.Drawing.SystemIcons.Warning; break;
                case MessageDialog.DialogType.Confirmation: icon = System.Drawing.SystemIcons.Question; break;
                default: icon = System.Drawing.SystemIcons.Information; break;
            }
            // Converts the GDI icon handle into a WPF bitmap. Int32Rect.Empty takes the whole
            // icon.
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
