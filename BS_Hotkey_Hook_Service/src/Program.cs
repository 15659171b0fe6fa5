using System;
using System.Windows.Forms;
using nSpaces.Utilities;

namespace BS_Hotkey_Hook_Service
{
    static class Program
    {
        /// <summary>
        /// The listener's window handle is the argument; started without one, the service finds
        /// the listener on its own desktop by its title.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            int listener = args.Length > 0 ? int.Parse(args[0]) : WinAPIUtilities.FindWindow(null, "HotkeyListener").ToInt32();
            HotkeyService service = new HotkeyService(listener);
            service.start();
            Application.Run();
        }
    }
}
