// Stand-in for Xamarin.Essentials (Preferences, Connectivity, Permissions): preferences live in <data folder>/preferences.json, the network state comes from this machine, permissions are granted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    // The app's data folder: $SHOPINSPECTION_DATA, else ~/.shopinspection (read on each use so tests can switch it).
    internal static class AppData
    {
        internal static string Folder
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("SHOPINSPECTION_DATA");
                return string.IsNullOrEmpty(dir)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".shopinspection")
                    : dir;
            }
        }
    }

    public static class Preferences
    {
        static readonly object gate = new object();
        static string FilePath => Path.Combine(AppData.Folder, "preferences.json");

        static Dictionary<string, string> Load()
        {
            var path = FilePath;
            if (!File.Exists(path)) return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
        }

        static void Update(Action<Dictionary<string, string>> change)
        {
            lock (gate)
            {
                var values = Load();
                change(values);
                var path = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var tmp = path + ".tmp";
                File.WriteAllText(tmp, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
                File.Move(tmp, path, true);
            }
        }

        public static string Get(string key, string defaultValue)
        {
            lock (gate) return Load().TryGetValue(key, out var value) ? value : defaultValue;
        }

        // As Essentials does, a null value removes the key.
        public static void Set(string key, string value) => Update(v => { if (value == null) v.Remove(key); else v[key] = value; });
    }

    public enum NetworkAccess { None, Internet }

    public static class Connectivity
    {
        // Any interface up (loopback included; Linux reports lo as Unknown) counts as Internet:
        // the app only talks to its API stand-in on this machine.
        public static NetworkAccess NetworkAccess =>
            NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
                || (n.NetworkInterfaceType == NetworkInterfaceType.Loopback && n.OperationalStatus == OperationalStatus.Unknown))
                ? NetworkAccess.Internet : NetworkAccess.None;
    }

    public enum PermissionStatus { Denied, Granted }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);
            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }

        public class NetworkState : BasePermission { }

        public class StorageWrite : BasePermission { }
    }
}
