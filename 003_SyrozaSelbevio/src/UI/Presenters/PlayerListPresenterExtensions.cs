using System;
using System.Collections.Generic;
using System.Linq;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.UI.Presenters
{
    /// <summary>
    /// Compares the player state a PlayerListPresenter last showed with the player's current state.
    /// </summary>
    public static class PlayerListPresenterExtensions
    {
        public static bool AnyPlayerDataChanged(Source savedSource, Source currentSource, bool savedOfflineOnly, bool currentOfflineOnly,
            List<PlaybackKey> savedKeys, List<PlaybackKey> currentKeys, PagingListModel<Source> savedQueue, List<ObjectKey> currentQueue,
            Station savedStation, Station currentStation)
        {
            return savedSource != currentSource
                || savedOfflineOnly != currentOfflineOnly
                || !SameSequence(savedKeys, currentKeys)
                || !SameSequence(savedQueue == null ? null : savedQueue.Keys.ToList(), currentQueue)
                || savedStation != currentStation;
        }

        /// <summary>
        /// True when the shown queue becomes the player's queue by removing one item, e.g. after
        /// an item was played from the queue; the rest of the shown state can then stay.
        /// </summary>
        public static bool CanReuseQueue(Source savedSource, Source currentSource, bool savedOfflineOnly, bool currentOfflineOnly,
            List<PlaybackKey> savedKeys, List<PlaybackKey> currentKeys, PagingListModel<Source> savedQueue, List<ObjectKey> currentQueue,
            Station savedStation, Station currentStation)
        {
            if (savedOfflineOnly != currentOfflineOnly || savedQueue == null || currentQueue == null
                || currentQueue.Count == 0 || savedQueue.Count != currentQueue.Count + 1) {
                return false;
            }

            var diffs = RetrieveQueueDifferences(savedQueue, currentQueue);
            return diffs.Count == 1 && diffs[0].op == DiffOp.Delete && diffs[0].len == 1;
        }

        /// <summary>
        /// The edits (no matches) that turn the shown queue's keys into the player's queue; offsets
        /// are indexes in the shown queue.
        /// </summary>
        public static IList<DiffEdit> RetrieveQueueDifferences(PagingListModel<Source> savedQueue, List<ObjectKey> currentQueue)
        {
            return new MeyersDiff<ObjectKey>().Diff(savedQueue.Keys.ToArray(), currentQueue.ToArray(), EqualityComparer<ObjectKey>.Default)
                .Where(edit => edit.op != DiffOp.Match)
                .ToList();
        }

        static bool SameSequence<T>(IList<T> a, IList<T> b)
        {
            if (a == null || a.Count == 0) {
                return b == null || b.Count == 0;
            }
            return b != null && a.SequenceEqual(b);
        }
    }
}
