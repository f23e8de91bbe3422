/*
 * Adds two helpers that build a new ListModel from an existing one. Cast copies the source's bound
 * items, converted with as, and finishes loading with the source's result, either at once or when
 * its Loaded event fires. SafeTake passes null through.
 */
using System;
using System.Linq;

namespace Syroza.Selbevio.Data.Models
{
    public static class ListModelExtensions
    {
        public static ListModel<V> Cast<V, T>(this ListModel<T> listModel)
            where V : ObjectModel
            where T : ObjectModel
        {
            var newList = new ListModel<V> ();
            Action<bool> doCast = (success) => {
                foreach (var item in listModel) {
                    newList.Add (item as V);
                }

                newList.DoneLoading (success);
            };

            if (listModel.IsLoaded) {
                doCast (!listModel.HasErrors);
            } else {
                listModel.Loaded += (s, e) => doCast (e.Success);
            }
            return newList;
        }

        public static ListModel<T> SafeTake<T> (this ListModel<T> listModel, int count)
            where T : ObjectModel
        {
            if (listModel == null) {
                return null;
            }
            return new ListModel<T> (listModel.Take (count));
        }

    }
}
