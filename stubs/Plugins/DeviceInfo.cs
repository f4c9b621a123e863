// Stand-in for Xam.Plugin.DeviceInfo, which is not served here. VersionNumber is the version of the
// device's operating system (the app checks Major > 6 on Android), so it reports Android 13; tests
// may set another version.
using System;

namespace Plugin.DeviceInfo
{
    public interface IDeviceInfo
    {
        Version VersionNumber { get; set; }
    }

    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new Device();

        private class Device : IDeviceInfo
        {
            public Version VersionNumber { get; set; } = new Version(13, 0);
        }
    }
}
