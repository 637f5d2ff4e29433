/*
 * Extends a relay command with display data for menus or buttons: a title, enabled and disabled
 * tooltips, shortcut text and an icon. Each setter raises PropertyChanged only when the new value
 * differs, so bindings refresh without redundant events. The icon is held as a URL and is turned
 * into an ImageSource lazily on first read through the shared ImageSourceCache; changing the URL
 * discards the loaded image.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using x.common.WPF.Tools;

namespace x.common.WPF.Commands
{
    public class VisualRelayCommand : RelayCommand, IVisualCommand
    {

        #region Constructor
        /// <summary>
        /// Both delegates go to RelayCommand unchanged; onCanExecute may be omitted and is then
        /// passed as null.
        /// </summary>
        public VisualRelayCommand(Action onExecute, Func<bool> onCanExecute = null) : base(onExecute, onCanExecute)
        {
        }
        #endregion


        #region NotifyPropertyChanged

        public event PropertyChangedEventHandler? PropertyChanged;

        public virtual void OnPropertyChanged(string property)
        {
            // Copying the delegate to a local first means a handler that unsubscribes on another
            // thread between the null check and the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler? handler = PropertyChanged;
            if (handler is not null)
            {
                handler(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion

        #region properties for interface IVisualCommand
        private string? _title;
        public string? Title
        {
            get
            {
                return _title;
            }
            set
            {
                // String != compares by content, so assigning equal text raises no event.
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }
        private string? _enabledToolTip;
        public string? EnabledToolTip
        {
            get
            {
                return _enabledToolTip;
            }
            set
            {
                if (_enabledToolTip != value)
                {
                    _enabledToolTip = value;
                    OnPropertyChanged(nameof(EnabledToolTip));
                }
            }
        }

        private string? _disabledToolTip;
        public string? DisabledToolTip
        {
            get
            {
                return _disabledToolTip;
            }
            set
            {
                if (_disabledToolTip != value)
                {
                    _disabledToolTip = value;
                    OnPropertyChanged(nameof(DisabledToolTip));
                }
            }
        }
        private string? _icon16Url;
        public string? Icon16Url
        {
            get
            {
                return _icon16Url;
            }
            set
            {
                if (value != _icon16Url)
                {
                    _icon16Url = value;
                    // Dropping the cached image forces the next Icon16 read to load from the new
                    // URL; raising Icon16 as well tells bindings that the derived image changed
                    // too.
                    _icon16 = null;
                    OnPropertyChanged(nameof(Icon16Url));
                    OnPropertyChanged(nameof(Icon16));
                }
            }
        }

        /// <summary>
        /// Writing this field directly, as derived classes may, raises no PropertyChanged.
        /// </summary>
        protected ImageSource? _icon16 = null;

        public ImageSource? Icon16
        {
            get
            {
                if (_icon16 is null)
                {
                    // With no URL the image stays null, and a null result from the cache is
                    // requested again on the next read.
                    if (Icon16Url is not null)
                    {
                        _icon16 = ImageSourceCache.Instance.GetImage(Icon16Url);
                    }
                }
                return _icon16;
            }
        }

        private string? _shortcutKeyText;
        public string? ShortcutKeyText
        {
            get
            {
                return _shortcutKeyText;
            }
            set
            {
                if (value != _shortcutKeyText)
                {
                    _shortcutKeyText = value;
                    OnPropertyChanged(nameof(ShortcutKeyText));
                }
            }
        }
        #endregion
    }
}
