/*
 * Resolves a user-entered string to an existing file or directory and reports it as a
 * ParsePathResult. tryParseValidPath tries these in order: the string as a path; the string with
 * each executable extension appended; a leading %NAME% replaced by that environment variable's
 * first value; the Windows App Paths registry key; and each PATH directory. The registry and PATH
 * lookups try the bare name before the extensions. The first hit wins, and any exception produces
 * a failed result instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace file_runner.common
{
    public class PathUtil
    {
        /// <summary>
        /// The order in which extensions are appended when a name is not found as given, so "tool"
        /// finds tool.exe before tool.bat.
        /// </summary>
        private static readonly string[] DEFAULT_FILE_EXTS = new string[] { ".exe", ".bat", ".cmd", ".msi", ".com" };
        /// <summary>
        /// Matches a string starting with %NAME%, where NAME has no slash or backslash. Group 1 is
        /// the whole token and group 2 the name: "%windir%\x.exe" gives "%windir%" and "windir".
        /// </summary>
        private static readonly Regex REG_ENV_PATH_FMT = new Regex("^([%]([^\\\\/]+?)[%]).*$");
        public static ParsePathResult tryParseValidPath(string str)
        {
            str = (str.StartsWith("file:///") ? str.Substring("file:///".Length) : str).Trim();
            str = (str.StartsWith("file://") ? str.Substring("file://".Length) : str).Trim();
            str = str.Replace("/", "\\");

            ParsePathResult r = new ParsePathResult();
            try
            {
                //绝对路径命中文件
                if (File.Exists(str))
                {
                    // Relative strings are checked against the process's current directory by
                    // File.Exists and Directory.Exists.
                    r.succ = true;
                    r.isDir = false;
                    r.isFile = true;
                    r.originStr = str;
                    r.validPath = str.Trim();
                    // For a file hit, workDir is the file's containing directory; directory hits
                    // leave it empty.
                    r.workDir = new FileInfo(str.Trim()).Directory.FullName;
                    return r;
                }
                //绝对路径命中文件夹
                else if (Directory.Exists(str))
                {
                    r.succ = true;
                    r.isDir = true;
                    r.isFile = false;
                    r.originStr = str;
                    r.validPath = str.Trim();
                    r.workDir = "";
                    return r;
                }

                //尝试添加后缀
                foreach (string s in DEFAULT_FILE_EXTS)
                {
                    // Each extension is tried as both a file and a directory, so a folder whose
                    // name ends in one of them also matches.
                    string tmpstr = str.Trim() + s;
                    if (File.Exists(tmpstr))
                    {
                        r.succ = true;
                        r.isDir = false;
                        r.isFile = true;
                        r.originStr = str;
                        r.validPath = tmpstr;
                        r.workDir = new FileInfo(tmpstr.Trim()).Directory.FullName;
                        return r;
                    }
                    //绝对路径命中文件夹
                    else if (Directory.Exists(tmpstr))
                    {
                        r.succ = true;
                        r.isDir = true;
                        r.isFile = false;
                        r.originStr = str;
                        r.validPath = tmpstr;
                        r.workDir = "";
                        return r;
                    }
                }

                //使用环境变量填充文件路径
                Match m = REG_ENV_PATH_FMT.Match(str);
                if (m.Success)
                {
                    // Only a token at the very start is recognised, but Replace substitutes every
                    // occurrence of it in the string.
                    string envValueFmt = m.Groups[1].Value;
                    string envName = m.Groups[2].Value;
                    // An unknown variable returns null, and the search moves on to the registry
                    // lookup.
                    string envValue = getEnvPathSingle(envName);
                    if (envValue != null)
                    {
                        //拼接新的路径
                        string newPath = str.Replace(envValueFmt, envValue);
                        //新路径命中文件
                        if (File.Exists(newPath))
                        {
                            r.succ = true;
                            r.isDir = false;
                            r.isFile = true;
                            r.originStr = str;
                            r.validPath = newPath;
                            r.workDir = new FileInfo(newPath.Trim()).Directory.FullName;
                            return r;
                        }
                        //新路径命中文件夹
                        else if (Directory.Exists(newPath))
                        {
                            r.succ = true;
                            r.isDir = true;
                            r.isFile = false;
                            r.originStr = str;
                            r.validPath = newPath;
                            r.workDir = "";
                            return r;
                        }
                        else
                            //新路径依次错误添加各个后缀
                            foreach (string s in DEFAULT_FILE_EXTS)
                        {
                            // The expanded path goes through the same extension loop as the
                            // unexpanded one above.
                            string tmpstr = newPath + s;
                            //命中文件
                            if (File.Exists(tmpstr))
                            {
                                r.succ = true;
                                r.isDir = false;
                                r.isFile = true;
                                r.originStr = str;
                                r.validPath = tmpstr;
                                r.workDir = new FileInfo(tmpstr.Trim()).Directory.FullName;
                                return r;
                            }
                            //命中文件夹
                            else if (Directory.Exists(tmpstr))
                            {
                                r.succ = true;
                                r.isDir = true;
                                r.isFile = false;
                                r.originStr = str;
                                r.validPath = tmpstr;
                                r.workDir = "";
                                return r;
                            }
                        }
                    }
                }

                //否则视为文件名，从注册表中“应用程序配置项”寻找 支持带后缀的文件名
                string[] appPathMatch = getMatchedFullpathByRegeditAppPath(str);
                // A registry hit gives the executable and the key's Path value; an empty Path
                // falls back to the executable's directory.
                if (appPathMatch != null)
                {
                    r.succ = true;
                    r.isDir = false;
                    r.isFile = true;
                    r.originStr = str;
                    r.validPath = appPathMatch[0];
                    string workDir = appPathMatch[1];
                    if (null == appPathMatch[1] || "" == appPathMatch[1].Trim())
                    {
                        workDir = new FileInfo(appPathMatch[0]).Directory.FullName;
                    }
                    r.workDir = workDir;
                    return r;
                }

                //否则视为文件名，从环境变量寻找 支持带后缀的文件名
                string envMatch = getMatchedFullpathByEnv(str);
                // PATH lookups return only files, never directories.
                if (envMatch != null)
                {
                    r.succ = true;
                    r.isDir = false;
                    r.isFile = true;
                    r.originStr = str;
                    r.validPath = envMatch;
                    r.workDir = new FileInfo(envMatch).Directory.FullName;
                    return r;
                }


                r.succ = false;
                r.isDir = false;
                r.isFile = false;
                r.originStr = str;
                r.validPath = "";
                r.workDir = "";
                return r;
            }
            catch (Exception)
            {
                // An exception in any lookup, such as an unreadable registry key or an invalid
                // path string, gives the same failed result as no match.
                r.succ = false;
                r.isDir = false;
                r.isFile = false;
                r.originStr = str;
                r.validPath = "";
                r.workDir = "";

                return r;
            }
        }

        /// <summary>
        /// Tries filename as given in every PATH directory, then filename plus each extension in
        /// turn, and returns the first existing full path or null.
        /// </summary>
        public static string getMatchedFullpathByEnv(string filename)
        {
            string matchFileByEnv = getMatchedFullpathByEnvSingle(filename);
            if (matchFileByEnv != null)
            {
                return matchFileByEnv;
            }

            //否则视为文件名，从系统PATH中补充文件格式（带后缀）后寻找
            foreach (string s in DEFAULT_FILE_EXTS)
            {
                matchFileByEnv = getMatchedFullpathByEnvSingle(filename + s);
                if (matchFileByEnv != null)
                {
                    return matchFileByEnv;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a variable by case-insensitive, trimmed name and returns its trimmed value. A
        /// value with semicolons gives only the part before the first one, so a PATH-like variable
        /// yields its first directory. Returns null when no name matches.
        /// </summary>
        public static string getEnvPathSingle(string envName)
        {
            envName = envName.ToLower().Trim();
            System.Collections.IDictionary dicts = System.Environment.GetEnvironmentVariables();
            foreach (System.Collections.DictionaryEntry item in dicts)
            {
                string k = item.Key.ToString().ToLower().Trim();
                if (envName == k)
                {
                    string v = item.Value.ToString().Trim();
                    if (!v.Contains(";"))
                    {
                        return v.Trim();
                    }

                    return v.Substring(0, v.IndexOf(";")).Trim();
                }
            }
            return null;
        }

        private static string getMatchedFullpathByEnvSingle(string filename)
        {
            // Blank entries, such as the one after a trailing semicolon, are skipped; Path.Combine
            // returns filename itself when filename is rooted.
            string[] pathEnvs = System.Environment.GetEnvironmentVariable("path").Split(';');
            foreach (string pathEnv in pathEnvs)
            {
                if (null == pathEnv || "" == pathEnv.Trim())
                {
                    continue;
                }
                string candidatePath = Path.Combine(pathEnv.Trim(), filename);
                if (File.Exists(candidatePath))
                {
                    return candidatePath;
                }
            }
            return null;
        }

        /// <summary>
        /// Same order as getMatchedFullpathByEnv, but against App Paths, returning {executable
        /// path, working directory}.
        /// </summary>
        public static string[] getMatchedFullpathByRegeditAppPath(string filename)
        {
            string[] matchFileByRegedit = getMatchedFullpathByRegeditAppPathSingle(filename);
            if (matchFileByRegedit != null)
            {
                return matchFileByRegedit;
            }

            //否则视为文件名，补充文件格式（带后缀）后从注册表中寻找
            foreach (string s in DEFAULT_FILE_EXTS)
            {
                matchFileByRegedit = getMatchedFullpathByRegeditAppPathSingle(filename + s);
                if (matchFileByRegedit != null)
                {
                    return matchFileByRegedit;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks under HKLM App Paths for a subkey whose name equals filename, trimmed and
        /// case-insensitive, such as "foo.exe". The default value is the executable and the "Path"
        /// value the working directory, both with quotes removed.
        /// </summary>
        public static string[] getMatchedFullpathByRegeditAppPathSingle(string filename)
        {
            List<IDisposable> disposes = new List<IDisposable>();
            try
            {
                string subkey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths";
                // Every opened key goes into disposes, so the finally block closes them whether a
                // match returns or an exception is thrown.
                RegistryKey appPath = Registry.LocalMachine.OpenSubKey(subkey, false);
                disposes.Add(appPath);
                string[] keys = appPath.GetSubKeyNames();
                string lowerFileName = filename.Trim().ToLower();
                foreach (string key in keys)
                {
                    if (!key.Trim().ToLower().Equals(lowerFileName))
                    {
                        continue;
                    }
                    RegistryKey registryKey = appPath.OpenSubKey(key);
                    disposes.Add(registryKey);
                    object ofilePath = registryKey.GetValue(null);
                    string filePath = unWrapQuote(ofilePath == null ? "" : ofilePath.ToString().Trim());
                    object oworkDir = registryKey.GetValue("Path");
                    string workDir = unWrapQuote(oworkDir == null ? "" : oworkDir.ToString().Trim());
                    // A subkey counts only if its executable exists and its working directory is
                    // empty or exists; otherwise later subkeys are still checked.
                    if (File.Exists(filePath))
                    {
                        bool noWorkDir = workDir == null || "" == workDir.Trim();
                        bool innerWorkDir = workDir != null && "" != workDir.Trim() && Directory.Exists(workDir);
                        if (noWorkDir || innerWorkDir)
                        {
                            return new string[] { filePath, workDir };
                        }
                    }
                }
                return null;

            }
            finally
            {
                CommonUtil.dispose(disposes);
            }
        }

        /// <summary>
        /// Strips one leading and one trailing double quote, trimming as it goes, so "\"C:\a
        /// b\x.exe\"" becomes C:\a b\x.exe; str must not be null.
        /// </summary>
        private static string unWrapQuote(string str)
        {
            str = str.Trim();
            if (str.StartsWith("\""))
            {
                str = str.Substring(1).Trim();
            }
            if (str.EndsWith("\""))
            {
                str = str.Substring(0, str.Length - 1).Trim();
            }
            return str;

        }
    }
}
