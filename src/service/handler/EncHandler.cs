/*
 * Encrypts or decrypts text with EncUtil's default-key routines, for either a single string or a
 * list of strings. The req.enc flag picks the direction, and a non-null txt takes precedence over
 * txts. A single string returns one result and lets errors propagate. A list returns one entry per
 * input in the same order, with a fixed message standing in for any item that fails.
 */
using file_runner.common;
using file_runner.vo;
using System;
using System.Collections.Generic;

namespace file_runner.service.handler
{
    public class EncHandler : BaseHandler
    {
        /// <summary>
        /// Placeholders put into the result list in place of items that fail to encrypt or decrypt.
        /// </summary>
        private static readonly String DEFAULT_ENC_ERR_MSG = "文本加密失败";
        private static readonly String DEFAULT_DEC_ERR_MSG = "文本解密失败";
        public EncHandler(Config config) : base(config)
        {
        }

        public override Object handle(BaseReq generalReq)
        {
            EncReq req = (EncReq)generalReq;
            // Input and output are both trimmed, so surrounding whitespace never affects the
            // result.
            if(null!= req.txt)
            {
                if (req.enc)
                {
                    return EncUtil.sm4EncryptByDefaultKey(req.txt.Trim()).Trim();
                }
                else
                {
                    return EncUtil.sm4DecryptByDefaultKey(req.txt.Trim()).Trim();
                }
            }
            else if(null!=req.txts)
            {
                List<String> results = new List<string>();
                if (req.enc)
                {
                    foreach (string txt in req.txts)
                    {
                        // Trim sits inside the try, so a null entry also yields the error message
                        // instead of aborting the whole list.
                        try
                        {
                            String res = EncUtil.sm4EncryptByDefaultKey(txt.Trim()).Trim();
                            results.Add(res);
                        }catch(Exception)
                        {
                            results.Add(DEFAULT_ENC_ERR_MSG);
                        }
                    }
                    // Example: ["a", null] returns [encrypted "a", DEFAULT_ENC_ERR_MSG], so the
                    // result length always equals the input length.
                    return results;
                }
                else
                {
                    foreach(string txt in req.txts)
                    {
                        try
                        {
                            String res = EncUtil.sm4DecryptByDefaultKey(txt.Trim()).Trim();
                            results.Add(res);
                        }catch(Exception)
                        {
                            results.Add(DEFAULT_DEC_ERR_MSG);
                        }
                    }
                    return results;
                }
            }
            // Reached only when both txt and txts are null; an empty txts list returns an empty
            // list instead.
            throw new Exception("请至少指定一个有效的文本内容");
        }
    }
}
