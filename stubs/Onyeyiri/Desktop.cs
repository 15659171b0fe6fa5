// Stand-in for the Onyeyiri desktop library (Onyeyiri.Desktop, a wrapper of the Windows desktop API),
// used on Linux: one X display per desktop. "Default" is the display the first program started on;
// CreateDesktop starts an Xvfb on a free display. State folder <temp>/onyeyiri-desktops/: a file per
// desktop, named after it, holding its display (":N"; "Default" too), and "input", the name of the
// input desktop (Show). A process learns its desktop from ONYEYIRI_DESKTOP ("Default" when unset);
// Prepare() starts the shell named by ONYEYIRI_SHELL (else explorer.exe beside Onyeyiri.dll).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace Onyeyiri
{
    public class Desktop
    {
        const string NameVariable = "ONYEYIRI_DESKTOP", ShellVariable = "ONYEYIRI_SHELL", DefaultName = "Default";
        static readonly string StateFolder = Path.Combine(Path.GetTempPath(), "onyeyiri-desktops");
        static readonly object XLock = new object();
        [ThreadStatic] static Desktop _threadDesktop;

        readonly string _name, _display;
        bool _closed;

        Desktop(string name, string display) { _name = name; _display = display; }

        static Desktop()
        {
            // A process started without a desktop name runs on Default: record its display, so that
            // processes on other desktops know it.
            string display = Environment.GetEnvironmentVariable("DISPLAY");
            if (ProcessDesktopName == DefaultName && !string.IsNullOrEmpty(display) && ReadState(DefaultName) != display)
                WriteState(DefaultName, display);
        }

        static string ProcessDesktopName
        {
            get { string n = Environment.GetEnvironmentVariable(NameVariable); return string.IsNullOrEmpty(n) ? DefaultName : n; }
        }

        static string ProcessDisplay { get { return Environment.GetEnvironmentVariable("DISPLAY") ?? ":0"; } }

        public string DesktopName { get { return _name; } }

        public static Desktop Default
        {
            get
            {
                string display = ProcessDesktopName == DefaultName ? ProcessDisplay : ReadState(DefaultName);
                return new Desktop(DefaultName, display ?? ProcessDisplay);
            }
        }

        /// <summary>The calling thread's desktop: the one SetCurrent gave it, else the process's.</summary>
        public static Desktop GetCurrent() { return _threadDesktop ?? new Desktop(ProcessDesktopName, ProcessDisplay); }

        public static bool Exists(string name)
        {
            if (name == DefaultName) return true;
            string display = ReadState(name);
            return display != null && IsAlive(display);
        }

        public static Desktop OpenDesktop(string name)
        {
            if (name == DefaultName) return Default;
            return Exists(name) ? new Desktop(name, ReadState(name)) : null;
        }

        /// <summary>Starts an Xvfb on a free display (the size of the current one) for a new desktop.</summary>
        public static Desktop CreateDesktop(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (Exists(name)) return OpenDesktop(name);
            int width = 1024, height = 768;
            ScreenSize(GetCurrent()._display, ref width, ref height);
            for (int n = 20, tries = 0; n < 1000 && tries < 5; n++)
            {
                if (File.Exists(SocketPath(n)) || File.Exists("/tmp/.X" + n + "-lock")) continue;
                tries++;
                // setsid: the display outlives this process and its terminal's signals. -noreset: else
                // Xvfb resets whenever its last client leaves, refusing connections meanwhile.
                var psi = new ProcessStartInfo("/bin/sh", string.Format(
                    "-c 'exec setsid Xvfb :{0} -noreset -screen 0 {1}x{2}x24 </dev/null >/dev/null 2>&1'", n, width, height));
                psi.UseShellExecute = false;
                Process xvfb;
                try { xvfb = Process.Start(psi); } catch (Exception) { return null; }
                for (int i = 0; i < 100 && !xvfb.HasExited && !File.Exists(SocketPath(n)); i++) Thread.Sleep(100);
                string display = ":" + n;
                if (!xvfb.HasExited && Answers(display)) { WriteState(name, display); return new Desktop(name, display); }
                try { if (!xvfb.HasExited) xvfb.Kill(); } catch (Exception) { }
            }
            return null;
        }

        /// <summary>Like SetThreadDesktop: fails for a thread that owns windows.</summary>
        public static bool SetCurrent(Desktop d)
        {
            if (d == null || d._closed || ThreadOwnsWindows()) return false;
            _threadDesktop = d; return true;
        }

        /// <summary>Records name as the input desktop; opens it into d if d is null.</summary>
        public static bool Show(string name, ref Desktop d)
        {
            if (!Exists(name)) return false;
            WriteState("input", name);
            if (d == null) d = OpenDesktop(name);
            return d != null;
        }

        /// <summary>Releases this handle only; the display keeps running.</summary>
        public void Close() { _closed = true; }

        /// <summary>Starts path (a .exe under mono) with args on this desktop's display.</summary>
        public Process CreateProcess(string path, string args)
        {
            string file = path.Replace('\\', '/');
            // a managed .exe runs under mono; anything else (a script named .exe too) runs as it is
            bool exe = file.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) && IsManaged(file);
            var psi = new ProcessStartInfo(exe ? "mono" : file, exe ? ("\"" + file + "\" " + args).TrimEnd() : args ?? "");
            psi.UseShellExecute = false;
            psi.EnvironmentVariables["DISPLAY"] = _display;
            psi.EnvironmentVariables[NameVariable] = _name;
            return Process.Start(psi);
        }

        static bool IsManaged(string file)
        {
            byte[] head = new byte[2];
            using (FileStream f = File.OpenRead(file)) return f.Read(head, 0, 2) == 2 && head[0] == 'M' && head[1] == 'Z';
        }

        /// <summary>Starts this desktop's shell: $ONYEYIRI_SHELL, else explorer.exe beside Onyeyiri.dll.</summary>
        public Process Prepare()
        {
            string shell = Environment.GetEnvironmentVariable(ShellVariable);
            if (string.IsNullOrEmpty(shell))
            {
                shell = Path.Combine(Path.GetDirectoryName(typeof(Desktop).Assembly.Location), "explorer.exe");
                if (!File.Exists(shell)) throw new FileNotFoundException("No desktop shell: set " + ShellVariable, shell);
            }
            return Prepare(shell);
        }

        /// <summary>Starts shellPath as this desktop's shell.</summary>
        public Process Prepare(string shellPath)
        {
            Process shell = CreateProcess(shellPath, "");
            // Windows' WaitForInputIdle on the shell waits until it is ready, Mono's does not: wait
            // here until the shell's window manager (openbox, in stubs/shell.sh) holds the display's
            // WM_S0 selection, as forms get no Activated event without one. Its first start on a
            // fresh machine may take a while.
            for (int i = 0; i < 600 && !shell.HasExited && !HasWindowManager(); i++) Thread.Sleep(100);
            return shell;
        }

        bool HasWindowManager()
        {
            lock (XLock)
            {
                IntPtr d = XOpenDisplay(_display);
                if (d == IntPtr.Zero) return false;
                try { return XGetSelectionOwner(d, XInternAtom(d, "WM_S0", false)) != IntPtr.Zero; }
                finally { XCloseDisplay(d); }
            }
        }

        /// <summary>The top-level windows of this desktop's display that have a title.</summary>
        public WindowCollection GetWindows()
        {
            var list = new List<Window>();
            lock (XLock)
            {
                IntPtr d = XOpenDisplay(_display);
                if (d == IntPtr.Zero) return new WindowCollection(list);
                // Windows may vanish while we walk: ignore X errors instead of Xlib's exit().
                IntPtr old = XSetErrorHandler(Marshal.GetFunctionPointerForDelegate(IgnoreErrors));
                try { Collect(d, XDefaultRootWindow(d), list); }
                finally { XCloseDisplay(d); XSetErrorHandler(old); }
            }
            return new WindowCollection(list);
        }

        // A titled window counts and ends the descent; an untitled one (an openbox frame) is searched.
        static void Collect(IntPtr d, IntPtr w, List<Window> list)
        {
            IntPtr root, parent, children;
            uint count;
            if (XQueryTree(d, w, out root, out parent, out children, out count) == 0) return;
            try
            {
                for (int i = 0; i < count; i++)
                {
                    IntPtr child = Marshal.ReadIntPtr(children, i * IntPtr.Size), name;
                    string text = null;
                    if (XFetchName(d, child, out name) != 0 && name != IntPtr.Zero) { text = Marshal.PtrToStringAnsi(name); XFree(name); }
                    if (!string.IsNullOrEmpty(text)) list.Add(new Window(text));
                    else Collect(d, child, list);
                }
            }
            finally { if (children != IntPtr.Zero) XFree(children); }
        }

        static bool ThreadOwnsWindows()
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                if (a.GetName().Name == "System.Windows.Forms") return FormsThreadOwnsWindows();
            return false; // Windows Forms not even loaded
        }

        // Separate, so that System.Windows.Forms is loaded only by a process that uses it already.
        // Mono keeps every window it made in Hwnd.windows, and a control's creator_thread is the
        // thread that made its handle; elsewhere, the thread's open forms count.
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool FormsThreadOwnsWindows()
        {
            if (System.Windows.Forms.Application.MessageLoop) return true;
            const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            Type control = typeof(System.Windows.Forms.Control), hwnd = control.Assembly.GetType("System.Windows.Forms.Hwnd");
            FieldInfo windows = hwnd == null ? null : hwnd.GetField("windows", Hidden), creator = control.GetField("creator_thread", Hidden);
            var table = windows == null ? null : windows.GetValue(null) as Hashtable;
            if (table != null && creator != null)
            {
                object[] handles;
                lock (table) { handles = new object[table.Count]; table.Keys.CopyTo(handles, 0); }
                foreach (object h in handles)
                {
                    var c = h is IntPtr ? System.Windows.Forms.Control.FromHandle((IntPtr)h) : null;
                    if (c != null && creator.GetValue(c) == Thread.CurrentThread) return true;
                }
                return false;
            }
            foreach (System.Windows.Forms.Form f in new ArrayList(System.Windows.Forms.Application.OpenForms))
                if (f.IsHandleCreated && !f.InvokeRequired) return true;
            return false;
        }

        static string SocketPath(int n) { return "/tmp/.X11-unix/X" + n; }

        // A local display lives while its socket exists and the pid in its lock file runs; else ask it.
        static bool IsAlive(string display)
        {
            int n;
            if (display.StartsWith(":") && int.TryParse(display.Substring(1).Split('.')[0], out n))
            {
                if (!File.Exists(SocketPath(n))) return false;
                string stat; // "pid (comm) state ...": an unreaped, killed Xvfb stays there as a zombie (Z)
                try { stat = File.ReadAllText("/tmp/.X" + n + "-lock").Trim(); } catch (Exception) { return Answers(display); }
                try { stat = File.ReadAllText("/proc/" + stat + "/stat"); } catch (Exception) { return false; }
                return stat.Substring(stat.LastIndexOf(')') + 2, 1) != "Z";
            }
            return Answers(display);
        }

        static bool Answers(string display)
        {
            IntPtr d = XOpenDisplay(display);
            return d != IntPtr.Zero && XCloseDisplay(d) >= 0;
        }

        static void ScreenSize(string display, ref int width, ref int height)
        {
            IntPtr d = XOpenDisplay(display);
            if (d == IntPtr.Zero) return;
            int s = XDefaultScreen(d);
            width = XDisplayWidth(d, s); height = XDisplayHeight(d, s);
            XCloseDisplay(d);
        }

        static string StatePath(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
            return Path.Combine(StateFolder, name.Replace('\\', '_'));
        }

        static string ReadState(string name)
        {
            try { return name == null ? null : File.ReadAllText(StatePath(name)).Trim(); }
            catch (Exception) { return null; }
        }

        static void WriteState(string name, string value)
        {
            try { Directory.CreateDirectory(StateFolder); File.WriteAllText(StatePath(name), value + "\n"); }
            catch (Exception) { }
        }

        public class Window
        {
            internal Window(string text) { Text = text; }
            public string Text { get; private set; }
        }

        public class WindowCollection : IEnumerable
        {
            readonly List<Window> _windows;
            internal WindowCollection(List<Window> windows) { _windows = windows; }
            public int Count { get { return _windows.Count; } }
            public IEnumerator GetEnumerator() { return _windows.GetEnumerator(); }
        }

        delegate int XErrorHandler(IntPtr display, IntPtr error);
        static readonly XErrorHandler IgnoreErrors = (d, e) => 0;

        [DllImport("libX11")] static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11")] static extern int XCloseDisplay(IntPtr d);
        [DllImport("libX11")] static extern IntPtr XDefaultRootWindow(IntPtr d);
        [DllImport("libX11")] static extern int XDefaultScreen(IntPtr d);
        [DllImport("libX11")] static extern int XDisplayWidth(IntPtr d, int screen);
        [DllImport("libX11")] static extern int XDisplayHeight(IntPtr d, int screen);
        [DllImport("libX11")] static extern int XQueryTree(IntPtr d, IntPtr w, out IntPtr root, out IntPtr parent, out IntPtr children, out uint count);
        [DllImport("libX11")] static extern int XFetchName(IntPtr d, IntPtr w, out IntPtr name);
        [DllImport("libX11")] static extern int XFree(IntPtr data);
        [DllImport("libX11")] static extern IntPtr XSetErrorHandler(IntPtr handler);
        [DllImport("libX11")] static extern IntPtr XInternAtom(IntPtr d, string name, bool onlyIfExists);
        [DllImport("libX11")] static extern IntPtr XGetSelectionOwner(IntPtr d, IntPtr selection);
    }
}
