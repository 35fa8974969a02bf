/*
 * Recognises data-URI style image strings by looking for an "image/" marker and a ";base64,"
 * marker. It extracts the image subtype between the two markers and decodes the text after
 * ";base64," into bytes that it writes to a file. getImgType and saveBase64Img both call
 * isBase64Img first, so a string lacking either marker is rejected before any index arithmetic.
 */
using System;
using System.IO;

namespace file_runner.common
{
    public class Base64ImgUtil
    {
        #region 处理Base64图片
        public static bool isBase64Img(string str)
        {
            // Both markers may appear anywhere and in either order, because only their presence is
            // checked.
            return str.Contains("image/")&&str.Contains(";base64,");
        }
        public static string getImgType(string str)
        {
            if(!isBase64Img(str))
            {
                return null;
            }
            // Example: "data:image/png;base64,AAAA" gives start 11 and end 14, so the subtype is
            // "png".
            int start = str.IndexOf("image/")+ "image/".Length;
            int end = str.IndexOf(";base64,");
            String imgType = null;
            // Rejects the case where ";base64," comes before "image/" (start >= end), which would
            // otherwise give a negative Substring length.
            if(start>= "image/".Length&&start<end)
            {
                imgType = str.Substring(start,end-start);
            }
            // A wildcard subtype "*" counts as no type.
            if (null == imgType || "*" == imgType)
            {
                return null;
            }
            return imgType;
        }
        public static void saveBase64Img(string str,string savePath)
        {
            if(!isBase64Img(str))
            {
                throw new Exception("不是有效的base64图片格式，无法保存");
            }
            // Everything after the first ";base64," is decoded, and Convert.FromBase64String
            // throws FormatException on invalid text.
            String base64Part = getBase64Part(str);
            byte[] imgBytes = Convert.FromBase64String(base64Part);
            File.WriteAllBytes(savePath, imgBytes);
        }
        private static string getBase64Part(string str)
        {
            int start = str.IndexOf(";base64,") + ";base64,".Length;
            String base64Part = str.Substring(start);
            return base64Part;
        }
        #endregion
    }
}
