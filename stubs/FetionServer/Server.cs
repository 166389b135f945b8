// Stand-in for the Fetion servers (stubs/FetionServer): what lives in memory (connections, sessions, IVR calls,
// offered files) and the helpers every operation shares (USER records, presence, pushes, offline queue).
using System;
using System.Collections;
using System.Threading;

namespace FetionServer
{
    /// <summary>一个会话：一对一、多方，或一个飞信群的聊天通道。</summary>
    public class Session
    {
        public string Id;
        public ArrayList Members = new ArrayList();
        public string GroupUri = "";
        public bool Multi;
    }

    /// <summary>一次 IVR（语音会议）呼叫。</summary>
    public class IvrCall
    {
        public string Id;
        public string Inviter;
        public ArrayList Invitees = new ArrayList();
        /// <summary>invitee uri → "accept" / "reject"; absent = not answered yet.</summary>
        public Hashtable Answers = new Hashtable();
        public Timer AnswerTimer;
    }

    /// <summary>一个上传待取的文件。</summary>
    public class OfferedFile
    {
        public string Url;
        public string Name;
        public byte[] Data;
        public string From;
        public ArrayList To = new ArrayList();
    }

    /// <summary>
    /// 服务器的共享状态。所有请求在 Sync 锁内处理，推送也只在锁内发出。
    /// </summary>
    public class Server
    {
        #region State

        public readonly object Sync = new object();
        public Store Data;
        /// <summary>uri → Connection of the users logged in.</summary>
        public Hashtable Online = new Hashtable();
        public Hashtable Sessions = new Hashtable();
        public Hashtable IvrCalls = new Hashtable();
        public Hashtable Files = new Hashtable();
        private int _nextId = 1000;

        public Server(Store data)
        {
            Data = data;
        }

        /// <summary>A fresh id for sessions, IVR calls and file urls.</summary>
        public string NextId()
        {
            _nextId++;
            return _nextId.ToString();
        }

        public static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        #endregion

        #region Pushes

        /// <summary>Pushes an event line to a user when he is online; returns whether he was.</summary>
        public bool Push(string uri, params object[] fields)
        {
            Connection c = Online[uri] as Connection;
            if (c == null)
            {
                return false;
            }
            c.SendFields(new ArrayList(fields));
            return true;
        }

        /// <summary>Owners (uris) that have uri in their buddy list as a buddy.</summary>
        public ArrayList Watchers(string uri)
        {
            ArrayList list = new ArrayList();
            foreach (Hashtable e in Data.FindAll("buddies", "uri", uri))
            {
                if (Wire.Get(e, "relation") == "buddy")
                {
                    list.Add(Wire.Get(e, "owner"));
                }
            }
            return list;
        }

        /// <summary>Whether owner has uri in his blacklist.</summary>
        public bool Blocks(string owner, string uri)
        {
            return Data.Find("blacklist", "owner", owner, "uri", uri) != null;
        }

        /// <summary>The presence code of acc as viewer sees it (0 = offline).</summary>
        public string StatusFor(Hashtable acc, string viewer)
        {
            string uri = Wire.Get(acc, "uri");
            if (!Online.ContainsKey(uri) || Wire.Get(acc, "hidden") == "1" || Blocks(uri, viewer))
            {
                return "0";
            }
            string st = Wire.Get(acc, "status");
            return st.Length == 0 ? "400" : st;
        }

        /// <summary>Sends the PRESENCE of acc to every online watcher.</summary>
        public void PushPresence(Hashtable acc)
        {
            string uri = Wire.Get(acc, "uri");
            foreach (string w in Watchers(uri))
            {
                PushPresenceTo(acc, w);
            }
        }

        public void PushPresenceTo(Hashtable acc, string viewer)
        {
            string status = StatusFor(acc, viewer);
            Push(viewer, "PRESENCE", Wire.Get(acc, "uri"), status, DeviceFor(acc, status), Wire.Get(acc, "impresa"));
        }

        /// <summary>The device acc is logged in with; "" while viewer sees him offline (the client groups by it).</summary>
        public string DeviceFor(Hashtable acc, string status)
        {
            return status == "0" ? "" : Wire.Get(acc, "device");
        }

        /// <summary>Sends INFO_CHANGED (acc's USER as each watcher sees it) to the online watchers.</summary>
        public void PushInfoChanged(Hashtable acc)
        {
            string uri = Wire.Get(acc, "uri");
            foreach (string w in Watchers(uri))
            {
                if (Online.ContainsKey(w))
                {
                    Push(w, "INFO_CHANGED", Wire.EncodeRecord(UserFor(acc, w, Data.Find("buddies", "owner", w, "uri", uri))));
                }
            }
        }

        /// <summary>Pushes a CONTACT_NOTIFY now, or queues it until the user logs in.</summary>
        public void Notify(string to, string kind, string about, string intro)
        {
            Hashtable acc = Data.FindAccount(about);
            Hashtable entry = Data.Find("buddies", "owner", to, "uri", about);
            if (Online.ContainsKey(to))
            {
                Hashtable user = acc != null ? UserFor(acc, to, entry) : MobileUser(about, entry);
                Push(to, "CONTACT_NOTIFY", kind, Wire.EncodeRecord(user), intro == null ? "" : intro);
                return;
            }
            Hashtable q = new Hashtable();
            q["to"] = to;
            q["kind"] = "notify";
            q["notify"] = kind;
            q["from"] = about;
            q["intro"] = intro == null ? "" : intro;
            q["time"] = Now();
            Data.Table("offline").Add(q);
            Data.Save("offline");
        }

        /// <summary>Queues a text message for an offline user.</summary>
        public void QueueMessage(string to, string from, string nick, string text, bool viaSms)
        {
            Hashtable q = new Hashtable();
            q["to"] = to;
            q["kind"] = "msg";
            q["from"] = from;
            q["nick"] = nick;
            q["text"] = text;
            q["time"] = Now();
            q["via_sms"] = viaSms ? "1" : "0";
            Data.Table("offline").Add(q);
            Data.Save("offline");
        }

        #endregion

        #region USER records

        private static readonly string[] PublicFields = new string[]
        {
            "uri", "sid", "mobile", "nick", "impresa", "gender", "device", "portrait", "name", "province", "city",
            "birthday", "birthday_valid", "age", "blood", "animal", "email", "email_personal", "email_work",
            "email_other", "phone_work", "phone_home", "phone_other", "company", "website", "job", "score_level",
            "score_value", "mobile_status", "color_ring", "voiceclip", "share", "accept_sms", "ivr_enabled",
            "enable_group", "provisioning"
        };

        /// <summary>Fields each AUTH item hides when rejected.</summary>
        private static readonly string[][] AuthFields = new string[][]
        {
            new string[] { "birthday", "birthday", "birthday_valid", "age", "animal" },
            new string[] { "business", "company", "job", "phone_work", "email_work", "website" },
            new string[] { "contact", "phone_home", "phone_other", "email_personal", "email_other" },
            new string[] { "email", "email" },
            new string[] { "phone", "mobile" }
        };

        /// <summary>
        /// The USER record of acc as viewer sees it: presence, the fields acc's AUTH lets viewer see, and the
        /// viewer's own entry (local name, groups, relation) when entry is given.
        /// </summary>
        public Hashtable UserFor(Hashtable acc, string viewer, Hashtable entry)
        {
            Hashtable u = new Hashtable();
            foreach (string f in PublicFields)
            {
                u[f] = Wire.Get(acc, f);
            }
            string uri = Wire.Get(acc, "uri");
            u["status"] = viewer == uri ? (Wire.Get(acc, "status").Length == 0 ? "400" : Wire.Get(acc, "status")) : StatusFor(acc, viewer);
            if (viewer != uri)
            {
                u["device"] = DeviceFor(acc, (string)u["status"]);
                Hashtable auth = AuthOf(uri, viewer);
                foreach (string[] item in AuthFields)
                {
                    if (Wire.Get(auth, item[0]) == "rejected")
                    {
                        for (int i = 1; i < item.Length; i++)
                        {
                            u[item[i]] = "";
                        }
                    }
                }
            }
            AddEntry(u, viewer, entry);
            return u;
        }

        /// <summary>The USER record of a mobile buddy (a tel: number without account).</summary>
        public Hashtable MobileUser(string uri, Hashtable entry)
        {
            Hashtable u = new Hashtable();
            u["uri"] = uri;
            u["mobile"] = uri.StartsWith("tel:") ? uri.Substring(4) : "";
            u["nick"] = u["mobile"];
            u["status"] = "0";
            u["device"] = "";
            AddEntry(u, entry == null ? "" : Wire.Get(entry, "owner"), entry);
            return u;
        }

        private void AddEntry(Hashtable u, string viewer, Hashtable entry)
        {
            if (entry != null)
            {
                u["local_name"] = Wire.Get(entry, "local_name");
                u["groups"] = Wire.Get(entry, "groups");
                u["relation"] = Wire.Get(entry, "relation");
                u["changed_uri"] = Wire.Get(entry, "changed_uri");
            }
            string rel = Wire.Get(u, "relation");
            if (viewer == Wire.Get(u, "uri"))
            {
                u["friend_type"] = "self";
                return;
            }
            u["friend_type"] = Blocks(viewer, Wire.Get(u, "uri")) ? "blocked" : (rel.Length == 0 ? "stranger" : rel);
        }

        /// <summary>The AUTH that owner gives target: his per-contact one, else his global one, else defaults.</summary>
        public Hashtable AuthOf(string owner, string target)
        {
            Hashtable a = Data.Find("auth", "owner", owner, "target", target);
            if (a == null)
            {
                a = Data.Find("auth", "owner", owner, "target", "");
            }
            Hashtable r = new Hashtable();
            r["uri"] = target;
            r["version"] = a == null ? "0" : Wire.Get(a, "version");
            string[] names = new string[] { "birthday", "business", "contact", "email", "phone" };
            foreach (string n in names)
            {
                string v = a == null ? "" : Wire.Get(a, n);
                r[n] = v.Length == 0 ? "agreed" : v;
            }
            string added = a == null ? "" : Wire.Get(a, "added_me");
            r["added_me"] = added.Length == 0 ? "checking" : added;
            string mc = a == null ? "" : Wire.Get(a, "mobile_chat");
            r["mobile_chat"] = mc.Length == 0 ? "all" : mc;
            return r;
        }

        #endregion

        #region PG groups

        /// <summary>The PGGROUP record of a group as uri sees it (my status; counts); member = the member concerned.</summary>
        public Hashtable PgFor(Hashtable g, string uri, string member)
        {
            Hashtable r = new Hashtable();
            string gu = Wire.Get(g, "uri");
            r["uri"] = gu;
            r["sid"] = Wire.Get(g, "sid");
            r["name"] = Wire.Get(g, "name");
            r["intro"] = Wire.Get(g, "intro");
            r["bulletin"] = Wire.Get(g, "bulletin");
            r["category"] = Wire.Get(g, "category");
            r["crc"] = Wire.Get(g, "crc").Length == 0 ? "0" : Wire.Get(g, "crc");
            r["validate"] = Wire.Get(g, "validate");
            r["limit"] = Wire.Get(g, "limit");
            int count = 0;
            int online = 0;
            foreach (Hashtable m in Data.FindAll("pgmembers", "group", gu))
            {
                if (Wire.Get(m, "status") == "member")
                {
                    count++;
                    if (Online.ContainsKey(Wire.Get(m, "uri")))
                    {
                        online++;
                    }
                }
            }
            r["count"] = count.ToString();
            r["online"] = online.ToString();
            Hashtable mine = Data.Find("pgmembers", "group", gu, "uri", uri);
            string st = "none";
            if (mine != null)
            {
                st = Wire.Get(mine, "role") == "owner" ? "owner" : Wire.Get(mine, "status");
            }
            r["status"] = st;
            r["member"] = member == null ? "" : member;
            return r;
        }

        /// <summary>Pushes PG_EVENT to the online members of a group (except skip).</summary>
        public void PushPgEvent(Hashtable g, string action, string member, string skip)
        {
            foreach (Hashtable m in Data.FindAll("pgmembers", "group", Wire.Get(g, "uri")))
            {
                string u = Wire.Get(m, "uri");
                if (u != skip && Wire.Get(m, "status") == "member" && Online.ContainsKey(u))
                {
                    Push(u, "PG_EVENT", action, Wire.EncodeRecord(PgFor(g, u, member)), member);
                }
            }
        }

        /// <summary>Online counts of the groups of uri changed (he logged in or out).</summary>
        public void PushPgCounts(string uri)
        {
            foreach (Hashtable m in Data.FindAll("pgmembers", "uri", uri))
            {
                if (Wire.Get(m, "status") == "member")
                {
                    Hashtable g = Data.Find("pggroups", "uri", Wire.Get(m, "group"));
                    if (g != null)
                    {
                        PushPgEvent(g, "PresenceChanged", uri, uri);
                    }
                }
            }
        }

        #endregion

        #region Leaving

        /// <summary>
        /// The user is gone (LOGOUT, dropped connection or kicked): offline to buddies, leaves sessions, ends IVR calls.
        /// </summary>
        public void GoOffline(string uri, Connection c)
        {
            if (Online[uri] != c)
            {
                return;
            }
            Online.Remove(uri);
            Hashtable acc = Data.FindAccount(uri);
            if (acc != null)
            {
                PushPresence(acc);
            }
            foreach (Session s in new ArrayList(Sessions.Values))
            {
                if (s.Members.Contains(uri))
                {
                    LeaveSession(s, uri, Wire.Get(acc, "nick") + "离开了对话");
                }
            }
            foreach (IvrCall call in new ArrayList(IvrCalls.Values))
            {
                if (call.Inviter == uri || call.Invitees.Contains(uri))
                {
                    CancelIvr(call, uri);
                }
            }
            PushPgCounts(uri);
        }

        /// <summary>Removes uri from a session; tells the others of a multi-party session.</summary>
        public void LeaveSession(Session s, string uri, string text)
        {
            s.Members.Remove(uri);
            if (s.Multi && s.GroupUri.Length == 0)
            {
                foreach (string m in s.Members)
                {
                    Push(m, "SESSION_LEFT", s.Id, uri, text);
                }
            }
            if (s.Members.Count == 0 || (!s.Multi && s.GroupUri.Length == 0 && s.Members.Count < 2))
            {
                Sessions.Remove(s.Id);
            }
        }

        /// <summary>Ends an IVR call for who: the inviter ends it for all, an invitee only for himself.</summary>
        public void CancelIvr(IvrCall call, string who)
        {
            if (who == call.Inviter)
            {
                foreach (string invitee in call.Invitees)
                {
                    string answer = Wire.Get(call.Answers, invitee);
                    if (answer != "reject")
                    {
                        Push(invitee, "IVR_STATE", call.Id, answer == "accept" ? "ended" : "cancelled", who);
                    }
                }
                EndIvr(call);
                return;
            }
            call.Invitees.Remove(who);
            call.Answers.Remove(who);
            if (call.Invitees.Count == 0)
            {
                Push(call.Inviter, "IVR_STATE", call.Id, "ended", who);
                EndIvr(call);
            }
            else
            {
                Push(call.Inviter, "IVR_STATE", call.Id, "reject", who);
            }
        }

        public void EndIvr(IvrCall call)
        {
            if (call.AnswerTimer != null)
            {
                call.AnswerTimer.Dispose();
                call.AnswerTimer = null;
            }
            IvrCalls.Remove(call.Id);
        }

        /// <summary>The answer timer ran out: timeout to both sides for those who did not answer.</summary>
        public void IvrTimeout(object state)
        {
            lock (Sync)
            {
                IvrCall call = (IvrCall)state;
                if (!IvrCalls.ContainsKey(call.Id))
                {
                    return;
                }
                bool anyAccepted = false;
                foreach (string invitee in new ArrayList(call.Invitees))
                {
                    if (Wire.Get(call.Answers, invitee) == "accept")
                    {
                        anyAccepted = true;
                    }
                    else if (!call.Answers.ContainsKey(invitee))
                    {
                        Push(invitee, "IVR_STATE", call.Id, "timeout", call.Inviter);
                        call.Invitees.Remove(invitee);
                    }
                }
                if (call.AnswerTimer != null)
                {
                    call.AnswerTimer.Dispose();
                    call.AnswerTimer = null;
                }
                if (!anyAccepted)
                {
                    Push(call.Inviter, "IVR_STATE", call.Id, "timeout", "");
                    EndIvr(call);
                }
            }
        }

        #endregion
    }
}
