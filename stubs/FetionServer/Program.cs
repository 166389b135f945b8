// FetionServer — stand-in for the Fetion servers (the real ones can't be had). A plain TCP server on 127.0.0.1
// that keeps accounts, buddy lists, PG groups, offline messages, news ... in text files under its data folder and
// relays messages, presence and notices between the clients logged in. Its protocol is the project's own:
//
// WIRE FORM
//   UTF-8 lines ending in LF. Fields are separated by TAB; inside a field \ TAB LF CR are written \\ \t \n \r.
//   Request:  VERB <TAB> callId <TAB> fields...
//   Reply:    callId <TAB> status <TAB> fields...      (same callId; status HTTP-like; a reply starts with digits)
//             status >= 300: exactly one more field, a Chinese error text (504 = server error)
//   Push:     EVENT <TAB> fields...                    (no callId; starts with a letter)
//   List:     a count field followed by one field per item.
//   Record:   name=value pairs joined by ';' (';' '=' '\' inside a name or value escaped by '\'); unknown names
//             are to be ignored, missing ones are "".
//   Binary data (portraits, files, icons, update package) is one base64 field. Booleans are 0/1.
//
// RECORDS
//   USER   uri sid mobile nick impresa gender(0 unknown,1 male,2 female) status device(PC/Mobile/WAP; "" offline) portrait(crc)
//          name province city birthday(yyyy-MM-dd) birthday_valid age blood animal email email_personal email_work
//          email_other phone_work phone_home phone_other company website job score_level score_value mobile_status
//          color_ring voiceclip share accept_sms ivr_enabled enable_group provisioning; as seen by the asker also
//          local_name groups(space-separated ids) relation(buddy/pending/refused/mobile) friend_type(the
//          relation; "self" for the own record, "blocked" when in my blacklist, "stranger" when not in my list)
//          changed_uri (the tel: entry this sip: buddy replaced); in the own record also primary_email (the
//          default mailbox: 1 personal, 2 work, 3 other).
//          Fields the owner's AUTH rejects for the asker are "".
//   status (presence) = the int of StatusType: 400 online, 0 offline, 100 away, 600 busy, 500 on the phone, ...
//   GROUP  id name
//   PGGROUP uri sid name intro bulletin category crc validate(free/approve/forbidden) limit count online
//          status(my subscription: none/pending/member/rejected/owner) member(the member the event is about)
//   AUTH   uri("" = global) version birthday business contact email phone (agreed/rejected)
//          added_me (agreed/rejected/checking) mobile_chat (to_mobile/to_pc/all/checking/only_rec/rejected)
//   URIs   sip:<sid>@fetion.com.cn; requests also accept sip:<sid>, tel:<mobile>, a mobile or a sid.
//          Mobile buddies without an account are tel:<mobile>. System notices come from sip:10000@fetion.com.cn.
//
// REQUESTS (fields after the callId -> reply fields after the status)
//   LOGIN account password version [device]  -> USER(own) INFO CONFIG phrasesVersion phrases(list)
//        The client's version is kept in the account as client_version.
//        INFO record: friend_matching address_book score_level score_value update_url update_force
//        CONFIG record: the server parameters of data/config.txt (max_msg_length, max_sms_length, max_buddies,
//        max_buddy_list, max_blacklist, batch_sms_max_receivers, max_ivr_participants,
//        forbidden_share_content_type, sms_service_no, PGGroup_Service_No, enable_search_service,
//        enable_addressbook, install_uri, user_sms_status_hint, user_offline_hint, user_busy_hint)
//        401 wrong password, 404 unknown account. An older connection of the account gets KICKED and is closed.
//        After the reply: queued MSG / CONTACT_NOTIFY / SYS pushes (queued messages come in a fresh session).
//   REGISTER mobile password nick gender      -> uri sid            (409 exists, 403 bad number; no login needed)
//   UNREGISTER                                -> (closes)           CONTACT_NOTIFY DeletedContact to who had him
//   LOGOUT                                    -> (closes)           PRESENCE 0 to buddies, SESSION_LEFT
//   PING                                      ->
//   CONTACTS                                  -> groups(list of GROUP) buddies(list of USER) blocked(list of USER)
//   SET_INFO USER                             -> USER               INFO_CHANGED to online buddies
//   SET_CONFIG phrasesVersion phrases(list)   ->
//   SET_PRESENCE status [hidden]              -> status             PRESENCE to online buddies (hidden: 0);
//                                                                   kept for the next login (0 + hidden = invisible)
//   SET_SMS_PRESENCE 0/1                      ->                    INFO_CHANGED
//   SERVICE name(FriendMatching / 7) 0/1      ->                    409 when already so
//   SET_PORTRAIT type base64                  -> crc                INFO_CHANGED
//   GROUP_ADD name                            -> GROUP              409 name used, 403 too many
//   GROUP_DEL id                              -> GROUP              403 not empty, 404
//   GROUP_RENAME id name                      -> GROUP
//   CONTACT_INFO uri                          -> USER               404
//   BUDDY_ADD uri groups localName intro showMobile -> USER         403 refused, 404 no such user, 409 already
//        target's added_me agreed: both buddies, CONTACT_NOTIFY AddChatFriend to him;
//        checking: my entry pending, CONTACT_NOTIFY AddBuddyApplication (USER, intro) to him (queued if offline)
//   BUDDY_ANSWER uri accept groups localName  -> USER (asker)       403 on refusal; CONTACT_NOTIFY AddedContact /
//                                                                   ModifiedContact to the asker
//   INVITE_REGISTER uri(tel:/mobile) text    ->                    404 bad number; recorded; SYS if he has an account
//   BUDDY_DEL uri                             -> USER               CONTACT_NOTIFY DeleteChatFriend to the other
//   BUDDY_GROUPS uri groups                   -> USER
//   BUDDY_LOCALNAME uri localName             -> USER
//   BLOCK uris(list)                          -> USER (first)       PRESENCE 0 to the blocked
//   UNBLOCK uri                               -> USER               real PRESENCE to him
//   MATCH pageSize nick startAge endAge gender birthday province city online hasPortrait
//        (gender 0/""=any; birthday month/day without leading zeros, e.g. 7/1, ""=any; online, hasPortrait
//        1/0/""=any) -> list of USER; 4019 my friend matching closed
//   PERM_GLOBAL_GET version                   -> AUTH
//   PERM_GLOBAL_SET AUTH                      -> version
//   PERM_CONTACT_GET uris(list)               -> list of AUTH
//   PERM_CONTACT_SET AUTHs(list)              ->
//   SESSION_OPEN uris(list; or one PG group uri) -> sessionId       403 not a group member;
//                                                                   SESSION_INVITED to the others when multi-party
//   SESSION_ADD sessionId uris(list)          ->                    SESSION_JOINED to members, SESSION_INVITED to new
//   SESSION_BYE sessionId                     ->                    SESSION_LEFT to the rest (multi-party)
//   SESSION_KEEPALIVE sessionId               ->                    404 unknown session
//   MSG_SEND sessionId text viaSms            ->                    404 unknown session, 4334 blocked by receiver,
//                                                                   4335 too long; MSG to the others (offline:
//                                                                   queued until they log in); in a PG group
//                                                                   session only to the members who opened it
//   OPTIONS uri                               -> voiceclip share
//   FILE_SEND sessionId toUri("" = all) name size voice base64 -> url   480 nobody online; FILE_OFFER to them
//   FILE_GET url                              -> name base64        404 cancelled/unknown
//   FILE_CANCEL url                           ->                    FILE_STATE url cancel to the other party
//   IVR_START uris(list)                      -> ivrId              IVR_INVITED to each; timeout after ivr_timeout s
//   IVR_ANSWER ivrId 1/0                      ->                    IVR_STATE accept/reject(/allrejected) to inviter
//   IVR_CANCEL ivrId                          ->                    IVR_STATE cancelled/ended/reject
//   PG_LIST                                   -> list of PGGROUP (member or pending)
//   PG_SEARCH number category subCategory keyword page -> list of PGGROUP (<= 10) total
//   PG_APPLY uri nick description             -> PGGROUP            403 forbidden/full, 409 already in;
//                                                                   PG_EVENT JoinPGGroupSuccess to members
//   PG_QUIT uri                               -> PGGROUP            403 owner; PG_EVENT PresenceChanged to members
//   PG_PORTRAIT uri size(Large/...)           -> base64 (BMP)
//   PG_CATEGORIES                             -> list of records (id name parent)
//   GENERAL_INFO type service size            -> text (type GetSvcClause/GetFeeInfo/GeneralFeeText, service
//                                                BuddyMatching/AddressBook/generalfeenote)  404
//   NEWS_GET id ("0" = root)                  -> "catalog" head(id pid title type icon time) children(list of heads)
//                                              | "article" head parts(list: kind=text;text=... | kind=pic;url;width;height)
//   NEWS_ICON url                             -> base64 (BMP)
//   ABOOK_UPLOAD entries(list of records)     -> count              403 address-book service closed
//   ABOOK_GET                                 -> entries(list)      404 none stored
//   APP_UPDATE url                            -> base64             404 (data/update.cab absent)
//
// PUSHES
//   KICKED text | PRESENCE uri status device impresa | INFO_CHANGED USER | CONTACT_NOTIFY kind USER intro
//   MSG sessionId fromUri fromNick text multi groupUri time(yyyy-MM-dd HH:mm:ss) viaSms participants(list)
//   SYS text fromUri | SESSION_INVITED sessionId inviterUri multi participants(list)
//   SESSION_JOINED sessionId uri nick text | SESSION_LEFT sessionId uri text
//   FILE_OFFER sessionId fromUri name size url voice | FILE_STATE url cancel
//   IVR_INVITED ivrId fromUri auto | IVR_STATE ivrId state(accept/reject/allrejected/timeout/cancelled/ended) uri
//   PG_EVENT action(JoinPGGroupSuccess/PresenceChanged/ApplyResult/...) PGGROUP memberUri
//
// CONSOLE (standard input): "sys <text>" notice to everyone online; "pgapprove <groupUri> <uri> 1|0" decides a
// pending PG application; "quit".
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace FetionServer
{
    /// <summary>
    /// 入口：FetionServer.exe [port] [dataFolder]，默认端口 8900，数据目录为程序旁的 data 或 stubs/FetionServer/data。
    /// </summary>
    public class Program
    {
        /// <summary>The port ApplicationConfiguration uses by default.</summary>
        public const int DefaultPort = 8900;

        private static Server _server;

        public static int Main(string[] args)
        {
            int port = DefaultPort;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.WriteLine("usage: FetionServer.exe [port] [dataFolder]");
                return 1;
            }
            string folder = args.Length > 1 ? args[1] : DefaultFolder();
            Store store = new Store(folder);
            store.Load();
            _server = new Server(store);

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("FetionServer listening on 127.0.0.1:" + port + ", data in " + Path.GetFullPath(folder));

            Thread console = new Thread(new ThreadStart(ConsoleLoop));
            console.IsBackground = true;
            console.Start();

            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Connection c = new Connection(_server, client);
                Thread t = new Thread(new ThreadStart(c.Run));
                t.IsBackground = true;
                t.Start();
            }
        }

        /// <summary>data beside the program, else stubs/FetionServer/data above it (when run from bin/Debug/net48).</summary>
        private static string DefaultFolder()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string beside = Path.Combine(dir, "data");
            if (Directory.Exists(beside))
            {
                return beside;
            }
            DirectoryInfo d = new DirectoryInfo(dir);
            while (d != null)
            {
                if (File.Exists(Path.Combine(d.FullName, "FetionServer.csproj")))
                {
                    return Path.Combine(d.FullName, "data");
                }
                d = d.Parent;
            }
            return beside;
        }

        /// <summary>Operator commands read from standard input.</summary>
        private static void ConsoleLoop()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "quit")
                {
                    Environment.Exit(0);
                }
                lock (_server.Sync)
                {
                    if (line.StartsWith("sys "))
                    {
                        int n = 0;
                        foreach (string uri in new ArrayList(_server.Online.Keys))
                        {
                            _server.Push(uri, "SYS", line.Substring(4), "sip:10000@fetion.com.cn");
                            n++;
                        }
                        Console.WriteLine("notice sent to " + n);
                    }
                    else if (line.StartsWith("pgapprove "))
                    {
                        Console.WriteLine(PgApprove(line.Substring(10).Split(' ')));
                    }
                    else if (line.Length > 0)
                    {
                        Console.WriteLine("commands: sys <text> | pgapprove <groupUri> <uri> 1|0 | quit");
                    }
                }
            }
        }

        /// <summary>Decides a pending application: ApplyResult to the applicant, JoinPGGroupSuccess to members.</summary>
        private static string PgApprove(string[] a)
        {
            if (a.Length < 3)
            {
                return "usage: pgapprove <groupUri> <uri> 1|0";
            }
            Store data = _server.Data;
            Hashtable g = data.Find("pggroups", "uri", a[0]);
            Hashtable acc = data.FindAccount(a[1]);
            Hashtable m = (g == null || acc == null) ? null : data.Find("pgmembers", "group", a[0], "uri", Wire.Get(acc, "uri"));
            if (m == null || Wire.Get(m, "status") != "pending")
            {
                return "no such pending application";
            }
            string uri = Wire.Get(acc, "uri");
            m["status"] = a[2] == "1" ? "member" : "rejected";
            data.Save("pgmembers");
            _server.Push(uri, "PG_EVENT", "ApplyResult", Wire.EncodeRecord(_server.PgFor(g, uri, uri)), uri);
            if (a[2] == "1")
            {
                _server.PushPgEvent(g, "JoinPGGroupSuccess", uri, uri);
            }
            return "done";
        }
    }
}
