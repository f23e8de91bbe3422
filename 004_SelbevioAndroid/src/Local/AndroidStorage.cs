/*
 * Describes a storage driver: its storage kind, root directory, write permission, whether to
 * create the root, and a change event.
 */
using System;
using System.IO;
using Android.OS;
using Android.Content;

namespace Selbevio.Android.Local
{
	public interface IAndroidStorageDriver
	{
		AndroidStorage StorageType { get; }
		Java.IO.File RootFile { get; }
		bool CanWriteToStorage { get; }
		bool ShouldCreateRootFile { get; }
		event EventHandler ConfigurabilityChanged;
	}

	public enum AndroidStorage
	{
		Unknown,
		Internal,
		External,
		Custom
	}
}
