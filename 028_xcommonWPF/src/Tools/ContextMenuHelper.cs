/*
 * Attached properties that build and open context menus for WPF elements. MenuCommands runs a list
 * of visual commands through a converter and makes the results the items of the element's
 * ContextMenu. IsOpeningOnLeftClick hooks preview mouse and key handlers. These open the
 * LeftClickContextMenu, or else the ordinary ContextMenu, at the LeftClickContextMenuPlacement
 * position, and HasDelayOnLeftClick can defer the opening. A shared collection of open menus is
 * filled by ShowContextMenu and emptied by the Closed handler, so a second click closes the menu
 * instead of reopening it. AddSelectionHeader appends styled, disabled header rows to a menu.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using x.common.Net.WeakReferences;
using x.common.WPF.Commands;
using x.common.WPF.Controls.Automation;
using x.common.WPF.Converters;

using Colors = x.common.WPF.Controls.Colors;

namespace x.common.WPF.Tools
{
    public static class ContextMenuHelper
    {
        #region MenuCommands

        /// <summary>
        /// One converter instance serves all elements. MenuCommandsChanged calls it directly rather
        /// than through a binding, passing null for target type, parameter and culture.
        /// </summary>
        private static readonly VisualCommandsToMenuItemsConverter Converter = new VisualCommandsToMenuItemsConverter();

        /// <summary>
        /// The change callback casts the target to FrameworkElement, so setting this on any other
        /// DependencyObject throws an InvalidCastException.
        /// </summary>
        public static readonly DependencyProperty MenuCommandsProperty = DependencyProperty.RegisterAttached("MenuCommands",
            typeof(IEnumerable<IVisualCommand>), typeof(ContextMenuHelper), new UIPropertyMetadata(null, MenuCommandsChanged));

        public static IEnumerable<IVisualCommand> GetMenuCommands(DependencyObject obj)
        {
            return (IEnumerable<IVisualCommand>)obj.GetValue(MenuCommandsProperty);
        }

        public static void SetMenuCommands(DependencyObject obj, IEnumerable<IVisualCommand> value)
        {
            obj.SetValue(MenuCommandsProperty, value);
        }

        /// <summary>
        /// An existing ContextMenu is reused, with its items cleared on the first converted
        /// element, so menu settings made elsewhere survive. Clearing waits until an element is
        /// actually produced. If the new value is null, the converter returns null, or it yields no
        /// elements, hasMenu stays false and the ContextMenu is removed entirely; e.g. an empty
        /// command list leaves the element with no menu at all.
        /// </summary>
        private static void MenuCommandsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var element = (FrameworkElement)dependencyObject;

            var commands = args.NewValue as IEnumerable<IVisualCommand>;
            bool hasMenu = false;
            if (commands != null)
            {
                // The explicit cast requires the converter to return a sequence of UIElements; any
                // other non-null result throws here.
                var items = (IEnumerable<UIElement>)Converter.Convert(commands, null, null, null);
                if (items != null)
                {
                    bool isFirst = true;

                    foreach (UIElement item in items)
                    {
                        hasMenu = true;
                        if (isFirst)
                        {
                            if (element.ContextMenu == null)
                            {
                                element.ContextMenu = new ContextMenu();
                            }
                            else
                            {
                                element.ContextMenu.Items.Clear();
                            }

                            isFirst = false;
                        }

                        element.ContextMenu.Items.Add(item);
                    }
                }
            }

            if (!hasMenu)
            {
                element.ContextMenu = null;
            }
        }

        #endregion

        #region IsOpeningOnLeftClick

        /// <summary>
        /// The callback adds the handlers on true and removes them on false. The property system
        /// reports only real changes, so each element is subscribed at most once.
        /// </summary>
        public static readonly DependencyProperty IsOpeningOnLeftClickProperty =
            DependencyProperty.RegisterAttached("IsOpeningOnLeftClick", typeof(bool), typeof(ContextMenuHelper),
            new PropertyMetadata(false, OnIsOpeningOnLeftClickChanged));

        public static bool GetIsOpeningOnLeftClick(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsOpeningOnLeftClickProperty);
        }

        public static void SetIsOpeningOnLeftClick(DependencyObject obj, bool value)
        {
            obj.SetValue(IsOpeningOnLeftClickProperty, value);
        }

        private static void OnIsOpeningOnLeftClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Non-bool values and targets that are not FrameworkElements fall through without
            // hooking anything.
            if (e.NewValue is bool x && e.OldValue is bool y &&
                x != y && d is FrameworkElement element)
            {
                if (x)
                {
                    element.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                    element.PreviewKeyDown += OnPreviewKeyDown;
                }
                else
                {
                    element.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
                    element.PreviewKeyDown -= OnPreviewKeyDown;
                }
            }
        }

        /// <summary>
        /// With Alt held, WPF reports the key as Key.System and puts the real key in SystemKey, so
        /// Alt+Down is tested on SystemKey while Enter and Space are tested on Key. Marking the
        /// event handled keeps the element from also acting on the key, e.g. a button clicking on
        /// Space. Unlike a click, a key never closes an open menu, because ShowContextMenu ignores
        /// menus already recorded as open.
        /// </summary>
        private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is FrameworkElement element && GetContextMenu(element) is ContextMenu menu &&
                ((e.SystemKey == Key.Down && e.KeyboardDevice.Modifiers == ModifierKeys.Alt) ||
                e.Key == Key.Return || e.Key == Key.Space))
            {
                ShowContextMenu(menu, element, GetLeftClickContextMenuPlacement(element));
                e.Handled = true;
            }
        }

        /// <summary>
        /// A click while the menu is still recorded as open closes it and is marked handled, so the
        /// same click does not reopen it. Otherwise the menu opens, either at once or, with
        /// HasDelayOnLeftClick, queued on the dispatcher at Input priority.
        /// </summary>
        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement element && GetContextMenu(element) is ContextMenu menu)
            {
                if (_openContextMenus.Contains(menu))
                {
                    e.Handled = true;
                    menu.IsOpen = false;
                    menu.Closed -= OnContextMenuClosed;
                    _openContextMenus.Remove(menu);
                }
                else
                {
                    if (GetHasDelayOnLeftClick(element))
                    {
                        // Darauf warten, daß eventuell ein anderes Kontextmenü schließt
                        element.Dispatcher.BeginInvoke(new Action(() => ShowContextMenu(menu, element, GetLeftClickContextMenuPlacement(element))), System.Windows.Threading.DispatcherPriority.Input);
                    }
                    else
                    {
                        ShowContextMenu(menu, element, GetLeftClickContextMenuPlacement(element));
                    }
                }
            }
        }

        /// <summary>
        /// A menu already in the open set is left alone, so repeated calls never stack Closed
        /// handlers. Placement and PlacementTarget are set before IsOpen, so the popup is
        /// positioned relative to the element when it appears.
        /// </summary>
        public static void ShowContextMenu(ContextMenu menu, FrameworkElement placementTarget, PlacementMode placementMode)
        {
            if (!_openContextMenus.Contains(menu))
            {
                _openContextMenus.Add(menu);

                menu.Closed += OnContextMenuClosed;
                menu.Placement = placementMode;
                menu.PlacementTarget = placementTarget;
                menu.IsOpen = true;
            }
        }

        /// <summary>
        /// The dedicated left-click menu wins, and the regular ContextMenu is the fallback. With
        /// only IsOpeningOnLeftClick set, a left click shows the same menu as a right click.
        /// </summary>
        private static ContextMenu GetContextMenu(FrameworkElement element)
        {
            return GetLeftClickContextMenu(element) ?? element.ContextMenu;
        }

        /// <summary>
        /// Runs however the menu closes and undoes what ShowContextMenu did, so the next click
        /// opens the menu again.
        /// </summary>
        private static void OnContextMenuClosed(object sender, RoutedEventArgs e)
        {
            if (sender is ContextMenu menu)
            {
                menu.Closed -= OnContextMenuClosed;
                _openContextMenus.Remove(menu);
            }
        }

        #endregion

        #region LeftClickContextMenu

        /// <summary>
        /// This property has no change callback. It is read only when a click or key press opens a
        /// menu, so setting it alone hooks no events.
        /// </summary>
        public static readonly DependencyProperty LeftClickContextMenuProperty =
            DependencyProperty.RegisterAttached("LeftClickContextMenu", typeof(ContextMenu), typeof(ContextMenuHelper),
            new PropertyMetadata(null));

        public static ContextMenu GetLeftClickContextMenu(DependencyObject obj)
        {
            return (ContextMenu)obj.GetValue(LeftClickContextMenuProperty);
        }

        public static void SetLeftClickContextMenu(DependencyObject obj, ContextMenu value)
        {
            obj.SetValue(LeftClickContextMenuProperty, value);
        }

        #endregion

        #region LeftClickContextMenuPlacement

        /// <summary>
        /// The default is Bottom, so without a setting the menu drops down below the element.
        /// </summary>
        public static readonly DependencyProperty LeftClickContextMenuPlacementProperty =
            DependencyProperty.RegisterAttached("LeftClickContextMenuPlacement", typeof(PlacementMode), typeof(ContextMenuHelper),
            new PropertyMetadata(PlacementMode.Bottom));

        public static PlacementMode GetLeftClickContextMenuPlacement(DependencyObject obj)
        {
            return (PlacementMode)obj.GetValue(LeftClickContextMenuPlacementProperty);
        }

        public static void SetLeftClickContextMenuPlacement(DependencyObject obj, PlacementMode value)
        {
            obj.SetValue(LeftClickContextMenuPlacementProperty, value);
        }

        #endregion

        #region HasDelayOnLeftClick

        /// <summary>
        /// When true, the left-click path defers opening through the dispatcher instead of showing
        /// the menu inside the mouse event.
        /// </summary>
        public static readonly DependencyProperty HasDelayOnLeftClickProperty =
            DependencyProperty.RegisterAttached("HasDelayOnLeftClick", typeof(bool), typeof(ContextMenuHelper),
            new PropertyMetadata(false));

        public static bool GetHasDelayOnLeftClick(DependencyObject obj)
        {
            return (bool)obj.GetValue(HasDelayOnLeftClickProperty);
        }

        public static void SetHasDelayOnLeftClick(DependencyObject obj, bool value)
        {
            obj.SetValue(HasDelayOnLeftClickProperty, value);
        }

        #endregion

        /// <summary>
        /// Shared by all elements. Membership is what the left-click handler uses to choose between
        /// opening and closing. Entries are added only in ShowContextMenu and removed on Closed or
        /// by the toggling click.
        /// </summary>
        private static readonly WeakCollection<ContextMenu> _openContextMenus = new WeakCollection<ContextMenu>();

        /// <summary>
        /// A hidden separator comes first only when the menu already has items, which spaces
        /// consecutive headers apart while the first sits at the top. isGreen picks the green or
        /// petrol palette for text, top bar and background, and isHighlighted makes the title
        /// semi-bold. automationId names the MenuItem, while the separator and the text carry fixed
        /// ids.
        /// </summary>
        public static void AddSelectionHeader(ContextMenu menu, string title, bool isGreen, string automationId, bool isHighlighted)
        {
            //Darstellung der einzelnen Header
            if (menu.Items.Count > 0)
            {
                var separator = new Separator()
                {
                    Visibility = Visibility.Hidden
                };
                AutomationProperties.SetAutomationId(separator, "MultiSelectionSeparator");
                menu.Items.Add(separator);
            }

            var header = new AutomationValueTextBlock()
            {
                Text = title,
                Foreground = isGreen ? Colors.DarkWelsarixGreenBrush : Colors.WelsarixPetrolBrush,
                FontWeight = isHighlighted ? System.Windows.FontWeights.DemiBold : System.Windows.FontWeights.Normal
            };
            AutomationProperties.SetAutomationId(header, "Text");

            var headerItem = new Border()
            {
                Margin = new Thickness(-40, -1, -1040, -10), //verschiebt das item insgesamt um 40 Einheiten nach links und um 1 nach oben, damit man den blauen Balken vorne an sieht
                Padding = new Thickness(40, 5, 1000, 18), //verschiebt den Inhalt des Rahmens um 40 nach ganz links und um 1000 nach ganz rechts außen
                BorderThickness = new Thickness(0, 3, 0, 0),
                Background = GetGradient(isGreen ? Colors.MediumLightWelsarixGreenColor : Colors.LightWelsarixPetrolColor),
                BorderBrush = isGreen ? Colors.WelsarixGreenBrush : Colors.WelsarixPetrolBrush,
                Child = header,
            };

            // Disabled, so the header row can't be clicked or invoked like a command.
            var menuItem = new MenuItem()
            {
                IsEnabled = false,
                Header = headerItem
            };
            AutomationProperties.SetAutomationId(menuItem, automationId);

            menu.Items.Add(menuItem);
        }

        /// <summary>
        /// Fades from the given color to the same RGB at alpha 0, and the 90-degree angle runs the
        /// gradient top to bottom. Freezing makes the brush read-only, which lets WPF share it
        /// without change tracking.
        /// </summary>
        private static System.Windows.Media.LinearGradientBrush GetGradient(Color color)
        {
            var brush = new System.Windows.Media.LinearGradientBrush(color, Color.FromArgb(0, color.R, color.G, color.B), 90);
            brush.Freeze();

            return brush;
        }
    }
}
