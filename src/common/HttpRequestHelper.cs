/*
 * Wraps the HTTP calls the program makes: a multipart upload that returns text, page fetches that
 * follow redirects, and file downloads. Each fetch or download builds its own HttpClient through
 * createHttpClient, which applies the timeout and browser-like headers, and disposes it in a
 * finally block. The async calls are blocked on with Wait, so the methods are synchronous, and
 * failures reach callers as exceptions.
 */
using file_runner.vo;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace file_runner.common
{
    public class HttpRequestHelper
    {
        /// <summary>
        /// Sends the file as a multipart POST and decodes the reply as UTF-8. HTTP errors throw a
        /// WebException.
        /// </summary>
        public static string uploadForJson(string url,string fullPath,string token = null)
        {
            using (WebClient webClient = new WebClient())
            {
                if (!string.IsNullOrWhiteSpace(token))
                {
                    // A blank token sends no Authorization header at all.
                    webClient.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + token.Trim());
                }
                byte[] bs = webClient.UploadFile(url, fullPath);
                string json = System.Text.Encoding.UTF8.GetString(bs);
                return json;
            }
        }

        //发送http请求，若存在跳转，则获取跳转后的响应，返回其中的html，失败返回null
        public static string getHtmlContentSkipRedirect(string url, out string factUrl, int timeoutSecs = 3)
        {
            ResponseHtml resHtml = getHtml(url, out factUrl, timeoutSecs);
            if (null == resHtml)
            {
                // The out value is set to null on this path.
                factUrl = null;
                return null;
            }
            return resHtml.html;
        }

        //发送http请求，若存在跳转，则获取跳转后的响应，返回其中的html，失败返回null
        public static ResponseHtml getHtml(string url, out string factUrl, int timeoutSecs = 3)
        {
            HttpClient httpClient = null;
            try
            {
                httpClient = createHttpClient(timeoutSecs);
                Task<HttpResponseMessage> getTask = httpClient.GetAsync(url);
                // Blocking on the task means that a timeout or network error surfaces as an
                // AggregateException wrapping the real cause.
                getTask.Wait();
                HttpResponseMessage res = getTask.Result;

                //响应状态码不是200则抛异常
                res.EnsureSuccessStatusCode();

                //存在跳转则读取跳转后的响应html
                Task<string> readHtmlTask = res.Content.ReadAsStringAsync();
                readHtmlTask.Wait();
                string html = readHtmlTask.Result;
                // The request URI here is the one left after any automatic redirects, so it may
                // differ from url.
                factUrl = res.RequestMessage.RequestUri.ToString();
                return new ResponseHtml
                {
                    status = res.StatusCode,
                    headers = res.Headers,
                    html = null == html ? "" : html.Trim()
                };
            }
            finally
            {
                CommonUtil.dispose(httpClient);
            }
        }

        //下载为本地文件
        public static void download(string url, string localFullPath, int timeoutSecs = 2)
        {
            // The default timeout is 2 seconds, one second shorter than getHtml's default.
            HttpClient httpClient = null;
            try
            {
                httpClient = createHttpClient(timeoutSecs);
                Task<byte[]> getTask = httpClient.GetByteArrayAsync(url);
                getTask.Wait();
                byte[] bs = getTask.Result;
                // An empty body is an error, and no file is written in that case.
                if (bs == null || bs.Length == 0)
                {
                    throw new Exception("下载内容为空：" + url);
                }
                // Creates the file or overwrites an existing one at that path.
                System.IO.File.WriteAllBytes(localFullPath, bs);
            }
            finally
            {
                CommonUtil.dispose(httpClient);
            }
        }

        //创建HttpClient对象
        private static HttpClient createHttpClient(int timeoutSecs)
        {
            WebRequestHandler wrh = new WebRequestHandler();
            HttpClient httpClient = new HttpClient(wrh);
            setDefaultHeaders(httpClient);
            // The timeout covers the whole request, including reading the response body.
            httpClient.Timeout = TimeSpan.FromSeconds(timeoutSecs);
            return httpClient;
        }

        //设置全局的http请求头
        private static void setDefaultHeaders(HttpClient httpClient)
        {
            HttpRequestHeaders headers = httpClient.DefaultRequestHeaders;
            // No-cache headers ask intermediaries to skip cached copies. The User-Agent string
            // presents the client as a desktop browser.
            headers.Add("Cache-Control", "no-cache");
            headers.Add("Pragma", "no-cache");
            headers.Add("User-Agent", "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/78.0.3904.108 Safari/537.36");
            headers.Add("Upgrade-Insecure-Requests", "1");
        }
    }
}
