using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalneLin.Tests
{
    /// <summary>
    /// Runs the content service stand-in for all tests on the port in the tests' App.config, with
    /// a copy of its data file that a test may change, and signs its user in.
    /// </summary>
    public sealed class Service : IDisposable
    {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string DataFile = Path.Combine(Dir, "test-data.json");
        public static readonly string Uuid;
        private readonly Process process;
        /// <summary>
        /// Read before any session changes the setting, so Dispose can put the machine's folder
        /// back.
        /// </summary>
        private readonly string railworksDir = Settings.ManageRwDir("get");

        static Service()
        {
            // Overwrites any copy from an earlier run, so each run starts from the shipped data.
            File.Copy(Path.Combine(Dir, "data.json"), DataFile, true);
            Uuid = (string)JObject.Parse(File.ReadAllText(DataFile))["users"][0]["uuid"];
        }

        public Service()
        {
            // Waits for the sign-in run to exit before the server starts on the same data file.
            Run("--sign-in driver@example.com").WaitForExit();
            process = Run("--port " + new Uri(ConfigurationManager.AppSettings["ServiceBaseUrl"]).Port);
            using var client = new System.Net.Http.HttpClient();
            // Up to 100 tries, 100 ms apart, so about 10 s. Any HTTP answer ends the wait, since
            // GetAsync throws only when the request itself fails.
            for (int i = 0; i < 100; i++)
            {
                try { client.GetAsync(ConfigurationManager.AppSettings["ServiceBaseUrl"] + "files").Wait(); break; }
                catch (AggregateException) { Thread.Sleep(100); }
            }
        }

        private static Process Run(string arguments) =>
            Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(Dir, "ContentService.exe")}\" {arguments} --data \"{DataFile}\"") { UseShellExecute = false });

        /// <summary>Changes the service's data until the returned scope ends.</summary>
        public static IDisposable Edit(Action<JObject> change)
        {
            // The text is kept as it was read, so Restore writes it back unchanged. Nested edits
            // undo correctly only when their scopes close in reverse order.
            string original = File.ReadAllText(DataFile);
            JObject data = JObject.Parse(original);
            change(data);
            File.WriteAllText(DataFile, data.ToString());
            return new Restore(() => File.WriteAllText(DataFile, original));
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action action;
            public Restore(Action action) => this.action = action;
            public void Dispose() => action();
        }

        public void Dispose()
        {
            process.Kill();
            Settings.ManageRwDir("set", railworksDir);
        }
    }

    /// <summary>
    /// Every class in the ui collection shares one Service, which is disposed after the last of
    /// their tests.
    /// </summary>
    [CollectionDefinition("ui")]
    public class UiCollection : ICollectionFixture<Service> { }

    /// <summary>
    /// One Home window on the UI thread, in a fresh working directory and RailWorks folder,
    /// with every message box answered and recorded.
    /// </summary>
    public sealed class Session
    {
        public readonly string WorkDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zl-" + Guid.NewGuid().ToString("N"))).FullName;
        public readonly string RailWorks;
        public readonly List<string> Messages = new List<string>();
        public readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
        public Home Home;

        public Session()
        {
            RailWorks = Directory.CreateDirectory(Path.Combine(WorkDir, "RailWorks")).FullName;
        }

        // Mono's Windows Forms posts every synchronization context's work to the first UI thread,
        // so all windows of the test run live on one thread, as they do in the program.
        private static readonly BlockingCollection<Action> uiWork = new BlockingCollection<Action>();

        /// <summary>
        /// One STA thread runs all queued UI work. As a background thread it doesn't keep the test
        /// process alive.
        /// </summary>
        static Session()
        {
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action action in uiWork.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action<Session> test, Action<Session> beforeStart = null)
        {
            var session = new Session();
            Exception error = null;
            var done = new ManualResetEventSlim();
            uiWork.Add(() =>
            {
                // Saved so that a culture set by beforeStart doesn't reach later tests on this
                // shared thread.
                var culture = Thread.CurrentThread.CurrentCulture;
                // A Forms timer still ticks while a modal box runs its own loop. It starts before
                // Home, so boxes shown at start are answered too.
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) => session.AnswerMessageBoxes();
                try
                {
                    // This is process-wide, and the program creates RWStorage under it.
                    Environment.CurrentDirectory = session.WorkDir;
                    Settings.ManageRwDir("set", session.RailWorks);
                    beforeStart?.Invoke(session);
                    timer.Start();
                    session.Home = new Home();
                    session.Home.Show();
                    test(session);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    timer.Dispose();
                    session.Home?.Dispose();
                    Thread.CurrentThread.CurrentCulture = culture;
                    // Set in finally so the waiting test thread wakes even when the test throws.
                    done.Set();
                }
            });
            if (!done.Wait(TimeSpan.FromMinutes(2)))
                throw new TimeoutException("The UI thread did not finish.");
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        private void AnswerMessageBoxes()
        {
            // MessageBoxForm and msgbox_text are Mono's internal names. ToList comes first because
            // setting DialogResult closes the box and changes OpenForms.
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.DialogResult == DialogResult.None).ToList())
            {
                Messages.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                box.DialogResult = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.OK;
            }
        }

        public static void WaitFor(Func<bool> condition, string what)
        {
            // This runs on the UI thread, so DoEvents must pump messages, or the program's posted
            // work never runs.
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Waited in vain for " + what + "");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public void WaitForMessage(string text) => WaitFor(() => Messages.Any(m => m.Contains(text)), "the message " + text);

        public T Field<T>(string name) => (T)typeof(Home).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(Home);

        public ListView List => Field<ListView>("AddonsDownloaderList");

        public Button Button(string name) => Field<Button>(name);

        /// <summary>
        /// Column 7 holds the status. Single throws when the id is missing or listed twice.
        /// </summary>
        public string Status(string id) => List.Items.Cast<ListViewItem>().Single(i => i.Text == id).SubItems[7].Text;

        /// <summary>Selects a row and waits until the details panel shows it.</summary>
        public void Select(string id)
        {
            // Reset first, so the wait cannot pass on the previous row's details.
            Field<Label>("namelbl").Text = "Unknown";
            List.Items.Cast<ListViewItem>().Single(i => i.Text == id).Selected = true;
            WaitFor(() => Field<Label>("namelbl").Text != "Unknown" && !Field<Control>("loader").Visible, "the details of " + id);
        }

        public void Filter(int index)
        {
            Field<ComboBox>("cboAddonFilter").SelectedIndex = index;
            Application.DoEvents();
        }

        public void Click(string button)
        {
            Button(button).PerformClick();
        }

        public string Zip(string type, string id) => Path.Combine(WorkDir, "RWStorage", "Downloads", InternalClass.Base64Encode(type + "_" + id) + ".zip");

        public string Record(string type, string id) => Path.Combine(WorkDir, "RWStorage", "DownloadCache", InternalClass.Base64Encode(type + "_" + id) + ".save");

        /// <summary>Installs a row through the Install button and waits for the program's own success message.</summary>
        public void Install(string id)
        {
            Select(id);
            // Only later messages count, so an earlier success message can't end the wait.
            int seen = Messages.Count;
            Click("btnInstallReInstall");
            WaitFor(() => Messages.Skip(seen).Any(m => m.Contains("successfully downloaded")), "the install of " + id);
            WaitFor(() => List.Items.Count > 0, "the reloaded list");
        }
    }
}
