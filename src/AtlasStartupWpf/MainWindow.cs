/*
 * Finds every program set to start on its own, judges each one and, once the user unlocks changes,
 * turns entries off, removes dead ones or switches services to manual start. Each change is
 * journalled so it can be put back. A scan runs on a pool thread: Scan reads the Run keys, Startup
 * folders, task files, automatic services and Winlogon values into StartupItem rows. Judge,
 * SetActability and Measure then fill in the verdict, the allowed action and the timing, and the
 * sorted list is swapped into _items on the UI thread. Every page is rebuilt from _items when
 * navigated to, so each change ends with a rescan. Actions pass RequireUnlock, EnsureRightsFor and
 * a confirmation, then record an UndoEntry that PutBack later reverses by its Method.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using AtlasPlatform;
using Microsoft.Win32;

namespace AtlasStartupWpf
{
    /// <summary>
    /// Fills the AtlasApp shell by overriding its name, navigation, view, health, insight and
    /// command hooks. The scan runs on a pool thread and hands its result back through the
    /// dispatcher. The view builders and actions below run on the UI thread.
    /// </summary>
    public class MainWindow : AtlasApp
    {
        const string Version = "1.2.2";

        protected override string AppName { get { return "ATLAS Startup™"; } }
        /// <summary>
        /// AppId is the same id passed to AtlasAI.Initialize in the constructor.
        /// </summary>
        protected override string AppId { get { return "atlas-startup"; } }
        protected override string AppVer { get { return Version; } }

        protected override bool ShowLicenseUi() { return false; }

        /// <summary>
        /// _items is replaced whole and never edited in place. Each scan builds a new list and the
        /// dispatcher callback swaps it in, so views and counters always see one complete snapshot.
        /// It starts as an empty list, which every counter below treats as zero rows rather than
        /// null.
        /// </summary>
        List<StartupItem> _items = new List<StartupItem>();
        /// <summary>
        /// _itemsLoaded stays false until the first scan lands, and every scan-based view shows a
        /// waiting card until then. _refreshing is true while a scan is in flight and makes further
        /// RefreshItemsAsync calls return at once.
        /// </summary>
        volatile bool _itemsLoaded, _refreshing;
        /// <summary>
        /// Gates every change through RequireUnlock. It starts from the constructor argument, is
        /// passed on as --unlocked by RelaunchAsAdmin, and the Settings page can set it back to
        /// false.
        /// </summary>
        bool _unlocked;
        /// <summary>
        /// Holds the last scan's note. Empty means every area was read; anything else makes the
        /// dashboard show a Partial scan card with this text.
        /// </summary>
        string _scanNote = "";
        /// <summary>
        /// The page the first scan navigates to once its results arrive. After the constructor it
        /// is never null or empty.
        /// </summary>
        readonly string _initialView;

        /// <summary>
        /// Default start: the dashboard, in review-only mode.
        /// </summary>
        public MainWindow()
            : this("Dashboard", false)
        {
        }

        public MainWindow(string initialView, bool startUnlocked)
        {
            // A null or empty view name falls back to Dashboard, so the first RefreshItemsAsync
            // always has a page to land on.
            _initialView = string.IsNullOrEmpty(initialView) ? "Dashboard" : initialView;
            _unlocked = startUnlocked;
            // Initialised before CreateShortcutFirstRun below, which reads and writes the
            // remembered shortcutDone flag through AtlasAI.
            AtlasAI.Initialize("atlas-startup");
            Title = AppName;
            // SetWindowIcon swallows every error, so a missing or broken icon file leaves the
            // default icon and never stops the window from opening.
            SetWindowIcon();
            Width = 1180; Height = 780; MinWidth = 1000; MinHeight = 660;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // PreLoadThemeAuto, BuildUi and InitActions are AtlasApp calls, made in this order
            // before the window is shown; the scan-dependent pages are filled in only later.
            PreLoadThemeAuto();
            BuildUi();
            InitActions();
            CreateShortcutFirstRun();
            Loaded += delegate
            {
                // Paint the shell first, then scan, so the window never sits frozen at launch.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (Action)delegate
                {
                    // Only this first scan uses _initialView; every later refresh passes its own
                    // target page.
                    RefreshItemsAsync(_initialView);
                    // The Guardian connection and the update check share one pool thread but each
                    // has its own try. A failed connection still lets the update check run, and
                    // neither can throw into the thread pool.
                    ThreadPool.QueueUserWorkItem(delegate { try { ConnectToGuardian(); } catch { } try { CheckUpdateAsync(); } catch { } });
                });
            };
        }

        // ---------------------------------------------------------------- chrome

        protected override FrameworkElement BuildBrandIcon()
        {
            // A 74×74 PNG beside the executable is preferred. When it is missing or fails to load,
            // LoadBrandLogo returns null and the drawn badge below is used instead.
            FrameworkElement logo = LoadBrandLogo("LogoAtlasStartupNEW.png", 74, 74);
            if (logo != null) return logo;
            // Fallback badge: a 56×56 rounded square filled with a purple-to-cyan gradient at 135
            // degrees.
            Border b = new Border { Width = 56, Height = 56, CornerRadius = new CornerRadius(16), Background = new System.Windows.Media.LinearGradientBrush(
                (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#7c3aed"),
                (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#22d3ee"), 135) };
            Grid g = new Grid();
            // The glyph is centred and nudged up 2 px so the START caption below it fits inside
            // the badge.
            g.Children.Add(new TextBlock { Text = "\uE945", FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"), FontSize = 25, Foreground = System.Windows.Media.Brushes.White, HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new Thickness(0, -2, 0, 0) });
            g.Children.Add(new TextBlock { Text = "START", FontSize = 8, FontWeight = FontWeights.Black, Foreground = System.Windows.Media.Brushes.White, HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Bottom, Margin = new Thickness(0, 0, 0, 7) });
            b.Child = g;
            return b;
        }

        /// <summary>
        /// Loads an image from beside the executable, sized to fit within maxWidth×maxHeight. It
        /// returns null rather than throwing for any problem, so callers need only a null check.
        /// </summary>
        FrameworkElement LoadBrandLogo(string fileName, double maxWidth, double maxHeight)
        {
            try
            {
                // The file is looked up beside the running assembly, not in the working directory,
                // so a shortcut with another start folder still finds it.
                string dir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string path = Path.Combine(dir, fileName);
                if (!File.Exists(path)) return null;
                System.Windows.Media.Imaging.BitmapImage bmp = new System.Windows.Media.Imaging.BitmapImage();
                bmp.BeginInit();
                bmp.UriSource = new Uri(path, UriKind.Absolute);
                // OnLoad reads the whole image during EndInit, so the file is not held open
                // afterwards.
                bmp.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                // Decoding at twice the display width (74 gives 148 pixels) keeps the logo sharp
                // on high-density screens without decoding a full-size image.
                bmp.DecodePixelWidth = (int)Math.Round(maxWidth * 2);
                // Freeze makes the bitmap read-only, so it can be shared across threads and needs
                // no change tracking.
                bmp.EndInit(); bmp.Freeze();
                Image img = new Image { Source = bmp, MaxWidth = maxWidth, MaxHeight = maxHeight, Stretch = System.Windows.Media.Stretch.Uniform, HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center };
                // HighQuality scaling keeps the downscaled logo smooth rather than jagged.
                System.Windows.Media.RenderOptions.SetBitmapScalingMode(img, System.Windows.Media.BitmapScalingMode.HighQuality);
                return img;
            }
            catch { return null; }
        }

        /// <summary>
        /// Prefers the .ico file. Only when it is absent does the PNG become the icon, and when
        /// neither exists the window keeps its default icon.
        /// </summary>
        void SetWindowIcon()
        {
            try
            {
                string dir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string ico = Path.Combine(dir, "AtlasStartup.ico");
                if (File.Exists(ico)) { Icon = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(ico, UriKind.Absolute)); return; }
                string png = Path.Combine(dir, "LogoAtlasStartupNEW.png");
                if (!File.Exists(png)) return;
                System.Windows.Media.Imaging.BitmapImage bmp = new System.Windows.Media.Imaging.BitmapImage();
                bmp.BeginInit();
                bmp.UriSource = new Uri(png, UriKind.Absolute);
                bmp.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bmp.EndInit(); bmp.Freeze();
                Icon = bmp;
            }
            catch { }
        }

        /// <summary>
        /// Runs on every launch but acts only once. It stops early when the portable marker file
        /// sits beside the executable or when the shortcutDone flag is already remembered.
        /// Otherwise it writes a Desktop shortcut and a Start Menu shortcut.
        /// </summary>
        void CreateShortcutFirstRun()
        {
            try
            {
                string dir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                if (File.Exists(Path.Combine(dir, "atlas-portable.txt"))) return;
                // Compared with the exact string "true", the same value written at the end of this
                // method.
                if (AtlasAI.Recall("shortcutDone") == "true") return;
                string exe = System.Reflection.Assembly.GetExecutingAssembly().Location;
                string ico = Path.Combine(dir, "AtlasStartup.ico");
                // The ",0" suffix picks the first icon in the file. The .ico is preferred; without
                // it the executable's own icon is used.
                string iconLoc = File.Exists(ico) ? ico + ",0" : exe + ",0";
                // Writes one .lnk file through the WScript.Shell COM object by late binding, so no
                // interop assembly is needed. Setting the properties and then calling Save is what
                // writes the file.
                Action<string> make = delegate(string lnkPath)
                {
                    object shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
                    if (shell == null) return;
                    object sc = shell.GetType().InvokeMember("CreateShortcut", System.Reflection.BindingFlags.InvokeMethod, null, shell, new object[] { lnkPath });
                    sc.GetType().InvokeMember("TargetPath", System.Reflection.BindingFlags.SetProperty, null, sc, new object[] { exe });
                    sc.GetType().InvokeMember("WorkingDirectory", System.Reflection.BindingFlags.SetProperty, null, sc, new object[] { dir });
                    sc.GetType().InvokeMember("Description", System.Reflection.BindingFlags.SetProperty, null, sc, new object[] { "ATLAS Startup - หาโปรแกรมที่เปิดขึ้นมาเองโดยไม่ได้ตั้งใจ" });
                    sc.GetType().InvokeMember("IconLocation", System.Reflection.BindingFlags.SetProperty, null, sc, new object[] { iconLoc });
                    sc.GetType().InvokeMember("Save", System.Reflection.BindingFlags.InvokeMethod, null, sc, null);
                };
                make(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "ATLAS Startup.lnk"));
                // The Start Menu shortcut goes into its own subfolder of the user's Programs
                // folder.
                string startMenu = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs", "RenreTor ATLAS");
                // The folder is created first so the second shortcut has a place to be saved.
                if (!Directory.Exists(startMenu)) Directory.CreateDirectory(startMenu);
                make(Path.Combine(startMenu, "ATLAS Startup.lnk"));
                // Written only after both shortcuts were saved. If any step throws, the catch
                // skips this line and the next launch tries again.
                AtlasAI.Remember("shortcutDone", "true");
            }
            catch { }
        }

        /// <summary>
        /// Each row holds an id, a glyph, an English label and a Thai label. View ids must match
        /// the names BuildView tests for, because any other id falls through to the dashboard. The
        /// two rows whose id starts with '|' carry no glyph.
        /// </summary>
        protected override string[][] GetNavDefs()
        {
            return new string[][]
            {
                new string[] { "|MAIN", "",        "ATLAS STARTUP", "ATLAS STARTUP" },
                new string[] { "Dashboard", "\uE80F", "Overview",         "ภาพรวม" },
                new string[] { "Speed",     "\uE916", "Faster start",     "เปิด-ปิดให้เร็วขึ้น" },
                new string[] { "Ghosts",    "\uE7BA", "Should not be here", "ที่ไม่ควรมี" },
                new string[] { "All",       "\uE71D", "Everything",       "ทั้งหมด" },
                new string[] { "|APP",     "",        "APP",            "แอป" },
                new string[] { "Undo",      "\uE7A7", "Undo",             "คืนค่า" },
                new string[] { "Settings",  "\uE713", "Settings",         "ตั้งค่า" },
            };
        }

        /// <summary>
        /// Builds a fresh view on every call from the current fields, so a NavigateTo after a
        /// rescan is what refreshes a page.
        /// </summary>
        protected override System.Windows.UIElement BuildView(string viewId)
        {
            if (viewId == "Speed") return BuildSpeedView();
            if (viewId == "Ghosts") return BuildGhostsView();
            if (viewId == "All") return BuildAllView();
            if (viewId == "Undo") return BuildUndoView();
            if (viewId == "Settings") return BuildSettingsView();
            return BuildDashboardView();
        }

        // ---------------------------------------------------------------- AI core

        protected override int GetAiHealthScore()
        {
            // Before the first scan, or when nothing was found, the score is a full 100.
            if (!_itemsLoaded || _items == null || _items.Count == 0) return 100;
            // Rows already turned off are left out of every count.
            List<StartupItem> live = _items.Where(x => !x.Disabled).ToList();
            int ghosts = live.Count(x => x.Ghost.Length > 0);
            int unneeded = live.Count(x => x.Verdict == V_Unneeded);
            int delay = live.Count(x => x.Verdict == V_Delay);
            int noisy = live.Count(x => x.Noisy);
            // Weights: 4 per ghost tag, 2 per noisy row, 2 per Not needed verdict and 1 per Can
            // wait. A leftover carries both a ghost tag and Not needed, so it costs 6. Example: 2
            // ghosts, 1 noisy, 3 not needed and 2 can wait give 100 - 8 - 2 - 6 - 2 = 82. The
            // result is clamped to 15..100.
            return Math.Max(15, Math.Min(100, 100 - (ghosts * 4) - (noisy * 2) - (unneeded * 2) - (delay)));
        }

        /// <summary>
        /// Two insight rows for the shell widget, each made of a glyph, a label, a value and a
        /// colour. The first counts live rows; the second counts rows with a ghost tag and turns
        /// red when there are any. Before the first scan both read 0, because _items starts empty.
        /// </summary>
        protected override string[][] GetAiInsights()
        {
            List<StartupItem> live = _items.Where(x => !x.Disabled).ToList();
            int ghost = live.Count(x => x.Ghost.Length > 0);
            return new string[][]
            {
                new string[] { "\uE71D", T("Auto-start", "เปิดเอง"), live.Count + T(" items", " รายการ"), "#a78bfa" },
                new string[] { "\uE7BA", T("Should not be here", "ไม่ควรมี"), ghost.ToString(), ghost > 0 ? "#ef4444" : "#22c55e" }
            };
        }

        /// <summary>
        /// Guardian's review or show command restores and focuses the window and opens the Ghosts
        /// page. Every other command goes to the base handler.
        /// </summary>
        protected override void OnGuardianCommand(string cmd)
        {
            if (cmd == "startup.review" || cmd == "show") { Show(); WindowState = System.Windows.WindowState.Normal; Activate(); NavigateTo("Ghosts"); return; }
            base.OnGuardianCommand(cmd);
        }

        // ---------------------------------------------------------------- actions

        protected override void RegisterActions()
        {
            // Each action name maps to one UI call. Refresh rescans and then lands on the
            // dashboard, whatever page was open.
            _actions["startup.refresh"] = delegate { RefreshItemsAsync("Dashboard"); };
            _actions["startup.ghosts"] = delegate { NavigateTo("Ghosts"); };
            _actions["startup.all"] = delegate { NavigateTo("All"); };
            _actions["startup.undo"] = delegate { NavigateTo("Undo"); };
            _actions["startup.taskmgr"] = delegate { OpenTool("taskmgr.exe"); };
        }

        // ---------------------------------------------------------------- scanning
        // Reading the registry, the Startup folders and Task Scheduler never touches the
        // network, but on a loaded PC it still stalls the UI thread for seconds. Keep the
        // whole window responsive by doing it on a worker thread.

        void RefreshItemsAsync(string targetView)
        {
            // Only one scan runs at a time. A call made while one is in flight returns here, and
            // its target view is dropped.
            if (_refreshing) return;
            // The flag is set here on the calling thread and cleared in the dispatcher callback
            // below, never on the pool thread.
            _refreshing = true;
            ThreadPool.QueueUserWorkItem(delegate
            {
                List<StartupItem> next;
                string note = "";
                // A throwing scan still completes: the page gets an empty list and the exception
                // message as its note, and _refreshing is still cleared below.
                try { next = Scan(out note); }
                catch (Exception ex) { next = new List<StartupItem>(); note = ex.Message; }
                // Background priority lets pending input and rendering run before the new list is
                // swapped in.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)delegate
                {
                    // These writes run on the UI thread. A view built afterwards therefore sees
                    // the new list, its note and the loaded flag together.
                    _items = next;
                    _scanNote = note;
                    _itemsLoaded = true;
                    _refreshing = false;
                    // Health is reported only now that this snapshot is swapped in, so the score is
                    // the new scan's. It is sent on a separate pool thread, so a slow Guardian
                    // connection never delays the page update below.
                    ThreadPool.QueueUserWorkItem(delegate { SendStartupHealth(next); });
                    // With a null or empty target, the current page is re-rendered with the new
                    // list.
                    if (!string.IsNullOrEmpty(targetView)) NavigateTo(targetView);
                    else NavigateTo(_currentView);
                    // The widget is refreshed last, after the page, so it reads the same snapshot.
                    RefreshAiWidget();
                });
            });
        }

        /// <summary>
        /// Sends three key/value pairs to Guardian: the live row count, the rows with a ghost tag,
        /// and the score. It runs on a pool thread, so every failure is swallowed here rather than
        /// reaching the pool.
        /// </summary>
        void SendStartupHealth(List<StartupItem> snapshot)
        {
            try
            {
                // A null snapshot is treated as an empty list.
                List<StartupItem> live = (snapshot ?? new List<StartupItem>()).Where(x => !x.Disabled).ToList();
                int review = live.Count(x => x.Ghost.Length > 0);
                SendHealthToGuardian("startupItems", live.Count.ToString(),
                    "reviewItems", review.ToString(),
                    "health", GetAiHealthScore().ToString());
            }
            catch { }
        }

        /// <summary>
        /// Builds a fresh list on each call and never touches _items, so it can run on a pool
        /// thread. All sources are read first. Each row is then judged, and Measure adds timing
        /// last. The note is empty unless the task, service or Winlogon reader threw.
        /// </summary>
        List<StartupItem> Scan(out string note)
        {
            List<StartupItem> list = new List<StartupItem>();
            // The uninstall list is read once per scan and handed to Judge for every row.
            HashSet<string> installed = InstalledProgramNames();
            // The keys UndoStore has recorded, read once so each row's came-back test below is a
            // set lookup.
            HashSet<string> comeBack = UndoStore.DisabledKeys();
            // Counts readers that threw. The Run key and folder readers catch their own errors, so
            // only tasks, services and Winlogon can raise it.
            int admFail = 0;

            // ---- 1. Registry Run / RunOnce, 64-bit and 32-bit, current user and all users.
            ScanRunKey(list, Registry.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "HKCU_RUN");
            ScanRunKey(list, Registry.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce", "HKCU_RUNONCE");
            ScanRunKey(list, Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "HKLM_RUN");
            ScanRunKey(list, Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce", "HKLM_RUNONCE");
            // The WOW6432Node paths hold the entries written by 32-bit programs on 64-bit Windows.
            // They get their own source codes, so a delete goes back to the same key through
            // RegPathFor.
            ScanRunKey(list, Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Run", "HKLM_RUN32");
            ScanRunKey(list, Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\RunOnce", "HKLM_RUNONCE32");

            // ---- 2. Startup folders.
            ScanStartupFolder(list, Environment.GetFolderPath(Environment.SpecialFolder.Startup), "FOLDER_USER");
            // Both folders share one scanner; only the source code differs, and SetActability uses
            // it later to decide NeedsAdmin.
            ScanStartupFolder(list, Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup), "FOLDER_ALL");

            // ---- 3. Scheduled tasks that fire at logon or boot.
            try { ScanTasks(list); } catch { admFail++; }

            // ---- 4. Services set to start automatically.
            try { ScanServices(list); } catch { admFail++; }

            // ---- 5. Winlogon shell / userinit hooks.
            try { ScanWinlogon(list); } catch { admFail++; }

            // ---- 6. Group policy run.
            ScanRunKey(list, Registry.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\Explorer\Run", "POLICY");
            // Both policy keys share the POLICY code. SetActability keeps POLICY rows read-only,
            // and RegPathFor has no path for them.
            ScanRunKey(list, Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\Explorer\Run", "POLICY");

            // ---- judge every row
            foreach (StartupItem it in list)
            {
                // A row counts as off only when Windows' approved-startup record says so, and only
                // for a source Approved supports. Rows from any other source are always treated as
                // on.
                it.Disabled = Approved.Supported(it.Source) && Approved.IsDisabled(it.Source, it.KeyNameForApproved());
                // An empty Exe never counts as existing, which also keeps ReadSignature from
                // trying to read it.
                it.FileExists = it.Exe.Length > 0 && FileOrDirExists(it.Exe);
                // -1 means not measured. Measure overwrites it only for rows whose program is
                // running now and started inside its window.
                it.DelaySec = -1;
                // Must come after FileExists, which ReadSignature checks before touching the file.
                ReadSignature(it);
                // The key must be built exactly like the one UndoStore records, source and key
                // name joined by "||". A different separator here would mean no entry is ever
                // flagged as having come back. A turn-off is recorded under KeyNameForApproved (a
                // Startup-folder file name alone), a delete with backup under the full KeyName.
                it.CameBack = comeBack.Contains(it.Source + "||" + it.KeyName) || comeBack.Contains(it.Source + "||" + it.KeyNameForApproved());
                // Runs after Disabled, FileExists, the signature and CameBack are set, because its
                // steps read all four.
                Judge(it, installed);
                // Disabled rows are never noisy. Noisy is set after Judge, so the verdict steps do
                // not read it.
                it.Noisy = !it.Disabled && ProgramDb.IsNoisy(it.Exe.Length > 0 ? Path.GetFileNameWithoutExtension(it.Exe) : "", it.Name, it.Path);
            }

            // ---- measure: when each one actually started and how much RAM it is holding.
            try { Measure(list); } catch { }

            // The note names no area: one message covers any mix of the three readers that failed.
            note = admFail > 0 ? T("Some areas need administrator rights to read.", "บางส่วนต้องใช้สิทธิ์ผู้ดูแลระบบจึงจะอ่านได้") : "";
            // Rows sort by Rank, lowest first, then by friendly name. Ranks run from leftovers at
            // 0 and came-back at 1 up to Keep at 7 and Essential at 8, so the worst problems lead
            // every list that keeps this order.
            return list.OrderBy(x => x.Rank).ThenBy(x => x.Friendly).ToList();
        }

        /// <summary>
        /// Adds one row per non-empty value of the key. The value name becomes both the display
        /// name and KeyName, which is what DeleteWithBackup deletes and PutBack writes back. A
        /// missing or unreadable key adds nothing and raises nothing.
        /// </summary>
        void ScanRunKey(List<StartupItem> list, RegistryKey root, string path, string source)
        {
            try
            {
                using (RegistryKey k = root.OpenSubKey(path))
                {
                    if (k == null) return;
                    foreach (string value in k.GetValueNames())
                    {
                        // Non-string values become text through Convert.ToString, and
                        // whitespace-only commands are skipped.
                        string cmd = Convert.ToString(k.GetValue(value, ""));
                        if (string.IsNullOrWhiteSpace(cmd)) continue;
                        list.Add(NewItem(value, cmd, source, value));
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Adds one row per file directly in the folder, not in its subfolders. Every .ini file,
        /// desktop.ini included, is skipped. A .lnk is reported by the target it resolves to; any
        /// other file is its own target.
        /// </summary>
        void ScanStartupFolder(List<StartupItem> list, string folder, string source)
        {
            try
            {
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return;
                foreach (string f in Directory.GetFiles(folder))
                {
                    string ext = (Path.GetExtension(f) ?? "").ToLowerInvariant();
                    if (ext == ".ini") continue;
                    string target = ext == ".lnk" ? ResolveShortcut(f) : f;
                    StartupItem it = NewItem(Path.GetFileNameWithoutExtension(f), target, source, f);
                    // KeyName is the full file path, the same value NewItem already received.
                    // DeleteWithBackup moves this exact file away, and PutBack moves it back here.
                    it.KeyName = f;
                    list.Add(it);
                }
            }
            catch { }
        }

        /// <summary>
        /// Reads the task XML files under System32\Tasks directly. Only tasks with a logon or boot
        /// trigger that are not explicitly disabled are kept, and only the first Command element is
        /// used.
        /// </summary>
        void ScanTasks(List<StartupItem> list)
        {
            string tasksDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "System32", "Tasks");
            if (!Directory.Exists(tasksDir)) return;
            List<string> files = new List<string>();
            // Collects files only from folders outside the Microsoft tree, within the depth and
            // count limits set in CollectTaskFiles.
            CollectTaskFiles(tasksDir, tasksDir, files, 0);
            foreach (string path in files)
            {
                try
                {
                    // A file that cannot be read is skipped by the per-file catch below, without
                    // counting toward admFail.
                    string xml = File.ReadAllText(path);
                    if (xml.Length == 0) continue;
                    // A plain, case-insensitive text search for the trigger elements. A task with
                    // both kinds is labelled as starting at power-on below.
                    bool logon = xml.IndexOf("<LogonTrigger", StringComparison.OrdinalIgnoreCase) >= 0;
                    bool boot = xml.IndexOf("<BootTrigger", StringComparison.OrdinalIgnoreCase) >= 0;
                    if (!logon && !boot) continue;
                    // XmlTagText returns "" when the tag is missing, so the comparison with "false" is
                    // safe.
                    if (XmlTagText(xml, "Enabled").Equals("false", StringComparison.OrdinalIgnoreCase)) continue;
                    string cmd = XmlTagText(xml, "Command");
                    if (cmd.Length == 0) continue;
                    // Quotes are stripped and %VARS% expanded before NewItem, so ExtractExe sees a
                    // plain path.
                    cmd = cmd.Trim('"');
                    cmd = Environment.ExpandEnvironmentVariables(cmd);
                    // The path below the Tasks folder: ...\Tasks\Vendor\Updater gives
                    // Vendor\Updater. It becomes the row's KeyName and part of its label.
                    string rel = path.Substring(tasksDir.Length).TrimStart('\\');
                    StartupItem it = NewItem(Path.GetFileName(path), cmd, "TASK", rel);
                    it.When = boot ? T("At power-on", "ตอนเปิดเครื่อง") : T("At sign-in", "ตอนล็อกอิน");
                    it.SourceLabel = T("Scheduled task", "งานตั้งเวลา") + " · " + rel;
                    list.Add(it);
                }
                catch { }
            }
        }

        /// <summary>
        /// Walks the tree depth first. depth is 0 at the Tasks root and the walk stops past 4, so
        /// five levels are read. The 400 cap is checked only when a folder is entered, so one large
        /// folder can push the list past it. Folders that cannot be listed are skipped.
        /// </summary>
        void CollectTaskFiles(string root, string dir, List<string> outFiles, int depth)
        {
            if (depth > 4 || outFiles.Count > 400) return;
            try { foreach (string f in Directory.GetFiles(dir)) outFiles.Add(f); } catch { }
            try
            {
                foreach (string d in Directory.GetDirectories(dir))
                {
                    // name is relative to the Tasks root, so only top-level folders whose name
                    // starts with Microsoft, and everything inside them, are skipped. A folder
                    // named Microsoft nested under a vendor folder is still read.
                    string name = d.Substring(root.Length).TrimStart('\\');
                    // Microsoft's own plumbing is not something the user asked for and
                    // drowns the list. Third-party tasks are what matter.
                    if (name.StartsWith("Microsoft", StringComparison.OrdinalIgnoreCase)) continue;
                    CollectTaskFiles(root, d, outFiles, depth + 1);
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns the text between the first &lt;tag&gt; and the next &lt;/tag&gt;, or an empty
        /// string when either is missing. It matches only the bare opening tag, so an opening tag
        /// with attributes is not found.
        /// </summary>
        string XmlTagText(string xml, string tag)
        {
            try
            {
                int a = xml.IndexOf("<" + tag + ">", StringComparison.OrdinalIgnoreCase);
                if (a < 0) return "";
                // Moves past '<' + tag + '>', which is tag.Length + 2 characters; for Command that
                // is 7 + 2 = 9, landing on the first character of the content.
                a = a + tag.Length + 2;
                int b = xml.IndexOf("</" + tag + ">", a, StringComparison.OrdinalIgnoreCase);
                if (b < 0) return "";
                return xml.Substring(a, b - a);
            }
            catch { return ""; }
        }

        /// <summary>
        /// Lists services whose StartMode is Auto through WMI. Any service whose PathName contains
        /// the Windows folder is left out. Each remaining one becomes a row keyed by its service
        /// name, shown by its display name when it has one. A WMI failure throws to Scan, which
        /// counts it in admFail.
        /// </summary>
        void ScanServices(List<StartupItem> list)
        {
            string winDir = Environment.GetFolderPath(Environment.SpecialFolder.Windows) ?? @"C:\Windows";
            using (ManagementObjectSearcher s = new ManagementObjectSearcher("SELECT Name, DisplayName, PathName, State FROM Win32_Service WHERE StartMode = 'Auto'"))
            {
                foreach (ManagementObject o in s.Get())
                {
                    try
                    {
                        // PathName is the full command line, often quoted and with arguments;
                        // ExtractExe in NewItem pulls the file path out of it.
                        string path = Convert.ToString(o["PathName"]) ?? "";
                        if (path.Length == 0) continue;
                        // Anything Windows ships itself is left out. It is not a
                        // third-party app doing 12 things, and it is not ours to judge.
                        if (path.IndexOf(winDir, StringComparison.OrdinalIgnoreCase) >= 0) continue;
                        string disp = Convert.ToString(o["DisplayName"]);
                        string svc = Convert.ToString(o["Name"]);
                        StartupItem it = NewItem(string.IsNullOrWhiteSpace(disp) ? svc : disp, path, "SERVICE", svc);
                        it.When = T("At power-on", "ตอนเปิดเครื่อง");
                        it.SourceLabel = T("Windows service", "บริการของระบบ");
                        // Looked up now, at scan time, so that SetActability, called from Judge,
                        // can refuse to touch this service. This costs one extra WMI query per
                        // listed service.
                        it.HasDependents = ServiceHasDependents(svc);
                        list.Add(it);
                    }
                    catch { }
                }
            }
        }

        // True when at least one other service declares this one as something it needs
        // to run. Changing such a service can quietly break the ones that depend on it.
        bool ServiceHasDependents(string name)
        {
            // A failed query answers true. A service whose dependents cannot be checked is then
            // treated like one that has them, and is never offered for change.
            try
            {
                // Single quotes are doubled so a name containing ' stays inside the WQL string
                // literal.
                using (ManagementObjectSearcher s = new ManagementObjectSearcher(
                    "ASSOCIATORS OF {Win32_Service.Name='" + (name ?? "").Replace("'", "''") + "'} WHERE AssocClass=Win32_DependentService Role=Antecedent"))
                {
                    // One result is enough; the loop returns at the first dependent it sees.
                    foreach (ManagementObject o in s.Get()) { if (o != null) return true; }
                }
                return false;
            }
            catch { return true; }
        }

        // StartMode option, not the disable one: the service stays installed and is still
        // started the moment something calls it, it just no longer counts toward boot.
        bool SetServiceStartMode(string name, bool automatic)
        {
            try
            {
                // The query matches on the service's key name with the same quote doubling, so at
                // most one object comes back.
                using (ManagementObjectSearcher s = new ManagementObjectSearcher("SELECT * FROM Win32_Service WHERE Name='" + (name ?? "").Replace("'", "''") + "'"))
                {
                    foreach (ManagementObject svc in s.Get())
                    {
                        ManagementBaseObject p = svc.GetMethodParameters("ChangeStartMode");
                        // ChangeStartMode takes the words Automatic or Manual, and only these two
                        // are ever sent.
                        p["StartMode"] = automatic ? "Automatic" : "Manual";
                        ManagementBaseObject r = svc.InvokeMethod("ChangeStartMode", p, null);
                        // Win32_Service methods report success as ReturnValue 0, and any other
                        // code gives false here. The loop returns on the first object, so reaching
                        // the false below means no service has that name.
                        return Convert.ToInt32(r["ReturnValue"]) == 0;
                    }
                }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Adds at most two rows, one for each Winlogon value that differs from the stock setting.
        /// A missing key adds nothing, while a read error throws to Scan and counts in admFail.
        /// </summary>
        void ScanWinlogon(List<StartupItem> list)
        {
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon"))
            {
                if (k == null) return;
                string shell = Convert.ToString(k.GetValue("Shell", ""));
                string user = Convert.ToString(k.GetValue("Userinit", ""));
                // Shell is reported unless, once trimmed and lower-cased, it is exactly
                // explorer.exe. A full path to explorer.exe, or another program added after it, is
                // reported.
                if (shell.Trim().Length > 0 && shell.Trim().ToLowerInvariant() != "explorer.exe")
                {
                    StartupItem it = NewItem("Winlogon Shell", shell, "WINLOGON", "Shell");
                    it.SourceLabel = "Winlogon";
                    list.Add(it);
                }
                string u = user.Trim().TrimEnd(',').ToLowerInvariant();
                if (u.Length > 0 && !u.EndsWith("userinit.exe"))
                {
                    // The row keeps the raw value, not the trimmed copy, as its command.
                    StartupItem it = NewItem("Winlogon Userinit", user, "WINLOGON", "Userinit");
                    it.SourceLabel = "Winlogon";
                    list.Add(it);
                }
            }
        }

        /// <summary>
        /// Every scanner creates its rows here. Each text field starts as an empty string rather
        /// than null, so later .Length checks need no null test. KeyName falls back to the name
        /// when none is given.
        /// </summary>
        StartupItem NewItem(string name, string cmd, string source, string keyName)
        {
            // An unnamed value gets a fixed placeholder name. Path keeps the raw command line,
            // while Exe holds only the program path extracted from it.
            StartupItem it = new StartupItem
            {
                Name = string.IsNullOrWhiteSpace(name) ? "(ไม่มีชื่อ)" : name,
                Path = cmd ?? "",
                Exe = ExtractExe(cmd),
                Source = source,
                KeyName = keyName ?? name,
                Ghost = "",
                Publisher = "",
                What = "",
                IfOff = "",
                Why = "",
                NoActReason = ""
            };
            // Label and start time come from the source code here. The task, service and Winlogon
            // scanners overwrite them afterwards.
            it.SourceLabel = SourceLabel(source);
            it.When = SourceWhen(source);
            return it;
        }

        /// <summary>
        /// Maps a source code to its label. Codes without a case here, such as SERVICE or TASK,
        /// come back unchanged, which is what the Undo page shows for them.
        /// </summary>
        string SourceLabel(string s)
        {
            if (s == "HKCU_RUN") return T("Your account", "บัญชีของคุณ");
            if (s == "HKCU_RUNONCE") return T("Your account (once)", "บัญชีของคุณ (ครั้งเดียว)");
            if (s == "HKLM_RUN") return T("All users", "ทุกคนในเครื่อง");
            if (s == "HKLM_RUNONCE") return T("All users (once)", "ทุกคนในเครื่อง (ครั้งเดียว)");
            if (s == "HKLM_RUN32") return T("All users (32-bit)", "ทุกคนในเครื่อง (32-bit)");
            if (s == "HKLM_RUNONCE32") return T("All users (32-bit, once)", "ทุกคนในเครื่อง (32-bit ครั้งเดียว)");
            if (s == "FOLDER_USER") return T("Startup folder", "โฟลเดอร์ Startup ของคุณ");
            if (s == "FOLDER_ALL") return T("Startup folder (all users)", "โฟลเดอร์ Startup ของทุกคน");
            if (s == "POLICY") return T("Group policy", "นโยบายกลุ่ม");
            return s;
        }

        /// <summary>
        /// Only the three RunOnce codes are one-shot. SERVICE starts at power-on, and every other
        /// code, Winlogon included, counts as sign-in. With the values the task and service
        /// scanners set, every row carries one of the three strings BuildAllView groups by.
        /// </summary>
        string SourceWhen(string s)
        {
            if (s == "HKCU_RUNONCE" || s == "HKLM_RUNONCE" || s == "HKLM_RUNONCE32") return T("Once, then gone", "ครั้งเดียวแล้วหาย");
            if (s == "SERVICE") return T("At power-on", "ตอนเปิดเครื่อง");
            return T("At sign-in", "ตอนล็อกอิน");
        }

        /// <summary>
        /// Pulls the program path out of a command line and expands %VARS%. A quoted start gives
        /// the quoted text; otherwise the text up to and including the first .exe; otherwise the
        /// text before the first space. Examples: "C:\Program Files\App\app.exe" /min gives
        /// C:\Program Files\App\app.exe; rundll32.exe x.dll,Run gives rundll32.exe; script.cmd /q
        /// gives script.cmd.
        /// </summary>
        string ExtractExe(string cmd)
        {
            if (string.IsNullOrWhiteSpace(cmd)) return "";
            string s = cmd.Trim();
            try
            {
                if (s.StartsWith("\""))
                {
                    // An opening quote with no closing one falls through to the .exe search.
                    int e = s.IndexOf('"', 1);
                    if (e > 0) return Environment.ExpandEnvironmentVariables(s.Substring(1, e - 1));
                }
                // .exe at position 0 is not taken, because idx must be greater than 0. An unquoted
                // path with spaces before .exe keeps them: C:\My Tools\x.exe -a gives C:\My
                // Tools\x.exe.
                int idx = s.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                if (idx > 0) return Environment.ExpandEnvironmentVariables(s.Substring(0, idx + 4));
                int sp = s.IndexOf(' ');
                // With no space, the whole trimmed command is the path. On any exception the
                // trimmed command is returned unexpanded.
                return Environment.ExpandEnvironmentVariables(sp > 0 ? s.Substring(0, sp) : s);
            }
            catch { return s; }
        }

        /// <summary>
        /// Directories count too, so an entry pointing at a folder is not treated as a leftover.
        /// </summary>
        bool FileOrDirExists(string p)
        {
            try { return File.Exists(p) || Directory.Exists(p); } catch { return false; }
        }

        /// <summary>
        /// Reads a shortcut's target through WScript.Shell. When the COM class is missing, the call
        /// throws, or the target is empty, the .lnk path itself is returned, so the row points at
        /// the shortcut file instead.
        /// </summary>
        string ResolveShortcut(string lnk)
        {
            try
            {
                Type t = Type.GetTypeFromProgID("WScript.Shell");
                if (t == null) return lnk;
                object shell = Activator.CreateInstance(t);
                object sc = shell.GetType().InvokeMember("CreateShortcut", System.Reflection.BindingFlags.InvokeMethod, null, shell, new object[] { lnk });
                object target = sc.GetType().InvokeMember("TargetPath", System.Reflection.BindingFlags.GetProperty, null, sc, null);
                string resolved = Convert.ToString(target);
                return string.IsNullOrWhiteSpace(resolved) ? lnk : resolved;
            }
            catch { return lnk; }
        }

        /// <summary>
        /// Signed only records that a signing certificate could be read from Exe, and Publisher
        /// takes the CN part of its subject. Example: a subject of CN=Example Soft, O=Example Soft,
        /// C=TH gives Example Soft. Missing or unsigned files leave Signed false and Publisher
        /// empty.
        /// </summary>
        void ReadSignature(StartupItem it)
        {
            it.Signed = false;
            it.Publisher = "";
            // FileExists must already be set; Scan sets it just before calling this.
            if (!it.FileExists) return;
            try
            {
                System.Security.Cryptography.X509Certificates.X509Certificate cert =
                    System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromSignedFile(it.Exe);
                string sub = cert.Subject ?? "";
                foreach (string part in sub.Split(','))
                {
                    string p = part.Trim();
                    // Surrounding quotes are trimmed from the CN value, and only the first CN part
                    // is used.
                    if (p.StartsWith("CN=", StringComparison.OrdinalIgnoreCase)) { it.Publisher = p.Substring(3).Trim().Trim('"'); break; }
                }
                // When the subject has no CN part, the whole subject string is used instead.
                if (it.Publisher.Length == 0) it.Publisher = sub;
                it.Signed = true;
            }
            catch { }
        }

        /// <summary>
        /// Gathers the lower-cased DisplayName of every uninstall entry under the 64-bit, 32-bit
        /// and per-user uninstall keys. Missing keys and unreadable subkeys are skipped one at a
        /// time, so the set may be partial but the call never throws.
        /// </summary>
        HashSet<string> InstalledProgramNames()
        {
            HashSet<string> set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            string[][] roots = new string[][]
            {
                new string[] { "HKLM", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall" },
                new string[] { "HKLM", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall" },
                new string[] { "HKCU", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall" },
            };
            foreach (string[] r in roots)
            {
                try
                {
                    RegistryKey root = r[0] == "HKLM" ? Registry.LocalMachine : Registry.CurrentUser;
                    using (RegistryKey k = root.OpenSubKey(r[1]))
                    {
                        if (k == null) continue;
                        foreach (string sub in k.GetSubKeyNames())
                        {
                            try
                            {
                                using (RegistryKey s = k.OpenSubKey(sub))
                                {
                                    if (s == null) continue;
                                    string name = Convert.ToString(s.GetValue("DisplayName", ""));
                                    if (name.Length > 0) set.Add(name.ToLowerInvariant());
                                }
                            }
                            catch { }
                        }
                    }
                }
                catch { }
            }
            return set;
        }

        // ---------------------------------------------------------------- judgement

        string V_Essential { get { return T("Essential", "จำเป็น"); } }
        /// <summary>
        /// Verdicts are plain display strings. Rows are compared against these properties by value,
        /// so a test such as Verdict == V_Delay depends on each property returning the same text on
        /// every call.
        /// </summary>
        string V_Keep { get { return T("Keep", "เก็บไว้"); } }
        string V_Delay { get { return T("Can wait", "เปิดทีหลังได้"); } }
        string V_Unneeded { get { return T("Not needed", "ไม่จำเป็น"); } }
        string V_Unknown { get { return T("Not recognised", "ยังไม่รู้จัก"); } }

        /// <summary>
        /// Ghost tags work the same way. An empty Ghost means no tag, and every non-empty value
        /// Judge sets is one of these five.
        /// </summary>
        string G_Orphan { get { return T("Leftover", "ผีค้าง"); } }
        string G_Bundled { get { return T("Came bundled", "ของแถม"); } }
        string G_Oem { get { return T("Came with the PC", "ติดมากับเครื่อง"); } }
        string G_Helper { get { return T("Orphan helper", "ตัวช่วยที่ไม่มีเจ้าของ"); } }
        string G_Back { get { return T("Came back", "กลับมาเอง"); } }

        /// <summary>
        /// Decides verdict, colour, ghost tag and rank for one row, in a fixed order where the
        /// first match wins, as the numbered steps below show.
        /// </summary>
        void Judge(StartupItem it, HashSet<string> installed)
        {
            // The database is searched by the program's base name, the entry name and the full
            // command. A hit supplies the friendly name and the what and if-off texts, which the
            // steps below may overwrite.
            DbEntry e = ProgramDb.Lookup(it.Exe.Length > 0 ? Path.GetFileNameWithoutExtension(it.Exe) : "", it.Name, it.Path);
            it.InDb = e != null;
            it.Friendly = e != null ? e.Name : it.Name;
            it.What = e != null ? e.What : "";
            it.IfOff = e != null ? e.IfOff : "";

            // 1. Dead entry — the point it came for is gone.
            if (it.Exe.Length > 0 && !it.FileExists && it.Source != "SERVICE")
            {
                // Services skip this step even when their file is missing, and an empty Exe never
                // counts as dead.
                it.Ghost = G_Orphan;
                it.Verdict = V_Unneeded;
                it.Color = "#ef4444";
                it.What = e != null ? e.What : T("Unknown program", "โปรแกรมที่ไม่รู้จัก");
                it.Why = T("The file this entry points to no longer exists. Windows tries to launch it at every sign-in and silently fails.",
                           "ไฟล์ที่รายการนี้ชี้ไปไม่มีอยู่แล้ว Windows พยายามเรียกทุกครั้งที่ล็อกอินแล้วล้มเหลวเงียบ ๆ");
                it.IfOff = T("Nothing. The program is already gone.", "ไม่เสียอะไรเลย เพราะโปรแกรมถูกถอนไปแล้ว");
                // Rank 0 puts leftovers first in every sorted list. Their G_Orphan tag is also
                // what makes DisableItem delete them instead of turning them off.
                it.Rank = 0;
                SetActability(it);
                return;
            }

            // 2. It came back after being switched off — the clearest "keeps itself" case.
            if (it.CameBack && !it.Disabled)
            {
                it.Ghost = G_Back;
                // A returning row is Keep only when the database rates it E or K; otherwise, known
                // or not, it is Not needed.
                it.Verdict = (e != null && (e.Level == "E" || e.Level == "K")) ? V_Keep : V_Unneeded;
                it.Color = "#f97316";
                it.Why = T("You disabled this with ATLAS Startup before, and the program put itself back.",
                           "คุณเคยปิดรายการนี้ด้วย ATLAS Startup แล้ว แต่โปรแกรมเติมตัวเองกลับมาใหม่");
                // Rank 1 sorts these right after leftovers.
                it.Rank = 1;
                SetActability(it);
                return;
            }

            // Database levels map to a fixed verdict, colour and rank: E 8, K 7, D 5, U 3 with the
            // helper tag, B 2 bundled, O 4 OEM. Any other level is Not recognised at 6.
            if (e != null)
            {
                if (e.Level == "E") { it.Verdict = V_Essential; it.Color = "#22c55e"; it.Rank = 8; }
                else if (e.Level == "K") { it.Verdict = V_Keep; it.Color = "#22c55e"; it.Rank = 7; }
                else if (e.Level == "D") { it.Verdict = V_Delay; it.Color = "#f59e0b"; it.Rank = 5; }
                else if (e.Level == "U") { it.Verdict = V_Unneeded; it.Color = "#ef4444"; it.Rank = 3; it.Ghost = G_Helper; }
                else if (e.Level == "B") { it.Verdict = V_Unneeded; it.Color = "#ef4444"; it.Rank = 2; it.Ghost = G_Bundled; }
                else if (e.Level == "O") { it.Verdict = V_Delay; it.Color = "#f59e0b"; it.Rank = 4; it.Ghost = G_Oem; }
                else { it.Verdict = V_Unknown; it.Color = "#94a3b8"; it.Rank = 6; }
                // For a database row, the reason line is only the publisher, or a note that the
                // file is unsigned.
                it.Why = it.Publisher.Length > 0 ? T("Publisher: ", "ผู้เผยแพร่: ") + it.Publisher : T("This file has no digital signature.", "ไฟล์นี้ไม่มีลายเซ็นดิจิทัล");
                SetActability(it);
                return;
            }

            // 3. Not in the database — judge by signature and publisher.
            string pub = it.Publisher.ToLowerInvariant();
            // Publisher was lower-cased above, so the Microsoft and OEM tests are case-insensitive
            // substring matches; HP Inc. matches "hp inc".
            if (pub.Contains("microsoft"))
            {
                it.Verdict = V_Keep; it.Color = "#22c55e"; it.Rank = 7;
                it.What = T("Signed by Microsoft — part of Windows or Office.", "เซ็นโดย Microsoft — เป็นส่วนหนึ่งของ Windows หรือ Office");
                it.Why = T("Publisher: ", "ผู้เผยแพร่: ") + it.Publisher;
            }
            else if (OemPublishers.Any(o => pub.Contains(o)))
            {
                it.Verdict = V_Delay; it.Color = "#f59e0b"; it.Rank = 4; it.Ghost = G_Oem;
                it.What = T("Software from the company that made this PC.", "โปรแกรมของผู้ผลิตเครื่องคอมพิวเตอร์นี้");
                it.Why = T("Publisher: ", "ผู้เผยแพร่: ") + it.Publisher;
                it.IfOff = T("The PC keeps working normally. Some vendor shortcuts may stop.", "ยังใช้เครื่องได้ตามปกติ ปุ่มลัดของผู้ผลิตบางอย่างอาจหายไป");
            }
            else if (!it.Signed)
            {
                // Only unsigned files are tested for risky locations. A risky one becomes a red
                // helper ghost at rank 2, sorted with bundled entries.
                bool risky = LooksRisky(it.Exe);
                it.Verdict = V_Unknown; it.Color = risky ? "#ef4444" : "#94a3b8"; it.Rank = risky ? 2 : 6;
                if (risky) it.Ghost = G_Helper;
                it.What = T("No digital signature, so we cannot tell who made it.", "ไม่มีลายเซ็นดิจิทัล จึงบอกไม่ได้ว่าใครเป็นคนทำ");
                it.Why = risky ? T("It also runs from a temporary or user folder, which is unusual for real software.", "และยังทำงานจากโฟลเดอร์ชั่วคราวหรือโฟลเดอร์ผู้ใช้ ซึ่งไม่ใช่ที่อยู่ปกติของโปรแกรมจริง") : T("Unsigned is not automatically bad, but check with the owner before disabling.", "การไม่มีลายเซ็นไม่ได้แปลว่าไม่ดีเสมอไป แต่ควรถามเจ้าของเครื่องก่อนปิด");
                it.IfOff = T("We do not know. Ask the owner whether they use it.", "ยังไม่รู้ ควรถามเจ้าของเครื่องว่าใช้งานอยู่หรือไม่");
            }
            else
            {
                // Signed software not in the database and from neither Microsoft nor a PC maker
                // stays Not recognised, grey, at rank 6.
                it.Verdict = V_Unknown; it.Color = "#94a3b8"; it.Rank = 6;
                it.What = T("Signed software we do not have in our database yet.", "โปรแกรมที่มีลายเซ็นถูกต้อง แต่ยังไม่มีในฐานข้อมูลของเรา");
                it.Why = T("Publisher: ", "ผู้เผยแพร่: ") + it.Publisher;
                it.IfOff = T("Unknown. Ask the owner whether they use it.", "ยังไม่รู้ ควรถามเจ้าของเครื่องว่าใช้งานอยู่หรือไม่");
            }
            // Every branch ends in SetActability, so no row leaves Judge without CanAct and
            // NoActReason decided.
            SetActability(it);
        }

        // ------------------------------------------------------------ measurement
        // Seconds from logon to startup, and how much memory each one is holding. The
        // start time comes from a running process whose image matches the entry's file
        // name — an approximation, but it is the closest the user can get without a
        // kernel trace session, which needs admin rights and takes their machine over.

        DateTime _loginTime = DateTime.MinValue;

        /// <summary>
        /// Computed once and cached for the window's life. The value is the earliest explorer.exe
        /// start time, else the last boot time from WMI, else the current time. DateTime.MinValue
        /// marks "not yet computed".
        /// </summary>
        DateTime LoginTime()
        {
            if (_loginTime != DateTime.MinValue) return _loginTime;
            DateTime t = DateTime.MaxValue;
            try
            {
                // explorer.exe starts once the shell is up, which is what "logon" means
                // to someone watching their desktop appear.
                foreach (System.Diagnostics.Process p in System.Diagnostics.Process.GetProcessesByName("explorer"))
                {
                    // StartTime can throw for a process that has exited or cannot be opened; such
                    // a process is skipped.
                    try { if (p.StartTime < t) t = p.StartTime; } catch { }
                    p.Dispose();
                }
            }
            catch { }
            if (t == DateTime.MaxValue)
            {
                // No explorer (or no admin): fall back to the OS boot time.
                try
                {
                    using (System.Management.ManagementObjectSearcher s = new System.Management.ManagementObjectSearcher("SELECT LastBootUpTime FROM Win32_OperatingSystem"))
                    {
                        // ManagementDateTimeConverter turns WMI's DMTF date string into a local
                        // DateTime.
                        foreach (System.Management.ManagementObject o in s.Get()) t = System.Management.ManagementDateTimeConverter.ToDateTime(Convert.ToString(o["LastBootUpTime"]));
                    }
                }
                catch { }
            }
            // When neither source gave a time, Now is used. Programs started more than 30 seconds
            // before then fall outside the window in Measure and stay unmeasured.
            _loginTime = t == DateTime.MaxValue ? DateTime.Now : t;
            return _loginTime;
        }

        /// <summary>
        /// Matches each row to live processes by image name: the file name of Exe without its
        /// extension against Process.ProcessName, ignoring case. A match marks the row Running,
        /// puts the summed working set of all same-named processes in RamMb, and turns the earliest
        /// start time into DelaySec. A running service is also marked SlowsExit.
        /// </summary>
        void Measure(List<StartupItem> list)
        {
            DateTime login = LoginTime();
            // Live processes grouped by image name, for both when the earliest one started
            // and how much memory the whole family is using right now.
            Dictionary<string, List<System.Diagnostics.Process>> byName = new Dictionary<string, List<System.Diagnostics.Process>>(StringComparer.OrdinalIgnoreCase);
            System.Diagnostics.Process[] all;
            // Without a process list nothing is measured, and there are no process objects left to
            // dispose.
            try { all = System.Diagnostics.Process.GetProcesses(); } catch { return; }
            foreach (System.Diagnostics.Process p in all)
            {
                try
                {
                    // ProcessName can throw for a process that exits mid-scan; that process is
                    // then left out of the groups.
                    if (!byName.ContainsKey(p.ProcessName)) byName[p.ProcessName] = new List<System.Diagnostics.Process>();
                    byName[p.ProcessName].Add(p);
                }
                catch { }
            }
            foreach (StartupItem it in list)
            {
                if (it.Exe.Length == 0) continue;
                string image;
                try { image = Path.GetFileNameWithoutExtension(it.Exe); } catch { continue; }
                // Rows whose image is not running keep Running false, RamMb 0 and DelaySec -1.
                if (image.Length == 0 || !byName.ContainsKey(image)) continue;
                long mem = 0;
                DateTime earliest = DateTime.MaxValue;
                foreach (System.Diagnostics.Process p in byName[image])
                {
                    try { mem += p.WorkingSet64; } catch { }
                    try { if (p.StartTime < earliest) earliest = p.StartTime; } catch { }
                }
                it.Running = true;
                // Bytes become whole megabytes, rounded down: 157,286,400 bytes gives 150.
                it.RamMb = mem / (1024 * 1024);
                if (earliest != DateTime.MaxValue)
                {
                    // Example with sign-in at 09:00:00: a start at 09:00:45 gives 45; one at
                    // 08:59:50 gives -10, shown as 0; one at 09:10:00 gives 600, outside -30..240,
                    // so -1, not measured.
                    int d = (int)Math.Round((earliest - login).TotalSeconds);
                    it.DelaySec = (d >= -30 && d <= 240) ? Math.Max(0, d) : -1;
                }
                if (it.Source == "SERVICE" && it.Running) it.SlowsExit = true;
            }
            // Every process from GetProcesses is disposed here, including those grouped above;
            // nothing reads them after this loop.
            foreach (System.Diagnostics.Process p in all) p.Dispose();
        }

        /// <summary>
        /// The largest DelaySec among live, measured rows; 0 when none is measured. Example: delays
        /// of 3, 12 and 41 give 41.
        /// </summary>
        int LoginCostSec()
        {
            List<StartupItem> live = _items.Where(x => !x.Disabled && x.DelaySec >= 0).ToList();
            if (live.Count == 0) return 0;
            return live.Max(x => x.DelaySec);
        }

        /// <summary>
        /// Sums RamMb over live rows whose program is running now.
        /// </summary>
        long LoginRamMb()
        {
            return _items.Where(x => !x.Disabled && x.Running).Sum(x => x.RamMb);
        }

        /// <summary>
        /// True when the lower-cased path contains a temp, Downloads or Public folder segment. An
        /// empty path is never risky. Example: C:\Users\pc\AppData\Local\Temp\x.exe matches.
        /// </summary>
        bool LooksRisky(string exe)
        {
            string s = (exe ?? "").ToLowerInvariant();
            if (s.Length == 0) return false;
            return s.Contains(@"\appdata\local\temp\") || s.Contains(@"\windows\temp\") || s.Contains(@"\downloads\") || s.Contains(@"\public\");
        }

        /// <summary>
        /// Decides CanAct, NeedsAdmin and NoActReason from the source and the verdict. Services
        /// qualify only when known to the database, neither Essential nor Keep, and without
        /// dependents. TASK, WINLOGON and POLICY rows never do. Run keys and Startup folders always
        /// can.
        /// </summary>
        void SetActability(StartupItem it)
        {
            // Services are not "startup items" in the registry sense. Windows keeps them
            // running no matter which Run keys are empty, so they need their own path:
            // changing how one STARTS can break whatever depends on it.
            if (it.Source == "SERVICE")
            {
                // Rows not in the database are never touchable here, even when a publisher test
                // gave them a verdict.
                bool touchable = it.InDb && it.Verdict != V_Essential && it.Verdict != V_Keep;
                if (touchable && !it.HasDependents)
                {
                    it.CanAct = true;
                    // Changing a service's start mode needs administrator rights, so
                    // EnsureRightsFor asks first when the process is not elevated.
                    it.NeedsAdmin = true;
                    it.NoActReason = "";
                    return;
                }
                it.CanAct = false;
                // Reasons are picked in priority order: dependents first, then a keep verdict,
                // then an unknown service.
                if (it.HasDependents)
                    it.NoActReason = T("Other services depend on this one, so changing it could break them. Open the Windows Services window if you still want to look.", "มีบริการอื่นพึ่งพาบริการนี้อยู่ การแก้ไขอาจทำให้ตัวอื่นพังตามไปด้วย ถ้ายังอยากดู ให้เปิดหน้าจัดการบริการของ Windows");
                else if (it.Verdict == V_Essential || it.Verdict == V_Keep)
                    it.NoActReason = T("This service keeps something important working, so we leave it alone.", "บริการนี้ทำให้ของสำคัญในเครื่องทำงานได้ เราจึงไม่แตะ");
                else
                    it.NoActReason = T("We do not recognise this service, so we will not change it for you. Open the Windows Services window and we will show you exactly what to do there.", "เราไม่รู้จักบริการนี้ จึงไม่เปลี่ยนให้ ถ้าต้องการจัดการเอง กดปุ่มแล้วเราจะบอกขั้นตอนให้ครบก่อนเปิดหน้าจัดการบริการ");
                return;
            }
            // Task scheduler, policy chrome and Winlogon hooks have their own owners.
            if (it.Source == "WINLOGON" || it.Source == "TASK" || it.Source == "POLICY")
            {
                it.CanAct = false;
                if (it.Source == "TASK") it.NoActReason = T("This runs from a scheduled task. Open Task Scheduler to change it.", "รายการนี้ทำงานจากงานตั้งเวลา ถ้าต้องการแก้ ให้เปิดตัวจัดการงานตั้งเวลาของ Windows");
                else if (it.Source == "WINLOGON") it.NoActReason = T("This sits in Winlogon, the part of Windows that starts your desktop. We show it so you can see it, but never change it.", "รายการนี้อยู่ใน Winlogon ซึ่งเป็นส่วนที่ Windows ใช้เปิดหน้าเดสก์ท็อป เราแสดงให้เห็นเท่านั้น ไม่แก้ให้เด็ดขาด");
                else it.NoActReason = T("This was set by an organisation policy. Only an administrator can change it.", "รายการนี้ถูกกำหนดโดยนโยบายขององค์กร ต้องให้ผู้ดูแลระบบเป็นคนแก้");
                return;
            }
            it.CanAct = true;
            // Only rows belonging to every user need rights: the four HKLM Run codes and the
            // all-users Startup folder. HKCU rows and the user's own folder do not.
            it.NeedsAdmin = it.Source == "HKLM_RUN" || it.Source == "HKLM_RUN32" || it.Source == "HKLM_RUNONCE" || it.Source == "HKLM_RUNONCE32" || it.Source == "FOLDER_ALL";
        }

        // ---------------------------------------------------------------- actions

        void DisableItem(StartupItem it)
        {
            // Guards run in this order: action allowed, changes unlocked, rights available. If
            // EnsureRightsFor offered a relaunch, the call ends here either way.
            if (it == null || !it.CanAct) return;
            if (!RequireUnlock()) return;
            if (!EnsureRightsFor(it)) return;
            // Switching a service to Manual is not an "off" switch in the approved-
            // startup sense, so it gets its own flow and its own undo entry.
            if (it.Source == "SERVICE") { SwitchServiceToManual(it); return; }
            // Only delete what pointed nowhere. A live entry gets its backup first and is
            // then disabled through the approved-startup branch, so Windows Settings keeps
            // showing it as turned off — the same way Task Manager does it.
            bool deleteIt = it.Ghost == G_Orphan;
            // The confirmation text follows the same choice, telling the user whether the entry
            // will be removed or only stopped.
            string why = deleteIt
                ? T("This entry points to a file that no longer exists. Remove it?\n\nA backup is saved so you can restore it from the Undo page.", "รายการนี้ชี้ไปยังไฟล์ที่ไม่มีอยู่แล้ว ต้องการลบทิ้งไหม?\n\nระบบจะสำรองไว้ให้ คืนค่าได้จากหน้า \"คืนค่า\"")
                : T("Stop this from starting with Windows?\n\nThe program stays installed. You can turn it back on from the Undo page or from Task Manager.", "หยุดไม่ให้รายการนี้เปิดพร้อม Windows ไหม?\n\nโปรแกรมยังอยู่ในเครื่องเหมือนเดิม เปิดกลับได้จากหน้า \"คืนค่า\" หรือจาก Task Manager");
            // Any answer but Yes cancels with nothing changed.
            if (MessageBox.Show(it.Friendly + "\n\n" + why, AppName, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
            try
            {
                // Sources Approved does not support are also deleted with a backup, even when the
                // entry is live.
                if (deleteIt || !Approved.Supported(it.Source)) DeleteWithBackup(it);
                else DisableViaApproved(it);
                // The rescan is requested only after the change succeeded. It is dropped if
                // another scan is still running.
                RefreshItemsAsync(_currentView);
            }
            catch (Exception ex)
            {
                // Any failure, such as an access-denied error from the registry or the file
                // system, goes to ShowAdminHint, which may offer a relaunch.
                ShowAdminHint(it, ex);
            }
        }

        // "Manual" leaves the service installed and available, it just stops counting it
        // toward every boot. That is the right amount of control: the service is still
        // there the moment a program asks for it, exactly as the publisher built it.
        void SwitchServiceToManual(StartupItem it)
        {
            // The service's key name is shown in the prompt so the user can find the same service
            // in the Services window.
            if (MessageBox.Show(it.Friendly + "\n\n" + T("Change this service from \"start automatically\" to \"start when something needs it\"?\n\nThis is not the same as switching it off. The service stays installed and Windows will still start it the moment a program asks for it — it just will not run from the moment you power on.", "เปลี่ยนบริการนี้จาก \"เริ่มอัตโนมัติ\" เป็น \"เริ่มเมื่อต้องใช้\" ไหม?\n\nนี่ไม่ใช่การปิด บริการยังอยู่ในเครื่องเหมือนเดิม และ Windows จะเริ่มให้ทันทีที่มีโปรแกรมเรียกใช้ เพียงแต่จะไม่ทำงานตั้งแต่วินาทีที่เปิดเครื่อง") + "\n\n" + T("Service name: ", "ชื่อบริการ: ") + it.KeyName,
                AppName, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
            // Nothing is journalled when Windows refuses, so the Undo page never lists a change
            // that did not happen.
            if (!SetServiceStartMode(it.KeyName, false))
            {
                MessageBox.Show(T("Windows refused to change this service. It may be protected by the program that installed it.", "Windows ไม่ยอมให้เปลี่ยนบริการนี้ อาจถูกป้องกันไว้โดยโปรแกรมที่ติดตั้งมัน"), AppName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Value records the start mode to return to, though PutBack always sets Automatic for
            // a servicemode entry.
            UndoStore.Add(new UndoEntry { Id = Guid.NewGuid().ToString("N"), Name = it.Friendly, Source = "SERVICE", KeyName = it.KeyName, Value = "Automatic", Method = "servicemode", When = DateTime.Now.ToString("yyyy-MM-dd HH:mm"), Restored = false });
            SetBottomStatus(T("Now starts only when needed: ", "ตั้งให้เริ่มเมื่อต้องใช้แล้ว: ") + it.Friendly + T("  (restorable)", "  (คืนค่าได้)"));
            RefreshItemsAsync(_currentView);
        }

        /// <summary>
        /// Does not change the service itself. It copies the service name to the clipboard,
        /// explains the Manual setting step by step, then opens the Services console.
        /// </summary>
        void GuideToServices(StartupItem it)
        {
            string want = it != null ? it.KeyName : "";
            bool copied = false;
            if (!string.IsNullOrEmpty(want))
            {
                // Clipboard.SetText can throw when another program holds the clipboard; the dialog
                // then just leaves out the copied note.
                try { System.Windows.Clipboard.SetText(want); copied = true; } catch { }
            }
            MessageBox.Show(
                T("The Windows Services window is about to open. It lists every service on this PC, in English, so here is exactly what to do:", "กำลังจะเปิดหน้าจัดการบริการของ Windows หน้านั้นแสดงบริการทุกตัวในเครื่องและเป็นภาษาอังกฤษ ทำตามนี้ได้เลย:") + "\n\n"
                + T("1. Find the row named:  ", "1. หาแถวที่ชื่อ:  ") + it.Friendly + (string.IsNullOrEmpty(want) ? "" : "\n    (" + want + (copied ? T("  — copied for you", "  — คัดลอกไว้ให้แล้ว") : "") + ")") + "\n"
                + T("2. Right-click that row and choose Properties.", "2. คลิกขวาที่แถวนั้น แล้วเลือก Properties") + "\n"
                + T("3. Change \"Startup type\" from Automatic to Manual.", "3. เปลี่ยนช่อง \"Startup type\" จาก Automatic เป็น Manual") + "\n"
                + T("4. Press OK. Do not choose Disabled.", "4. กด OK — อย่าเลือก Disabled") + "\n\n"
                + T("Manual means Windows still starts it when a program asks for it. Disabled means it can never start, which is what breaks computers.", "Manual แปลว่า Windows ยังเริ่มให้เมื่อมีโปรแกรมเรียกใช้ ส่วน Disabled คือห้ามเริ่มถาวร ซึ่งเป็นตัวที่ทำให้เครื่องมีปัญหา") + "\n\n"
                + T("To undo later, set it back to Automatic in the same place.", "ถ้าจะย้อนกลับ ให้ตั้งกลับเป็น Automatic ที่เดิม"),
                AppName, MessageBoxButton.OK, MessageBoxImage.Information);
            OpenTool("services.msc");
        }

        /// <summary>
        /// Writes the off state through Approved under the approved-startup key name. A false
        /// result throws, so DisableItem shows the error and no undo entry is written.
        /// </summary>
        void DisableViaApproved(StartupItem it)
        {
            if (!Approved.SetEnabled(it.Source, it.KeyNameForApproved(), false))
                throw new Exception(T("Could not write the Windows startup setting.", "เขียนค่าการเปิด/ปิดของ Windows ไม่สำเร็จ"));
            // Method approved tells PutBack to flip the same setting back on. Value keeps the
            // command line, which PutBack does not need for this method.
            UndoStore.Add(new UndoEntry { Id = Guid.NewGuid().ToString("N"), Name = it.Friendly, Source = it.Source, KeyName = it.KeyNameForApproved(), Value = it.Path, Method = "approved", When = DateTime.Now.ToString("yyyy-MM-dd HH:mm"), Restored = false });
            SetBottomStatus(T("Turned off: ", "ปิดแล้ว: ") + it.Friendly + T("  (restorable)", "  (คืนค่าได้)"));
        }

        /// <summary>
        /// Removes an entry for good while keeping a way back. A Startup-folder file is moved into
        /// UndoStore's backup folder; a Run value is deleted, and its command survives only as the
        /// undo entry's Value. The entry is written last, after the removal succeeded.
        /// </summary>
        void DeleteWithBackup(StartupItem it)
        {
            // The same id names the backup file and the undo entry, and PutBack finds the file by
            // this id prefix.
            string id = Guid.NewGuid().ToString("N");
            if (it.Source == "FOLDER_USER" || it.Source == "FOLDER_ALL")
            {
                // The backup is named id, underscore, original file name, such as
                // <id>_Updater.lnk.
                string bk = Path.Combine(UndoStore.BackupDir(), id + "_" + Path.GetFileName(it.KeyName));
                File.Move(it.KeyName, bk);
            }
            else
            {
                // Only the two HKCU codes map to the current user; every other code resolves to
                // HKLM.
                RegistryKey root = (it.Source == "HKCU_RUN" || it.Source == "HKCU_RUNONCE") ? Registry.CurrentUser : Registry.LocalMachine;
                string path = RegPathFor(it.Source);
                // POLICY and any other code without a path stop here, before anything is deleted.
                if (path == null) throw new Exception(T("Unsupported location.", "ยังไม่รองรับตำแหน่งนี้"));
                using (RegistryKey k = root.OpenSubKey(path, true))
                {
                    if (k == null) throw new Exception(T("Cannot open the registry key for writing.", "เปิด registry เพื่อเขียนไม่ได้"));
                    // With false, an already missing value is not an error, so the entry is still
                    // journalled.
                    k.DeleteValue(it.KeyName, false);
                }
            }
            UndoStore.Add(new UndoEntry { Id = id, Name = it.Friendly, Source = it.Source, KeyName = it.KeyName, Value = it.Path, Method = "deleted", When = DateTime.Now.ToString("yyyy-MM-dd HH:mm"), Restored = false });
            SetBottomStatus(T("Removed: ", "ลบแล้ว: ") + it.Friendly + T("  (backed up)", "  (สำรองไว้แล้ว)"));
        }

        /// <summary>
        /// Maps each of the six Run and RunOnce codes to the key path ScanRunKey read for it. The
        /// hive comes from the code's prefix at the call site. Returns null for any other code.
        /// </summary>
        string RegPathFor(string source)
        {
            if (source == "HKCU_RUN") return @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
            if (source == "HKCU_RUNONCE") return @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce";
            if (source == "HKLM_RUN") return @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
            if (source == "HKLM_RUNONCE") return @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce";
            if (source == "HKLM_RUN32") return @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Run";
            if (source == "HKLM_RUNONCE32") return @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\RunOnce";
            return null;
        }

        /// <summary>
        /// Puts one journalled change back, chosen by Method first and by Source second.
        /// "servicemode" and "approved" entries are undone by flipping a setting. Other entries are
        /// undone by putting the folder file or registry value back. Throws, with the reason, when
        /// the change cannot be put back.
        /// </summary>
        void PutBack(UndoEntry e)
        {
            if (e.Method == "servicemode")
            {
                if (!SetServiceStartMode(e.KeyName, true))
                    throw new Exception(T("Windows refused to change the service back. Administrator rights are required.", "Windows ไม่ยอมให้เปลี่ยนบริการกลับ ต้องใช้สิทธิ์ผู้ดูแลระบบ"));
            }
            else if (e.Method == "approved")
            {
                if (!Approved.SetEnabled(e.Source, e.KeyName, true)) throw new Exception(T("Could not write the setting.", "เขียนค่ากลับไม่สำเร็จ"));
            }
            else if (e.Source == "FOLDER_USER" || e.Source == "FOLDER_ALL")
            {
                // Finds the backup by the id prefix DeleteWithBackup used; the first match is
                // taken.
                string bk = Directory.GetFiles(UndoStore.BackupDir(), e.Id + "_*").FirstOrDefault();
                if (bk == null) throw new Exception(T("Backup file not found.", "ไม่พบไฟล์สำรอง"));
                // Moves the file back to its original full path. File.Move throws when a file
                // already sits there, and the entry then stays pending.
                File.Move(bk, e.KeyName);
            }
            else
            {
                // The same hive rule as DeleteWithBackup: only the two HKCU codes map to the
                // current user.
                RegistryKey root = (e.Source == "HKCU_RUN" || e.Source == "HKCU_RUNONCE") ? Registry.CurrentUser : Registry.LocalMachine;
                string path = RegPathFor(e.Source);
                if (path == null) throw new Exception(T("Unsupported location.", "ยังไม่รองรับตำแหน่งนี้"));
                using (RegistryKey k = root.OpenSubKey(path, true))
                {
                    if (k == null) throw new Exception(T("Cannot open the registry key for writing.", "เปิด registry เพื่อเขียนไม่ได้"));
                    // The command is written back as a plain string value under its original name.
                    k.SetValue(e.KeyName, e.Value ?? "", RegistryValueKind.String);
                }
            }
        }

        /// <summary>
        /// Undoes one entry. It is marked restored only when PutBack did not throw.
        /// </summary>
        void RestoreEntry(UndoEntry e)
        {
            try
            {
                PutBack(e);
                UndoStore.MarkRestored(e.Id);
                SetBottomStatus(T("Restored: ", "คืนค่าแล้ว: ") + e.Name);
                // The rescan lands on the Undo page, which reloads the journal and shows the row
                // as restored.
                RefreshItemsAsync("Undo");
            }
            catch (Exception ex)
            {
                // A service belongs to the whole PC. When changing it back is refused,
                // say so plainly instead of quoting a Windows error number — and offer
                // the one thing that actually fixes it.
                if (e.Method == "servicemode" && !IsElevated())
                {
                    MessageBoxResult r = MessageBox.Show(T("Putting a service back needs administrator rights.\n\nRestart ATLAS Startup as administrator and try again?", "การคืนค่าบริการต้องใช้สิทธิ์ผู้ดูแลระบบ\n\nเปิด ATLAS Startup ใหม่แบบผู้ดูแลระบบแล้วลองอีกครั้งไหม?"),
                        AppName, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    // Yes relaunches the app elevated and closes this instance; No leaves the
                    // entry pending with nothing more shown.
                    if (r == MessageBoxResult.Yes) RelaunchAsAdmin();
                    return;
                }
                // Any other failure shows the exception text; the entry stays pending.
                MessageBox.Show(T("Could not restore: ", "คืนค่าไม่สำเร็จ: ") + ex.Message, AppName, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Puts back every pending entry with PutBack, as RestoreEntry does, but a failing entry is
        /// skipped and stays pending, so the loop always finishes; the status then counts what was
        /// put back. Only one rescan runs, after the loop.
        /// </summary>
        void RestoreAll()
        {
            // Pending entries are loaded fresh from UndoStore, not taken from the page that showed
            // the button.
            List<UndoEntry> pend = UndoStore.Load().Where(x => !x.Restored).ToList();
            if (pend.Count == 0) { SetBottomStatus(T("Nothing to restore.", "ไม่มีรายการให้คืนค่า")); return; }
            // The prompt states how many entries will be tried; No leaves everything as it is.
            if (MessageBox.Show(T("Put every change back the way it was?", "คืนค่าทุกอย่างกลับเป็นเหมือนเดิมไหม?") + "\n\n" + pend.Count + T(" item(s) will be restored.", " รายการจะถูกคืนค่า"), AppName, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
            int done = 0;
            foreach (UndoEntry e in pend)
            {
                try
                {
                    // An entry that cannot be put back throws past MarkRestored, so it stays pending.
                    PutBack(e);
                    UndoStore.MarkRestored(e.Id);
                    done++;
                }
                catch { }
            }
            // done equals pend.Count only when every entry was put back.
            if (done == pend.Count) SetBottomStatus(T("All changes restored.", "คืนค่าทุกอย่างเรียบร้อยแล้ว"));
            else SetBottomStatus(T("Restored ", "คืนค่าแล้ว ") + done + T(" of ", " จาก ") + pend.Count + T(". The rest could not be put back and stay on the Undo page.", " รายการ ที่เหลือคืนค่าไม่สำเร็จและยังอยู่ในหน้าคืนค่า"));
            RefreshItemsAsync("Undo");
        }

        /// <summary>
        /// Offers a relaunch only when the row needs administrator rights and the process is not
        /// elevated; otherwise it shows the exception message.
        /// </summary>
        void ShowAdminHint(StartupItem it, Exception ex)
        {
            if (it.NeedsAdmin && !IsElevated())
            {
                MessageBoxResult r = MessageBox.Show(T("Windows refused the change because this entry belongs to every user on this PC.\n\nRestart ATLAS Startup as administrator and try again?", "Windows ไม่ยอมให้แก้ เพราะรายการนี้เป็นของผู้ใช้ทุกคนในเครื่อง\n\nเปิด ATLAS Startup ใหม่แบบผู้ดูแลระบบแล้วลองอีกครั้งไหม?"),
                    AppName, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (r == MessageBoxResult.Yes) RelaunchAsAdmin();
                return;
            }
            MessageBox.Show(T("Could not change this item: ", "แก้ไขรายการนี้ไม่สำเร็จ: ") + ex.Message, AppName, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// True when the current token is in the Administrators role. Under UAC an administrator's
        /// unelevated token answers false, as does any error.
        /// </summary>
        internal static bool IsElevated()
        {
            try { System.Security.Principal.WindowsIdentity id = System.Security.Principal.WindowsIdentity.GetCurrent(); System.Security.Principal.WindowsPrincipal p = new System.Security.Principal.WindowsPrincipal(id); return p.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator); }
            catch { return false; }
        }

        // Relaunch ourselves with UAC so one protected click does not force the user out
        // of review-only mode, and remember the screen and the unlock state so they land
        // back where they were. Verb "runas" is what shows the real UAC prompt.
        bool RelaunchAsAdmin()
        {
            try
            {
                // Example arguments: --relaunch --view=Ghosts --unlocked. A null current view is
                // sent as Dashboard.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = System.Reflection.Assembly.GetExecutingAssembly().Location,
                    Arguments = "--relaunch --view=" + (_currentView ?? "Dashboard") + (_unlocked ? " --unlocked" : ""),
                    UseShellExecute = true,
                    Verb = "runas"
                });
                // Shutdown runs only after Process.Start returned, so a declined prompt keeps this
                // instance open.
                Application.Current.Shutdown();
                return true;
            }
            catch (System.ComponentModel.Win32Exception) // user said no at the UAC prompt
            {
                SetBottomStatus(T("Restart as administrator was cancelled.", "ยกเลิกการเปิดใหม่แบบผู้ดูแลระบบ"));
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(T("Could not restart as administrator: ", "เปิดใหม่แบบผู้ดูแลระบบไม่สำเร็จ: ") + ex.Message, AppName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
        }

        // Ask before touching anything that belongs to every user on the PC, so the
        // person knows why this one is different and has the option to restart elevated
        // instead of hitting a silent "Access is denied" later.
        bool EnsureRightsFor(StartupItem it)
        {
            // Rows that need no rights pass straight through, as does every row when the process
            // is already elevated.
            if (!it.NeedsAdmin || IsElevated()) return true;
            MessageBoxResult r = MessageBox.Show(it.Friendly + "\n\n" + T("This item belongs to every user on this PC, so Windows requires administrator rights to change it.\n\nRestart ATLAS Startup as administrator now? You will come straight back to this page.", "รายการนี้เป็นของผู้ใช้ทุกคนในเครื่อง Windows จึงต้องใช้สิทธิ์ผู้ดูแลระบบในการแก้ไข\n\nเปิด ATLAS Startup ใหม่แบบผู้ดูแลระบบเลยไหม? ระบบจะพากลับมาหน้านี้ให้"),
                AppName, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (r == MessageBoxResult.Yes) RelaunchAsAdmin();
            // Returns false even after Yes, because the relaunch replaces this instance and the
            // action is not carried out here.
            return false;
        }

        /// <summary>
        /// Asks at most once until relocked. After Yes, every later call passes until Lock again on
        /// the Settings page sets _unlocked back to false.
        /// </summary>
        bool RequireUnlock()
        {
            if (_unlocked) return true;
            MessageBoxResult r = MessageBox.Show(T("ATLAS Startup is in review-only mode. Nothing has been changed yet.\n\nUnlock changes for this session?", "ตอนนี้ ATLAS Startup อยู่ในโหมดตรวจอย่างเดียว ยังไม่มีการแก้ไขใด ๆ\n\nปลดล็อกเพื่อจัดการในครั้งนี้ไหม?"), AppName, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (r != MessageBoxResult.Yes) return false;
            _unlocked = true;
            SetTopStatus(T("Changes unlocked", "ปลดล็อกการจัดการแล้ว"), true);
            return true;
        }

        // ---------------------------------------------------------------- views

        System.Windows.UIElement BuildDashboardView()
        {
            // Rebuilt on every navigation from _items; before the first scan only a waiting card
            // is shown.
            ScrollViewer scroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            StackPanel stack = PageRoot();
            scroll.Content = stack;

            stack.Children.Add(TitleBlock("ATLAS Startup™", T("Find the programs that open by themselves — and explain where each one came from.", "หาโปรแกรมที่เปิดขึ้นมาเอง แล้วอธิบายว่าแต่ละตัวมาจากไหน")));

            if (!_itemsLoaded)
            {
                stack.Children.Add(Card("\uE72C", T("Checking this computer...", "กำลังตรวจเครื่องนี้..."), T("Reading 12 places where a program can start itself. This runs in the background.", "กำลังอ่าน 12 จุดที่โปรแกรมสามารถแอบเปิดตัวเองได้ ระบบทำงานอยู่เบื้องหลัง"), "#a78bfa"));
                return scroll;
            }

            // The counts below use live rows only, while the number of places uses all rows,
            // turned-off ones included.
            List<StartupItem> live = _items.Where(x => !x.Disabled).ToList();
            List<StartupItem> ghosts = live.Where(x => x.Ghost.Length > 0).ToList();
            List<StartupItem> noisy = live.Where(x => x.Noisy).ToList();

            // Hero line driven by facts found on THIS PC, never a canned sentence.
            string headline; string color;
            // The headline turns red when any live row is noisy or carries a ghost tag.
            if (noisy.Count > 0 || ghosts.Count > 0)
            { headline = T("This PC could start faster and quieter", "เครื่องนี้เปิดได้เร็วกว่านี้ และเงียบกว่านี้"); color = "#ef4444"; }
            else
            { headline = T("This PC starts clean", "เครื่องนี้เปิดขึ้นมาสะอาดดี"); color = "#22c55e"; }

            Border hero = new Border
            {
                Background = AtlasPlatform.AtlasApp.BgCard(),
                BorderBrush = AtlasPlatform.AtlasApp.Ba(color, 96),
                BorderThickness = new Thickness(1, 3, 1, 1),
                CornerRadius = new CornerRadius(14), Padding = new Thickness(22), Margin = new Thickness(0, 0, 0, 16)
            };
            Grid hg = new Grid();
            hg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            hg.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            StackPanel left = new StackPanel();
            left.Children.Add(new TextBlock { Text = headline, FontSize = 25, FontWeight = FontWeights.Bold, Foreground = AtlasPlatform.AtlasApp.B(color), Margin = new Thickness(0, 0, 0, 8), TextWrapping = TextWrapping.Wrap });
            left.Children.Add(new TextBlock
            {
                Text = live.Count + T(" programs open by themselves, from ", " โปรแกรมเปิดขึ้นมาเอง จาก ") + _items.Select(x => x.Source).Distinct().Count() + T(" different places.", " ตำแหน่งที่ต่างกัน") + (noisy.Count > 0 ? T("  ", "  ") + noisy.Count + T(" of them interrupt you while you wait.", " ตัวในนั้นเด้งขึ้นมากวนระหว่างที่คุณรอ") : ""),
                FontSize = 13, Foreground = AtlasPlatform.AtlasApp.TxSub(), TextWrapping = TextWrapping.Wrap
            });
            // Up to four names, ghosts first and then noisy rows, each name listed once.
            string[] names = ghosts.Select(x => x.Friendly).Concat(noisy.Select(x => x.Friendly)).Distinct().Take(4).ToArray();
            if (names.Length > 0)
                left.Children.Add(new TextBlock { Text = string.Join(" · ", names), FontSize = 12, Foreground = AtlasPlatform.AtlasApp.TxMuted(), Margin = new Thickness(0, 8, 0, 0), TextWrapping = TextWrapping.Wrap });
            hg.Children.Add(left);

            // ScoreColor recomputes the score on each call, so the box and the number below share
            // one rule.
            Border sb = new Border
            {
                Width = 150, Height = 106, CornerRadius = new CornerRadius(14),
                Background = AtlasPlatform.AtlasApp.Ba(ScoreColor(), 22),
                BorderBrush = AtlasPlatform.AtlasApp.Ba(ScoreColor(), 112),
                BorderThickness = new Thickness(1), Margin = new Thickness(20, 0, 0, 0)
            };
            StackPanel sp = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            sp.Children.Add(new TextBlock { Text = GetAiHealthScore().ToString(), FontSize = 38, FontWeight = FontWeights.Black, Foreground = AtlasPlatform.AtlasApp.B(ScoreColor()), HorizontalAlignment = HorizontalAlignment.Center });
            sp.Children.Add(new TextBlock { Text = T("Startup Score", "คะแนนเริ่มเครื่อง"), FontSize = 11, Foreground = AtlasPlatform.AtlasApp.TxSub(), HorizontalAlignment = HorizontalAlignment.Center });
            sb.Child = sp;
            Grid.SetColumn(sb, 1);
            hg.Children.Add(sb);

            hero.Child = hg;
            stack.Children.Add(hero);

            // LockBanner returns an empty panel when unlocked, so it is added unconditionally.
            stack.Children.Add(LockBanner());

            WrapPanel metrics = new WrapPanel { Margin = new Thickness(0, 4, 0, 6) };
            metrics.Children.Add(Metric("\uE7BA", T("Should not be here", "ไม่ควรมี"), ghosts.Count.ToString(), ghosts.Count > 0 ? "#ef4444" : "#22c55e"));
            // Leaves out rows with a ghost tag, so OEM extras, which are also Can wait, count only
            // under Should not be here.
            metrics.Children.Add(Metric("\uE823", T("Can wait", "เปิดทีหลังได้"), live.Count(x => x.Verdict == V_Delay && x.Ghost.Length == 0).ToString(), "#f59e0b"));
            metrics.Children.Add(Metric("\uE930", T("Should stay", "ควรเก็บไว้"), live.Count(x => x.Verdict == V_Essential || x.Verdict == V_Keep).ToString(), "#22c55e"));
            metrics.Children.Add(Metric("\uE897", T("Not recognised", "ยังไม่รู้จัก"), live.Count(x => x.Verdict == V_Unknown).ToString(), "#94a3b8"));
            stack.Children.Add(metrics);

            WrapPanel actions = new WrapPanel { Margin = new Thickness(0, 6, 0, 16) };
            actions.Children.Add(ActionButton(T("Make it start faster", "ทำให้เปิดเครื่องเร็วขึ้น"), "#f59e0b", delegate { NavigateTo("Speed"); }));
            actions.Children.Add(ActionButton(T("See what should not be here", "ดูรายการที่ไม่ควรมี"), "#ef4444", delegate { NavigateTo("Ghosts"); }));
            actions.Children.Add(ActionButton(T("See everything", "ดูทั้งหมด"), "#a78bfa", delegate { NavigateTo("All"); }));
            actions.Children.Add(ActionButton(T("Scan again", "ตรวจใหม่"), "#22c55e", delegate { RefreshItemsAsync("Dashboard"); }));
            stack.Children.Add(actions);

            if (ghosts.Count > 0)
            {
                stack.Children.Add(AtlasPlatform.AtlasApp.AtlasSectionTitle(T("WORTH LOOKING AT FIRST", "ควรดูอันดับแรก")));
                // At most four compact cards, in sort order; clicking one opens the Ghosts page.
                foreach (StartupItem it in ghosts.Take(4)) stack.Children.Add(ItemCard(it, true));
            }

            stack.Children.Add(Card("\uE946", T("Where we looked", "เราตรวจจากไหนบ้าง"), T("Registry (64-bit and 32-bit), RunOnce, both Startup folders, scheduled tasks, auto-start services, Winlogon and group policy — plus the enable/disable state Windows itself keeps.", "Registry ทั้ง 64-bit และ 32-bit, RunOnce, โฟลเดอร์ Startup ทั้งสองที่, งานตั้งเวลา, บริการที่เริ่มอัตโนมัติ, Winlogon และนโยบายกลุ่ม รวมถึงสถานะเปิด/ปิดที่ Windows เก็บไว้เอง"), "#38bdf8"));
            // Shown only when a task, service or Winlogon read threw during the last scan.
            if (_scanNote.Length > 0) stack.Children.Add(Card("\uE7BA", T("Partial scan", "ตรวจได้ไม่ครบ"), _scanNote, "#f59e0b"));

            return scroll;
        }

        /// <summary>
        /// Built from live rows: noisy rows, rows with a measured delay sorted slowest first,
        /// running rows by RAM, and running services that must stop at shutdown.
        /// </summary>
        System.Windows.UIElement BuildSpeedView()
        {
            ScrollViewer scroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            StackPanel stack = PageRoot();
            scroll.Content = stack;
            stack.Children.Add(TitleBlock(T("Start faster, with nothing in your way", "เปิดเครื่องให้เร็วขึ้น และไม่มีอะไรมากวน"), T("Measured on this PC — not guessed from names.", "วัดจากเครื่องนี้จริง ๆ ไม่ได้เดาจากชื่อโปรแกรม")));

            if (!_itemsLoaded)
            {
                stack.Children.Add(Card("\uE72C", T("Measuring...", "กำลังวัด..."), T("Please wait a moment.", "รอสักครู่"), "#a78bfa"));
                return scroll;
            }

            stack.Children.Add(LockBanner());

            List<StartupItem> live = _items.Where(x => !x.Disabled).ToList();
            List<StartupItem> noisy = live.Where(x => x.Noisy).ToList();
            List<StartupItem> measured = live.Where(x => x.DelaySec >= 0).OrderByDescending(x => x.DelaySec).ToList();
            List<StartupItem> withRam = live.Where(x => x.Running && x.RamMb > 0).OrderByDescending(x => x.RamMb).ToList();
            List<StartupItem> exitCost = live.Where(x => x.SlowsExit).ToList();

            // Headline metrics: real numbers from THIS machine, not comparisons to a site
            // scan we do not have. Each figure also says where it came from.
            WrapPanel m = new WrapPanel { Margin = new Thickness(0, 0, 0, 8) };
            // Colours: 60 s or more is red, 20 to 59 amber, less green. A value of 0 shows n/a.
            int lastd = LoginCostSec();
            m.Children.Add(Metric("\uE916", T("Last one finished at", "ตัวสุดท้ายเปิดเสร็จที่"),
                lastd > 0 ? ("+" + lastd + T("s", " วิ")) : T("n/a", "ยังวัดไม่ได้"),
                lastd >= 60 ? "#ef4444" : (lastd >= 20 ? "#f59e0b" : "#22c55e")));
            m.Children.Add(Metric("\uE7BA", T("Pops up to bother you", "เด้งขึ้นมากวน"), noisy.Count.ToString(), noisy.Count > 0 ? "#ef4444" : "#22c55e"));
            // More than 2000 MB turns the RAM figure amber.
            m.Children.Add(Metric("\uE950", T("RAM used at sign-in", "RAM ที่ถูกใช้ตอนล็อกอิน"), LoginRamMb() + " MB", LoginRamMb() > 2000 ? "#f59e0b" : "#a78bfa"));
            m.Children.Add(Metric("\uE7E8", T("Must be closed at shutdown", "ต้องรอปิดตอน shutdown"), exitCost.Count.ToString(), exitCost.Count > 6 ? "#f59e0b" : "#94a3b8"));
            stack.Children.Add(m);

            // The no-timing card appears only when nothing was measured at all.
            if (lastd <= 0 && measured.Count == 0)
                stack.Children.Add(Card("\uE946", T("Timing not available yet", "ยังวัดเวลาไม่ได้"),
                    T("None of these programs are running right now, so there is nothing to time. Restart the PC and open ATLAS Startup again to see real numbers.", "ตอนนี้ยังไม่มีโปรแกรมเหล่านี้ทำงานอยู่ จึงยังจับเวลาไม่ได้ ลองรีสตาร์ทเครื่องแล้วเปิด ATLAS Startup อีกครั้งจะเห็นตัวเลขจริง"), "#64748b"));

            if (noisy.Count > 0)
            {
                stack.Children.Add(AtlasPlatform.AtlasApp.AtlasSectionTitle(T("THESE INTERRUPT YOU AT SIGN-IN", "พวกนี้เด้งขึ้นมากวนตอนเปิดเครื่อง") + "  (" + noisy.Count + ")"));
                stack.Children.Add(new TextBlock { Text = T("Update boxes, welcome screens and tray balloons. Turning them off does not remove the program — it only stops the interruption.", "กล่องแจ้งอัปเดต หน้าจอต้อนรับ และบอลลูนจากถาดงาน การปิดไม่ได้ลบโปรแกรม แค่หยุดไม่ให้มันเด้งมากวน"), FontSize = 12, Foreground = AtlasPlatform.AtlasApp.TxSub(), Margin = new Thickness(2, -6, 0, 10), TextWrapping = TextWrapping.Wrap });
                foreach (StartupItem it in noisy) stack.Children.Add(ItemCard(it, false));
            }

            if (measured.Count > 0)
            {
                stack.Children.Add(AtlasPlatform.AtlasApp.AtlasSectionTitle(T("WHAT THE SIGN-IN WAITED FOR", "สิ่งที่ล็อกอินต้องรอ")));
                stack.Children.Add(new TextBlock { Text = T("Seconds after your desktop appeared, and the RAM each one is holding right now.", "จำนวนวินาทีหลังจากหน้าเดสก์ท็อปขึ้นมาแล้ว และ RAM ที่แต่ละตัวถืออยู่ตอนนี้ โปรแกรมที่คุณเปิดเองไม่นานหลังล็อกอินก็อาจโผล่มาในรายการนี้ได้"), FontSize = 12, Foreground = AtlasPlatform.AtlasApp.TxSub(), Margin = new Thickness(2, -6, 0, 10), TextWrapping = TextWrapping.Wrap });
                // At most 14 rows. When none were timed, the 14 largest running rows by RAM are
                // listed instead.
                foreach (StartupItem it in measured.Take(14)) stack.Children.Add(TimingRow(it));
            }
            else if (withRam.Count > 0)
            {
                stack.Children.Add(AtlasPlatform.AtlasApp.AtlasSectionTitle(T("RUNNING RIGHT NOW", "ที่กำลังทำงานอยู่ตอนนี้")));
                foreach (StartupItem it in withRam.Take(14)) stack.Children.Add(TimingRow(it));
            }

            stack.Children.Add(AtlasPlatform.AtlasApp.AtlasSectionTitle(T("WHEN YOU SHUT DOWN", "ตอนสั่งปิดเครื่อง")));
            // More than six shutdown services turn the card amber.
            stack.Children.Add(Card("\uE7E8", exitCost.Count > 0 ? (exitCost.Count + T(" background services must be stopped first", " บริการเบื้องหลังต้องถูกปิดก่อน")) : T("Nothing unusual is holding up shutdown", "ไม่มีอะไรผิดปกติที่ถ่วงการปิดเครื่อง"),
                exitCost.Count > 0 ? T("Windows waits for each one to close before it can power off. For services we recognise, ATLAS Startup can switch them to start only when needed — never off. For the rest we show you exactly what to change in the Windows Services window.", "Windows ต้องรอให้แต่ละตัวปิดให้เรียบร้อยก่อนจึงจะดับเครื่องได้ บริการที่เรารู้จัก ATLAS Startup เปลี่ยนให้เป็น \"เริ่มเมื่อต้องใช้\" ได้ แต่จะไม่ปิดตายเด็ดขาด ส่วนตัวที่เหลือ เราจะบอกขั้นตอนให้ครบว่าต้องแก้อะไรในหน้าจัดการบริการของ Windows") : T("Shutdown time is mostly decided by background services, and this PC does not have an unusual number of them.", "เวลาปิดเครื่องขึ้นอยู่กับบริการเบื้องหลังเป็นหลัก ซึ่งเครื่องนี้ไม่ได้มีมากผิดปกติ"),
                exitCost.Count > 6 ? "#f59e0b" : "#22c55e"));
            if (exitCost.Count > 0)
            {
                WrapPanel sv = new WrapPanel { Margin = new Thickness(0, 4, 0, 10) };
                sv.Children.Add(ActionButton(T("Open Windows Services", "เปิดหน้าจัดการบริการของ Windows"), "#38bdf8", delegate { OpenTool("services.msc"); }));
                stack.Children.Add(sv);
                // At most ten services, largest RAM first.
                foreach (StartupItem it in exitCost.OrderByDescending(x => x.RamMb).Take(10)) stack.Children.Add(ItemCard(it, false));
            }

            return scroll;
        }

        /// <summary>
        /// One row per item: the name and verdict, then the delay, the RAM and an optional turn-off
        /// button. Delay colours: 25 s or more red, 8 to 24 amber, less green. An unmeasured row
        /// shows a dash.
        /// </summary>
        UIElement TimingRow(StartupItem it)
        {
            string barCol = it.DelaySec >= 25 ? "#ef4444" : (it.DelaySec >= 8 ? "#f59e0b" : "#22c55e");
            Border row = new Border
            {
                Background = AtlasPlatform.AtlasApp.BgCard(), BorderBrush = AtlasPlatform.AtlasApp.BgBdr(), BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(9), Padding = new Thickness(14, 10, 14, 10), Margin = new Thickness(0, 0, 0, 6)
            };
            Grid g = new Grid();
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(96) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(96) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            StackPanel nm = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            nm.Children.Add(new TextBlock { Text = it.Friendly, FontSize = 13, FontWeight = FontWeights.SemiBold, Foreground = AtlasPlatform.AtlasApp.TxMain(), TextWrapping = TextWrapping.Wrap });
            // The raw entry name is added only when it differs from the friendly name, ignoring
            // case and surrounding spaces.
            nm.Children.Add(new TextBlock { Text = it.Verdict + (it.Noisy ? T("  ·  pops up", "  ·  เด้งกวน") : "") + (string.IsNullOrWhiteSpace(it.Name) || string.Equals(it.Name.Trim(), (it.Friendly ?? "").Trim(), StringComparison.OrdinalIgnoreCase) ? "" : "  ·  " + it.Name), FontSize = 10, Foreground = AtlasPlatform.AtlasApp.TxMuted(), TextWrapping = TextWrapping.Wrap });
            g.Children.Add(nm);

            StackPanel t1 = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            t1.Children.Add(new TextBlock { Text = it.DelaySec >= 0 ? ("+" + it.DelaySec + T("s", " วิ")) : "—", FontSize = 16, FontWeight = FontWeights.Bold, Foreground = AtlasPlatform.AtlasApp.B(barCol) });
            t1.Children.Add(new TextBlock { Text = T("after login", "หลังล็อกอิน"), FontSize = 9, Foreground = AtlasPlatform.AtlasApp.TxMuted() });
            Grid.SetColumn(t1, 1);
            g.Children.Add(t1);

            StackPanel t2 = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            t2.Children.Add(new TextBlock { Text = it.RamMb > 0 ? (it.RamMb + " MB") : "—", FontSize = 16, FontWeight = FontWeights.Bold, Foreground = AtlasPlatform.AtlasApp.TxMain() });
            t2.Children.Add(new TextBlock { Text = "RAM", FontSize = 9, Foreground = AtlasPlatform.AtlasApp.TxMuted() });
            Grid.SetColumn(t2, 2);
            g.Children.Add(t2);

            StackPanel ac = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            // Essential rows never get a button, even when CanAct is true. The button goes through
            // DisableItem and all its guards.
            if (it.CanAct && it.Verdict != V_Essential) ac.Children.Add(SmallButton(T("Turn off", "ปิด"), "#f59e0b", delegate { DisableItem(it); }));
            Grid.SetColumn(ac, 3);
            g.Children.Add(ac);

            row.Child = g;
            return row;
        }

        /// <summary>
        /// Shows only live rows with a ghost tag, grouped in a fixed order: leftovers, came back,
        /// bundled, helpers, OEM. Judge sets only these five tags, so every such row lands in one
        /// group.
        /// </summary>
        System.Windows.UIElement BuildGhostsView()
        {
            ScrollViewer scroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            StackPanel stack = PageRoot();
            scroll.Content = stack;
            stack.Children.Add(TitleBlock(T("Programs that should not be here", "โปรแกรมที่ไม่ควรมี"), T("Each one is explained: what it is, who made it, how it got here, and what happens if you turn it off.", "แต่ละรายการอธิบายครบ: มันคืออะไร ใครทำ มาได้ยังไง และถ้าปิดแล้วจะเป็นอย่างไร")));

            if (!_itemsLoaded)
            {
                stack.Children.Add(Card("\uE72C", T("Checking...", "กำลังตรวจ..."), T("Please wait a moment.", "รอสักครู่"), "#a78bfa"));
                return scroll;
            }
            stack.Children.Add(LockBanner());

            List<StartupItem> ghosts = _items.Where(x => !x.Disabled && x.Ghost.Length > 0).ToList();
            if (ghosts.Count == 0)
            {
                stack.Children.Add(Card("\uE930", T("This PC looks clean", "เครื่องนี้ดูสะอาดดี"), T("We did not find leftover entries, bundled extras, or programs that put themselves back.", "ไม่พบรายการที่ค้างจากโปรแกรมที่ถอนไปแล้ว ของแถม หรือรายการที่เติมตัวเองกลับมา"), "#22c55e"));
                return scroll;
            }

            string[] order = new string[] { G_Orphan, G_Back, G_Bundled, G_Helper, G_Oem };
            foreach (string g in order)
            {
                List<StartupItem> rows = ghosts.Where(x => x.Ghost == g).ToList();
                if (rows.Count == 0) continue;
                stack.Children.Add(AtlasPlatform.AtlasApp.AtlasSectionTitle(GhostTitle(g) + "  (" + rows.Count + ")"));
                stack.Children.Add(new TextBlock { Text = GhostExplain(g), FontSize = 12, Foreground = AtlasPlatform.AtlasApp.TxSub(), Margin = new Thickness(2, -6, 0, 10), TextWrapping = TextWrapping.Wrap });
                foreach (StartupItem it in rows) stack.Children.Add(ItemCard(it, false));
            }
            return scroll;
        }

        /// <summary>
        /// Titles are matched against the current ghost strings; an unknown tag is shown
        /// upper-cased.
        /// </summary>
        string GhostTitle(string g)
        {
            if (g == G_Orphan) return T("LEFTOVER FROM UNINSTALLED SOFTWARE", "ผีค้าง — ถอนโปรแกรมแล้วแต่คำสั่งยังอยู่");
            if (g == G_Back) return T("CAME BACK BY ITSELF", "กลับมาเอง หลังคุณปิดไปแล้ว");
            if (g == G_Bundled) return T("CAME BUNDLED WITH SOMETHING ELSE", "ของแถม — ติดมากับโปรแกรมอื่น");
            if (g == G_Helper) return T("HELPERS AND UPDATERS", "ตัวช่วยและตัวอัปเดตที่ไม่จำเป็น");
            if (g == G_Oem) return T("CAME WITH THE COMPUTER", "ติดมากับเครื่องตั้งแต่ซื้อ");
            return g.ToUpperInvariant();
        }

        /// <summary>
        /// An unknown tag gets an empty explanation.
        /// </summary>
        string GhostExplain(string g)
        {
            if (g == G_Orphan) return T("Windows tries to launch these at every sign-in and fails silently. Removing them is safe.", "Windows พยายามเรียกรายการเหล่านี้ทุกครั้งที่ล็อกอินแล้วล้มเหลวเงียบ ๆ ลบทิ้งได้อย่างปลอดภัย");
            if (g == G_Back) return T("You turned these off before and the program put itself back. Locking them comes in the next version.", "คุณเคยปิดรายการเหล่านี้แล้ว แต่โปรแกรมเติมตัวเองกลับมา ฟังก์ชันล็อกไม่ให้กลับมาจะมาในเวอร์ชันถัดไป");
            if (g == G_Bundled) return T("These arrived together with another program the owner did install.", "รายการเหล่านี้ติดมาพร้อมกับโปรแกรมอื่นที่เจ้าของเครื่องตั้งใจติดตั้ง");
            if (g == G_Helper) return T("Update checkers and background helpers. The main program keeps working without them.", "ตัวเช็คอัปเดตและตัวช่วยเบื้องหลัง โปรแกรมหลักยังทำงานได้โดยไม่มีตัวเหล่านี้");
            if (g == G_Oem) return T("Installed by the company that made this PC, before the owner ever used it.", "ผู้ผลิตเครื่องติดตั้งมาให้ตั้งแต่ก่อนที่เจ้าของจะได้ใช้");
            return "";
        }

        /// <summary>
        /// Groups live rows by When. Every row carries one of these three values, so each live row
        /// appears exactly once. Rows Windows already keeps off are listed last, dimmed.
        /// </summary>
        System.Windows.UIElement BuildAllView()
        {
            ScrollViewer scroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            StackPanel stack = PageRoot();
            scroll.Content = stack;
            stack.Children.Add(TitleBlock(T("Everything that starts by itself", "ทุกอย่างที่เปิดขึ้นมาเอง"), T("Grouped by when it starts, not by where Windows keeps it.", "จัดกลุ่มตามเวลาที่มันเริ่มทำงาน ไม่ใช่ตามที่อยู่ใน Windows")));

            if (!_itemsLoaded)
            {
                stack.Children.Add(Card("\uE72C", T("Checking...", "กำลังตรวจ..."), T("Please wait a moment.", "รอสักครู่"), "#a78bfa"));
                return scroll;
            }
            stack.Children.Add(LockBanner());

            string[] whenList = new string[] { T("At power-on", "ตอนเปิดเครื่อง"), T("At sign-in", "ตอนล็อกอิน"), T("Once, then gone", "ครั้งเดียวแล้วหาย") };
            foreach (string w in whenList)
            {
                List<StartupItem> rows = _items.Where(x => x.When == w && !x.Disabled).ToList();
                if (rows.Count == 0) continue;
                stack.Children.Add(AtlasPlatform.AtlasApp.AtlasSectionTitle(w + "  (" + rows.Count + ")"));
                foreach (StartupItem it in rows) stack.Children.Add(ItemCard(it, false));
            }

            List<StartupItem> disabled = _items.Where(x => x.Disabled).ToList();
            if (disabled.Count > 0)
            {
                stack.Children.Add(AtlasPlatform.AtlasApp.AtlasSectionTitle(T("ALREADY TURNED OFF", "ปิดไว้อยู่แล้ว") + "  (" + disabled.Count + ")"));
                stack.Children.Add(new TextBlock { Text = T("Windows already keeps these switched off. They are not slowing this PC down.", "Windows ปิดรายการเหล่านี้ไว้อยู่แล้ว ไม่ได้ทำให้เครื่องช้า"), FontSize = 12, Foreground = AtlasPlatform.AtlasApp.TxSub(), Margin = new Thickness(2, -6, 0, 10), TextWrapping = TextWrapping.Wrap });
                foreach (StartupItem it in disabled) stack.Children.Add(ItemCard(it, false));
            }
            return scroll;
        }

        /// <summary>
        /// Reads the journal from UndoStore each time the page is built, and does not wait for a
        /// scan.
        /// </summary>
        System.Windows.UIElement BuildUndoView()
        {
            ScrollViewer scroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            StackPanel stack = PageRoot();
            scroll.Content = stack;
            stack.Children.Add(TitleBlock(T("Undo", "คืนค่า"), T("Everything ATLAS Startup changed on this PC, and a button to put it back.", "ทุกอย่างที่ ATLAS Startup แก้ไขในเครื่องนี้ พร้อมปุ่มคืนค่ากลับ")));

            List<UndoEntry> all = UndoStore.Load();
            List<UndoEntry> pend = all.Where(x => !x.Restored).ToList();
            // An empty journal shows a single card. Restore everything appears only while some
            // entry is still pending.
            if (all.Count == 0)
            {
                stack.Children.Add(Card("\uE930", T("Nothing has been changed", "ยังไม่มีการแก้ไขใด ๆ"), T("ATLAS Startup has not modified anything on this computer yet.", "ATLAS Startup ยังไม่ได้แก้ไขอะไรในเครื่องนี้เลย"), "#22c55e"));
                return scroll;
            }

            if (pend.Count > 0)
            {
                WrapPanel acts = new WrapPanel { Margin = new Thickness(0, 0, 0, 14) };
                acts.Children.Add(ActionButton(T("Restore everything", "คืนค่าทั้งหมด"), "#22c55e", delegate { RestoreAll(); }));
                stack.Children.Add(acts);
            }

            foreach (UndoEntry e in all)
            {
                Border row = new Border
                {
                    Background = AtlasPlatform.AtlasApp.BgCard(), BorderBrush = AtlasPlatform.AtlasApp.Ba(e.Restored ? "#64748b" : "#a78bfa", 80), BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(10), Padding = new Thickness(14, 11, 14, 11), Margin = new Thickness(0, 0, 0, 8)
                };
                Grid g = new Grid();
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                StackPanel left = new StackPanel();
                left.Children.Add(new TextBlock { Text = e.Name, FontSize = 14, FontWeight = FontWeights.Bold, Foreground = AtlasPlatform.AtlasApp.TxMain(), TextWrapping = TextWrapping.Wrap });
                // Entries whose Method is deleted read Removed; approved and servicemode entries
                // both read Turned off.
                left.Children.Add(new TextBlock { Text = (e.Method == "deleted" ? T("Removed", "ลบ") : T("Turned off", "ปิด")) + " · " + e.When + " · " + SourceLabel(e.Source), FontSize = 11, Foreground = AtlasPlatform.AtlasApp.TxMuted(), Margin = new Thickness(0, 3, 0, 0), TextWrapping = TextWrapping.Wrap });
                g.Children.Add(left);
                if (e.Restored)
                {
                    UIElement bd = Badge(T("Restored", "คืนค่าแล้ว"), "#64748b");
                    Grid.SetColumn(bd, 1); g.Children.Add(bd);
                }
                else
                {
                    // Each button captures its own entry, so it restores only that row.
                    Button bRow = SmallButton(T("Put it back", "คืนค่า"), "#22c55e", delegate { RestoreEntry(e); });
                    bRow.VerticalAlignment = VerticalAlignment.Center;
                    Grid.SetColumn(bRow, 1); g.Children.Add(bRow);
                }
                row.Child = g;
                stack.Children.Add(row);
            }
            return scroll;
        }

        System.Windows.UIElement BuildSettingsView()
        {
            ScrollViewer scroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            StackPanel stack = PageRoot();
            scroll.Content = stack;
            stack.Children.Add(TitleBlock(T("Settings", "ตั้งค่า"), T("About this tool and how it behaves.", "เกี่ยวกับเครื่องมือนี้และวิธีทำงานของมัน")));

            stack.Children.Add(Card(_unlocked ? "\uE785" : "\uE72E", _unlocked ? T("Changes are unlocked", "ปลดล็อกการจัดการแล้ว") : T("Review-only mode", "โหมดตรวจอย่างเดียว"), _unlocked ? T("Action buttons are active for this session. Everything you change is recorded on the Undo page.", "ปุ่มจัดการทำงานได้ในครั้งนี้ ทุกอย่างที่คุณแก้ไขจะถูกบันทึกไว้ในหน้า \"คืนค่า\"") : T("Nothing on this computer will be modified until you unlock changes. Safe to hand to anyone.", "จะไม่มีการแก้ไขอะไรในเครื่องนี้จนกว่าคุณจะปลดล็อก ปลอดภัยพอที่จะส่งให้ใครใช้ก็ได้"), _unlocked ? "#f59e0b" : "#22c55e"));
            stack.Children.Add(Card(IsElevated() ? "\uE930" : "\uE7BA", IsElevated() ? T("Running as administrator", "กำลังทำงานด้วยสิทธิ์ผู้ดูแลระบบ") : T("Running as a normal user", "กำลังทำงานด้วยสิทธิ์ผู้ใช้ทั่วไป"), IsElevated() ? T("Every item on this PC can be changed, including the ones shared by all users.", "แก้ไขได้ทุกรายการในเครื่องนี้ รวมถึงรายการที่ใช้ร่วมกันทุกคน") : T("Items that belong to every user on this PC cannot be changed yet. Windows requires administrator rights for those.", "รายการที่เป็นของผู้ใช้ทุกคนในเครื่องยังแก้ไม่ได้ เพราะ Windows บังคับให้ใช้สิทธิ์ผู้ดูแลระบบ"), IsElevated() ? "#22c55e" : "#f59e0b"));

            WrapPanel pan = new WrapPanel { Margin = new Thickness(0, 0, 0, 16) };
            // The relaunch button is offered only when the process is not elevated.
            if (!IsElevated())
                pan.Children.Add(ActionButton(T("Restart as administrator", "เปิดใหม่แบบผู้ดูแลระบบ"), "#f59e0b", delegate { RelaunchAsAdmin(); }));
            // Unlock re-renders Settings even when the prompt was declined. Lock again clears
            // _unlocked and updates the top status.
            if (!_unlocked)
                pan.Children.Add(ActionButton(T("Unlock changes", "ปลดล็อกเพื่อจัดการ"), "#f59e0b", delegate { RequireUnlock(); NavigateTo("Settings"); }));
            else
                pan.Children.Add(ActionButton(T("Lock again", "ล็อกกลับ"), "#22c55e", delegate { _unlocked = false; SetTopStatus(T("Review-only mode", "โหมดตรวจอย่างเดียว"), true); NavigateTo("Settings"); }));
            pan.Children.Add(ActionButton(T("Open Task Manager", "เปิด Task Manager"), "#38bdf8", delegate { OpenTool("taskmgr.exe"); }));
            pan.Children.Add(ActionButton(T("Open Windows Services", "เปิดหน้าจัดการบริการของ Windows"), "#38bdf8", delegate { OpenTool("services.msc"); }));
            pan.Children.Add(ActionButton(T("Open Task Scheduler", "เปิดตัวจัดการงานตั้งเวลา"), "#38bdf8", delegate { OpenTool("taskschd.msc"); }));
            stack.Children.Add(pan);

            // The count comes from ProgramDb at build time.
            stack.Children.Add(Card("\uE8FD", T("Program database", "ฐานข้อมูลโปรแกรม"), ProgramDb.Count + T(" known programs are built into this app and work without internet — including camera apps, printer helpers, bundled extras and PC-maker software common in Thailand.", " โปรแกรมที่รู้จัก ฝังอยู่ในตัวแอปและใช้ได้โดยไม่ต้องต่อเน็ต ครอบคลุมแอปกล้องวงจรปิด ตัวช่วยปริ้นเตอร์ ของแถม และโปรแกรมของผู้ผลิตเครื่องที่พบบ่อยในไทย"), "#a78bfa"));
            stack.Children.Add(Card("\uE946", T("Guardian Core™", "Guardian Core™"), T("ATLAS Guardian shows a summary and alerts you when new items appear. The detailed review and every change happen here, in ATLAS Startup.", "ATLAS Guardian ทำหน้าที่สรุปและเตือนเมื่อมีรายการใหม่ ส่วนการตรวจละเอียดและการแก้ไขทั้งหมดอยู่ที่ ATLAS Startup ตัวนี้"), "#38bdf8"));
            stack.Children.Add(Card("\uE946", T("Portable mode", "โหมดพกพา"), T("Put a file named atlas-portable.txt next to the EXE and ATLAS Startup will not create any shortcuts on this PC.", "วางไฟล์ชื่อ atlas-portable.txt ไว้ข้าง ๆ ตัว EXE แล้ว ATLAS Startup จะไม่สร้าง shortcut ใด ๆ ในเครื่องนี้"), "#64748b"));

            return scroll;
        }

        /// <summary>
        /// Returns an empty panel when unlocked, so callers need no test of their own.
        /// </summary>
        UIElement LockBanner()
        {
            if (_unlocked) return new StackPanel();
            Border b = new Border
            {
                Background = AtlasPlatform.AtlasApp.Ba("#22c55e", 20), BorderBrush = AtlasPlatform.AtlasApp.Ba("#22c55e", 96),
                BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10), Padding = new Thickness(14, 11, 14, 11), Margin = new Thickness(0, 0, 0, 14)
            };
            Grid g = new Grid();
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            TextBlock glyph = AtlasPlatform.AtlasApp.AtlasIcon("\uE72E", "#22c55e", 18);
            glyph.Margin = new Thickness(0, 0, 12, 0);
            g.Children.Add(glyph);
            StackPanel mid = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            mid.Children.Add(new TextBlock { Text = T("Review-only — nothing has been changed", "โหมดตรวจอย่างเดียว — ยังไม่มีการแก้ไขใด ๆ"), FontSize = 13, FontWeight = FontWeights.Bold, Foreground = AtlasPlatform.AtlasApp.TxMain() });
            mid.Children.Add(new TextBlock { Text = T("Read first, decide, then unlock. Every change can be undone.", "อ่านก่อน ตัดสินใจ แล้วค่อยปลดล็อก ทุกการแก้ไขย้อนกลับได้"), FontSize = 11, Foreground = AtlasPlatform.AtlasApp.TxSub(), TextWrapping = TextWrapping.Wrap });
            Grid.SetColumn(mid, 1);
            g.Children.Add(mid);
            // The current page is re-rendered only after the unlock prompt was accepted.
            Button bOpen = SmallButton(T("Unlock", "ปลดล็อก"), "#f59e0b", delegate { if (RequireUnlock()) NavigateTo(_currentView); });
            bOpen.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetColumn(bOpen, 2);
            g.Children.Add(bOpen);
            b.Child = g;
            return b;
        }

        /// <summary>
        /// A compact card shows the name, tags, what-it-is text and verdict, and opens the Ghosts
        /// page when clicked. A full card adds the reason, the if-off text, the no-action reason
        /// and a technical line. Turned-off rows are dimmed and get no buttons.
        /// </summary>
        UIElement ItemCard(StartupItem it, bool compact)
        {
            Border card = new Border
            {
                Background = AtlasPlatform.AtlasApp.BgCard(), BorderBrush = AtlasPlatform.AtlasApp.Ba(it.Color, 85), BorderThickness = new Thickness(1, 1, 1, 1),
                CornerRadius = new CornerRadius(10), Padding = new Thickness(15, 12, 15, 12), Margin = new Thickness(0, 0, 0, 8),
                Opacity = it.Disabled ? 0.62 : 1.0
            };
            Grid g = new Grid();
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            StackPanel left = new StackPanel();

            // Name + the ghost tag, so the problem is visible without opening anything.
            StackPanel nameRow = new StackPanel { Orientation = Orientation.Horizontal };
            nameRow.Children.Add(new TextBlock { Text = it.Friendly, FontSize = 15, FontWeight = FontWeights.Bold, Foreground = AtlasPlatform.AtlasApp.TxMain(), TextWrapping = TextWrapping.Wrap });
            if (it.Ghost.Length > 0)
            {
                Border gt = new Border { Background = AtlasPlatform.AtlasApp.Ba(it.Color, 34), BorderBrush = AtlasPlatform.AtlasApp.Ba(it.Color, 112), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(6), Padding = new Thickness(7, 2, 7, 2), Margin = new Thickness(9, 1, 0, 0), VerticalAlignment = VerticalAlignment.Center };
                gt.Child = new TextBlock { Text = it.Ghost, FontSize = 10, FontWeight = FontWeights.Bold, Foreground = AtlasPlatform.AtlasApp.B(it.Color) };
                nameRow.Children.Add(gt);
            }
            if (it.Disabled)
            {
                Border off = new Border { Background = AtlasPlatform.AtlasApp.Ba("#64748b", 34), BorderBrush = AtlasPlatform.AtlasApp.Ba("#64748b", 96), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(6), Padding = new Thickness(7, 2, 7, 2), Margin = new Thickness(7, 1, 0, 0), VerticalAlignment = VerticalAlignment.Center };
                off.Child = new TextBlock { Text = T("already off", "ปิดไว้อยู่แล้ว"), FontSize = 10, FontWeight = FontWeights.Bold, Foreground = AtlasPlatform.AtlasApp.B("#94a3b8") };
                nameRow.Children.Add(off);
            }
            left.Children.Add(nameRow);

            if (it.What.Length > 0)
                left.Children.Add(new TextBlock { Text = it.What, FontSize = 12, Foreground = AtlasPlatform.AtlasApp.TxSub(), Margin = new Thickness(0, 5, 0, 0), TextWrapping = TextWrapping.Wrap });

            if (!compact)
            {
                if (it.Why.Length > 0)
                    left.Children.Add(new TextBlock { Text = it.Why, FontSize = 11, Foreground = AtlasPlatform.AtlasApp.B(it.Color), Margin = new Thickness(0, 5, 0, 0), TextWrapping = TextWrapping.Wrap });
                // The if-off text is shown only when the row can be acted on.
                if (it.IfOff.Length > 0 && it.CanAct)
                    left.Children.Add(new TextBlock
                    {
                        // Different wording for a service, so it is never implied that the
                        // program will vanish — only that it stops waiting for every sign-in.
                        Text = (it.Source == "SERVICE" ? T("If it starts only when needed: ", "ถ้าให้เริ่มเมื่อต้องใช้: ") : T("If turned off: ", "ถ้าปิด: ")) + it.IfOff,
                        FontSize = 11, Foreground = AtlasPlatform.AtlasApp.TxSub(), Margin = new Thickness(0, 4, 0, 0), TextWrapping = TextWrapping.Wrap
                    });
                if (!string.IsNullOrEmpty(it.NoActReason))
                    left.Children.Add(new TextBlock { Text = it.NoActReason, FontSize = 11, Foreground = AtlasPlatform.AtlasApp.B("#38bdf8"), Margin = new Thickness(0, 6, 0, 0), TextWrapping = TextWrapping.Wrap });
                string techLine = "";
                if (!string.IsNullOrWhiteSpace(it.Name) && !string.Equals(it.Name.Trim(), (it.Friendly ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                    techLine = it.Name + "  ·  ";
                // The technical line shows the raw name when it differs, the source, the
                // publisher, a rights note when not elevated, and the command cut to 132
                // characters.
                left.Children.Add(new TextBlock
                {
                    Text = techLine + it.SourceLabel + "  ·  " + (it.Signed ? it.Publisher : T("no digital signature", "ไม่มีลายเซ็นดิจิทัล")) + (it.NeedsAdmin && !IsElevated() ? T("  ·  needs administrator", "  ·  ต้องใช้สิทธิ์ผู้ดูแล") : "") + "  ·  " + TrimPath(it.Path),
                    FontSize = 10, Foreground = AtlasPlatform.AtlasApp.TxMuted(), Margin = new Thickness(0, 7, 0, 0), TextWrapping = TextWrapping.Wrap
                });
            }
            g.Children.Add(left);

            // Badge builds a Border, which this cast relies on.
            UIElement badge = Badge(it.Verdict, it.Color);
            ((Border)badge).Margin = new Thickness(12, 0, 0, 0);
            Grid.SetColumn(badge, 1);
            g.Children.Add(badge);

            StackPanel actions = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            if (!it.Disabled)
            {
                // First match wins: an allowed, non-essential action; a how-to guide for other
                // services; Task Scheduler for tasks; Task Manager for Winlogon and policy rows.
                // Other rows, such as essential Run entries, get no button.
                if (it.CanAct && it.Verdict != V_Essential)
                {
                    // Services are switched to manual start, leftovers removed, and everything
                    // else turned off; the label says which.
                    string label = it.Source == "SERVICE" ? T("Start only when needed", "เริ่มเมื่อต้องใช้") : (it.Ghost == G_Orphan ? T("Remove", "ลบทิ้ง") : T("Turn off", "ปิด"));
                    actions.Children.Add(SmallButton(label, it.Ghost == G_Orphan ? "#ef4444" : "#f59e0b", delegate { DisableItem(it); }));
                }
                else if (it.Source == "SERVICE")
                {
                    // We will not flip another program's service to Disabled — that can
                    // quietly stop printing, networking or backup. Manual is the safe end
                    // of the same control, and this says so instead of a dead greyed button.
                    actions.Children.Add(SmallButton(T("Show me how", "บอกวิธีทำ"), "#38bdf8", delegate { GuideToServices(it); }));
                }
                else if (it.Source == "TASK")
                {
                    actions.Children.Add(SmallButton(T("Open Task Scheduler", "เปิดตัวจัดการงานตั้งเวลา"), "#38bdf8", delegate { OpenTool("taskschd.msc"); }));
                }
                else if (it.Source == "WINLOGON" || it.Source == "POLICY")
                {
                    actions.Children.Add(SmallButton(T("Task Manager", "Task Manager"), "#38bdf8", delegate { OpenTool("taskmgr.exe"); }));
                }
            }
            Grid.SetColumn(actions, 2);
            g.Children.Add(actions);

            card.Child = g;
            if (compact)
            {
                card.Cursor = System.Windows.Input.Cursors.Hand;
                card.MouseLeftButtonUp += delegate { NavigateTo("Ghosts"); };
            }
            return card;
        }

        StackPanel PageRoot()
        {
            return new StackPanel { Margin = new Thickness(28, 24, 28, 28) };
        }

        UIElement TitleBlock(string title, string subtitle)
        {
            StackPanel sp = new StackPanel { Margin = new Thickness(0, 0, 0, 20) };
            sp.Children.Add(new TextBlock { Text = title, FontSize = 26, FontWeight = FontWeights.Black, Foreground = AtlasPlatform.AtlasApp.TxMain(), Margin = new Thickness(0, 0, 0, 5) });
            sp.Children.Add(new TextBlock { Text = subtitle, FontSize = 13, Foreground = AtlasPlatform.AtlasApp.TxSub(), TextWrapping = TextWrapping.Wrap });
            return sp;
        }

        /// <summary>
        /// Fixed 212 px width so the cells line up in rows inside the WrapPanel.
        /// </summary>
        UIElement Metric(string icon, string label, string value, string color)
        {
            Border cell = new Border
            {
                Width = 212, Background = AtlasPlatform.AtlasApp.BgCard(), BorderBrush = AtlasPlatform.AtlasApp.BgBdr(), BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(12), Padding = new Thickness(16), Margin = new Thickness(0, 0, 12, 12)
            };
            StackPanel sp = new StackPanel();
            sp.Children.Add(AtlasPlatform.AtlasApp.AtlasIcon(icon, color, 19));
            sp.Children.Add(new TextBlock { Text = value, FontSize = 26, FontWeight = FontWeights.Black, Foreground = AtlasPlatform.AtlasApp.TxMain(), Margin = new Thickness(0, 10, 0, 0) });
            sp.Children.Add(new TextBlock { Text = label, FontSize = 11, Foreground = AtlasPlatform.AtlasApp.TxMuted() });
            cell.Child = sp;
            return cell;
        }

        System.Windows.UIElement Card(string icon, string title, string body, string color)
        {
            Border card = new Border
            {
                Background = AtlasPlatform.AtlasApp.BgCard(), BorderBrush = AtlasPlatform.AtlasApp.Ba(color, 80), BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(12), Padding = new Thickness(16), Margin = new Thickness(0, 0, 0, 10)
            };
            StackPanel row = new StackPanel { Orientation = Orientation.Horizontal };
            TextBlock ic = AtlasPlatform.AtlasApp.AtlasIcon(icon, color, 20);
            ic.Width = 40; ic.VerticalAlignment = VerticalAlignment.Top; ic.Margin = new Thickness(0, 2, 0, 0);
            row.Children.Add(ic);
            StackPanel text = new StackPanel();
            text.Children.Add(new TextBlock { Text = title, FontSize = 14, FontWeight = FontWeights.Bold, Foreground = AtlasPlatform.AtlasApp.TxMain(), TextWrapping = TextWrapping.Wrap });
            text.Children.Add(new TextBlock { Text = body, FontSize = 12, Foreground = AtlasPlatform.AtlasApp.TxSub(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 3, 0, 0) });
            row.Children.Add(text);
            card.Child = row;
            return card;
        }

        System.Windows.UIElement Badge(string text, string color)
        {
            return new Border
            {
                Background = AtlasPlatform.AtlasApp.Ba(color, 34), BorderThickness = new Thickness(0), CornerRadius = new CornerRadius(20),
                Padding = new Thickness(11, 5, 11, 5), VerticalAlignment = VerticalAlignment.Center,
                Child = new TextBlock { Text = text, FontSize = 11, FontWeight = FontWeights.Bold, Foreground = AtlasPlatform.AtlasApp.B(color) }
            };
        }

        /// <summary>
        /// Reuses SmallButton, then makes it taller and wider.
        /// </summary>
        System.Windows.UIElement ActionButton(string text, string color, Action action)
        {
            Button b = SmallButton(text, color, action);
            b.Height = 36; b.Padding = new Thickness(16, 0, 16, 0); b.FontSize = 12; b.Margin = new Thickness(0, 0, 8, 8);
            return b;
        }

        /// <summary>
        /// One hex colour sets the faint fill, the stronger border and the full-strength text. A
        /// null action gives a button that does nothing.
        /// </summary>
        Button SmallButton(string text, string color, Action action)
        {
            Button b = new Button
            {
                Content = text,
                Background = AtlasPlatform.AtlasApp.Ba(color, 38),
                BorderBrush = AtlasPlatform.AtlasApp.Ba(color, 112), BorderThickness = new Thickness(1),
                Foreground = AtlasPlatform.AtlasApp.B(color), FontSize = 11, FontWeight = FontWeights.Bold,
                Height = 30, Padding = new Thickness(11, 0, 11, 0),
                Template = AtlasPlatform.AtlasApp.BtnTemplate(), Cursor = System.Windows.Input.Cursors.Hand, Margin = new Thickness(0, 0, 6, 0)
            };
            b.Click += delegate { if (action != null) action(); };
            return b;
        }

        /// <summary>
        /// Paths longer than 132 characters are cut to 129 plus "...", keeping the result at 132.
        /// </summary>
        string TrimPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return "";
            if (path.Length <= 132) return path;
            return path.Substring(0, 129) + "...";
        }

        /// <summary>
        /// Thresholds: 85 and up is green, 70 to 84 amber, below 70 red. The score is recomputed on
        /// each call.
        /// </summary>
        string ScoreColor()
        {
            int s = GetAiHealthScore();
            if (s >= 85) return "#22c55e";
            if (s >= 70) return "#f59e0b";
            return "#ef4444";
        }

        /// <summary>
        /// Starts the tool by name. A failure goes to the bottom status line instead of a dialog.
        /// </summary>
        void OpenTool(string exe)
        {
            try { System.Diagnostics.Process.Start(exe); }
            catch (Exception ex) { SetBottomStatus(T("Could not open: ", "เปิดไม่สำเร็จ: ") + ex.Message); }
        }

        // The picture of what shipped with the PC by default. Matched against a
        // publisher name written in lower case.
        static readonly string[] OemPublishers = new string[] { "lenovo", "hewlett", "hp inc", "dell", "asus", "acer", "micro-star", "msi", "samsung", "huawei", "gigabyte", "toshiba", "fujitsu", "sony" };
    }
}
