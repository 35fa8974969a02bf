/*
 * Checks the shared helpers: path resolution, URL wrapping and joining, reading icon and redirect
 * targets from HTML, splitting at the first "@@", SM4 round trips, and cutting a tall image into
 * PDF pages or Word slices. Each test instance gets its own temporary folder, which the
 * constructor creates and Dispose deletes with its contents. The image tests build a picture in
 * that folder through AppFixture and then inspect the output file.
 */
using file_runner.common;
using file_runner.service;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace file_runner.Tests
{
    public class UtilTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh folder with a
        /// unique name.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "file_runner_util_" + Guid.NewGuid().ToString("N"));

        public UtilTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// PathUtil reports paths with backslashes, so expected values are converted before they
        /// are compared.
        /// </summary>
        private static string windowsStyle(string path)
        {
            return path.Replace("/", "\\");
        }

        [Fact]
        public void pathUtilFindsPathsExtensionsAndVariables()
        {
            string tool = Path.Combine(dir, "tool.bat");
            File.WriteAllText(tool, "");
            ParsePathResult file = PathUtil.tryParseValidPath("file:///" + tool);
            Assert.True(file.succ && file.isFile);
            Assert.Equal(windowsStyle(tool), file.validPath);
            Assert.Equal(dir, file.workDir);

            ParsePathResult folder = PathUtil.tryParseValidPath(dir);
            Assert.True(folder.succ && folder.isDir);
            Assert.Equal("", folder.workDir);

            // No extension is given, and the path resolves to the tool.bat that exists in the
            // folder.
            ParsePathResult byExt = PathUtil.tryParseValidPath(Path.Combine(dir, "tool"));
            Assert.True(byExt.isFile);
            Assert.Equal(windowsStyle(tool), byExt.validPath);

            // The variable holds a ';'-separated list and the path names it in lower case; the
            // test expects it to resolve through the first entry to tool.bat.
            Environment.SetEnvironmentVariable("FILE_RUNNER_TEST_DIR", dir + ";/elsewhere");
            ParsePathResult byVar = PathUtil.tryParseValidPath("%file_runner_test_dir%/tool");
            Assert.True(byVar.isFile);
            Assert.Equal(windowsStyle(tool), windowsStyle(byVar.validPath));

            ParsePathResult missing = PathUtil.tryParseValidPath(Path.Combine(dir, "none.txt"));
            Assert.False(missing.succ);
            Assert.Equal("", missing.validPath);
        }

        [Fact]
        public void httpUrlHelperWrapsCutsAndCombines()
        {
            Assert.Equal("folder", HttpUrlHelper.wrapWithFileProtocol("folder", BaseLoadIconSubHandler.SPECIAL_PATHS));
            Assert.Equal("file:///C:/a/b.png", HttpUrlHelper.wrapWithFileProtocol("C:\\a\\b.png", BaseLoadIconSubHandler.SPECIAL_PATHS));
            Assert.Equal("file:///x", HttpUrlHelper.wrapWithFileProtocol("file:///x ", BaseLoadIconSubHandler.SPECIAL_PATHS));
            // The root runs up to the first '/' or '?', so slashes inside the query string don't
            // count.
            Assert.Equal("site.com:8080", HttpUrlHelper.getRootUrl("site.com:8080/a/b?next=/c"));
            Assert.Equal("site.com", HttpUrlHelper.getRootUrl("site.com?x=/y"));
            // An absolute URL is kept, a protocol-relative one takes the given protocol, a
            // root-relative one joins the host, and a relative one replaces the last segment "b".
            Assert.Equal("https://o.com/i.png", HttpUrlHelper.combineUrl("http://", "site.com/a/b", "https://o.com/i.png"));
            Assert.Equal("http://cdn.com/i.png", HttpUrlHelper.combineUrl("http://", "site.com/a/b", "//cdn.com/i.png"));
            Assert.Equal("http://site.com/i.png", HttpUrlHelper.combineUrl("http://", "site.com/a/b", "/i.png"));
            Assert.Equal("http://site.com/a/i.png", HttpUrlHelper.combineUrl("http://", "site.com/a/b", "i.png"));
            Assert.Equal("https://site.com/i.png", HttpUrlHelper.combineUrl("https://site.com", "i.png"));
        }

        [Fact]
        public void httpContentHelperReadsIconsAndJumps()
        {
            // The commented-out icon link must be skipped; the real one uses an upper-case tag,
            // attributes in another order and a single-quoted href, and the meta tag puts content
            // before a capitalised http-equiv.
            string html = "<!-- <link rel=\"icon\" href=\"/old.ico\"> --><LINK type=\"image/png\" rel=\"shortcut icon\" href='/s/fav.png' />"
                + "<meta content=\"3;url=/home\" http-equiv=\"Refresh\"><script>location.href = \"/next\";</script>";
            Assert.Equal("/s/fav.png", HttpContentHelper.getFavIconUrl(html));
            Assert.Equal("/home", HttpContentHelper.getMetaRefreshUrl(html));
            Assert.Equal("/next", HttpContentHelper.getScriptLocationHref(html));
            Assert.Equal("data:image/png;base64,AAA", HttpContentHelper.getFavIconUrl("<link rel=\"apple-touch-icon-precomposed\" href=\"data:image/png;base64,AAA\">"));
            // Each getter throws when nothing matches, including when the only match sits inside
            // an HTML comment.
            Assert.ThrowsAny<Exception>(() => HttpContentHelper.getFavIconUrl("<link rel=\"stylesheet\" href=\"a.css\">"));
            Assert.ThrowsAny<Exception>(() => HttpContentHelper.getMetaRefreshUrl("<!-- <meta http-equiv=\"refresh\" content=\"0;url=/x\"> -->"));
            Assert.ThrowsAny<Exception>(() => HttpContentHelper.getScriptLocationHref("<p>no script</p>"));
        }

        [Fact]
        public void splitByTwoAtCutsAtTheFirstPair()
        {
            // The split is at the first "@@" and both sides are trimmed, so a later "@@" stays in
            // the right part; the result is null when there is no pair or either side is empty.
            Assert.Equal(new[] { "C:/a b.txt", "notepad @@x" }, CommonUtil.splitByTwoAt(" C:/a b.txt @@ notepad @@x"));
            Assert.Null(CommonUtil.splitByTwoAt("no pair"));
            Assert.Null(CommonUtil.splitByTwoAt("@@only right"));
            Assert.Null(CommonUtil.splitByTwoAt("only left@@"));
        }

        [Fact]
        public void sm4RoundTrips()
        {
            string secret = EncUtil.sm4EncryptByDefaultKey("中文 text");
            Assert.Equal("中文 text", EncUtil.sm4DecryptByDefaultKey(secret));
            string other = EncUtil.sm4Encrypt("中文 text", "0123456789abcdef");
            // The same text under another key gives a different ciphertext, and each pair decrypts
            // back to the non-ASCII input.
            Assert.NotEqual(secret, other);
            Assert.Equal("中文 text", EncUtil.sm4Decrypt(other, "0123456789abcdef"));
        }

        private string tallImage(int width, int height)
        {
            // Every call writes to the same tall.png in the test folder.
            return AppFixture.image(Path.Combine(dir, "tall.png"), width, height);
        }

        [Fact]
        public void pdfUtilCutsATallImageIntoPages()
        {
            string pdf = Path.Combine(dir, "out.pdf");
            string work = Directory.CreateDirectory(Path.Combine(dir, "work")).FullName;
            PdfUtil.img2Pdf(tallImage(1190, 3500), pdf, work);
            // Strips of 1190 x 1684 (twice A4): two whole ones and the rest.
            iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(pdf);
            Assert.Equal(3, reader.NumberOfPages);
            // The 1190-pixel strip becomes a page 595 points wide, half its pixel width.
            Assert.Equal(595, (int)reader.GetPageSize(1).Width);
            // img2Pdf leaves nothing behind in its work folder.
            Assert.Empty(Directory.GetFiles(work));
        }

        [Fact]
        public void wordUtilPlacesSlicesInOrderAtPageWidth()
        {
            string doc = Path.Combine(dir, "out.docx");
            WordUtil.img2Doc(tallImage(700, 2000), doc, dir);
            // Captures the width, the height and the base64 PNG data of each embedded picture, in
            // document order.
            MatchCollection pictures = Regex.Matches(File.ReadAllText(doc), "width:([0-9.]+)pt;height:([0-9.]+)pt\" src=\"data:image/png;base64,([^\"]+)\"");
            // Slices 990 pixels high: 990, 990 and 20.
            Assert.Equal(new[] { "597.45", "597.45", "597.45" }, pictures.Cast<Match>().Select(m => m.Groups[1].Value));
            // The scale is 597.45/700: 990 pixels gives about 844.97 and 20 pixels about 17.07,
            // and the int cast truncates; InvariantCulture keeps '.' as the decimal point.
            Assert.Equal(new[] { 844, 844, 17 }, pictures.Cast<Match>().Select(m => (int)float.Parse(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture)));
            List<Color> tops = pictures.Cast<Match>().Select(m => {
                using (Bitmap slice = new Bitmap(new MemoryStream(Convert.FromBase64String(m.Groups[3].Value))))
                {
                    return slice.GetPixel(0, 0);
                }
            }).ToList();
            // The top-left pixel of each slice shows the slice order: the first is expected to be
            // red and the next two blue.
            Assert.Equal(new[] { Color.Red.ToArgb(), Color.Blue.ToArgb(), Color.Blue.ToArgb() }, tops.Select(c => c.ToArgb()));

            // An image 400 pixels high fits in one 990-pixel slice, so the document holds a single
            // picture.
            WordUtil.img2Doc(tallImage(700, 400), doc, dir);
            Assert.Single(Regex.Matches(File.ReadAllText(doc), "<img "));
        }
    }
}
