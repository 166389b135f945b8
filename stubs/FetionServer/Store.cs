// Stand-in for the Fetion servers (stubs/FetionServer): the persistent data, one text file per table.
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace FetionServer
{
    /// <summary>
    /// 持久数据：data 目录下每个表一个文本文件，每行一条记录（Wire 记录编码，再按字段转义）。
    /// 启动时全部读入，每次修改后写回该表。
    /// </summary>
    public class Store
    {
        #region Tables

        /// <summary>Every table the server keeps (file name = table name + ".txt").</summary>
        public static readonly string[] TableNames = new string[]
        {
            "accounts",     // USER fields + password, presence, hidden, services, phrases, portrait_data
            "auth",         // owner, target ("" = global), AUTH fields
            "groups",       // owner, id, name
            "buddies",      // owner, uri, local_name, groups, relation, intro
            "blacklist",    // owner, uri
            "pggroups",     // uri, sid, name, intro, bulletin, category, validate, limit
            "pgmembers",    // group, uri, role (owner/member), status (member/pending/rejected), nick
            "offline",      // to, kind (msg/notify/sys), from, nick, text, time, via_sms, notify, intro
            "news",         // id, pid, type (0 catalog / 1 article), title, icon, time, body
            "newsicons",    // url, width, height, color
            "addressbooks", // owner + the entry's own fields
            "invitations",  // owner, mobile, text, time (INVITE_REGISTER)
            "servicetexts", // type, service, text
            "categories",   // id, name, parent
            "config"        // key, value (server parameters, update url)
        };

        private string _folder;
        private Hashtable _tables = new Hashtable();
        /// <summary>table name → the comment lines at the top of its file (kept when it is written back).</summary>
        private Hashtable _headers = new Hashtable();

        public Store(string folder)
        {
            _folder = folder;
        }

        /// <summary>The data folder.</summary>
        public string Folder
        {
            get { return _folder; }
        }

        /// <summary>Reads every table that has a file.</summary>
        public void Load()
        {
            if (!Directory.Exists(_folder))
            {
                Directory.CreateDirectory(_folder);
            }
            foreach (string name in TableNames)
            {
                ArrayList rows = new ArrayList();
                StringBuilder header = new StringBuilder();
                string path = Path.Combine(_folder, name + ".txt");
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                    {
                        if (line.StartsWith("#"))
                        {
                            header.Append(line).Append('\n');
                            continue;
                        }
                        if (line.Trim().Length == 0)
                        {
                            continue;
                        }
                        rows.Add(Wire.DecodeRecord(Wire.UnescapeField(line)));
                    }
                }
                _tables[name] = rows;
                _headers[name] = header.ToString();
            }
        }

        /// <summary>Writes one table back (through a temporary file).</summary>
        public void Save(string name)
        {
            ArrayList rows = Table(name);
            StringBuilder sb = new StringBuilder(Convert.ToString(_headers[name]));
            foreach (Hashtable rec in rows)
            {
                sb.Append(Wire.EscapeField(Wire.EncodeRecord(rec))).Append('\n');
            }
            string path = Path.Combine(_folder, name + ".txt");
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            File.Move(tmp, path);
        }

        /// <summary>The rows of a table.</summary>
        public ArrayList Table(string name)
        {
            ArrayList rows = _tables[name] as ArrayList;
            if (rows == null)
            {
                rows = new ArrayList();
                _tables[name] = rows;
            }
            return rows;
        }

        #endregion

        #region Queries

        /// <summary>First row whose field key equals value, or null.</summary>
        public Hashtable Find(string table, string key, string value)
        {
            foreach (Hashtable rec in Table(table))
            {
                if (Wire.Get(rec, key) == value)
                {
                    return rec;
                }
            }
            return null;
        }

        /// <summary>First row matching two fields, or null.</summary>
        public Hashtable Find(string table, string key1, string value1, string key2, string value2)
        {
            foreach (Hashtable rec in Table(table))
            {
                if (Wire.Get(rec, key1) == value1 && Wire.Get(rec, key2) == value2)
                {
                    return rec;
                }
            }
            return null;
        }

        /// <summary>All rows whose field key equals value.</summary>
        public ArrayList FindAll(string table, string key, string value)
        {
            ArrayList list = new ArrayList();
            foreach (Hashtable rec in Table(table))
            {
                if (Wire.Get(rec, key) == value)
                {
                    list.Add(rec);
                }
            }
            return list;
        }

        /// <summary>Removes the rows whose field key equals value; returns how many.</summary>
        public int RemoveAll(string table, string key, string value)
        {
            ArrayList rows = Table(table);
            int n = 0;
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (Wire.Get((Hashtable)rows[i], key) == value)
                {
                    rows.RemoveAt(i);
                    n++;
                }
            }
            return n;
        }

        /// <summary>The server parameter of config.txt, def when absent.</summary>
        public string Config(string key, string def)
        {
            Hashtable rec = Find("config", "key", key);
            return rec == null ? def : Wire.Get(rec, "value");
        }

        #endregion

        #region Accounts

        /// <summary>An account by uri, mobile number or Fetion number (sid); also accepts sip:sid and tel:mobile.</summary>
        public Hashtable FindAccount(string any)
        {
            if (any == null || any.Length == 0)
            {
                return null;
            }
            Hashtable rec = Find("accounts", "uri", any);
            if (rec != null)
            {
                return rec;
            }
            string s = any;
            if (s.StartsWith("tel:"))
            {
                return Find("accounts", "mobile", s.Substring(4));
            }
            if (s.StartsWith("sip:"))
            {
                s = s.Substring(4);
                int at = s.IndexOf('@');
                if (at >= 0)
                {
                    s = s.Substring(0, at);
                }
                return Find("accounts", "sid", s);
            }
            rec = Find("accounts", "mobile", s);
            if (rec == null)
            {
                rec = Find("accounts", "sid", s);
            }
            return rec;
        }

        /// <summary>The canonical uri of a Fetion number.</summary>
        public static string UriOf(string sid)
        {
            return "sip:" + sid + "@fetion.com.cn";
        }

        /// <summary>A fresh number for a table column (max + 1, at least first).</summary>
        public int NextNumber(string table, string key, int first)
        {
            int max = first - 1;
            foreach (Hashtable rec in Table(table))
            {
                int n = Wire.GetInt(rec, key, 0);
                if (n > max)
                {
                    max = n;
                }
            }
            return max + 1;
        }

        #endregion
    }
}
