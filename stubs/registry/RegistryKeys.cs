// RegistryKeys.cs - Linux set-up only (stubs/setup.sh builds and runs it): creates in Mono's registry the keys
// and values Windows already has and the programs open without creating. Only what is missing is added.
using Microsoft.Win32;

static class RegistryKeys
{
    static void Ensure(RegistryKey root, string path, params string[] nameValuePairs)
    {
        using (RegistryKey key = root.CreateSubKey(path))
        {
            for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
                if (key.GetValue(nameValuePairs[i]) == null)
                    key.SetValue(nameValuePairs[i], nameValuePairs[i + 1]);
        }
    }

    static void Main()
    {
        Ensure(Registry.CurrentUser, @"Control Panel\Desktop", "Wallpaper", "", "WallpaperStyle", "2", "TileWallpaper", "0");
        Ensure(Registry.CurrentUser, @"Control Panel\Colors", "Background", "58 110 165");
        Ensure(Registry.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
        Ensure(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon", "Shell", "explorer.exe");
    }
}
