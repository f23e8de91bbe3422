/*
 * Pairs an ObjectKey with the model it refers to; Value stays null while the slot is unbound. The
 * implicit conversions let ListModel accept either a model or a bare key wherever a slot is
 * expected.
 */
using Syroza.Data;

namespace Syroza.Selbevio.Data.Models
{
    public struct ListModelSlot<T> where T : ObjectModel
    {
        public ObjectKey Key;
        public T Value;

        public ListModelSlot (ObjectKey key)
        {
            Key = key;
            Value = null;
        }

        public ListModelSlot (T item)
        {
            Key = item.ObjectKey;
            Value = item;
        }

        public static implicit operator ListModelSlot<T> (T value)
        {
            return new ListModelSlot<T> (value);
        }

        public static implicit operator ListModelSlot<T> (ObjectKey key)
        {
            return new ListModelSlot<T> (key);
        }
    }
}
