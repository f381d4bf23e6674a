/*
 * Entry point that claims a single-instance slot and opens the main window, plus an extension
 * giving the name an approved-entry capture uses for a startup item.
 */
using System;
using System.IO;
using System.Windows;


namespace AtlasStartupWpf {
    public static class StartupItemExt
    {
        /// <summary>
        /// Startup-folder sources keep only the file name, so a path ending in app.lnk becomes
        /// "app.lnk"; every other source returns KeyName unchanged.
        /// </summary>
        public static string KeyNameForApproved(this StartupItem it)
        {
            // FOLDER_USER / FOLDER_ALL : approved capture ใช้แค่ชื่อไฟล์
            if (it.Source == Src.FolderUser || it.Source == Src.FolderAll)
                return Path.GetFileName(it.KeyName);
            return it.KeyName;       // Reg / Task / Service ใช้ค่าเต็ม
        }
    }
    public class Program
    {
        [STAThread]
        public static void Main() {
            bool relaunch = false; bool unlocked = false; string view = "Dashboard";
            try {
                foreach (string a in Environment.GetCommandLineArgs()) {
                    if (a == "--relaunch") relaunch = true;
                    else if (a == "--unlocked") unlocked = true;
                    else if (a.StartsWith("--view=", StringComparison.OrdinalIgnoreCase))
                        view = a.Substring(7);   // carry the active page across the relaunch
                }
            } catch { }
            if (relaunch) {
                bool claimed = false;
                // After --relaunch the claim is retried up to 24 times, 250 ms apart (about six
                // seconds), giving the exiting instance time to release it; if it never does, this
                // process quits.
                for (int i = 0; i < 24 && !claimed; i++) { claimed = AtlasPlatform.AtlasApp.ClaimSingleInstance("AtlasStartup"); if (!claimed) System.Threading.Thread.Sleep(250); }
                if (!claimed) return;
            } else if (!AtlasPlatform.AtlasApp.ClaimSingleInstance("AtlasStartup")) return;
            var app = new Application();
            app.Run(new MainWindow(view, unlocked));
        }
    }
}
