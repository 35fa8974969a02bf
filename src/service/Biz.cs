/*
 * Routes named actions to handlers. The constructor registers each action name with a handler
 * built from the shared config and with the type its JSON request is parsed into. The call method
 * looks up the action, parses the JSON into that type and returns the handler's result.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using file_runner.service.handler;
using file_runner.vo;
using System;

namespace file_runner.service
{
    public class Biz
    {
        /// <summary>
        /// action -> 处理器，由构造函数填充；未知的action由call报错。
        /// </summary>
        Dictionary<string, BaseHandler> handlersMap = null;
        //action -> 请求类型
        Dictionary<string, Type> reqTypesMap = new Dictionary<string, Type>();

        public Biz(Config config)
        {
            // This map is created here, before any add call, because add writes to both maps.
            handlersMap = new Dictionary<string, BaseHandler>();
            add("loadIcon", new LoadIconHandler(config), typeof(UrlReq));
            add("openBy", new OpenByHandler(config), typeof(OpenByReq));
            add("openIn", new OpenInHandler(config), typeof(UrlReq));
            add("startProtocol", new StartProtocolHandler(config), typeof(UrlReq));
            add("search", new SearchHandler(config), typeof(SearchReq));
            add("notify", new NotifyHandler(config), typeof(NotifyReq));
            add("enc", new EncHandler(config), typeof(EncReq));
            add("saveFileFromClipboard", new SaveFileFromClipboardHandler(config), typeof(SaveFileFromClipboardReq));
            add("saveResult", new SaveResultHandler(config), typeof(SaveResultReq));
        }

        private void add(string action, BaseHandler handler, Type reqType)
        {
            // Dictionary.Add throws on a repeated action name, so registering an action twice
            // makes the constructor fail.
            handlersMap.Add(action, handler);
            reqTypesMap.Add(action, reqType);
        }

        //按action把json转为请求并交给对应处理器，返回其结果
        public object call(string action, string json)
        {
            BaseHandler handler = null;
            // A null action makes TryGetValue throw ArgumentNullException rather than reaching the
            // unknown-action error.
            if (!handlersMap.TryGetValue(action, out handler))
            {
                throw new Exception("未知的操作：" + action);
            }
            // The type lookup cannot miss here because add always fills both maps with the same
            // key. The cast fails at run time if a registered type is not a BaseReq.
            return handler.handle((BaseReq)JsonConvert.DeserializeObject(json, reqTypesMap[action]));
        }
    }
}
