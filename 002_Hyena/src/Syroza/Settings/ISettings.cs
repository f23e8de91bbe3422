/*
 * Defines a named settings store that raises PropertyChanged, with typed get and set, removal,
 * reload and clear.
 */
using System.ComponentModel;

namespace Syroza.Settings
{
	public interface ISettings : INotifyPropertyChanged
	{
		bool IsReadOnly { get; }
		bool TryGetValue<T> (string name, out T value);
		T Get<T> (string name, T defaultValue = default(T));
		void Set<T> (string name, T value);
		bool Remove (string name);
		object this[string name] { get; set; }

		bool InvalidateCache ();
		bool Clear ();
	}
}
