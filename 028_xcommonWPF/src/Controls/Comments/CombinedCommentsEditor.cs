/*
 * Declares an internal control whose only state is a Blocks collection of CommentsBlock items; it
 * adds no behavior of its own, and its look comes from the default style keyed to its type in the
 * static constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace x.common.WPF.Controls.Comments
{
    internal class CombinedCommentsEditor : System.Windows.Controls.Control
    {
        #region dependency properties

        #region collections

        /// <summary>
        /// Registered with no change callback, so this control neither hooks the blocks nor keeps
        /// any totals.
        /// </summary>
        public static readonly DependencyProperty BlocksProperty =
            DependencyProperty.Register(nameof(Blocks), typeof (ObservableCollection<CommentsBlock>),
                typeof (CombinedCommentsEditor), new UIPropertyMetadata(null, null));

        #endregion

        #endregion

        static CombinedCommentsEditor()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CombinedCommentsEditor), new FrameworkPropertyMetadata(typeof(CombinedCommentsEditor)));
        }

        #region properties

        #region collections

        public ObservableCollection<CommentsBlock> Blocks
        {
            get { return (ObservableCollection<CommentsBlock>)GetValue(BlocksProperty); }
            set { SetValue(BlocksProperty, value); }
        }

        #endregion
        
        #endregion

        public CombinedCommentsEditor()
        {
        }
    }
}
