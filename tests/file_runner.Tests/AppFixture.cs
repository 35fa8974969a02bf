/*
 * Starts the whole program once per test class. It loads the shipped config with
 * Program.loadConfig, then swaps in free ports, a temporary maps folder, and upload addresses
 * pointing at a picture host started in this process with the configured token. MainForm runs its
 * message loop on a separate STA thread, and the constructor waits until the window is shown, so
 * the service is already listening. post, data and onUi give tests access to the service and the
 * UI thread. Dispose stops the host and ends the UI thread's loop.
 */
using file_runner;
using file_runner.vo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace file_runner.Tests
{
    // The program as Main joins it: the shipped config.json, a real MainForm on its own UI thread
    // with its service listening, and the picture host stand-in; ports and folders are the test's.
    public class AppFixture : IDisposable
    {
        /// <summary>
        /// A new folder under the system temp path for each fixture keeps these test files apart
        /// from other runs.
        /// </summary>
        public readonly string dir = Path.Combine(Path.GetTempPath(), "file_runner_tests_" + Guid.NewGuid().ToString("N"));
        public readonly string repoRoot;
        public readonly Config config;
        public readonly MainForm form;
        public readonly string hostFolder;
        private readonly HttpListener picHost;

        public AppFixture()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            repoRoot = baseDir;
            // Walks up from the test binaries' folder to the first folder that holds
            // file_runner.sln.
            while (!File.Exists(Path.Combine(repoRoot, "file_runner.sln")))
            {
                repoRoot = Path.GetDirectoryName(repoRoot.TrimEnd('/', '\\'));
            }
            Directory.CreateDirectory(dir);
            // The shipped config supplies workDir, cacheDir and the token. Only the fields below
            // are overridden, and all of them before MainForm reads config.port.
            config = Program.loadConfig(baseDir);
            config.port = freePort();
            config.mapsDir = Path.Combine(dir, "maps");
            int hostPort = freePort();
            config.uploadImgUrl = "http://127.0.0.1:" + hostPort + "/img";
            config.uploadAttUrl = "http://127.0.0.1:" + hostPort + "/att";
            hostFolder = Path.Combine(dir, "host");
            // The host checks the same token the program sends, so uploads pass until a test
            // changes config.uploadToken.
            picHost = PicHost.Program.start(hostPort, hostFolder, config.uploadToken);

            ManualResetEvent shown = new ManualResetEvent(false);
            MainForm created = null;
            Thread ui = new Thread(delegate () {
                created = new MainForm(config);
                created.Shown += delegate { shown.Set(); };
                // Shown fires after the handle exists, so by the time it fires OnHandleCreated has
                // started the service.
                Application.Run(created);
            });
            // WinForms and the clipboard need a single-threaded apartment.
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            // Waits at most 20 seconds. If the window never shows, form stays null and the tests
            // fail when they use it.
            shown.WaitOne(20000);
            form = created;
        }

        /// <summary>
        /// Binding port 0 lets the system pick a free port, which is read and then released for the
        /// caller to use.
        /// </summary>
        public static int freePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // Calls an action through the program's service, as the front end does.
        public JObject post(string action, object req)
        {
            using (WebClient client = new WebClient() { Encoding = Encoding.UTF8 })
            {
                return JObject.Parse(client.UploadString("http://127.0.0.1:" + config.port + "/" + action, JsonConvert.SerializeObject(req)));
            }
        }

        public JToken data(string action, object req)
        {
            JObject answer = post(action, req);
            // On failure, the service's errMsg becomes the assertion message.
            Assert.True("0" == (string)answer["code"], (string)answer["errMsg"]);
            return answer["data"];
        }

        public T onUi<T>(Func<T> action)
        {
            // Runs the action on the UI thread and blocks until it returns, as clipboard and
            // OpenForms checks require.
            return (T)form.Invoke(action);
        }

        /// <summary>
        /// The path is under dir. Parent folders are always created; the file itself only when text
        /// is given.
        /// </summary>
        public string file(string name, string text = null)
        {
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (text != null)
            {
                File.WriteAllText(path, text);
            }
            return path;
        }

        // A PNG picture, red in its top 100 rows and blue below.
        public static string image(string path, int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.Blue);
                // A 400×1500 picture gets 100 red rows above 1400 blue ones.
                g.FillRectangle(Brushes.Red, 0, 0, width, 100);
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            return path;
        }

        public void Dispose()
        {
            picHost.Stop();
            // ExitThread ends the message loop of the thread that owns the form. BeginInvoke
            // queues it and does not wait.
            form.BeginInvoke(new Action(Application.ExitThread));
        }
    }
}
