/*
 * Finds a website's icon and saves it under a working directory, returning the saved path. The
 * public loadWebIcon splits off the scheme. The private overload first tries root +
 * "/favicon.ico", and if that throws, it fetches the page once and runs the handlers in the order
 * they were registered. Each handler signals failure by throwing, and the first one that returns
 * normally wins. The redirect-following handlers fetch the target page and then reuse the link-tag
 * handler on it. getIconFromUrl is the shared download, check and convert step.
 */
using file_runner.vo;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;

namespace file_runner.common
{
    public class FavIconLoader
    {
        /// <summary>
        /// Filled once in the constructor. Its order is the order loadWebIcon tries the handlers:
        /// link tag, redirect status, meta refresh, script location.href.
        /// </summary>
        private List<handler> allHandlers = null;

        public FavIconLoader()
        {
            allHandlers = new List<handler>(8);
            allHandlers.Add(new handler(attemGetFaviconByHtmlLinkTag));
            allHandlers.Add(new handler(attemGetFaviconByRedirectUri));
            allHandlers.Add(new handler(attemGetFaviconByMetaTagRefresh));
            allHandlers.Add(new handler(attemGetFaviconByScriptLocationHref));
        }

        //从网络加载icon到指定目录（返回icon全路径）
        public string loadWebIcon(string url, string workDir)
        {
            if (url.StartsWith("//"))
            {
                return loadWebIcon("http://", url.Substring(2).Trim(), workDir);
            }
            else if (url.StartsWith("http://"))
            {
                return loadWebIcon("http://", url.Substring("http://".Length).Trim(), workDir);
            }
            else if (url.StartsWith("https://"))
            {
                return loadWebIcon("https://", url.Substring("https://".Length).Trim(), workDir);
            }
            throw new Exception("url格式有误");
        }

        //从网络加载icon到指定目录（返回icon全路径）
        private string loadWebIcon(string protocol, string url,  string workDir)
        {
            string rootUrl = HttpUrlHelper.getRootUrl(url);
            // The name comes from the current tick count. Every attempt writes to this same path,
            // so whichever succeeds leaves its icon here.
            string saveFullPath = Path.Combine(workDir, System.DateTime.Now.Ticks.ToString() + ".png");

            //直接拼接/favicon.ico
            try
            {
                // Any failure of the direct favicon.ico attempt is swallowed so that the
                // page-based handlers still get a chance.
                attemGetFaviconByDirectJoinUrl(protocol, rootUrl, saveFullPath, workDir);
                return saveFullPath;
            }
            catch (Exception) { }

            //访问该url获取其html内容然后尝试解析其中的图标
            string factUrl = null;
            // An HTTP error or timeout from getHtml is not caught here and ends loadWebIcon with
            // that exception.
            ResponseHtml responseHtml = HttpRequestHelper.getHtml(protocol + url, out factUrl);
            if (responseHtml == null)
            {
                throw new Exception("获取html内容失败：" + protocol + url);
            }

            //依次尝试处理
            foreach (handler hd in allHandlers)
            {
                try
                {
                    // Exceptions from each handler are swallowed, so only the final exception
                    // below reports that all of them failed.
                    hd.Invoke(protocol, url, responseHtml, saveFullPath, workDir);
                    return saveFullPath;
                }
                catch (Exception) { }
            }

            throw new Exception("尝试各种方式都没有能获得指定url对应的图标：" + protocol + url);
        }

        //尝试直接在域名后拼接/favicon.ico后访问
        private void attemGetFaviconByDirectJoinUrl(string protocol, string rootUrl, string saveFullPath, string workDir)
        {
            string favicon = protocol + rootUrl + "/favicon.ico";
            getIconFromUrl(favicon, saveFullPath, workDir);
        }

        //尝试通过html头部的<link>指定
        private void attemGetFaviconByHtmlLinkTag(string protocol, string url, ResponseHtml responseHtml, string saveFullPath, string workDir)
        {
            string html = responseHtml.html;

            //从html中读取favicon
            string favicon = HttpContentHelper.getFavIconUrl(html);

            //如果该ico为base64编码的图片
            if (Base64ImgUtil.isBase64Img(favicon))
            {
                // A data-URI icon is decoded to a temporary file and checked before being moved
                // into place. File.Move throws if saveFullPath already exists.
                string tmpPath = saveFullPath + "_tmp.png";
                Base64ImgUtil.saveBase64Img(favicon, tmpPath);

                //验证保存的是否是图片
                ImgUtil.validateImgFromFile(tmpPath);
                File.Move(tmpPath, saveFullPath);
                return;
            }

            //补齐路径
            string favUrl = HttpUrlHelper.combineUrl(protocol, url, favicon);

            //下载处理
            getIconFromUrl(favUrl, saveFullPath, workDir);
        }

        //尝试通过页面是否重定向重定向到的地址中访问favicon
        private void attemGetFaviconByRedirectUri(string protocol, string url, ResponseHtml responseHtml, string saveFullPath, string workDir)
        {
            // This handler throws unless the first response was a 301 or 302.
            if (HttpStatusCode.MovedPermanently != responseHtml.status && HttpStatusCode.Found != responseHtml.status)
            {
                throw new Exception("不是重定向请求");
            }

            //补齐路径
            string redirectUrl = HttpUrlHelper.combineUrl(protocol, url, responseHtml.headers.Location.ToString());

            string factUrl = null;
            ResponseHtml newResponse = HttpRequestHelper.getHtml(redirectUrl, out factUrl);
            if (newResponse == null)
            {
                throw new Exception("获取html内容失败：" + protocol + url);
            }

            int hostIndex0 = redirectUrl.IndexOf("://");
            string newProtocol = hostIndex0 > 0 ? redirectUrl.Substring(0, hostIndex0 + "://".Length) : "";
            string newUrl = hostIndex0 > 0 ? redirectUrl.Substring(hostIndex0 + "://".Length) : redirectUrl;

            attemGetFaviconByHtmlLinkTag(newProtocol, newUrl, newResponse, saveFullPath, workDir);
        }

        //通过script的location.href属性指定的跳转
        private void attemGetFaviconByScriptLocationHref(string protocol, string url, ResponseHtml responseHtml, string saveFullPath, string workDir)
        {
            //补齐路径
            string jumpUrl = HttpUrlHelper.combineUrl(protocol, url, HttpContentHelper.getScriptLocationHref(responseHtml.html));

            string factUrl = null;
            ResponseHtml newResponse = HttpRequestHelper.getHtml(jumpUrl, out factUrl);
            if (newResponse == null)
            {
                throw new Exception("获取html内容失败：" + jumpUrl);
            }

            int hostIndex0 = jumpUrl.IndexOf("://");
            string newProtocol = hostIndex0 > 0 ? jumpUrl.Substring(0, hostIndex0 + "://".Length) : "";
            string newUrl = hostIndex0 > 0 ? jumpUrl.Substring(hostIndex0 + "://".Length) : jumpUrl;

            attemGetFaviconByHtmlLinkTag(newProtocol, newUrl, newResponse, saveFullPath, workDir);
        }

        //通过meta标签的Refresh属性指定的跳转
        private void attemGetFaviconByMetaTagRefresh(string protocol, string url, ResponseHtml responseHtml, string saveFullPath, string workDir)
        {
            //补齐路径
            string jumpUrl = HttpUrlHelper.combineUrl(protocol, url, HttpContentHelper.getMetaRefreshUrl(responseHtml.html));

            string factUrl = null;
            ResponseHtml newResponse = HttpRequestHelper.getHtml(jumpUrl, out factUrl);
            if (newResponse == null)
            {
                throw new Exception("获取html内容失败：" + jumpUrl);
            }

            int hostIndex0 = jumpUrl.IndexOf("://");
            string newProtocol = hostIndex0 > 0 ? jumpUrl.Substring(0, hostIndex0 + "://".Length) : "";
            string newUrl = hostIndex0 > 0 ? jumpUrl.Substring(hostIndex0 + "://".Length) : jumpUrl;

            attemGetFaviconByHtmlLinkTag(newProtocol, newUrl, newResponse, saveFullPath, workDir);
        }

        //根据icon绝对url判断是ico还是png类型，并返回保存的全路径
        private string getIconFromUrl(string url, string fullpath, string workDir)
        {
            // The check is case-sensitive, so ".ICO" is treated as a png image.
            bool ico = url.EndsWith(".ico");
            string tmpPath = Path.Combine(workDir, System.Guid.NewGuid().ToString().ToLower().Replace("-", "") + (ico ? ".ico" : ".png"));

            //下载到本地临时文件再转存
            //icon直接保存为png可能会失真：System.ArgumentException: Parameter is not valid
            //转为bitmap试试
            HttpRequestHelper.download(url, tmpPath);

            Icon icon = null;
            Bitmap bitmap = null;
            Image img = null;
            try
            {
                if (ico)
                {
                    //可能是icon也可能是jpg这种不规范命名的实际图片
                    try
                    {
                        // A file named .ico that is not a real icon makes the Icon constructor or
                        // the check throw. The catch then loads it as an ordinary image instead.
                        icon = new Icon(tmpPath);
                        ImgUtil.validateIcon(icon, url);
                        bitmap = icon.ToBitmap();
                        bitmap.Save(fullpath);
                    }
                    catch (Exception)
                    {
                        img = Image.FromFile(tmpPath);
                        ImgUtil.validateBitmap(img, tmpPath);
                        img.Save(fullpath);
                    }
                }
                else
                {
                    img = Image.FromFile(tmpPath);
                    ImgUtil.validateBitmap(img, tmpPath);
                    img.Save(fullpath);
                }

                return fullpath;
            }
            finally
            {
                // Unused slots stay null, which dispose skips. Disposing the Image also releases
                // its lock on the temporary file.
                CommonUtil.dispose(new IDisposable[] {icon, bitmap, img});
            }
        }

        /// <summary>
        /// The common signature that lets every page-based strategy sit in allHandlers.
        /// </summary>
        private delegate void handler(string protocol, string url, ResponseHtml responseHtml, string saveFullPath, string workDir);
    }
}
