using System;
using Onyeyiri;
using System.Windows.Forms;
using System.Diagnostics;

namespace nSpaces.Utilities {
    internal class SpaceUtilities {
        private SpaceUtilities() {

        }
        /// <summary>
        /// Any exception, including a cast failure when space is not a Space, is caught, so callers
        /// get no failure signal; the hotkey service stopped here is then started again.
        /// </summary>
        public static void showDesktop(Object space) {
            try {
                // The hotkey service is stopped before switching and relaunched on the target
                // desktop only when this program is not being started there.
                if (WindowUtilities.isHotkeyServiceStarted())
                    WindowUtilities.killBsHotkeyService();
                bool isLaunchingProgram = false;
                Space current = (Space)space;
                int curProId = Process.GetCurrentProcess().Id;
                // restart current process with flags 'restart current process id'
                string arguments = " restart " + curProId.ToString();
                if (!current.isDesktopExisted) {
                    // set launching tag to true when created destkop
                    isLaunchingProgram = true;
                    // A new desktop gets its shell first, then this program with arguments such as
                    // " start 4120"; each wait lets the previous process reach input idle.
                    arguments = " start " + curProId.ToString();
                    if (current.createDesktop()) {
                        Process explorer = current.launchExplorer();
                        explorer.WaitForInputIdle();
                        Process program = current.launchApplication(Application.ExecutablePath, arguments);
                        program.WaitForInputIdle();
                    }

                }
                //switch desktop 
                if (current.switchDesktop()) {
                    //set desktop success;
                    current.setDesktopInThread();
                    if (!isLaunchingProgram) {
                        string servicePath = FileUtilities.getServicePath();
                        Process service = current.launchApplication(servicePath, string.Empty);
                        service.WaitForInputIdle();
                    }

                }
            } catch (Exception) {
                if (!WindowUtilities.isHotkeyServiceStarted())
                    Process.Start(FileUtilities.getServicePath());
            }
        }
        /// <summary>
        /// Returns the first space whose name matches the current desktop, or null if none does.
        /// </summary>
        public static Space getCurrentSpace(Spaces ss) {
            Space current = null;
            foreach (Space s in ss) {
                if (s.name.Equals(Desktop.GetCurrent().DesktopName)) {
                    current = s;
                    break;
                }
            }
            return current;
        }
        public static void batchNewSpace(int nums, Spaces spaces) {
            for (int i = 0; i < nums; i++) {
                Space ns = new Space();
                // Read after each AddLast, so with 3 spaces and nums 2 this adds "Space 4" and
                // "Space 5", provided AddLast grows Count.
                ns.Index = spaces.Count + 1;
                ns.name = "Space " + ns.Index.ToString();
                ns.tag.name = ns.name;
                spaces.AddLast(ns);
            }
        }
    }
}
