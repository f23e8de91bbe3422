/*
 * Contract for a casting session to a remote device. Callers read the chosen device and casting
 * state, drive volume, suspend, resume and disconnect, and subscribe to changes in device name,
 * connection state, availability and remote volume.
 */
namespace Syroza.Selbevio.Connect {
    using System;

    public interface IConnectSession {
        string SelectedDeviceName { get; }
        bool IsCasting { get; }
        bool DevicesAvailable { get; }

        void OnSuspended ();
        void OnResumed ();

        void OnVolumeUp ();
        void OnVolumeDown ();

        void SetVolume (float volume);
        void GetVolume (Action<float> OnSuccess, Action<object> OnError);

        void Disconnect ();

        void ShowDevicePickerDialog (object sender);

        event Action<string> SelectedDeviceNameChanged;

        event Action<RemoteConnectionState> ConnectionStateChanged;

        event Action<bool> DeviceAvailabilityChanged;

        event Action<float> RemoteVolumeChanged;
    }
}
