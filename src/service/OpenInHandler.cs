/*
 * Opens a file with a chosen working directory, both taken from a URL request. The content after
 * extractContent is trimmed and split into a file part and a folder part by
 * CommonUtil.splitByTwoAt. Each part is checked through PathUtil. A bad split, a missing file or a
 * missing folder throws an exception quoting the offending text. Otherwise the file is started as
 * a process and null is returned.
 */
using file_runner.common;
using file_runner.vo;
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace file_runner.service {
    public class OpenInHandler : BaseHandler {
        public OpenInHandler(Config config) : base(config) {
        }

        public override object handle(BaseReq generalReq) {
            UrlReq req = (UrlReq)generalReq;

            string rightContent = extractContent(req.url).Trim();

            string[] paths = CommonUtil.splitByTwoAt(rightContent);
            // A null split means the content could not be divided into the two parts, so the whole
            // URL is reported.
            if (paths == null) {
                throw new Exception("地址格式有误，无法打开：\r\n" + req.url);
            }

            string file = paths[0];
            string folder = paths[1];

            ParsePathResult fileParseRes = PathUtil.tryParseValidPath(file);
            // The file part must resolve to an existing file, not a directory.
            if (!fileParseRes.succ || !fileParseRes.isFile) {
                throw new Exception("文件不存在，无法打开：\r\n" + file);
            }

            ParsePathResult folderParseRes = PathUtil.tryParseValidPath(folder);
            if (!folderParseRes.succ || !folderParseRes.isDir) {
                throw new Exception("目录不存在，无法打开：\r\n" + folder);
            }

            // The validated paths from PathUtil are used here, not the raw split text.
            ProcessStartInfo si = new ProcessStartInfo(fileParseRes.validPath);
            si.WorkingDirectory = folderParseRes.validPath;

            Process.Start(si);

            return null;
        }
    }
}
