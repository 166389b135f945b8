/*
 * Loads Fetion.config from the application folder into process-wide settings. ReadConfig builds
 * the path, ReadValues picks the XML or key=value parser and returns a case-sensitive Hashtable,
 * and ReadConfig then takes the known keys out of it. Host and port live in static fields behind
 * static getters, so callers see the defaults until ReadConfig runs and the latest call's values
 * after it. The same call also replaces ToolsUtility._AppConfig and may set PhoneStore.Folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using Imps.Client.Mobile.Api;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 读取 Fetion.exe 旁边的 Fetion.config。两种写法都可以：
    /// XML（&lt;configuration&gt;&lt;appSettings&gt;&lt;add key="ServerHost" value="127.0.0.1"/&gt;…），
    /// 或每行一个 key=value（# 开头为注释）。
    /// 键：ServerHost、ServerPort（服务器地址和端口，默认 127.0.0.1 和 8900）、IsShowAms、IsEngineerMode（true/false 或 1/0）、
    /// PhoneFolder（模拟手机的文件夹）。
    /// </summary>
    public class ApplicationConfiguration
    {
        /// <summary>配置文件名</summary>
        public const string ConfigFileName = "Fetion.config";
        /// <summary>默认的服务器地址</summary>
        public const string DefaultServerHost = "127.0.0.1";
        /// <summary>默认的服务器端口（FetionServer.exe 不带端口参数时监听的端口）</summary>
        public const int DefaultServerPort = 8900;

        private static string _serverHost = DefaultServerHost;
        private static int _serverPort = DefaultServerPort;

        public ApplicationConfiguration()
        {
        }

        /// <summary>
        /// 服务器地址。
        /// </summary>
        public static string ServerHost
        {
            get { return _serverHost; }
        }

        /// <summary>
        /// 服务器端口。
        /// </summary>
        public static int ServerPort
        {
            get { return _serverPort; }
        }

        /// <summary>
        /// 读取 Fetion.config（没有该文件时用默认值），填充 ToolsUtility._AppConfig。
        /// </summary>
        public void ReadConfig()
        {
            Hashtable values = ReadValues(Path.Combine(ToolsUtility.ApplicationPath, ConfigFileName));

            // Reset first, so a key removed from the file between two calls falls back to its
            // default instead of keeping the earlier value.
            _serverHost = DefaultServerHost;
            _serverPort = DefaultServerPort;
            string host = values["ServerHost"] as string;
            if (host != null && host.Trim().Length > 0)
            {
                _serverHost = host.Trim();
            }
            string port = values["ServerPort"] as string;
            int portNumber;
            // Only whole numbers from 1 to 65535 are taken: "9000" gives 9000, while "0", "70000"
            // or "abc" leave 8900.
            if (port != null && int.TryParse(port.Trim(), out portNumber) && portNumber > 0 && portNumber < 65536)
            {
                _serverPort = portNumber;
            }

            // A fresh AppConfig replaces the old one on every call, so flags missing from the file
            // read as false.
            AppConfig appConfig = new AppConfig();
            appConfig.IsShowAms = ParseBool(values["IsShowAms"] as string);
            appConfig.IsEngineerMode = ParseBool(values["IsEngineerMode"] as string);
            ToolsUtility._AppConfig = appConfig;

            string phoneFolder = values["PhoneFolder"] as string;
            // PhoneStore.Folder is not reset here, so without a usable PhoneFolder key it keeps
            // the value it already had.
            if (phoneFolder != null && phoneFolder.Trim().Length > 0)
            {
                PhoneStore.Folder = phoneFolder.Trim();
            }
        }

        /// <summary>
        /// 读出文件中的键值（键区分大小写）；文件不存在或读不了时为空表。
        /// </summary>
        private static Hashtable ReadValues(string path)
        {
            Hashtable values = new Hashtable();
            // A missing or unreadable file gives an empty table, which leaves every setting at its
            // default.
            if (!File.Exists(path))
            {
                return values;
            }
            string text;
            try
            {
                text = File.ReadAllText(path, Encoding.UTF8);
            }
            catch (IOException)
            {
                return values;
            }
            // Leading whitespace is skipped, so a file whose first visible character is '<' is
            // parsed as XML and anything else as lines.
            if (text.TrimStart().StartsWith("<"))
            {
                ReadXml(text, values);
            }
            else
            {
                ReadLines(text, values);
            }
            return values;
        }

        /// <summary>
        /// XML 写法：所有 &lt;add key=".." value=".."/&gt; 元素。
        /// </summary>
        private static void ReadXml(string text, Hashtable values)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(text);
            }
            catch (XmlException ex)
            {
                ToolsUtility.LogWriter(ex.Message, "ApplicationConfiguration.ReadConfig");
                // Malformed XML is logged and leaves the table empty.
                return;
            }
            // Matches add elements anywhere in the document, not only under appSettings; a later
            // duplicate key overwrites an earlier one.
            foreach (XmlNode node in doc.GetElementsByTagName("add"))
            {
                XmlAttribute key = node.Attributes["key"];
                XmlAttribute value = node.Attributes["value"];
                if (key != null && value != null)
                {
                    values[key.Value.Trim()] = value.Value;
                }
            }
        }

        /// <summary>
        /// key=value 写法。
        /// </summary>
        private static void ReadLines(string text, Hashtable values)
        {
            // Trimming each line also drops a trailing '\r', so CRLF files work.
            string[] lines = text.Split('\n');
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                int eq = line.IndexOf('=');
                // Skips lines with no '=' or starting with '=', since they have no key.
                if (eq <= 0)
                {
                    continue;
                }
                // Splits at the first '=' only: "PhoneFolder = a=b" gives key PhoneFolder and
                // value "a=b".
                values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        /// <summary>
        /// Case-insensitive after trimming: "TRUE", "1" and " Yes " give true; null, "on" or
        /// "false" give false.
        /// </summary>
        private static bool ParseBool(string value)
        {
            if (value == null)
            {
                return false;
            }
            string v = value.Trim().ToLower();
            return v == "true" || v == "1" || v == "yes";
        }
    }
}
