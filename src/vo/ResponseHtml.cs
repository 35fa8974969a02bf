/*
 * Bundles an HTTP response's status code, its System.Net.Http headers and its body text.
 */
using System.Net;
using System.Net.Http.Headers;

namespace file_runner.vo
{
    //http响应的状态、响应头和html内容
    public class ResponseHtml
    {
        public HttpStatusCode status { get; set; }
        public HttpResponseHeaders headers { get; set; }
        public string html { get; set; }
    }
}
