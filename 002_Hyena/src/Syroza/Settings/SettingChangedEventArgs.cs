using System.ComponentModel;

namespace Syroza.Settings
{
	/// <summary>
	/// Tells a change caused by a reload (InvalidateCache) from one made by Set or Remove.
	/// </summary>
	public class SettingChangedEventArgs : PropertyChangedEventArgs
	{
		public SettingChangedEventArgs (string propertyName, bool fromCacheInvalidation) : base (propertyName)
		{
			FromCacheInvalidation = fromCacheInvalidation;
		}

		public bool FromCacheInvalidation { get; private set; }
	}
}
