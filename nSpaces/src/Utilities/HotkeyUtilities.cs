using System;

namespace nSpaces.Utilities
{
    public class HotkeyUtilities
    {
        /// <summary>
        /// The modifier values that RegisterHotKey takes.
        /// </summary>
        [Flags]
        public enum KeyFlags
        {
            MOD_ALT = 1,
            MOD_CONTROL = 2,
            MOD_SHIFT = 4,
            MOD_WIN = 8
        }

        private HotkeyUtilities()
        {
        }
    }
}
