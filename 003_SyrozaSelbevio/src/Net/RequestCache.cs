using System.Collections;
using System.Linq;

using Hyena.Collections;
using Hyena.Net;

namespace Syroza.Selbevio.Net
{
    /// <summary>
    /// The list results of cached calls, the least recently used dropped first. A key starts with
    /// its method name, so Remove ("getStations") drops every cached page of that method.
    /// </summary>
    public class RequestCache
    {
        readonly LruCache<string, IList> items;

        public RequestCache (int capacity)
        {
            items = new LruCache<string, IList> (capacity);
        }

        public string GenerateCacheKey (string method, QueryParameters args)
        {
            return method + "?" + args.BuildQueryString ();
        }

        public bool TryGetValue (string key, out IList value)
        {
            lock (items) {
                return items.TryGetValue (key, out value);
            }
        }

        public IList this [string key] {
            set {
                lock (items) {
                    items [key] = value;
                }
            }
        }

        public void Remove (string keyPrefix)
        {
            lock (items) {
                foreach (var key in items.Keys.Where (k => k.StartsWith (keyPrefix)).ToList ()) {
                    items.Remove (key);
                }
            }
        }

        public void Clear ()
        {
            lock (items) {
                items.Clear ();
            }
        }
    }
}
