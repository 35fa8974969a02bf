/*
 * Fetches a URL synchronously, either as text (getHtml returns it) or as bytes (download writes
 * them to a local file). Each call builds its own HttpClient with a per-call timeout and
 * browser-like no-cache headers, then passes it to CommonUtil.dispose in a finally block. Both
 * methods throw when the response body is empty.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using System.Net.Http;

namespace file_runner.common
{
    /// <summary>
    /// HttpHelper.cs 辅助类
    /// </summary>
    public class HttpHelper
    {
        /// <summary>
        /// 获取指定url的html内容
        /// </summary>
        /// <param name="url">url</param>
        /// <returns>html</returns>
        public static string getHtml(string url, int timeoutSecs= 3)
        {
            HttpClient httpClient = null;
            try
            {
                httpClient = createHttpClient(timeoutSecs);
                
                Task<String> htmlTask = httpClient.GetStringAsync(url);
                // Blocks until the request finishes; a failure or timeout surfaces here as an
                // AggregateException wrapping the underlying error.
                htmlTask.Wait();
                string html = htmlTask.Result;
                // A whitespace-only body such as " \n" also counts as empty and throws.
                if (html == null || "" == html.Trim())
                {
                    throw new Exception("html内容为空：" + url);
                }

                return html;

            } finally
            {
                // Runs on success and on every exception; httpClient is still null if
                // createHttpClient itself threw.
                CommonUtil.dispose(httpClient);
            }
        }

        public static void download(string url, string localFullPath, int timeoutSecs = 2)
        {
            HttpClient httpClient = null;
            try
            {
                httpClient = createHttpClient(timeoutSecs);

                Task<byte[]> htmlTask = httpClient.GetByteArrayAsync(url);
                htmlTask.Wait();
                byte[] bytes = htmlTask.Result;
                if (bytes == null || bytes.Length == 0)
                {
                    throw new Exception("下载内容为空：" + url);
                }

                // Overwrites any existing file at that path, and only ever runs for a non-empty
                // body.
                System.IO.File.WriteAllBytes(localFullPath, bytes);
            }
            finally
            {
                CommonUtil.dispose(httpClient);
            }
        }

        /// <summary>
        /// 创建httpClient
        /// </summary>
        private static HttpClient createHttpClient(int timeoutSecs)
        {
            HttpClient httpClient = new HttpClient();
            setDefaultHeaders(httpClient);
            // Must be set before the first request, because HttpClient rejects Timeout changes
            // once a request has been sent.
            httpClient.Timeout = TimeSpan.FromSeconds(timeoutSecs);
            return httpClient;
        }

        /// <summary>
        /// 设置默认请求头
        /// </summary>
        private static void setDefaultHeaders(HttpClient httpClient)
        {
            HttpRequestHeaders headers = httpClient.DefaultRequestHeaders;
            headers.Add("cache-control", "no-cache");
            headers.Add("pragma", "no-cache");
            // NOTE! 关键是用户代理信息，否则有些网站会禁止请求资源文件
            headers.Add("user-agent", "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/78.0.3904.108 Safari/537.36");
        }


    }
}
