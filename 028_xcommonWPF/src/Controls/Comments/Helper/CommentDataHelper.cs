/*
 * Keeps a comment list from being empty by adding one blank placeholder item, and later removes
 * blank placeholders. An item counts as a placeholder when it is not remove-locked and has neither
 * text nor a tag other than Empty, so a filled or locked comment is never removed.
 */
using System.Collections.ObjectModel;

namespace x.common.WPF.Controls.Comments.Helper
{
    internal static class CommentDataHelper
    {
        internal static void RemoveDummyItem(ObservableCollection<ICommentData> commentsData)
        {
            if (commentsData != null)
            {
                // Walks backwards so that removing an item does not shift the items still to be
                // checked.
                for (var i = commentsData.Count - 1; i >= 0; i--)
                {
                    if (IsDummyItem(commentsData[i]))
                        commentsData.RemoveAt(i);
                }
            }
        }

        internal static void AddDummyItem(ObservableCollection<ICommentData> commentsData, ICommentDataFactory commentDataFactory, object dataContext)
        {
            // Only an empty list gets a placeholder. Without a factory a default example item is
            // added; otherwise the factory creates one for the given data context.
            if (commentsData != null && commentsData.Count == 0)
            {
                if (commentDataFactory == null)
                    commentsData.Add(new CommentDataExample());
                else
                    commentsData.Add(commentDataFactory.GetNewCommentData(dataContext));
            }
        }

        internal static bool IsDummyItem(ICommentData item)
        {
            return item != null && !item.IsRemoveLocked && !IsCommentFilled(item);
        }

        internal static bool IsCommentFilled(ICommentData item)
        {
            return item != null && (!string.IsNullOrEmpty(item.Text) || item.Tag != CommentTagEnum.Empty);
        }
    }
}
