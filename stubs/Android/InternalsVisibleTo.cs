// Stand-in of the Android platform: the device stand-in (stubs/Device) reads the windows the platform keeps
// (the task's activities, shown dialogs and toasts) to show them as its screen.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo ("Device")]
