/*
 * Aggregates a set of comment blocks into one control. The blocks live in the Blocks collection,
 * and each one is made a logical child whose count and add-new events are subscribed. An
 * ObservableCollectionWatcher follows whichever collection Blocks currently holds and reports two
 * kinds of change: a swap of that collection, and items added, removed or reset inside it. Both
 * paths end in AddBlock and RemoveBlock, which keep _hookedBlocks in step with the subscriptions
 * and then recompute the three read-only totals from the current Blocks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls.Comments
{
    public class CombinedCommentsControl : System.Windows.Controls.Control
    {
        #region dependency properties

        #region collections

        /// <summary>
        /// Changing Blocks retargets the block watcher through BlocksChanged; the registered
        /// default is null.
        /// </summary>
        public static readonly DependencyProperty BlocksProperty =
            DependencyProperty.Register(nameof(Blocks), typeof(ObservableCollection<CommentsBlock>),
                typeof (CombinedCommentsControl), new UIPropertyMetadata(null, BlocksChanged));

        #endregion
        
        #region sum properties

        /// <summary>
        /// Only this class can write these totals, through the private keys; they are recomputed in
        /// full rather than updated incrementally.
        /// </summary>
        private static readonly DependencyPropertyKey CommentsCountPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(CommentsCount), typeof (int), typeof (CombinedCommentsControl), new UIPropertyMetadata(0));
        public static readonly DependencyProperty CommentsCountProperty =
            CommentsCountPropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey AttachmentsCountPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(AttachmentsCount), typeof (int), typeof (CombinedCommentsControl), new UIPropertyMetadata(0));
        public static readonly DependencyProperty AttachmentsCountProperty = AttachmentsCountPropertyKey.DependencyProperty;
        /// <summary>
        /// Starts as true and is recalculated only when a block is hooked, unhooked or reports a
        /// change, so a control that never hooked a block keeps this default.
        /// </summary>
        private static readonly DependencyPropertyKey IsAnyBlockAddNewAllowedPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(IsAnyBlockAddNewAllowed), typeof (bool), typeof (CombinedCommentsControl), new PropertyMetadata(true));
        public static readonly DependencyProperty IsAnyBlockAddNewAllowedProperty =
            IsAnyBlockAddNewAllowedPropertyKey.DependencyProperty;
        
        #endregion
        
        #region view properties

        public static readonly DependencyProperty OnlyShowPromptOnHoverProperty =
            DependencyProperty.Register(nameof(OnlyShowPromptOnHover), typeof (bool), typeof (CombinedCommentsControl),
                new PropertyMetadata(false));

        #endregion

        #endregion

        static CombinedCommentsControl()
        {
            // Without this override the control would keep the Control style key, and no template
            // keyed to CombinedCommentsControl would be applied.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CombinedCommentsControl), new FrameworkPropertyMetadata(typeof(CombinedCommentsControl)));
        }

        #region properties

        #region collections

        public ObservableCollection<CommentsBlock> Blocks
        {
            get { return (ObservableCollection<CommentsBlock>)GetValue(BlocksProperty); }
            set { SetValue(BlocksProperty, value); }
        }

        #endregion
        
        #region sum properties

        public int CommentsCount
        {
            get { return (int) GetValue(CommentsCountProperty); }
        }
        public int AttachmentsCount
        {
            get { return (int)GetValue(AttachmentsCountProperty); }
        }
        public bool IsAnyBlockAddNewAllowed
        {
            get { return (bool) GetValue(IsAnyBlockAddNewAllowedProperty); }
        }

        #endregion
        
        #region view properties

        public bool OnlyShowPromptOnHover
        {
            get { return (bool) GetValue(OnlyShowPromptOnHoverProperty); }
            set { SetValue(OnlyShowPromptOnHoverProperty, value); }
        }

        #endregion

        #endregion
        
        #region fields

        private readonly ObservableCollectionWatcher _blockWatcher;
        /// <summary>
        /// Kept apart from Blocks because a Reset carries no list of removed items, so this list is
        /// what gets unhooked then.
        /// </summary>
        private readonly List<CommentsBlock> _hookedBlocks = new List<CommentsBlock>();

        #endregion

        public CombinedCommentsControl()
        {
            // The registered default is null, so a new control gets its own empty collection; the
            // BlocksChanged call this triggers finds _blockWatcher still null and does nothing.
            if (Blocks == null)
            {
                Blocks = new ObservableCollection<CommentsBlock>();
            }

            _blockWatcher = new ObservableCollectionWatcher();
            // Pointed at the collection explicitly, because the BlocksChanged call above ran
            // before the watcher existed.
            _blockWatcher.CurrentCollection = Blocks;
            _blockWatcher.CollectionChanged += BlockWatcherOnCollectionChanged;
            _blockWatcher.CollectionContentChanged += BlockWatcherOnCollectionContentChanged;
        }

        #region static methods
        
        private static void BlocksChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CombinedCommentsControl control = (CombinedCommentsControl) d;
            if (control._blockWatcher != null)
            {
                control._blockWatcher.CurrentCollection = (INotifyCollectionChanged)e.NewValue;
            }
        }

        /// <summary>
        /// Items added to or removed from the current collection are handled here. A Reset carries
        /// no OldItems, so all hooked blocks are unhooked and the current ones hooked again.
        /// </summary>
        private void BlockWatcherOnCollectionContentChanged(INotifyCollectionChanged sender,
            NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                // ToList takes a copy because RemoveBlock removes from _hookedBlocks, and changing
                // a List while enumerating it throws.
                foreach (CommentsBlock oldBlock in _hookedBlocks.ToList())
                {
                    RemoveBlock(oldBlock);
                }
                if (Blocks != null)
                {
                    foreach (CommentsBlock newBlock in Blocks)
                    {
                        AddBlock(newBlock);
                    }
                }
                return;
            }
            // Replace and Move carry both OldItems and NewItems, so old blocks are unhooked before
            // new ones are hooked; a moved block is unhooked and then hooked again.
            if (args.OldItems != null)
            {
                foreach (CommentsBlock oldBlock in args.OldItems)
                {
                    RemoveBlock(oldBlock);
                }
            }
            if (args.NewItems != null)
            {
                foreach (CommentsBlock newItem in args.NewItems)
                {
                    AddBlock(newItem);
                }
            }
        }

        /// <summary>
        /// Handles a swap of the watched collection: every block of the old collection is unhooked
        /// and every block of the new one is hooked.
        /// </summary>
        private void BlockWatcherOnCollectionChanged(ObservableCollectionWatcher sender,
            ValueChangedEventArgs<INotifyCollectionChanged> args)
        {
            if (args.OldValue != null)
            {
                foreach (CommentsBlock oldBlock in (ObservableCollection<CommentsBlock>) args.OldValue)
                {
                    RemoveBlock(oldBlock);
                }
            }
            if (args.NewValue != null)
            {
                foreach (CommentsBlock newBlock in (ObservableCollection<CommentsBlock>) args.NewValue)
                {
                    AddBlock(newBlock);
                }
            }
        }
        #endregion

        #region instance methods
        
        /// <summary>
        /// AddLogicalChild puts the block in this control's logical tree, so inherited properties
        /// and resource lookup reach it from here.
        /// </summary>
        private void AddBlock(CommentsBlock item)
        {
            AddLogicalChild(item);
            _hookedBlocks.Add(item);

            // watch the block itself for comment and attachment changes
            item.CommentsCountChanged += CountComments;
            item.AttachmentsCountChanged += CountAttachments;
            item.IsAddNewAllowedChanged += CalculateAddNew;

            // Totals are recomputed over all of Blocks after each add, so hooking n blocks
            // recomputes n times; blocks with filled counts 2 and 3 leave CommentsCount at 5.
            CountComments();
            CountAttachments();
            CalculateAddNew();
        }
        private void RemoveBlock(CommentsBlock item)
        {
            RemoveLogicalChild(item);
            _hookedBlocks.Remove(item);

            item.CommentsCountChanged -= CountComments;
            item.AttachmentsCountChanged -= CountAttachments;
            item.IsAddNewAllowedChanged -= CalculateAddNew;

            // All totals are recalculated over the remaining blocks.
            CountComments();
            CountAttachments();
            CalculateAddNew();
        }
        
        /// <summary>
        /// Sums over the current Blocks, not over _hookedBlocks; a null Blocks gives 0.
        /// </summary>
        private void CountComments()
        {
            int commentsCount = 0;
            if (Blocks != null)
            {
                commentsCount = Blocks.Sum(b => b.FilledCommentsCount);
            }

            SetValue(CommentsCountPropertyKey, commentsCount);
        }

        private void CountAttachments()
        {
            int attachmentsCount = 0;
            if (Blocks != null)
            {
                attachmentsCount = Blocks.Sum(b => b.AttachmentsCount);
            }

            SetValue(AttachmentsCountPropertyKey, attachmentsCount);
        }
        
        /// <summary>
        /// True once any block allows adding; blocks with false, true, false give true, while an
        /// empty or null Blocks gives false.
        /// </summary>
        private void CalculateAddNew()
        {
            bool addNewAllowed = false;
            if (Blocks != null)
            {
                addNewAllowed = Blocks.Any(b => b.IsAddNewAllowed);
            }

            SetValue(IsAnyBlockAddNewAllowedPropertyKey, addNewAllowed);
        }

        /// <summary>
        /// WPF walks this for the logical tree; it yields the blocks straight from Blocks in
        /// collection order, and nothing when Blocks is null.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                if (Blocks != null)
                {
                    foreach (CommentsBlock block in Blocks)
                    {
                        yield return block;
                    }
                }
            }
        }

        #endregion
    }
}
