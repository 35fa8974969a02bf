/*
 * Exercises each action end to end over HTTP against the shared AppFixture: icon loading,
 * launching programs, search, toasts, encryption, clipboard saves and uploads, and exports.
 * External programs are shell scripts that log their arguments and working folder, so launches are
 * checked by waiting for those logs. Where a launch needs Windows tools, what the action writes
 * before the launch is checked instead. All tests share one running program, config and workDir,
 * so each works in its own subfolder of app.dir and compares workDir listings from before and
 * after.
 */
using file_runner.common;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace file_runner.Tests
{
    // One test a job, each through the program's own service and Biz as MainForm creates them.
    public class JobsTests : IClassFixture<AppFixture>
    {
        private readonly AppFixture app;

        public JobsTests(AppFixture app)
        {
            this.app = app;
        }

        // A shell script that writes its arguments and working folder to its path + ".log".
        private string recorder(string name)
        {
            string path = app.file(name);
            // Each run appends "args @ cwd" to path.log, so several runs leave one line each. The
            // log path is wrapped in single quotes inside the script.
            File.WriteAllText(path, "#!/bin/sh\necho \"$* @ $(pwd)\" >> '" + path + ".log'\n");
            // chmod makes the script runnable. Together with the shebang line, this expects a
            // Unix-like system.
            System.Diagnostics.Process.Start("chmod", "+x " + path).WaitForExit();
            return path;
        }

        // Waits up to ten seconds for the log to hold that many lines.
        private static string waitForLog(string path, int lines = 1)
        {
            // 100 tries 100 ms apart make the ten seconds. It then returns whatever the log holds,
            // and File.ReadAllText throws if the log still does not exist.
            for (int i = 0; i < 100 && (!File.Exists(path) || File.ReadAllLines(path).Length < lines); i++)
            {
                Thread.Sleep(100);
            }
            return File.ReadAllText(path);
        }

        private static string cachedIcon(JToken url)
        {
            string path = ((string)url).Substring("file:///".Length);
            using (Image img = Image.FromFile(path))
            {
                Assert.True(img.Width > 0);
            }
            return path;
        }

        [Fact]
        public void loadIconOfFilesFoldersAndMaps()
        {
            string txt = app.file("icons/a.txt", "text");
            cachedIcon(app.data("loadIcon", new { url = "file:///" + txt }));
            cachedIcon(app.data("loadIcon", new { url = "file:///" + AppFixture.image(app.file("icons/pic.png"), 64, 48) }));
            Assert.Equal("folder", (string)app.data("loadIcon", new { url = "file:///" + app.dir }));
            Assert.Equal("dir", (string)app.data("loadIcon", new { url = "dir:///" + txt }));
            Directory.CreateDirectory(Path.Combine(app.config.mapsDir, "plans", "week.textbundle"));
            Assert.Equal("gmap", (string)app.data("loadIcon", new { url = "gmap://plans/week" }));
            JObject missing = app.post("loadIcon", new { url = "gmap://plans/none" });
            Assert.Equal("1", (string)missing["code"]);
            Assert.Contains("路径不存在", (string)missing["errMsg"]);
            // No sub-handler accepts ftp, so LoadIconHandler's exception comes back as code 1.
            Assert.Equal("1", (string)app.post("loadIcon", new { url = "ftp://x" })["code"]);
        }

        [Fact]
        public void loadIconOfWebSiteFromItsFavicon()
        {
            // A local site that answers only its first request, whatever the path, with a 16×16
            // PNG.
            int port = AppFixture.freePort();
            byte[] favicon = File.ReadAllBytes(AppFixture.image(app.file("web/favicon.png"), 16, 16));
            HttpListener site = new HttpListener();
            site.Prefixes.Add("http://127.0.0.1:" + port + "/");
            site.Start();
            new Thread(delegate () {
                HttpListenerContext context = site.GetContext();
                context.Response.OutputStream.Write(favicon, 0, favicon.Length);
                context.Response.Close();
            }) { IsBackground = true }.Start();
            try
            {
                // The site serves the same icon for any path, so the check holds however the icon
                // address is built from this page URL with its path and query. The result must be
                // a cached file under cacheDir.
                string icon = cachedIcon(app.data("loadIcon", new { url = "http://127.0.0.1:" + port + "/some/page?x=1" }));
                Assert.StartsWith(app.config.cacheDir, icon);
            }
            finally
            {
                // Stopped in finally so that a failed assertion does not leave the port bound.
                site.Stop();
            }
        }

        [Fact]
        public void loadIconOfOpenersAddsTheirBadges()
        {
            string txt = app.file("badge/notes.txt", "text");
            string program = recorder("badge/viewer.sh");
            string openAs = cachedIcon(app.data("loadIcon", new { url = "openas:///" + txt }));
            cachedIcon(app.data("loadIcon", new { url = "openby:///" + txt + "@@" + program }));
            string openByCmd = cachedIcon(app.data("loadIcon", new { url = "openby:///txt://hello@@echo %1" }));
            string openIn = cachedIcon(app.data("loadIcon", new { url = "openin:///" + txt + "@@" + app.dir }));
            // The blank grey badges of the menu, a command and a folder cover the icon's bottom-right
            // corner; openBy with a program gets that program's icon there.
            Assert.All(new[] { openAs, openByCmd, openIn }, icon => {
                using (Bitmap bitmap = new Bitmap(icon))
                {
                    Assert.Equal(Color.FromArgb(224, 224, 224).ToArgb(), bitmap.GetPixel(bitmap.Width - 2, bitmap.Height - 2).ToArgb());
                }
            });
            // A program path that does not exist is refused with an error that the opener does not
            // exist.
            JObject noOpener = app.post("loadIcon", new { url = "openby:///" + txt + "@@/no/such/viewer" });
            Assert.Contains("打开方式不存在", (string)noOpener["errMsg"]);
        }

        [Fact]
        public void openByRunsAProgramAnAliasAndACommand()
        {
            string target = app.file("open/target.txt", "x");
            string program = recorder("open/prog.sh");
            // openBy answers null data on success. The first call names the program by its path;
            // the second names it through the alias ed in openersMap.
            Assert.Null(app.data("openBy", new { url = "openby:///" + target + "@@" + program }).ToObject<object>());
            Assert.Null(app.data("openBy", new { url = "openby:///" + target + "@@ed", openersMap = new { ed = program } }).ToObject<object>());
            // Both runs append to one log, so two lines are awaited. Each line must end with the
            // program's own folder as its working directory.
            string[] runs = waitForLog(program + ".log", 2).Trim().Split('\n');
            Assert.Equal(2, runs.Length);
            Assert.All(runs, run => Assert.EndsWith("@ " + Path.GetDirectoryName(program), run));

            // A name that is neither an existing path nor an alias in openersMap is refused as an
            // opener not found.
            Assert.Contains("未找到指定的打开方式", (string)app.post("openBy", new { url = "openby:///" + target + "@@nothing-here" })["errMsg"]);

            // Mono can't launch the .bat; what the job does before the launch is checked.
            string[] before = Directory.GetFiles(app.config.workDir, "*.bat");
            JObject answer = app.post("openBy", new { url = "openby:///txt://你好@@echo %1 \\ pause" });
            Assert.Equal("1", (string)answer["code"]);
            // Comparing the listings from before and after picks out the one .bat this call wrote,
            // even when earlier .bat files remain in workDir.
            string bat = Directory.GetFiles(app.config.workDir, "*.bat").Except(before).Single();
            // The .bat is GBK-encoded with CRLF between lines, so "echo %1 \ pause" becomes the
            // lines "echo 你好" and " pause".
            Assert.Equal("echo 你好\r\n pause", Encoding.GetEncoding("GBK").GetString(File.ReadAllBytes(bat)));
        }

        [Fact]
        public void openByPhotoStartsThePhotoViewer()
        {
            // Puts stubs/bin first on PATH so that the rundll32 found there is the one launched;
            // it is expected to write rundll32.log beside itself. The old log is deleted first so
            // that only this run is read.
            string bin = Path.Combine(app.repoRoot, "stubs", "bin");
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            string log = Path.Combine(bin, "rundll32.log");
            File.Delete(log);
            string pic = AppFixture.image(app.file("photo/p.png"), 8, 8);
            // The alias pv maps to "photo", which makes openBy open the picture with the photo
            // viewer.
            app.data("openBy", new { url = "openby:///" + pic + "@@pv", openersMap = new { pv = "photo" } });
            string line = waitForLog(log);
            Assert.Contains("PhotoViewer.dll", line);
            // Mono drops the backslashes of the Windows-style path that the code passes.
            Assert.Matches("ImageView_Fullscreen .*p.png$", line.Trim());
        }

        [Fact]
        public void openInRunsTheFileInTheFolder()
        {
            string program = recorder("openin/run.sh");
            // openin runs the file with the folder after @@ as its working directory. A folder
            // that does not exist is refused with a folder-not-found error.
            app.data("openIn", new { url = "openin:///" + program + "@@" + app.config.workDir });
            Assert.EndsWith("@ " + app.config.workDir, waitForLog(program + ".log").Trim());
            Assert.Contains("目录不存在", (string)app.post("openIn", new { url = "openin:///" + program + "@@/no/dir" })["errMsg"]);
        }

        [Fact]
        public void startProtocolWritesAStartCommand()
        {
            string[] before = Directory.GetFiles(app.config.workDir, "*.bat");
            // Code 1 is expected, since the launch itself fails here. As with openBy, the .bat is
            // already written by then.
            Assert.Equal("1", (string)app.post("startProtocol", new { url = "start://记事本 a.txt" })["code"]);
            string bat = Directory.GetFiles(app.config.workDir, "*.bat").Except(before).Single();
            // The link body is wrapped as start "win_<digits>" <body> and saved as GBK.
            Assert.Matches("^start \"win_[0-9]+\" 记事本 a.txt$", File.ReadAllText(bat, Encoding.GetEncoding("GBK")));
            Assert.Contains("多行命令", (string)app.post("startProtocol", new { url = "start://a \\ b" })["errMsg"]);
        }

        [Fact]
        public void searchFindsMapsAndTags()
        {
            string maps = app.config.mapsDir;
            // A map is a .textbundle folder holding text.md for content and info.json for tags.
            // Its title is the path under mapsDir without the extension.
            app.file("maps/工作/周报.textbundle/text.md", "本周完成 release 准备");
            app.file("maps/工作/周报.textbundle/info.json", "{\"tags\":[\"work\",\"周报\"]}");
            app.file("maps/notes.textbundle/text.md", "release notes draft");
            app.file("maps/notes.textbundle/info.json", "{\"tags\":[\"draft\"]}");

            // Words and tag: terms combine. release matches both maps, and tag:work keeps only the
            // one tagged work, whose tag is also reported as a precise tag.
            JToken found = app.data("search", new { exp = "release tag:work" });
            JToken item = found["items"].Single();
            Assert.Equal("工作/周报", (string)item["fullTitle"]);
            // contParts splits the matched text around the hit. Part 0 is the text before
            // "release", and part 1 is the word itself.
            Assert.Equal("release", (string)item["contParts"][1]["txt"]);
            Assert.Equal("work", (string)found["extra"]["preciseTags"][0]["tag"]);

            // !tag:work excludes maps with that tag, which leaves notes.
            Assert.Equal("notes", (string)app.data("search", new { exp = "release !tag:work" })["items"].Single()["fullTitle"]);
            // onlyTags answers the tags of every map in sorted order. The gmap folder from the
            // icon test has no info.json and adds none.
            Assert.Equal(new[] { "draft", "work", "周报" }, app.data("search", new { onlyTags = true }).ToObject<string[]>());
        }

        [Fact]
        public void notifyShowsStackedToastsThatSlideOut()
        {
            // Open toasts are read on the UI thread, since Application.OpenForms belongs to it.
            Func<ToastForm[]> toasts = () => app.onUi(() => Application.OpenForms.OfType<ToastForm>().ToArray());
            string pic = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "img", "txt.png");
            app.data("notify", new { pic = pic, title = "一", body = "first" });
            Thread.Sleep(300);
            app.data("notify", new { pic = "file:///" + pic, title = "二", body = "second" });
            Thread.Sleep(700);
            ToastForm[] shown = toasts();
            Assert.Equal(2, shown.Length);
            Assert.True(app.onUi(() => shown.All(t => t.Visible && t.Controls.OfType<PictureBox>().Single().Image != null)));
            // The second toast stacks above the first, 80 + 5 = 85 px higher.
            Assert.Equal(ToastForm.TOAST_HEIGHT + 5, app.onUi(() => shown[0].Top - shown[1].Top));
            // About 8.5 s after the first notify (300 + 700 + 7500 ms), both toasts have slid out
            // and closed.
            Thread.Sleep(7500);
            Assert.Empty(toasts());
        }

        [Fact]
        public void encEncryptsAndDecrypts()
        {
            // Surrounding spaces do not survive encrypting and decrypting: " 密码 abc " comes back
            // as "密码 abc".
            string secret = (string)app.data("enc", new { txt = " 密码 abc ", enc = true });
            Assert.Equal("密码 abc", (string)app.data("enc", new { txt = secret, enc = false }));
            // With txts, each item is handled on its own. One that cannot be decrypted yields
            // "文本解密失败" in its place, and the call still succeeds.
            Assert.Equal(new[] { "密码 abc", "文本解密失败" }, app.data("enc", new { txts = new[] { secret, "not base64!" }, enc = false }).ToObject<string[]>());
            // Giving neither txt nor txts is an error asking for at least one.
            Assert.Contains("请至少指定", (string)app.post("enc", new { enc = true })["errMsg"]);
        }

        private void clip(Action put)
        {
            // Clipboard calls must run on the STA UI thread. onUi needs a result, so the lambda
            // returns null.
            app.onUi<object>(() => { put(); return null; });
        }

        [Fact]
        public void saveFileFromClipboardSavesLocally()
        {
            string saveDir = Path.Combine(app.dir, "saved");
            Directory.CreateDirectory(saveDir);
            string pic = AppFixture.image(app.file("clip/shot.png"), 30, 20);
            // A file drop of a picture counts as a clipboard image. The answer's filename is
            // relative to saveDir.
            clip(() => Clipboard.SetFileDropList(new StringCollection() { pic }));
            string saved = Path.Combine(saveDir, (string)app.data("saveFileFromClipboard", new { img = true, saveDir = saveDir })["filename"]);
            using (Image img = Image.FromFile(saved))
            {
                Assert.Equal(new Size(30, 20), img.Size);
            }

            string doc = app.file("clip/报告.txt", "content");
            // For an attachment, text holding a file path is taken as that file. title keeps the
            // original name, and filename is where its copy went.
            clip(() => Clipboard.SetText(doc));
            JToken file = app.data("saveFileFromClipboard", new { img = false, saveDir = saveDir });
            Assert.Equal("报告.txt", (string)file["title"]);
            Assert.Equal("content", File.ReadAllText(Path.Combine(saveDir, (string)file["filename"])));

            clip(() => Clipboard.SetText("plain words"));
            // Plain text that is neither a picture nor a path yields no image, and the call fails.
            Assert.Contains("未能从剪切板获取图片", (string)app.post("saveFileFromClipboard", new { img = true, saveDir = saveDir })["errMsg"]);
        }

        [Fact]
        public void saveFileFromClipboardUploadsToThePicHost()
        {
            string pic = AppFixture.image(app.file("host/up.png"), 12, 9);
            // Text holding a data URL also counts as a picture. The answer's url is where the host
            // serves the upload, at the same 12×9 size.
            clip(() => Clipboard.SetText("data:image/png;base64," + Convert.ToBase64String(File.ReadAllBytes(pic))));
            string imgUrl = (string)app.data("saveFileFromClipboard", new { img = true, saveToPicHost = true })["url"];
            using (WebClient client = new WebClient())
            using (Image img = Image.FromStream(new MemoryStream(client.DownloadData(imgUrl))))
            {
                Assert.Equal(new Size(12, 9), img.Size);
            }

            string doc = app.file("host/说明.txt", "attachment");
            clip(() => Clipboard.SetFileDropList(new StringCollection() { doc }));
            // An attachment upload answers its title and url, and the host serves the same bytes
            // back.
            JToken att = app.data("saveFileFromClipboard", new { img = false, saveToPicHost = true });
            Assert.Equal("说明.txt", (string)att["title"]);
            using (WebClient client = new WebClient() { Encoding = Encoding.UTF8 })
            {
                Assert.Equal("attachment", client.DownloadString((string)att["url"]));
            }

            string token = app.config.uploadToken;
            // The program reads the token from config for each upload, so changing it makes the
            // host refuse. The host's errMsg reaches the caller unchanged.
            app.config.uploadToken = "wrong";
            try
            {
                JObject refused = app.post("saveFileFromClipboard", new { img = false, saveToPicHost = true });
                Assert.Equal("1", (string)refused["code"]);
                Assert.Equal("令牌无效，拒绝上传", (string)refused["errMsg"]);
            }
            finally
            {
                // Restored in finally because every test shares the fixture and its config.
                app.config.uploadToken = token;
            }
        }

        [Fact]
        public void saveResultExportsThePicture()
        {
            // A 400×1500 picture, tall enough that the PDF and Word exports split it.
            string img = "data:image/png;base64," + Convert.ToBase64String(File.ReadAllBytes(AppFixture.image(app.file("result/src.png"), 400, 1500)));
            string png = app.file("result/out.png");
            // A .png path writes the picture at its full size.
            Assert.Equal("已导出图片", (string)app.data("saveResult", new { img = img, resultFullPath = png })["title"]);
            using (Image saved = Image.FromFile(png))
            {
                Assert.Equal(new Size(400, 1500), saved.Size);
            }

            string pdf = app.file("result/out.pdf");
            Assert.Equal("已导出PDF", (string)app.data("saveResult", new { img = img, resultFullPath = pdf })["title"]);
            // For PDF, the 1500 px height spans two pages.
            Assert.Equal(2, new iTextSharp.text.pdf.PdfReader(pdf).NumberOfPages);

            string docx = app.file("result/out.docx");
            Assert.Equal("已导出word文档", (string)app.data("saveResult", new { img = img, resultFullPath = docx })["title"]);
            // The .docx file holds the HTML written by the Word interop classes built here, so
            // counting "<img " finds three picture pieces.
            Assert.Equal(3, File.ReadAllText(docx).Split(new[] { "<img " }, StringSplitOptions.None).Length - 1);

            // Cleared first, so the check below shows the export put the picture there.
            clip(() => Clipboard.Clear());
            Assert.Equal("截图已保存在剪切板", (string)app.data("saveResult", new { img = img, resultFullPath = "mem" })["body"]);
            Assert.True(app.onUi(() => Clipboard.ContainsImage()));
        }

        [Fact]
        public void unknownActionAnswersAnError()
        {
            using (WebClient client = new WebClient() { Encoding = Encoding.UTF8 })
            {
                // An unknown action still answers with status 200 and the CORS header;
                // UploadString would throw on an error status.
                client.UploadString("http://127.0.0.1:" + app.config.port + "/nothing", "{}");
                Assert.Equal("*", client.ResponseHeaders["Access-Control-Allow-Origin"]);
            }
            JObject answer = app.post("nothing", new { });
            Assert.Equal("1", (string)answer["code"]);
            // The message names the action taken from the URL path.
            Assert.Equal("未知的操作：nothing", (string)answer["errMsg"]);
        }
    }
}
