/*
 * Serves the loopback address with HttpListener. One background thread accepts requests and queues
 * each to the thread pool. There, answer reads the UTF-8 body, calls biz.call with the URL path
 * stripped of slashes as the action name, and writes the JSON envelope. Any exception from
 * reading, from Biz or from a handler becomes code "1" with the innermost exception's message.
 */
using file_runner.common;
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace file_runner.service
{
    //本机http服务：POST /{action}，请求体为请求的json，应答{"code":"0","data":…}或{"code":"1","errMsg":…}
    public class HttpService
    {
        private HttpListener listener = new HttpListener();
        private Biz biz;

        public HttpService(Biz biz, string address)
        {
            this.biz = biz;
            listener.Prefixes.Add(address);
        }

        public void start()
        {
            // A second call returns here, so no second accept thread is started.
            if (listener.IsListening)
            {
                return;
            }
            listener.Start();
            new Thread(delegate () {
                while (listener.IsListening)
                {
                    // Blocks until a request arrives; the answer is then written on a pool thread
                    // so that slow actions do not hold up accepting.
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(delegate { answer(context); });
                }
            }) { IsBackground = true }.Start();
        }

        private void answer(HttpListenerContext context)
        {
            Hashtable result = new Hashtable();
            try
            {
                string json = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                // For example, POST /loadIcon/ gives the action "loadIcon". The HTTP method is not
                // checked, so any verb with a body is handled the same way.
                result.Add("data", biz.call(context.Request.Url.AbsolutePath.Trim('/'), json));
                result.Add("code", "0");
            }
            catch (Exception ex)
            {
                // Uses the indexer rather than Add, so setting a key already present before the
                // failure cannot throw. "data" is absent whenever biz.call threw.
                result["code"] = "1";
                result["errMsg"] = ex.GetBaseException().Message;
            }
            byte[] bs = SerializeUtil.obj2ByteArray(result);
            context.Response.ContentType = "application/json; charset=utf-8";
            // Lets pages from any origin read the answer. It is sent on errors too, which the
            // unknown-action test checks.
            context.Response.AddHeader("Access-Control-Allow-Origin", "*");
            context.Response.OutputStream.Write(bs, 0, bs.Length);
            context.Response.Close();
        }
    }
}
