/*
 * An AdvancedListBox that hands tree behaviour to VirtualizingTreeViewHelper for key presses,
 * selection changes, left-button releases and double-clicks, and hands focus arrival to
 * FocusHelper. Key presses reach the helper before the base handler; selection, mouse-up and focus
 * run the base first.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using x.common.WPF.Controls.Internal;

namespace x.common.WPF.Controls
{
    public class VirtualizingTreeView : AdvancedListBox
    {
        static VirtualizingTreeView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VirtualizingTreeView), new FrameworkPropertyMetadata(typeof(VirtualizingTreeView)));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            VirtualizingTreeViewHelper.HandleKeyDown(this, e);
            base.OnKeyDown(e);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            VirtualizingTreeViewHelper.HandleSelectionChanged(this, e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            VirtualizingTreeViewHelper.HandlePreviewMouseLeftButtonUp(this, e);
        }

        /// <summary>
        /// The base override is never called, so only the helper's double-click handling runs.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            VirtualizingTreeViewHelper.HandleMouseDoubleClick(this, e);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            Tools.FocusHelper.HandleListGotKeyboardFocus(this, e);
        }
    }
}
