/*
 * Contract for one kind of link during icon loading. parse returns null for a URL it does not
 * recognise, and otherwise a result that handle turns into an icon address. createCascadeImgUrl
 * lets subclasses draw a badge over a file's icon.
 */
using file_runner.common;
using file_runner.vo;
using file_runner.vo.loadicon;

namespace file_runner.service
{
    //加载图标的子处理器：parse能解析地址时由handle返回图标地址
    public abstract class BaseLoadIconSubHandler
    {
        //特殊图标，由前端自行显示
        public static readonly string SPECIAL_PATH_GMAP = "gmap";
        public static readonly string SPECIAL_PATH_DIR = "dir";
        public static readonly string SPECIAL_PATH_FOLDER = "folder";
        public static readonly string[] SPECIAL_PATHS = new string[] { SPECIAL_PATH_GMAP, SPECIAL_PATH_DIR, SPECIAL_PATH_FOLDER };

        public abstract BaseLoadIconParseResult parse(string url);

        public abstract string handle(BaseLoadIconParseResult parseResult, Config config);

        //在源文件图标的右下角叠加角标图标，保存为缩略图并返回其file:///地址
        protected string createCascadeImgUrl(string sourceFullPath, string badgePath, string thumbnailFullPath)
        {
            // Both images come from extractIconByPath, so the badge can be the icon of any path,
            // such as a program used as an opener.
            ImgUtil.cascadeImg(LocalIconLoader.extractIconByPath(sourceFullPath), LocalIconLoader.extractIconByPath(badgePath), thumbnailFullPath);
            return HttpUrlHelper.wrapWithFileProtocol(thumbnailFullPath, SPECIAL_PATHS);
        }
    }
}
