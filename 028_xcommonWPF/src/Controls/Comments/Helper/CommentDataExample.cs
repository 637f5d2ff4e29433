/*
 * Bindable comment record: each property stores its value in a field and raises change
 * notification through the base view model's SetProperty. Tag selection starts allowed, the other
 * two flags start false, and the text length limit starts at zero. CommentDataHelper adds an
 * instance as the placeholder item when no factory is given.
 */
using System;
using x.common.WPF.ViewModel;

namespace x.common.WPF.Controls.Comments.Helper
{
    public class CommentDataExample : ViewModelBase, ICommentData2
    {
        private string _author;
        private DateTime _dateTime;
        private string _text;
        private CommentTagEnum _tag;
        private bool _isEditLocked;
        private bool _isRemoveLocked;
        private bool _isTagSelectionAllowed = true;
        private int _maxTextLength;

        public string Author
        {
            get { return _author; }
            set { SetProperty(nameof(Author), ref _author, value); }
        }

        public DateTime DateTime
        {
            get { return _dateTime; }
            set { SetProperty(nameof(DateTime), ref _dateTime, value); }
        }

        public string Text
        {
            get { return _text; }
            set { SetProperty(nameof(Text), ref _text, value); }
        }

        public CommentTagEnum Tag
        {
            get { return _tag; }
            set { SetProperty(nameof(Tag), ref _tag, value); }
        }

        public bool IsEditLocked
        {
            get { return _isEditLocked; }
            set { SetProperty(nameof(IsEditLocked), ref _isEditLocked, value); }
        }

        public bool IsRemoveLocked
        {
            get { return _isRemoveLocked; }
            set { SetProperty(nameof(IsRemoveLocked), ref _isRemoveLocked, value); }
        }

        public bool IsTagSelectionAllowed
        {
            get { return _isTagSelectionAllowed; }
            set { SetProperty(nameof(IsTagSelectionAllowed), ref _isTagSelectionAllowed, value); }
        }

        public int MaxTextLength
        {
            get { return _maxTextLength; }
            set { SetProperty(nameof(MaxTextLength), ref _maxTextLength, value); }
        }
    }
}
