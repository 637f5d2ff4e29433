using System;
using System.ComponentModel;
using System.Windows;
using x.common.WPF.Controls.Comments.Helper;

namespace x.common.WPF.Controls.Comments
{
    /// <summary>Ein Kommentar, wie die Kommentar-Controls ihn anzeigen und bearbeiten.</summary>
    public interface ICommentData : INotifyPropertyChanged
    {
        string Author { get; set; }

        DateTime DateTime { get; set; }

        string Text { get; set; }

        CommentTagEnum Tag { get; set; }

        bool IsEditLocked { get; }

        bool IsRemoveLocked { get; }
    }

    /// <summary>Kommentar mit Vorgaben für die Bearbeitung.</summary>
    public interface ICommentData2 : ICommentData
    {
        bool IsTagSelectionAllowed { get; }

        int MaxTextLength { get; }
    }

    /// <summary>Erzeugt neue, leere Kommentare für einen Datenkontext.</summary>
    public interface ICommentDataFactory
    {
        ICommentData GetNewCommentData(object dataContext);
    }

    /// <summary>Markierung eines Kommentars; das Bild liegt unter Images/.</summary>
    public enum CommentTagEnum
    {
        Empty,
        [CommentTag("Wichtig", "commentImportant16.png")]
        Important,
        [CommentTag("Rückfrage", "commentQuestion16.png")]
        Question
    }

    /// <summary>
    /// Ein Block von Kommentaren (z.B. zu einem Objekt) innerhalb eines CombinedCommentsControl; meldet dem
    /// Control, wenn sich die Zahl der Kommentare oder Anhänge oder IsAddNewAllowed ändert.
    /// </summary>
    public class CommentsBlock : CommentsViewBase
    {
        public static readonly DependencyProperty AttachmentsCountProperty = DependencyProperty.Register(
            nameof(AttachmentsCount), typeof(int), typeof(CommentsBlock), new PropertyMetadata(0));

        public int AttachmentsCount
        {
            get { return (int)GetValue(AttachmentsCountProperty); }
            set { SetValue(AttachmentsCountProperty, value); }
        }

        public event Action CommentsCountChanged;

        public event Action AttachmentsCountChanged;

        public event Action IsAddNewAllowedChanged;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == FilledCommentsCountProperty)
                CommentsCountChanged?.Invoke();
            else if (e.Property == AttachmentsCountProperty)
                AttachmentsCountChanged?.Invoke();
            else if (e.Property == IsAddNewAllowedProperty)
                IsAddNewAllowedChanged?.Invoke();
        }
    }
}
