// Stand-in for the Fetion servers (stubs/FetionServer): one client connection and every operation it may ask for.
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FetionServer
{
    /// <summary>
    /// 一个客户端连接：读请求行，在服务器锁内处理，回复同一 callId；处理期间发给自己的推送排在回复之后。
    /// </summary>
    public class Connection
    {
        #region Fields

        private Server _server;
        private Store _data;
        private TcpClient _client;
        private StreamWriter _writer;
        private readonly object _writeLock = new object();
        private string _uri;
        private bool _handling;
        private bool _closeAfterReply;
        private ArrayList _deferred = new ArrayList();
        private string[] _request;

        public Connection(Server server, TcpClient client)
        {
            _server = server;
            _data = server.Data;
            _client = client;
            _writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false));
            _writer.NewLine = "\n";
        }

        #endregion

        #region Reading and writing

        /// <summary>Reads request lines until the connection ends.</summary>
        public void Run()
        {
            try
            {
                StreamReader reader = new StreamReader(_client.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.TrimEnd('\r');
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    string[] f = Wire.SplitLine(line);
                    string callId = f.Length > 1 ? f[1] : "0";
                    lock (_server.Sync)
                    {
                        _handling = true;
                        ArrayList reply;
                        try
                        {
                            _request = f;
                            reply = Handle(f[0]);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("error in " + f[0] + ": " + ex);
                            reply = R(504, "服务器错误：" + ex.Message);
                        }
                        reply.Insert(0, callId);
                        _handling = false;
                        Write(Wire.JoinLine(reply));
                        foreach (string d in _deferred)
                        {
                            Write(d);
                        }
                        _deferred.Clear();
                    }
                    if (_closeAfterReply)
                    {
                        break;
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                lock (_server.Sync)
                {
                    if (_uri != null)
                    {
                        Console.WriteLine("offline: " + _uri);
                        _server.GoOffline(_uri, this);
                    }
                }
                Close();
            }
        }

        /// <summary>Sends a pushed line (after the reply when this connection is being answered).</summary>
        public void SendFields(ArrayList fields)
        {
            string line = Wire.JoinLine(fields);
            if (_handling)
            {
                _deferred.Add(line);
            }
            else
            {
                Write(line);
            }
        }

        private void Write(string line)
        {
            lock (_writeLock)
            {
                try
                {
                    _writer.Write(line);
                    _writer.Write('\n');
                    _writer.Flush();
                }
                catch (IOException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        /// <summary>Closes the socket (the reader then ends).</summary>
        public void Close()
        {
            try
            {
                _client.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Another login of the same account: KICKED, then closed; the new connection takes the user over.</summary>
        public void Kick()
        {
            Write(Wire.JoinLine(new object[] { "KICKED", "您的帐号已在其他地方登录" }));
            _uri = null;
            Close();
        }

        #endregion

        #region Helpers

        /// <summary>Request field i (0 = the first after the call id), "" when absent.</summary>
        private string A(int i)
        {
            return i + 2 < _request.Length ? _request[i + 2] : "";
        }

        /// <summary>The list starting at request field i (count, then items); next = the field after it.</summary>
        private ArrayList List(int i, out int next)
        {
            ArrayList list = new ArrayList();
            int n;
            int.TryParse(A(i), out n);
            for (int k = 0; k < n; k++)
            {
                list.Add(A(i + 1 + k));
            }
            next = i + 1 + n;
            return list;
        }

        private static ArrayList R(int status, params object[] fields)
        {
            ArrayList r = new ArrayList();
            r.Add(status.ToString());
            r.AddRange(fields);
            return r;
        }

        private static void AddList(ArrayList r, ArrayList records)
        {
            r.Add(records.Count.ToString());
            foreach (object o in records)
            {
                r.Add(o is Hashtable ? Wire.EncodeRecord((Hashtable)o) : o);
            }
        }

        private Hashtable Me
        {
            get { return _data.FindAccount(_uri); }
        }

        private string MyNick
        {
            get { return Wire.Get(Me, "nick"); }
        }

        private int ConfigInt(string key, int def)
        {
            int n;
            return int.TryParse(_data.Config(key, ""), out n) ? n : def;
        }

        /// <summary>The USER record of a uri (account or mobile number) as I see it, with my entry.</summary>
        private Hashtable UserOf(string uri)
        {
            Hashtable entry = _data.Find("buddies", "owner", _uri, "uri", uri);
            Hashtable acc = _data.FindAccount(uri);
            if (acc != null)
            {
                if (entry == null)
                {
                    entry = _data.Find("buddies", "owner", _uri, "uri", Wire.Get(acc, "uri"));
                }
                return _server.UserFor(acc, _uri, entry);
            }
            return _server.MobileUser(uri, entry);
        }

        /// <summary>Resolves sip:sid, tel:mobile, mobile or sid to the canonical uri, or returns it as is.</summary>
        private string Canon(string uri)
        {
            Hashtable acc = _data.FindAccount(uri);
            return acc == null ? uri : Wire.Get(acc, "uri");
        }

        private Hashtable Entry(string owner, string uri, bool create)
        {
            Hashtable e = _data.Find("buddies", "owner", owner, "uri", uri);
            if (e == null && create)
            {
                e = new Hashtable();
                e["owner"] = owner;
                e["uri"] = uri;
                e["local_name"] = "";
                e["groups"] = "";
                _data.Table("buddies").Add(e);
            }
            return e;
        }

        #endregion

        #region Dispatch

        private ArrayList Handle(string verb)
        {
            switch (verb)
            {
                case "LOGIN": return Login();
                case "REGISTER": return Register();
                case "PING": return R(200);
                case "GENERAL_INFO": return GeneralInfo();
                case "PG_CATEGORIES": return PgCategories();
                case "APP_UPDATE": return AppUpdate();
            }
            if (_uri == null || Me == null)
            {
                return R(403, "未登录");
            }
            switch (verb)
            {
                case "CONTACTS": return Contacts();
                case "LOGOUT": _closeAfterReply = true; return R(200);
                case "UNREGISTER": return Unregister();
                case "SET_INFO": return SetInfo();
                case "SET_CONFIG": return SetConfig();
                case "SET_PRESENCE": return SetPresence();
                case "SET_SMS_PRESENCE": return SetSmsPresence();
                case "SERVICE": return Service();
                case "SET_PORTRAIT": return SetPortrait();
                case "GROUP_ADD": return GroupAdd();
                case "GROUP_DEL": return GroupDel();
                case "GROUP_RENAME": return GroupRename();
                case "CONTACT_INFO": return ContactInfo();
                case "BUDDY_ADD": return BuddyAdd();
                case "BUDDY_ANSWER": return BuddyAnswer();
                case "INVITE_REGISTER": return InviteRegister();
                case "BUDDY_DEL": return BuddyDel();
                case "BUDDY_GROUPS": return BuddyEdit("groups");
                case "BUDDY_LOCALNAME": return BuddyEdit("local_name");
                case "BLOCK": return Block();
                case "UNBLOCK": return Unblock();
                case "MATCH": return Match();
                case "PERM_GLOBAL_GET": return R(200, Wire.EncodeRecord(_server.AuthOf(_uri, "")));
                case "PERM_GLOBAL_SET": return PermSet(Wire.DecodeRecord(A(0)), "");
                case "PERM_CONTACT_GET": return PermContactGet();
                case "PERM_CONTACT_SET": return PermContactSet();
                case "SESSION_OPEN": return SessionOpen();
                case "SESSION_ADD": return SessionAdd();
                case "SESSION_BYE": return SessionBye();
                case "SESSION_KEEPALIVE": return FindSession(A(0)) == null ? R(404, "会话不存在") : R(200);
                case "MSG_SEND": return MsgSend();
                case "OPTIONS": return Options();
                case "FILE_SEND": return FileSend();
                case "FILE_GET": return FileGet();
                case "FILE_CANCEL": return FileCancel();
                case "IVR_START": return IvrStart();
                case "IVR_ANSWER": return IvrAnswer();
                case "IVR_CANCEL": return IvrCancel();
                case "PG_LIST": return PgList();
                case "PG_SEARCH": return PgSearch();
                case "PG_APPLY": return PgApply();
                case "PG_QUIT": return PgQuit();
                case "PG_PORTRAIT": return PgPortrait();
                case "NEWS_GET": return NewsGet();
                case "NEWS_ICON": return NewsIcon();
                case "ABOOK_UPLOAD": return AbookUpload();
                case "ABOOK_GET": return AbookGet();
            }
            return R(400, "未知请求：" + verb);
        }

        #endregion

        #region Account

        private ArrayList Login()
        {
            Hashtable acc = _data.FindAccount(A(0));
            if (acc == null)
            {
                return R(404, "用户不存在");
            }
            if (Wire.Get(acc, "password") != A(1))
            {
                return R(401, "密码错误");
            }
            string uri = Wire.Get(acc, "uri");
            if (_uri != null && _uri != uri)
            {
                _server.GoOffline(_uri, this);
            }
            Connection old = _server.Online[uri] as Connection;
            if (old != null && old != this)
            {
                old.Kick();
            }
            bool wasOnline = old != null;
            _uri = uri;
            _server.Online[uri] = this;
            acc["device"] = A(3).Length > 0 ? A(3) : "Mobile";
            acc["client_version"] = A(2);
            if (Wire.Get(acc, "status").Length == 0 || (Wire.Get(acc, "status") == "0" && Wire.Get(acc, "hidden") != "1"))
            {
                acc["status"] = "400";
            }
            _data.Save("accounts");
            Console.WriteLine("online: " + uri + " " + A(2));

            Hashtable info = new Hashtable();
            info["friend_matching"] = Wire.Get(acc, "friend_matching") == "1" ? "1" : "0";
            info["address_book"] = Wire.Get(acc, "address_book") == "1" ? "1" : "0";
            info["score_level"] = Wire.Get(acc, "score_level");
            info["score_value"] = Wire.Get(acc, "score_value");
            info["update_url"] = "";
            info["update_force"] = "0";
            string newest = _data.Config("update_version", "");
            if (newest.Length > 0 && IsNewer(newest, A(2)))
            {
                info["update_url"] = _data.Config("update_url", "");
                info["update_force"] = _data.Config("update_force", "0");
            }
            Hashtable config = new Hashtable();
            foreach (Hashtable c in _data.Table("config"))
            {
                string key = Wire.Get(c, "key");
                if (!key.StartsWith("update_") && !key.StartsWith("ivr_"))
                {
                    config[key] = Wire.Get(c, "value");
                }
            }
            ArrayList r = R(200, Wire.EncodeRecord(OwnUser(acc)), Wire.EncodeRecord(info),
                Wire.EncodeRecord(config), Wire.Get(acc, "phrases_version"));
            AddList(r, SplitLines(Wire.Get(acc, "phrases")));

            if (!wasOnline)
            {
                _server.PushPresence(acc);
                _server.PushPgCounts(uri);
            }
            DeliverQueued();
            return r;
        }

        /// <summary>Version a newer than b (dotted numbers)?</summary>
        private static bool IsNewer(string a, string b)
        {
            try
            {
                return new Version(a) > new Version(b);
            }
            catch (Exception)
            {
                return string.CompareOrdinal(a, b) > 0;
            }
        }

        private static ArrayList SplitLines(string s)
        {
            ArrayList list = new ArrayList();
            if (s.Length > 0)
            {
                list.AddRange(s.Split('\n'));
            }
            return list;
        }

        /// <summary>Pushes the queued messages and notices to me (they go out after the LOGIN reply).</summary>
        private void DeliverQueued()
        {
            ArrayList items = _data.FindAll("offline", "to", _uri);
            if (items.Count == 0)
            {
                return;
            }
            Hashtable sessions = new Hashtable();
            foreach (Hashtable q in items)
            {
                string kind = Wire.Get(q, "kind");
                string from = Wire.Get(q, "from");
                if (kind == "msg")
                {
                    Session s = sessions[from] as Session;
                    if (s == null)
                    {
                        s = new Session();
                        s.Id = _server.NextId();
                        s.Members.Add(from);
                        s.Members.Add(_uri);
                        _server.Sessions[s.Id] = s;
                        sessions[from] = s;
                    }
                    _server.Push(_uri, "MSG", s.Id, from, Wire.Get(q, "nick"), Wire.Get(q, "text"), "0", "",
                        Wire.Get(q, "time"), Wire.Get(q, "via_sms"), "2", from, _uri);
                }
                else if (kind == "notify")
                {
                    _server.Push(_uri, "CONTACT_NOTIFY", Wire.Get(q, "notify"), Wire.EncodeRecord(UserOf(from)), Wire.Get(q, "intro"));
                }
                else
                {
                    _server.Push(_uri, "SYS", Wire.Get(q, "text"), from.Length > 0 ? from : "sip:10000@fetion.com.cn");
                }
                _data.Table("offline").Remove(q);
            }
            _data.Save("offline");
        }

        private ArrayList Register()
        {
            string mobile = A(0);
            if (mobile.Length != 11 || !IsDigits(mobile))
            {
                return R(403, "手机号码无效");
            }
            if (A(1).Length < 1)
            {
                return R(400, "密码不能为空");
            }
            if (_data.Find("accounts", "mobile", mobile) != null)
            {
                return R(409, "该手机号码已开通飞信");
            }
            Hashtable acc = new Hashtable();
            string sid = _data.NextNumber("accounts", "sid", 600000001).ToString();
            acc["sid"] = sid;
            acc["uri"] = Store.UriOf(sid);
            acc["mobile"] = mobile;
            acc["password"] = A(1);
            acc["nick"] = A(2).Length > 0 ? A(2) : mobile;
            acc["gender"] = A(3).Length > 0 ? A(3) : "0";
            acc["status"] = "400";
            acc["score_level"] = "1";
            acc["score_value"] = "0";
            acc["accept_sms"] = "1";
            acc["ivr_enabled"] = "1";
            acc["enable_group"] = "1";
            acc["provisioning"] = "1";
            acc["phrases_version"] = "0";
            _data.Table("accounts").Add(acc);
            _data.Save("accounts");
            return R(200, acc["uri"], sid);
        }

        private static bool IsDigits(string s)
        {
            foreach (char c in s)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            return s.Length > 0;
        }

        private ArrayList Unregister()
        {
            string me = _uri;
            foreach (string owner in _server.Watchers(me))
            {
                _server.Notify(owner, "DeletedContact", me, null);
            }
            _data.RemoveAll("buddies", "uri", me);
            _data.RemoveAll("buddies", "owner", me);
            _data.RemoveAll("blacklist", "owner", me);
            _data.RemoveAll("blacklist", "uri", me);
            _data.RemoveAll("groups", "owner", me);
            _data.RemoveAll("auth", "owner", me);
            _data.RemoveAll("pgmembers", "uri", me);
            _data.RemoveAll("addressbooks", "owner", me);
            _data.RemoveAll("offline", "to", me);
            _data.Table("accounts").Remove(Me);
            foreach (string t in new string[] { "buddies", "blacklist", "groups", "auth", "pgmembers", "addressbooks", "offline", "accounts" })
            {
                _data.Save(t);
            }
            _server.GoOffline(me, this);
            _uri = null;
            _closeAfterReply = true;
            return R(200);
        }

        private static readonly string[] EditableFields = new string[]
        {
            "nick", "impresa", "gender", "name", "province", "city", "birthday", "birthday_valid", "age", "blood",
            "animal", "email", "primary_email", "email_personal", "email_work", "email_other", "phone_work", "phone_home",
            "phone_other", "company", "website", "job", "color_ring", "voiceclip", "share", "ivr_enabled"
        };

        private ArrayList SetInfo()
        {
            Hashtable rec = Wire.DecodeRecord(A(0));
            Hashtable acc = Me;
            foreach (string f in EditableFields)
            {
                if (rec.ContainsKey(f))
                {
                    acc[f] = rec[f];
                }
            }
            _data.Save("accounts");
            _server.PushInfoChanged(acc);
            return R(200, Wire.EncodeRecord(OwnUser(acc)));
        }

        /// <summary>My own USER record: as others see it, plus the default mailbox (primary_email) only I see.</summary>
        private Hashtable OwnUser(Hashtable acc)
        {
            Hashtable u = _server.UserFor(acc, _uri, null);
            u["primary_email"] = Wire.Get(acc, "primary_email");
            return u;
        }

        private ArrayList SetConfig()
        {
            int next;
            ArrayList phrases = List(1, out next);
            Hashtable acc = Me;
            acc["phrases_version"] = A(0);
            acc["phrases"] = string.Join("\n", (string[])phrases.ToArray(typeof(string)));
            _data.Save("accounts");
            return R(200);
        }

        private ArrayList SetPresence()
        {
            int st;
            if (!int.TryParse(A(0), out st))
            {
                return R(400, "状态无效");
            }
            Hashtable acc = Me;
            acc["status"] = st.ToString();
            acc["hidden"] = A(1) == "1" ? "1" : "0";
            _data.Save("accounts");
            _server.PushPresence(acc);
            return R(200, st.ToString());
        }

        private ArrayList SetSmsPresence()
        {
            Hashtable acc = Me;
            acc["accept_sms"] = A(0) == "1" ? "1" : "0";
            _data.Save("accounts");
            _server.PushInfoChanged(acc);
            return R(200);
        }

        private ArrayList Service()
        {
            string key;
            if (A(0) == "FriendMatching")
            {
                key = "friend_matching";
            }
            else if (A(0) == "7")
            {
                key = "address_book";
            }
            else
            {
                return R(404, "未知的服务");
            }
            string want = A(1) == "1" ? "1" : "0";
            Hashtable acc = Me;
            if ((Wire.Get(acc, key) == "1" ? "1" : "0") == want)
            {
                return R(409, want == "1" ? "服务已开通" : "服务未开通");
            }
            acc[key] = want;
            _data.Save("accounts");
            return R(200);
        }

        private ArrayList SetPortrait()
        {
            byte[] data;
            try
            {
                data = Convert.FromBase64String(A(1));
            }
            catch (FormatException)
            {
                return R(400, "图片数据无效");
            }
            if (data.Length == 0)
            {
                return R(400, "图片数据无效");
            }
            Hashtable acc = Me;
            acc["portrait_data"] = A(1);
            acc["portrait_type"] = A(0);
            acc["portrait"] = Wire.Crc(data);
            _data.Save("accounts");
            _server.PushInfoChanged(acc);
            return R(200, acc["portrait"]);
        }

        #endregion

        #region Buddy groups

        private Hashtable GroupRecord(Hashtable g)
        {
            Hashtable r = new Hashtable();
            r["id"] = Wire.Get(g, "id");
            r["name"] = Wire.Get(g, "name");
            return r;
        }

        private Hashtable MyGroupByName(string name)
        {
            return _data.Find("groups", "owner", _uri, "name", name);
        }

        private ArrayList GroupAdd()
        {
            string name = A(0).Trim();
            if (name.Length == 0)
            {
                return R(400, "分组名称不能为空");
            }
            if (MyGroupByName(name) != null)
            {
                return R(409, "分组名称已存在");
            }
            ArrayList mine = _data.FindAll("groups", "owner", _uri);
            if (mine.Count >= ConfigInt("max_buddy_list", 20))
            {
                return R(403, "分组数已达上限");
            }
            int id = 1;
            foreach (Hashtable g in mine)
            {
                int n = Wire.GetInt(g, "id", 0);
                if (n >= id)
                {
                    id = n + 1;
                }
            }
            Hashtable grp = new Hashtable();
            grp["owner"] = _uri;
            grp["id"] = id.ToString();
            grp["name"] = name;
            _data.Table("groups").Add(grp);
            _data.Save("groups");
            return R(200, Wire.EncodeRecord(GroupRecord(grp)));
        }

        private ArrayList GroupDel()
        {
            Hashtable g = _data.Find("groups", "owner", _uri, "id", A(0));
            if (g == null)
            {
                return R(404, "分组不存在");
            }
            foreach (Hashtable e in _data.FindAll("buddies", "owner", _uri))
            {
                if (Array.IndexOf(Wire.Get(e, "groups").Split(' '), A(0)) >= 0)
                {
                    return R(403, "分组不为空");
                }
            }
            _data.Table("groups").Remove(g);
            _data.Save("groups");
            return R(200, Wire.EncodeRecord(GroupRecord(g)));
        }

        private ArrayList GroupRename()
        {
            Hashtable g = _data.Find("groups", "owner", _uri, "id", A(0));
            if (g == null)
            {
                return R(404, "分组不存在");
            }
            string name = A(1).Trim();
            if (name.Length == 0)
            {
                return R(400, "分组名称不能为空");
            }
            Hashtable other = MyGroupByName(name);
            if (other != null && other != g)
            {
                return R(409, "分组名称已存在");
            }
            g["name"] = name;
            _data.Save("groups");
            return R(200, Wire.EncodeRecord(GroupRecord(g)));
        }

        #endregion

        #region Buddies

        private ArrayList Contacts()
        {
            ArrayList groups = new ArrayList();
            foreach (Hashtable g in _data.FindAll("groups", "owner", _uri))
            {
                groups.Add(GroupRecord(g));
            }
            ArrayList users = new ArrayList();
            foreach (Hashtable e in _data.FindAll("buddies", "owner", _uri))
            {
                users.Add(UserOf(Wire.Get(e, "uri")));
            }
            ArrayList blocked = new ArrayList();
            foreach (Hashtable b in _data.FindAll("blacklist", "owner", _uri))
            {
                blocked.Add(UserOf(Wire.Get(b, "uri")));
            }
            ArrayList r = R(200);
            AddList(r, groups);
            AddList(r, users);
            AddList(r, blocked);
            return r;
        }

        private ArrayList ContactInfo()
        {
            Hashtable acc = _data.FindAccount(A(0));
            if (acc == null && _data.Find("buddies", "owner", _uri, "uri", A(0)) == null)
            {
                return R(404, "用户不存在");
            }
            return R(200, Wire.EncodeRecord(UserOf(A(0))));
        }

        private ArrayList BuddyAdd()
        {
            string uri = A(0);
            Hashtable target = _data.FindAccount(uri);
            if (_data.FindAll("buddies", "owner", _uri).Count >= ConfigInt("max_buddies", 300))
            {
                return R(403, "好友数已达上限");
            }
            if (target == null)
            {
                if (!uri.StartsWith("tel:") || uri.Length != 15 || !IsDigits(uri.Substring(4)))
                {
                    return R(404, "该飞信用户不存在");
                }
                if (_data.Find("buddies", "owner", _uri, "uri", uri) != null)
                {
                    return R(409, "已经是您的好友");
                }
                Hashtable m = Entry(_uri, uri, true);
                m["groups"] = A(1);
                m["local_name"] = A(2);
                m["relation"] = "mobile";
                _data.Save("buddies");
                return R(200, Wire.EncodeRecord(UserOf(uri)));
            }
            string turi = Wire.Get(target, "uri");
            if (turi == _uri)
            {
                return R(400, "不能添加自己为好友");
            }
            Hashtable mine = _data.Find("buddies", "owner", _uri, "uri", turi);
            if (mine != null && Wire.Get(mine, "relation") == "buddy")
            {
                return R(409, "已经是您的好友");
            }
            Hashtable auth = _server.AuthOf(turi, _uri);
            if (Wire.Get(auth, "added_me") == "rejected" || _server.Blocks(turi, _uri))
            {
                return R(403, "对方拒绝被添加为好友");
            }
            mine = Entry(_uri, turi, true);
            mine["groups"] = A(1);
            mine["local_name"] = A(2);
            mine["intro"] = A(3);
            mine["show_mobile"] = A(4) == "1" ? "1" : "0";
            Hashtable tel = _data.Find("buddies", "owner", _uri, "uri", "tel:" + Wire.Get(target, "mobile"));
            if (tel != null)
            {
                _data.Table("buddies").Remove(tel);
                mine["changed_uri"] = Wire.Get(tel, "uri");
            }
            if (Wire.Get(auth, "added_me") == "agreed")
            {
                mine["relation"] = "buddy";
                Hashtable theirs = Entry(turi, _uri, true);
                theirs["relation"] = "buddy";
                if (Wire.Get(theirs, "groups").Length == 0)
                {
                    ArrayList groups = _data.FindAll("groups", "owner", turi);
                    theirs["groups"] = groups.Count > 0 ? Wire.Get((Hashtable)groups[0], "id") : "";
                }
                _data.Save("buddies");
                _server.Notify(turi, "AddChatFriend", _uri, A(3));
                _server.PushPresenceTo(Me, turi);
                _server.PushPresenceTo(target, _uri);
            }
            else
            {
                mine["relation"] = "pending";
                _data.Save("buddies");
                _server.Notify(turi, "AddBuddyApplication", _uri, A(3));
            }
            return R(200, Wire.EncodeRecord(UserOf(turi)));
        }

        private ArrayList BuddyAnswer()
        {
            string asker = Canon(A(0));
            Hashtable theirs = _data.Find("buddies", "owner", asker, "uri", _uri);
            if (theirs == null || Wire.Get(theirs, "relation") != "pending")
            {
                return R(404, "没有该好友申请");
            }
            if (A(1) != "1")
            {
                theirs["relation"] = "refused";
                _data.Save("buddies");
                _server.Notify(asker, "ModifiedContact", _uri, null);
                return R(403, "已拒绝对方的好友申请");
            }
            theirs["relation"] = "buddy";
            Hashtable mine = Entry(_uri, asker, true);
            mine["relation"] = "buddy";
            mine["groups"] = A(2);
            mine["local_name"] = A(3);
            _data.Save("buddies");
            _server.Notify(asker, "AddedContact", _uri, null);
            Hashtable acc = _data.FindAccount(asker);
            if (acc != null)
            {
                _server.PushPresenceTo(Me, asker);
                _server.PushPresenceTo(acc, _uri);
            }
            return R(200, Wire.EncodeRecord(UserOf(asker)));
        }

        private ArrayList BuddyDel()
        {
            string uri = Canon(A(0));
            Hashtable mine = _data.Find("buddies", "owner", _uri, "uri", uri);
            if (mine == null)
            {
                return R(404, "不是您的好友");
            }
            Hashtable user = UserOf(uri);
            _data.Table("buddies").Remove(mine);
            Hashtable theirs = _data.Find("buddies", "owner", uri, "uri", _uri);
            if (theirs != null)
            {
                _server.Notify(uri, "DeleteChatFriend", _uri, null);
                _data.Table("buddies").Remove(theirs);
            }
            _data.Save("buddies");
            return R(200, Wire.EncodeRecord(user));
        }

        /// <summary>
        /// Invites a mobile number to open Fetion: recorded in invitations; a number that has an account already
        /// gets the invitation as a SYS notice (queued when offline).
        /// </summary>
        private ArrayList InviteRegister()
        {
            string mobile = A(0).StartsWith("tel:") ? A(0).Substring(4) : A(0);
            if (mobile.Length != 11 || !IsDigits(mobile))
            {
                return R(404, "手机号码无效");
            }
            string text = A(1).Length > 0 ? A(1) : "邀请您开通飞信";
            Hashtable inv = new Hashtable();
            inv["owner"] = _uri;
            inv["mobile"] = mobile;
            inv["text"] = text;
            inv["time"] = Server.Now();
            _data.Table("invitations").Add(inv);
            _data.Save("invitations");
            Hashtable acc = _data.Find("accounts", "mobile", mobile);
            if (acc != null)
            {
                string to = Wire.Get(acc, "uri");
                string notice = MyNick + "(" + Wire.Get(Me, "sid") + ")：" + text;
                if (!_server.Push(to, "SYS", notice, "sip:10000@fetion.com.cn"))
                {
                    Hashtable q = new Hashtable();
                    q["to"] = to;
                    q["kind"] = "sys";
                    q["from"] = "sip:10000@fetion.com.cn";
                    q["text"] = notice;
                    q["time"] = Server.Now();
                    _data.Table("offline").Add(q);
                    _data.Save("offline");
                }
            }
            return R(200);
        }

        /// <summary>BUDDY_GROUPS / BUDDY_LOCALNAME: sets one field of my entry.</summary>
        private ArrayList BuddyEdit(string field)
        {
            string uri = Canon(A(0));
            Hashtable mine = _data.Find("buddies", "owner", _uri, "uri", uri);
            if (mine == null)
            {
                return R(404, "不是您的好友");
            }
            mine[field] = A(1);
            _data.Save("buddies");
            return R(200, Wire.EncodeRecord(UserOf(uri)));
        }

        private ArrayList Block()
        {
            int next;
            ArrayList uris = List(0, out next);
            if (uris.Count == 0)
            {
                return R(400, "没有指定用户");
            }
            if (_data.FindAll("blacklist", "owner", _uri).Count + uris.Count > ConfigInt("max_blacklist", 100))
            {
                return R(403, "黑名单已满");
            }
            string first = null;
            foreach (string u in uris)
            {
                string uri = Canon(u);
                if (first == null)
                {
                    first = uri;
                }
                if (uri == _uri || _server.Blocks(_uri, uri))
                {
                    continue;
                }
                Hashtable b = new Hashtable();
                b["owner"] = _uri;
                b["uri"] = uri;
                _data.Table("blacklist").Add(b);
                _server.Push(uri, "PRESENCE", _uri, "0", "", Wire.Get(Me, "impresa"));
            }
            _data.Save("blacklist");
            return R(200, Wire.EncodeRecord(UserOf(first)));
        }

        private ArrayList Unblock()
        {
            string uri = Canon(A(0));
            Hashtable b = _data.Find("blacklist", "owner", _uri, "uri", uri);
            if (b == null)
            {
                return R(404, "不在黑名单中");
            }
            _data.Table("blacklist").Remove(b);
            _data.Save("blacklist");
            _server.PushPresenceTo(Me, uri);
            return R(200, Wire.EncodeRecord(UserOf(uri)));
        }

        private ArrayList Match()
        {
            if (Wire.Get(Me, "friend_matching") != "1")
            {
                return R(4019, "您尚未开通好友匹配服务");
            }
            int pageSize;
            if (!int.TryParse(A(0), out pageSize) || pageSize <= 0)
            {
                pageSize = 10;
            }
            string nick = A(1);
            int startAge, endAge;
            if (!int.TryParse(A(2), out startAge)) startAge = 0;
            if (!int.TryParse(A(3), out endAge)) endAge = 1000;
            ArrayList found = new ArrayList();
            foreach (Hashtable acc in _data.Table("accounts"))
            {
                string uri = Wire.Get(acc, "uri");
                if (uri == _uri || Wire.Get(acc, "friend_matching") != "1")
                {
                    continue;
                }
                if (nick.Length > 0 && Wire.Get(acc, "nick").ToLower().IndexOf(nick.ToLower()) < 0)
                {
                    continue;
                }
                int age = Wire.GetInt(acc, "age", -1);
                if ((A(2).Length > 0 || A(3).Length > 0) && (age < startAge || age > endAge))
                {
                    continue;
                }
                if ((A(4) == "1" || A(4) == "2") && Wire.Get(acc, "gender") != A(4))
                {
                    continue;
                }
                DateTime born;
                if ((A(5).Length > 0 && !(DateTime.TryParse(Wire.Get(acc, "birthday"), out born) && born.Month + "/" + born.Day == A(5)))
                    || (A(6).Length > 0 && Wire.Get(acc, "province") != A(6))
                    || (A(7).Length > 0 && Wire.Get(acc, "city") != A(7)))
                {
                    continue;
                }
                bool online = _server.StatusFor(acc, _uri) != "0";
                if ((A(8) == "1" && !online) || (A(8) == "0" && online))
                {
                    continue;
                }
                bool portrait = Wire.Get(acc, "portrait").Length > 0;
                if ((A(9) == "1" && !portrait) || (A(9) == "0" && portrait))
                {
                    continue;
                }
                found.Add(UserOf(uri));
                if (found.Count >= pageSize)
                {
                    break;
                }
            }
            ArrayList r = R(200);
            AddList(r, found);
            return r;
        }

        #endregion

        #region Permissions

        private static readonly string[] AuthNames = new string[]
        {
            "birthday", "business", "contact", "email", "phone", "added_me", "mobile_chat"
        };

        /// <summary>Stores an AUTH record (target "" = global) as a new version.</summary>
        private ArrayList PermSet(Hashtable rec, string target)
        {
            Hashtable a = _data.Find("auth", "owner", _uri, "target", target);
            if (a == null)
            {
                a = new Hashtable();
                a["owner"] = _uri;
                a["target"] = target;
                a["version"] = "0";
                _data.Table("auth").Add(a);
            }
            foreach (string n in AuthNames)
            {
                if (Wire.Get(rec, n).Length > 0)
                {
                    a[n] = Wire.Get(rec, n);
                }
            }
            a["version"] = (Wire.GetInt(a, "version", 0) + 1).ToString();
            _data.Save("auth");
            return R(200, a["version"]);
        }

        private ArrayList PermContactGet()
        {
            int next;
            ArrayList uris = List(0, out next);
            ArrayList list = new ArrayList();
            foreach (string u in uris)
            {
                Hashtable a = _server.AuthOf(_uri, Canon(u));
                a["uri"] = u;
                list.Add(a);
            }
            ArrayList r = R(200);
            AddList(r, list);
            return r;
        }

        private ArrayList PermContactSet()
        {
            int next;
            ArrayList recs = List(0, out next);
            foreach (string s in recs)
            {
                Hashtable rec = Wire.DecodeRecord(s);
                string target = Canon(Wire.Get(rec, "uri"));
                if (target.Length == 0)
                {
                    return R(400, "缺少联系人");
                }
                PermSet(rec, target);
            }
            return R(200);
        }

        #endregion

        #region Sessions and messages

        private Session FindSession(string id)
        {
            Session s = _server.Sessions[id] as Session;
            if (s == null || !s.Members.Contains(_uri))
            {
                return null;
            }
            return s;
        }

        private bool IsPgMember(string group, string uri)
        {
            Hashtable m = _data.Find("pgmembers", "group", group, "uri", uri);
            return m != null && Wire.Get(m, "status") == "member";
        }

        private ArrayList SessionOpen()
        {
            int next;
            ArrayList uris = List(0, out next);
            if (uris.Count == 0)
            {
                return R(400, "没有会话对象");
            }
            Hashtable group = uris.Count == 1 ? _data.Find("pggroups", "uri", (string)uris[0]) : null;
            Session s;
            if (group != null)
            {
                string gu = Wire.Get(group, "uri");
                if (!IsPgMember(gu, _uri))
                {
                    return R(403, "您不是该群成员");
                }
                s = null;
                foreach (Session x in _server.Sessions.Values)
                {
                    if (x.GroupUri == gu)
                    {
                        s = x;
                    }
                }
                if (s == null)
                {
                    s = new Session();
                    s.Id = _server.NextId();
                    s.GroupUri = gu;
                    s.Multi = true;
                    _server.Sessions[s.Id] = s;
                }
                if (!s.Members.Contains(_uri))
                {
                    s.Members.Add(_uri);
                }
                return R(200, s.Id);
            }
            s = new Session();
            s.Id = _server.NextId();
            s.Members.Add(_uri);
            foreach (string u in uris)
            {
                string c = Canon(u);
                if (c != _uri && !s.Members.Contains(c))
                {
                    s.Members.Add(c);
                }
            }
            if (s.Members.Count < 2)
            {
                return R(400, "没有会话对象");
            }
            s.Multi = s.Members.Count > 2;
            _server.Sessions[s.Id] = s;
            if (s.Multi)
            {
                foreach (string m in s.Members)
                {
                    if (m != _uri)
                    {
                        PushInvited(m, s);
                    }
                }
            }
            return R(200, s.Id);
        }

        private void PushInvited(string to, Session s)
        {
            ArrayList f = new ArrayList();
            f.Add("SESSION_INVITED");
            f.Add(s.Id);
            f.Add(_uri);
            f.Add(s.Multi ? "1" : "0");
            f.Add(s.Members.Count.ToString());
            f.AddRange(s.Members);
            _server.Push(to, f.ToArray());
        }

        private ArrayList SessionAdd()
        {
            Session s = FindSession(A(0));
            if (s == null)
            {
                return R(404, "会话不存在");
            }
            if (s.GroupUri.Length > 0)
            {
                return R(403, "群会话不能邀请");
            }
            int next;
            ArrayList uris = List(1, out next);
            bool wasMulti = s.Multi;
            ArrayList added = new ArrayList();
            foreach (string u in uris)
            {
                string c = Canon(u);
                if (!s.Members.Contains(c))
                {
                    s.Members.Add(c);
                    added.Add(c);
                }
            }
            s.Multi = true;
            if (!wasMulti && added.Count > 0)
            {
                foreach (string m in s.Members)
                {
                    if (m != _uri && !added.Contains(m))
                    {
                        PushInvited(m, s);
                    }
                }
            }
            foreach (string c in added)
            {
                Hashtable acc = _data.FindAccount(c);
                string nick = acc == null ? c : Wire.Get(acc, "nick");
                foreach (string m in s.Members)
                {
                    if (!added.Contains(m))
                    {
                        _server.Push(m, "SESSION_JOINED", s.Id, c, nick, nick + "加入了对话");
                    }
                }
                PushInvited(c, s);
            }
            return R(200);
        }

        private ArrayList SessionBye()
        {
            Session s = FindSession(A(0));
            if (s == null)
            {
                return R(404, "会话不存在");
            }
            _server.LeaveSession(s, _uri, MyNick + "离开了对话");
            return R(200);
        }

        private ArrayList MsgSend()
        {
            Session s = FindSession(A(0));
            if (s == null)
            {
                return R(404, "会话不存在");
            }
            string text = A(1);
            bool viaSms = A(2) == "1";
            if (text.Length > ConfigInt(viaSms ? "max_sms_length" : "max_msg_length", 1000))
            {
                return R(4335, "消息过长");
            }
            string time = Server.Now();
            if (s.GroupUri.Length > 0)
            {
                if (!IsPgMember(s.GroupUri, _uri))
                {
                    return R(403, "您不是该群成员");
                }
                // only to the members in the group's session (who blocked the group left it; offline members miss it)
                foreach (string u in new ArrayList(s.Members))
                {
                    if (u != _uri && IsPgMember(s.GroupUri, u))
                    {
                        _server.Push(u, "MSG", s.Id, _uri, MyNick, text, "1", s.GroupUri, time, "0", "1", s.GroupUri);
                    }
                }
                return R(200);
            }
            if (!s.Multi)
            {
                string other = (string)s.Members[0] == _uri ? (string)s.Members[1] : (string)s.Members[0];
                if (_server.Blocks(other, _uri))
                {
                    return R(4334, "对方拒绝接收您的消息");
                }
            }
            ArrayList f = new ArrayList();
            f.Add("MSG");
            f.Add(s.Id);
            f.Add(_uri);
            f.Add(MyNick);
            f.Add(text);
            f.Add(s.Multi ? "1" : "0");
            f.Add("");
            f.Add(time);
            f.Add(viaSms ? "1" : "0");
            f.Add(s.Members.Count.ToString());
            f.AddRange(s.Members);
            foreach (string m in s.Members)
            {
                if (m == _uri || _server.Blocks(m, _uri))
                {
                    continue;
                }
                if (!_server.Push(m, f.ToArray()) && _data.FindAccount(m) != null)
                {
                    _server.QueueMessage(m, _uri, MyNick, text, viaSms);
                }
            }
            return R(200);
        }

        private ArrayList Options()
        {
            Hashtable acc = _data.FindAccount(A(0));
            if (acc == null)
            {
                return R(404, "用户不存在");
            }
            string voice = Wire.Get(acc, "voiceclip");
            return R(200, voice == "0" ? "0" : "1", Wire.Get(acc, "share"));
        }

        #endregion

        #region Files

        private ArrayList FileSend()
        {
            Session s = FindSession(A(0));
            if (s == null)
            {
                return R(404, "会话不存在");
            }
            string name = A(2);
            string ext = Path.GetExtension(name).TrimStart('.').ToLower();
            foreach (string bad in _data.Config("forbidden_share_content_type", "").ToLower().Split(',', ' '))
            {
                if (bad.Length > 0 && bad.TrimStart('.') == ext)
                {
                    return R(403, "不允许发送该类型的文件");
                }
            }
            byte[] data;
            try
            {
                data = Convert.FromBase64String(A(5));
            }
            catch (FormatException)
            {
                return R(400, "文件数据无效");
            }
            OfferedFile file = new OfferedFile();
            file.Url = "fetion-file:" + _server.NextId();
            file.Name = name;
            file.Data = data;
            file.From = _uri;
            if (A(1).Length > 0)
            {
                file.To.Add(Canon(A(1)));
            }
            else
            {
                foreach (string m in s.Members)
                {
                    if (m != _uri)
                    {
                        file.To.Add(m);
                    }
                }
            }
            int reached = 0;
            foreach (string to in file.To)
            {
                if (!_server.Blocks(to, _uri) && _server.Push(to, "FILE_OFFER", s.Id, _uri, name, data.Length.ToString(), file.Url, A(4) == "1" ? "1" : "0"))
                {
                    reached++;
                }
            }
            if (reached == 0)
            {
                return R(480, "对方不在线，无法接收文件");
            }
            _server.Files[file.Url] = file;
            return R(200, file.Url);
        }

        private ArrayList FileGet()
        {
            OfferedFile file = _server.Files[A(0)] as OfferedFile;
            if (file == null || (!file.To.Contains(_uri) && file.From != _uri))
            {
                return R(404, "文件已取消或不存在");
            }
            return R(200, file.Name, Convert.ToBase64String(file.Data));
        }

        private ArrayList FileCancel()
        {
            OfferedFile file = _server.Files[A(0)] as OfferedFile;
            if (file == null)
            {
                return R(404, "文件已取消或不存在");
            }
            _server.Files.Remove(file.Url);
            if (file.From == _uri)
            {
                foreach (string to in file.To)
                {
                    _server.Push(to, "FILE_STATE", file.Url, "cancel");
                }
            }
            else
            {
                _server.Push(file.From, "FILE_STATE", file.Url, "cancel");
            }
            return R(200);
        }

        #endregion

        #region IVR

        private ArrayList IvrStart()
        {
            int next;
            ArrayList uris = List(0, out next);
            IvrCall call = new IvrCall();
            call.Inviter = _uri;
            foreach (string u in uris)
            {
                Hashtable acc = _data.FindAccount(u);
                if (acc == null)
                {
                    return R(404, "用户不存在：" + u);
                }
                string c = Wire.Get(acc, "uri");
                if (c != _uri && !call.Invitees.Contains(c))
                {
                    call.Invitees.Add(c);
                }
            }
            if (call.Invitees.Count == 0)
            {
                return R(400, "没有被邀请人");
            }
            if (call.Invitees.Count + 1 > ConfigInt("max_ivr_participants", 8))
            {
                return R(403, "参与人数已达上限");
            }
            call.Id = _server.NextId();
            _server.IvrCalls[call.Id] = call;
            foreach (string invitee in call.Invitees)
            {
                string mc = Wire.Get(_server.AuthOf(invitee, _uri), "mobile_chat");
                bool auto = mc == "all" || mc == "to_mobile";
                if (_server.Push(invitee, "IVR_INVITED", call.Id, _uri, auto ? "1" : "0") && auto)
                {
                    call.Answers[invitee] = "accept";
                    _server.Push(_uri, "IVR_STATE", call.Id, "accept", invitee);
                }
            }
            call.AnswerTimer = new Timer(new TimerCallback(_server.IvrTimeout), call, ConfigInt("ivr_timeout", 60) * 1000, Timeout.Infinite);
            return R(200, call.Id);
        }

        private ArrayList IvrAnswer()
        {
            IvrCall call = _server.IvrCalls[A(0)] as IvrCall;
            if (call == null)
            {
                return R(404, "呼叫已结束");
            }
            if (!call.Invitees.Contains(_uri))
            {
                return R(403, "您不在此呼叫中");
            }
            bool accept = A(1) == "1";
            call.Answers[_uri] = accept ? "accept" : "reject";
            _server.Push(call.Inviter, "IVR_STATE", call.Id, accept ? "accept" : "reject", _uri);
            if (!accept)
            {
                bool allRejected = true;
                foreach (string invitee in call.Invitees)
                {
                    if (Wire.Get(call.Answers, invitee) != "reject")
                    {
                        allRejected = false;
                    }
                }
                if (allRejected)
                {
                    _server.Push(call.Inviter, "IVR_STATE", call.Id, "allrejected", "");
                    _server.EndIvr(call);
                }
            }
            return R(200);
        }

        private ArrayList IvrCancel()
        {
            IvrCall call = _server.IvrCalls[A(0)] as IvrCall;
            if (call == null)
            {
                return R(404, "呼叫已结束");
            }
            if (call.Inviter != _uri && !call.Invitees.Contains(_uri))
            {
                return R(403, "您不在此呼叫中");
            }
            _server.CancelIvr(call, _uri);
            return R(200);
        }

        #endregion

        #region PG groups

        private ArrayList PgList()
        {
            ArrayList list = new ArrayList();
            foreach (Hashtable m in _data.FindAll("pgmembers", "uri", _uri))
            {
                string st = Wire.Get(m, "status");
                Hashtable g = _data.Find("pggroups", "uri", Wire.Get(m, "group"));
                if (g != null && (st == "member" || st == "pending"))
                {
                    list.Add(_server.PgFor(g, _uri, null));
                }
            }
            ArrayList r = R(200);
            AddList(r, list);
            return r;
        }

        private ArrayList PgSearch()
        {
            string number = A(0);
            string cat = A(1);
            string sub = A(2);
            string key = A(3).ToLower();
            int page;
            if (!int.TryParse(A(4), out page) || page < 1)
            {
                page = 1;
            }
            ArrayList hits = new ArrayList();
            foreach (Hashtable g in _data.Table("pggroups"))
            {
                if (number.Length > 0)
                {
                    if (Wire.Get(g, "sid") == number || Wire.Get(g, "uri") == number)
                    {
                        hits.Add(g);
                    }
                    continue;
                }
                string gc = Wire.Get(g, "category");
                if (sub.Length > 0 && gc != sub)
                {
                    continue;
                }
                if (sub.Length == 0 && cat.Length > 0 && gc != cat)
                {
                    Hashtable c = _data.Find("categories", "id", gc);
                    if (c == null || Wire.Get(c, "parent") != cat)
                    {
                        continue;
                    }
                }
                if (key.Length > 0 && Wire.Get(g, "name").ToLower().IndexOf(key) < 0 && Wire.Get(g, "intro").ToLower().IndexOf(key) < 0)
                {
                    continue;
                }
                hits.Add(g);
            }
            ArrayList list = new ArrayList();
            for (int i = (page - 1) * 10; i < hits.Count && list.Count < 10; i++)
            {
                list.Add(_server.PgFor((Hashtable)hits[i], _uri, null));
            }
            ArrayList r = R(200);
            AddList(r, list);
            r.Add(hits.Count.ToString());
            return r;
        }

        private ArrayList PgApply()
        {
            Hashtable g = _data.Find("pggroups", "uri", A(0));
            if (g == null)
            {
                return R(404, "群不存在");
            }
            string gu = Wire.Get(g, "uri");
            Hashtable m = _data.Find("pgmembers", "group", gu, "uri", _uri);
            if (m != null && Wire.Get(m, "status") == "member")
            {
                return R(409, "您已是该群成员");
            }
            if (m != null && Wire.Get(m, "status") == "pending")
            {
                return R(409, "您的申请正在等待审核");
            }
            string validate = Wire.Get(g, "validate");
            if (validate == "forbidden")
            {
                return R(403, "该群不允许加入");
            }
            Hashtable pg = _server.PgFor(g, _uri, _uri);
            if (Wire.GetInt(pg, "count", 0) >= Wire.GetInt(g, "limit", 500))
            {
                return R(403, "该群成员已满");
            }
            if (m == null)
            {
                m = new Hashtable();
                m["group"] = gu;
                m["uri"] = _uri;
                m["role"] = "member";
                _data.Table("pgmembers").Add(m);
            }
            m["nick"] = A(1).Length > 0 ? A(1) : MyNick;
            m["desc"] = A(2);
            m["status"] = validate == "approve" ? "pending" : "member";
            _data.Save("pgmembers");
            if (Wire.Get(m, "status") == "member")
            {
                _server.PushPgEvent(g, "JoinPGGroupSuccess", _uri, _uri);
            }
            return R(200, Wire.EncodeRecord(_server.PgFor(g, _uri, _uri)));
        }

        private ArrayList PgQuit()
        {
            Hashtable g = _data.Find("pggroups", "uri", A(0));
            Hashtable m = g == null ? null : _data.Find("pgmembers", "group", Wire.Get(g, "uri"), "uri", _uri);
            if (m == null)
            {
                return R(404, "您不是该群成员");
            }
            if (Wire.Get(m, "role") == "owner")
            {
                return R(403, "群主不能退出群");
            }
            _data.Table("pgmembers").Remove(m);
            _data.Save("pgmembers");
            foreach (Session s in new ArrayList(_server.Sessions.Values))
            {
                if (s.GroupUri == Wire.Get(g, "uri") && s.Members.Contains(_uri))
                {
                    _server.LeaveSession(s, _uri, "");
                }
            }
            _server.PushPgEvent(g, "PresenceChanged", _uri, _uri);
            return R(200, Wire.EncodeRecord(_server.PgFor(g, _uri, _uri)));
        }

        private ArrayList PgPortrait()
        {
            Hashtable g = _data.Find("pggroups", "uri", A(0));
            if (g == null)
            {
                return R(404, "群不存在");
            }
            if (Wire.Get(g, "portrait_data").Length > 0)
            {
                return R(200, Wire.Get(g, "portrait_data"));
            }
            int size = A(1) == "Large" ? 96 : 48;
            int color = Wire.GetInt(g, "color", 0x3399cc);
            return R(200, Convert.ToBase64String(Wire.BlankBitmap(size, size, color)));
        }

        private ArrayList PgCategories()
        {
            ArrayList list = new ArrayList();
            foreach (Hashtable c in _data.Table("categories"))
            {
                Hashtable r = new Hashtable();
                r["id"] = Wire.Get(c, "id");
                r["name"] = Wire.Get(c, "name");
                r["parent"] = Wire.Get(c, "parent");
                list.Add(r);
            }
            ArrayList reply = R(200);
            AddList(reply, list);
            return reply;
        }

        #endregion

        #region Texts, news, address book, update

        private ArrayList GeneralInfo()
        {
            foreach (Hashtable t in _data.FindAll("servicetexts", "type", A(0)))
            {
                string svc = Wire.Get(t, "service");
                if (svc.Length == 0 || svc == A(1))
                {
                    return R(200, Wire.Get(t, "text"));
                }
            }
            return R(404, "没有该说明");
        }

        private ArrayList NewsGet()
        {
            Hashtable n = _data.Find("news", "id", A(0));
            if (n == null)
            {
                return R(404, "资讯不存在");
            }
            string id = Wire.Get(n, "id");
            if (Wire.Get(n, "type") == "1")
            {
                Hashtable head = NewsHead(n);
                ArrayList parts = new ArrayList();
                foreach (string line in SplitLines(Wire.Get(n, "body")))
                {
                    Hashtable p = new Hashtable();
                    if (line.StartsWith("[pic ") && line.EndsWith("]"))
                    {
                        string[] w = line.Substring(5, line.Length - 6).Split(' ');
                        p["kind"] = "pic";
                        p["url"] = w[0];
                        p["width"] = w.Length > 1 ? w[1] : "0";
                        p["height"] = w.Length > 2 ? w[2] : "0";
                    }
                    else
                    {
                        p["kind"] = "text";
                        p["text"] = line;
                    }
                    parts.Add(p);
                }
                ArrayList ra = R(200, "article", Wire.EncodeRecord(head));
                AddList(ra, parts);
                return ra;
            }
            ArrayList children = new ArrayList();
            foreach (Hashtable c in _data.FindAll("news", "pid", id))
            {
                if (Wire.Get(c, "id") != id)
                {
                    children.Add(NewsHead(c));
                }
            }
            ArrayList r = R(200, "catalog", Wire.EncodeRecord(NewsHead(n)));
            AddList(r, children);
            return r;
        }

        private static Hashtable NewsHead(Hashtable n)
        {
            Hashtable h = new Hashtable();
            h["id"] = Wire.Get(n, "id");
            h["pid"] = Wire.Get(n, "pid");
            h["title"] = Wire.Get(n, "title");
            h["type"] = Wire.Get(n, "type") == "1" ? "1" : "0";
            h["icon"] = Wire.Get(n, "icon");
            h["time"] = Wire.Get(n, "time");
            return h;
        }

        private ArrayList NewsIcon()
        {
            Hashtable icon = _data.Find("newsicons", "url", A(0));
            if (icon == null)
            {
                return R(404, "图片不存在");
            }
            byte[] bmp = Wire.BlankBitmap(Wire.GetInt(icon, "width", 32), Wire.GetInt(icon, "height", 32), Wire.GetInt(icon, "color", 0xcccccc));
            return R(200, Convert.ToBase64String(bmp));
        }

        private ArrayList AbookUpload()
        {
            if (Wire.Get(Me, "address_book") != "1")
            {
                return R(403, "您尚未开通通讯录备份服务");
            }
            int next;
            ArrayList recs = List(0, out next);
            _data.RemoveAll("addressbooks", "owner", _uri);
            foreach (string s in recs)
            {
                Hashtable e = Wire.DecodeRecord(s);
                e["owner"] = _uri;
                _data.Table("addressbooks").Add(e);
            }
            _data.Save("addressbooks");
            return R(200, recs.Count.ToString());
        }

        private ArrayList AbookGet()
        {
            ArrayList rows = _data.FindAll("addressbooks", "owner", _uri);
            if (rows.Count == 0)
            {
                return R(404, "服务器上没有您的通讯录");
            }
            ArrayList list = new ArrayList();
            foreach (Hashtable row in rows)
            {
                Hashtable e = (Hashtable)row.Clone();
                e.Remove("owner");
                list.Add(e);
            }
            ArrayList r = R(200);
            AddList(r, list);
            return r;
        }

        private ArrayList AppUpdate()
        {
            string path = Path.Combine(_data.Folder, "update.cab");
            if (A(0) != _data.Config("update_url", "") || !File.Exists(path))
            {
                return R(404, "没有可用的升级包");
            }
            return R(200, Convert.ToBase64String(File.ReadAllBytes(path)));
        }

        #endregion
    }
}
