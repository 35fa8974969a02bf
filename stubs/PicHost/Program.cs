// A small working replacement for the picture host that saveFileFromClipboard uploads to, an outside
// server these machines can't have. Usage: PicHost.exe <port> <folder> <token>
// A POST of a multipart file with "Authorization: Bearer <token>" saves the file under <folder> and
// answers {"code":"0","data":"<the URL where it serves that file>"}; a missing or wrong token answers
// code "1" with errMsg. A GET of that URL serves the file back.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace PicHost
{
    public class Program
    {
        public static void Main(string[] args)
        {
            start(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("picture host listening on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener start(int port, string folder, string token)
        {
            string prefix = "http://127.0.0.1:" + port + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(delegate () {
                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(delegate { answer(context, prefix, folder, token); });
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void answer(HttpListenerContext context, string prefix, string folder, string token)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            byte[] output;
            if (request.HttpMethod == "GET")
            {
                string path = Path.Combine(folder, Uri.UnescapeDataString(request.Url.AbsolutePath.Substring("/files/".Length)));
                if (!File.Exists(path))
                {
                    response.StatusCode = 404;
                    response.Close();
                    return;
                }
                output = File.ReadAllBytes(path);
            }
            else
            {
                string json;
                if (request.Headers["Authorization"] != "Bearer " + token)
                {
                    json = "{\"code\":\"1\",\"errCode\":\"401\",\"errMsg\":\"令牌无效，拒绝上传\"}";
                }
                else
                {
                    string url = save(request, prefix, folder);
                    json = url == null ? "{\"code\":\"1\",\"errCode\":\"400\",\"errMsg\":\"请求中没有文件\"}" : "{\"code\":\"0\",\"data\":\"" + url + "\"}";
                }
                output = Encoding.UTF8.GetBytes(json);
                response.ContentType = "application/json; charset=utf-8";
            }
            response.OutputStream.Write(output, 0, output.Length);
            response.Close();
        }

        // Saves the first file part of a multipart body in a new folder of its own, under the name it
        // was sent with, and returns its URL; null when the body holds no file part.
        private static string save(HttpListenerRequest request, string prefix, string folder)
        {
            MemoryStream body = new MemoryStream();
            request.InputStream.CopyTo(body);
            byte[] bytes = body.ToArray();
            Match boundary = Regex.Match(request.ContentType ?? "", "boundary=\"?([^\";]+)");
            // Latin-1 maps each byte to one char, so offsets in the text are offsets in the bytes.
            string text = Encoding.GetEncoding(28591).GetString(bytes);
            int headerEnd = text.IndexOf("\r\n\r\n");
            if (!boundary.Success || headerEnd < 0)
            {
                return null;
            }
            int end = text.IndexOf("\r\n--" + boundary.Groups[1].Value, headerEnd);
            Match fileName = Regex.Match(Encoding.UTF8.GetString(bytes, 0, headerEnd), "filename=\"([^\"]+)\"");
            if (end < 0 || !fileName.Success)
            {
                return null;
            }
            string id = Guid.NewGuid().ToString("N");
            string name = Path.GetFileName(fileName.Groups[1].Value);
            Directory.CreateDirectory(Path.Combine(folder, id));
            using (FileStream file = File.Create(Path.Combine(folder, id, name)))
            {
                file.Write(bytes, headerEnd + 4, end - headerEnd - 4);
            }
            return prefix + "files/" + id + "/" + Uri.EscapeDataString(name);
        }
    }
}
