/*
 * Base for comment views that show a collection of ICommentData items held in CommentsData.
 * Setting CommentsData hands the collection to a DeepObservableCollectionWatcher, and each
 * AnythingChanged from that watcher calls OnCommentsChanged. That method recomputes two read-only
 * summaries: how many comments are filled, and whether any comment can be edited but not removed.
 * The remaining properties are plain settings with defaults for derived views and their templates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Linq;
using x.common.WPF.Controls.Comments.Helper;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls.Comments
{
    public abstract class CommentsViewBase : System.Windows.Controls.Control
    {
        #region dependency properties
        
        #region comments data

        /// <summary>
        /// Its change callback retargets the watcher; the default is null.
        /// </summary>
        public static readonly DependencyProperty CommentsDataProperty =
            DependencyProperty.Register(nameof(CommentsData), typeof(ObservableCollection<ICommentData>),
                typeof(CommentsViewBase),
                new UIPropertyMetadata(null, CommentsDataChanged));
        #endregion

        #region sum/view properties

        public static readonly DependencyProperty OnlyShowPromptOnHoverProperty = DependencyProperty.Register(
            nameof(OnlyShowPromptOnHover), typeof(bool), typeof(CommentsViewBase), new PropertyMetadata(default(bool)));
        /// <summary>
        /// Defaults to true, so adding is allowed until something sets it to false.
        /// </summary>
        public static readonly DependencyProperty IsAddNewAllowedProperty = DependencyProperty.Register(
            nameof(IsAddNewAllowed), typeof(bool), typeof(CommentsViewBase), new PropertyMetadata(true));
        public static readonly DependencyProperty AddNewHyperlinkTextProperty = DependencyProperty.Register(
            nameof(AddNewHyperlinkText), typeof(string), typeof(CommentsViewBase), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// Written only by OnCommentsChanged through the private key; outside code can read
        /// FilledCommentsCount but not set it.
        /// </summary>
        private static readonly DependencyPropertyKey FilledCommentsCountPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(FilledCommentsCount), typeof(int), typeof(CommentsViewBase), new PropertyMetadata(default(int)));
        public static readonly DependencyProperty FilledCommentsCountProperty =
            FilledCommentsCountPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey HasEditableNonDeletableCommentsPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(HasEditableNonDeletableComments), typeof(bool), typeof(CommentsViewBase), new UIPropertyMetadata(default(bool)));
        public static readonly DependencyProperty HasEditableNonDeletableCommentsProperty =
            HasEditableNonDeletableCommentsPropertyKey.DependencyProperty;

        #endregion

        #endregion

        #region fields
        
        /// <summary>
        /// Created in the instance constructor, before any code in a derived constructor can set
        /// CommentsData, so CommentsDataChanged uses it without a null check.
        /// </summary>
        private readonly DeepObservableCollectionWatcher _commentsWatcher;

        #endregion

        static CommentsViewBase()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CommentsViewBase), new FrameworkPropertyMetadata(typeof(CommentsViewBase)));
        }

        public CommentsViewBase()
        {
            _commentsWatcher = new DeepObservableCollectionWatcher();
            // Any change the watcher reports is reduced to one call of OnCommentsChanged; the
            // argument is ignored.
            _commentsWatcher.AnythingChanged += o => OnCommentsChanged();
        }

        #region properties
        
        #region normal

        #region comments data

        public ObservableCollection<ICommentData> CommentsData
        {
            get { return (ObservableCollection<ICommentData>)GetValue(CommentsDataProperty); }
            set { SetValue(CommentsDataProperty, value); }
        }
        #endregion
        
        #region sum/view properties

        public bool OnlyShowPromptOnHover
        {
            get { return (bool)GetValue(OnlyShowPromptOnHoverProperty); }
            set { SetValue(OnlyShowPromptOnHoverProperty, value); }
        }
        public bool IsAddNewAllowed
        {
            get { return (bool)GetValue(IsAddNewAllowedProperty); }
            set { SetValue(IsAddNewAllowedProperty, value); }
        }
        public string AddNewHyperlinkText
        {
            get { return (string)GetValue(AddNewHyperlinkTextProperty); }
            set { SetValue(AddNewHyperlinkTextProperty, value); }
        }
        public int FilledCommentsCount
        {
            get { return (int) GetValue(FilledCommentsCountProperty); }
            private set { SetValue(FilledCommentsCountPropertyKey, value); }
        }
        /// <summary>
        /// Overrides should call this base method, otherwise FilledCommentsCount and
        /// HasEditableNonDeletableComments stop updating. With no collection, both summaries fall
        /// back to 0 and false.
        /// </summary>
        protected virtual void OnCommentsChanged()
        {
            if (CommentsData == null)
            {
                FilledCommentsCount = 0;
                HasEditableNonDeletableComments = false;
            }
            else
            {
                // IsCommentFilled serves as the predicate for each item; three comments of which
                // two count as filled give 2.
                FilledCommentsCount = CommentsData.Count(CommentDataHelper.IsCommentFilled);
                
                // True when at least one comment is locked against removal but not against
                // editing; a comment with both locks, or an empty collection, does not make it
                // true.
                HasEditableNonDeletableComments = CommentsData.Any(c => c.IsRemoveLocked && !c.IsEditLocked);
            }
        }

        public bool HasEditableNonDeletableComments
        {
            get { return (bool)GetValue(HasEditableNonDeletableCommentsProperty); }
            private set { SetValue(HasEditableNonDeletableCommentsPropertyKey, value); }
        }
        #endregion
        
        #endregion

        #endregion
        
        #region static methods

        private static void CommentsDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only on CommentsViewBase, so d is always this type or a
            // subclass.
            CommentsViewBase view = (CommentsViewBase)d;

            // set new collection
            view._commentsWatcher.CurrentCollection = (System.Collections.IEnumerable) e.NewValue;
        }
        
        #endregion
    }
}
