// Stand-in for the suite framework's observable collection that batches removals.
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Torritix.Tuning.Common.Foundation.Utils
{
    /// <summary>
    /// An ObservableCollection whose removals between BeginDelete and EndDelete raise one Reset
    /// notification instead of one per item.
    /// </summary>
    public class CommonObservableCollection<T> : ObservableCollection<T>
    {
        private int FDeleteDepth;
        private bool FDeletedInBatch;

        public void BeginDelete()
        {
            FDeleteDepth++;
        }

        public void EndDelete()
        {
            if (FDeleteDepth > 0)
            {
                FDeleteDepth--;
            }
            if (FDeleteDepth == 0 && FDeletedInBatch)
            {
                FDeletedInBatch = false;
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (FDeleteDepth > 0 && e.Action == NotifyCollectionChangedAction.Remove)
            {
                FDeletedInBatch = true;
                return;
            }
            base.OnCollectionChanged(e);
        }
    }
}
