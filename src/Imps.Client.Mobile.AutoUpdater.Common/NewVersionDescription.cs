/*
 * Reads and writes the update description file. A Tag line lists the names of the components to
 * update, and every other key=value line describes one component as its file and status. Load
 * never throws for a missing or unreadable file; it returns an empty description instead. Save
 * writes the same format back, so a loaded description can be saved and reloaded. Malformed lines
 * are skipped, and a later line with the same component name replaces an earlier one.
 */
using System;
using System.IO;
using System.Text;

namespace Imps.Client.Mobile.AutoUpdater.Common
{
    /// <summary>
    /// 新版本说明：本次要更新的组件（strTag，用 ; 分隔的名称）和各组件的文件与状态。
    /// 文件格式（UTF-8，每行一项，# 开头为注释）：
    ///   Tag=FETION;RESOURCE
    ///   FETION=Fetion.exe,NEW
    /// </summary>
    public class NewVersionDescription
    {
        private const string TagKey = "TAG";

        /// <summary>
        /// 要更新的组件名称，用 ; 分隔
        /// </summary>
        public string strTag = "";

        /// <summary>
        /// 组件表
        /// </summary>
        public ComponentCollection objComponents = new ComponentCollection();

        /// <summary>
        /// 构造函数（空说明）
        /// </summary>
        public NewVersionDescription()
        {
        }

        /// <summary>
        /// 读取说明文件；文件不存在或读不出时为空说明
        /// </summary>
        public static NewVersionDescription Load(string path)
        {
            NewVersionDescription d = new NewVersionDescription();
            string[] lines;
            try
            {
                if (!File.Exists(path))
                {
                    return d;
                }
                lines = File.ReadAllLines(path, Encoding.UTF8);
            }
            catch (IOException)
            {
                return d;
            }
            catch (UnauthorizedAccessException)
            {
                return d;
            }
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                // Blank lines and lines starting with # are skipped, which is also why Save can
                // put a # header first.
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                int eq = line.IndexOf('=');
                // Lines with no "=" at all, or with "=" as the first character (an empty key), are
                // ignored.
                if (eq <= 0)
                {
                    continue;
                }
                // The key is upper-cased, so "Tag", "tag" and "TAG" all set strTag.
                string key = line.Substring(0, eq).Trim().ToUpper();
                string value = line.Substring(eq + 1).Trim();
                if (key == TagKey)
                {
                    d.strTag = value;
                    continue;
                }
                // "FETION=Fetion.exe,NEW" gives the component FETION with file Fetion.exe and
                // status NEW. A line without ",status" defaults to SAME.
                string[] parts = value.Split(',');
                UpdateStatus status = UpdateStatus.SAME;
                if (parts.Length > 1)
                {
                    status = ParseStatus(parts[1]);
                }
                d.objComponents.Add(new Component(key, parts[0], status));
            }
            return d;
        }

        /// <summary>
        /// 写回说明文件
        /// </summary>
        public void Save(string path)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("# Fetion new version description").Append(Environment.NewLine);
            sb.Append("Tag=").Append(strTag).Append(Environment.NewLine);
            foreach (Component c in objComponents)
            {
                // Each component is written as NAME=file,STATUS. The enum names written here are
                // the ones ParseStatus reads back.
                sb.Append(c.strName).Append('=').Append(c.strFileName).Append(',')
                    .Append(c.enmUpdateStatus.ToString()).Append(Environment.NewLine);
            }
            string dir = Path.GetDirectoryName(path);
            if (dir != null && dir.Length > 0)
            {
                // The folder is created first so that saving works even before anything has been
                // downloaded into it.
                Directory.CreateDirectory(dir);
            }
            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }

        private static UpdateStatus ParseStatus(string text)
        {
            // Comparison is against the enum names after trimming and upper-casing. Any
            // unrecognized text falls back to SAME.
            string s = text.Trim().ToUpper();
            if (s == UpdateStatus.NEW.ToString())
            {
                return UpdateStatus.NEW;
            }
            if (s == UpdateStatus.UPDATED.ToString())
            {
                return UpdateStatus.UPDATED;
            }
            return UpdateStatus.SAME;
        }
    }
}
