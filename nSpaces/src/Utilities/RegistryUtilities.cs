/*
 * Wraps registry access as static calls that share one key per thread. An open call under the
 * current-user or local-machine root stores the key, then setValue, getValue and deleteValue act
 * on it, and a close call ends the sequence. OpenSubKey yields null when the subkey cannot be
 * opened, and the later checks report that as an ArgumentException.
 */
using System;
using Microsoft.Win32;

namespace nSpaces.Utilities
{
    public class RegistryUtilities
    {
        /// <summary>
        /// One key for each thread: each open replaces it, so the methods act on whichever key the
        /// thread opened last, and the wallpaper thread does not meet the colour's key.
        /// </summary>
        [ThreadStatic]
        private static RegistryKey _key;

        /// <summary>
        /// The private constructor means the class is used only through its static methods.
        /// </summary>
        private RegistryUtilities()
        {
            
        }

        public static void openSubKeyUnderCurrentUserRoot(string subkey, bool writable)
        {
            _key = Registry.CurrentUser.OpenSubKey(subkey, writable);
        }

        public static void openSubKeyUnderLocalMachineRoot(string subkey, bool writable)
        {
            _key = Registry.LocalMachine.OpenSubKey(subkey, writable);
        }

        public static void setValue(string name, string value)
        {
            if (_key == null) throw new ArgumentException("nSpaces can't open the key in registry, please check your permission");
            
            _key.SetValue(name, value);
        }

        public static string getValue(string name)
        {
            if (_key == null) throw new ArgumentException("nSpaces can't open the key in registry, please check your permission");

            // Returns null when the name is absent, and a value that is not a string makes the
            // cast throw.
            return (string)_key.GetValue(name);
        }
   
        public static void deleteValue(string name)
        {
            // Any exception is ignored, including the one raised when no key has been opened.
            try { _key.DeleteValue(name); }
            catch (Exception) { }
        }

        public static void closeSubKeyUnderLocalMachineRoot()
        {
            if (_key == null) throw new ArgumentException("nSpaces can't open the key in registry, please check your permission");

            // Both close methods close whatever key the thread opened last, whichever root it came
            // from.
            _key.Close();
            
        }

        public static void closeSubKeyUnderCurrentUserRoot()
        {
            if (_key == null) throw new ArgumentException("nSpaces can't open the key in registry, please check your permission");

            _key.Close();
        }
    }
}
