/*
 * Converts between the server's key/value records and the client's data objects. Readers take a
 * Hashtable record and either build a new object or, like MergeUserInfo, write only the keys
 * present, so a partial record leaves other fields as they were. Writers encode objects back with
 * LineCodec.EncodeRecord. Small helpers map each enum to and from its wire string, falling back to
 * a default on unknown input. PGGroupManager and PermissionManager use these to turn replies and
 * pushes into event data.
 */
using System;
using System.Collections;
using System.Globalization;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 服务器记录（USER、GROUP、PGGROUP、AUTH）与客户端数据对象之间的转换。
    /// 只覆盖记录里出现的字段，所以部分记录（如资料变更）不会清掉本地已有的数据。
    /// </summary>
    internal static class RecordMapper
    {
        #region 状态码

        /// <summary>
        /// 服务器的在线状态码（StatusType 的整数值：400 在线，100 离开，600 忙碌，500 电话中，0 离线，1 短信）→ StatusType；
        /// 不认识的码为 Unknow。
        /// </summary>
        public static StatusType ToStatus(int code)
        {
            // Any int that is a defined StatusType value is cast straight through; every other int
            // becomes Unknow.
            return Enum.IsDefined(typeof(StatusType), code) ? (StatusType)code : StatusType.Unknow;
        }

        /// <summary>
        /// 自己要设置的状态 → 服务器的状态码（离线 / 隐身 = 0，另加隐身标志）。
        /// </summary>
        public static int FromStatus(StatusType status)
        {
            // Offline and Invisible both go out as 0, so the code alone cannot tell them apart.
            // Any other status is sent as its own int value.
            if (status == StatusType.Offline || status == StatusType.Invisible)
            {
                return 0;
            }
            return (int)status;
        }

        public static GenderType ToGender(string code)
        {
            // Only "1" and "2" are recognised; "0", null or anything else gives unknown.
            if (code == "1") return GenderType.Male;
            if (code == "2") return GenderType.Female;
            return GenderType.unknown;
        }

        public static string FromGender(GenderType gender)
        {
            if (gender == GenderType.Male) return "1";
            if (gender == GenderType.Female) return "2";
            // unknown goes out as "0", and ToGender reads "0" back as unknown.
            return "0";
        }

        public static DeviceType ToDevice(string code)
        {
            // Null counts as empty and the match ignores case, so "wap" and "Wap" both give WAP.
            // Unmatched codes give none.
            switch ((code == null ? "" : code).ToUpper())
            {
                case "PC": return DeviceType.PC;
                case "MOBILE": return DeviceType.Mobile;
                case "WAP": return DeviceType.WAP;
                default: return DeviceType.none;
            }
        }

        /// <summary>
        /// "1"/"0" 标志 → RelationStatus（开 = Approved，关 = off）。
        /// </summary>
        private static RelationStatus ToFlag(string code, RelationStatus off)
        {
            // Only exactly "1" turns the flag on; "true", "01" or null all give the off value.
            return code == "1" ? RelationStatus.Approved : off;
        }

        /// <summary>
        /// 选项开关：空、"0"、"off"、"none" 为关，其它（"1"、内容种类如 "file"）为开。
        /// </summary>
        public static OptionType ToOption(string code)
        {
            // For example, " Off " is trimmed and lowered to "off" and gives Off, while "file"
            // gives On.
            string text = code == null ? "" : code.Trim().ToLower();
            return (text.Length == 0 || text == "0" || text == "off" || text == "none") ? OptionType.Off : OptionType.On;
        }

        /// <summary>
        /// 按名字（不分大小写）解析枚举值，不认识时返回 def。
        /// </summary>
        public static object ParseEnum(Type enumType, string name, object def)
        {
            // An empty or null name returns def without calling Enum.Parse.
            if (name == null || name.Length == 0)
            {
                return def;
            }
            try
            {
                // The result is boxed, so the caller must cast it to enumType, as MergeUserInfo
                // does for MobileDeviceStatus.
                return Enum.Parse(enumType, name, true);
            }
            catch (ArgumentException)
            {
                return def;
            }
        }

        #endregion

        #region USER

        /// <summary>
        /// 由 USER 记录新建 UserInfo。
        /// </summary>
        public static UserInfo ToUserInfo(Hashtable rec)
        {
            // Defaults are set first because MergeUserInfo only touches keys that are present. A
            // record without status or friend_type therefore yields an offline stranger.
            UserInfo ui = new UserInfo();
            ui.contact._statuType = StatusType.Offline;
            // PriviousStatusType also starts at Offline, so the first merged status records
            // Offline as the previous one.
            ui.contact.PriviousStatusType = StatusType.Offline;
            ui.contact._friendsType = FriendsType.Stranger;
            MergeUserInfo(ui, rec);
            return ui;
        }

        /// <summary>
        /// 把 USER 记录中出现的字段写进 UserInfo。
        /// </summary>
        public static void MergeUserInfo(UserInfo ui, Hashtable rec)
        {
            // Presence is checked with ContainsKey, so a key holding an empty string still
            // overwrites the field. The (string) casts expect string values.
            Contact c = ui.contact;
            if (rec.ContainsKey("uri")) c._Uri = (string)rec["uri"];
            if (rec.ContainsKey("sid")) c._Sid = (string)rec["sid"];
            if (rec.ContainsKey("mobile")) c.MobileNo = (string)rec["mobile"];
            if (rec.ContainsKey("nick")) c._nickName = (string)rec["nick"];
            if (rec.ContainsKey("impresa")) c._presence = (string)rec["impresa"];
            if (rec.ContainsKey("gender")) c._genderType = ToGender((string)rec["gender"]);
            if (rec.ContainsKey("status"))
            {
                // The -1 fallback from GetInt is passed to ToStatus like any other code.
                StatusType status = ToStatus(LineCodec.GetInt(rec, "status", -1));
                // The old status is saved before it is overwritten; swapping these two lines would
                // copy the new status into PriviousStatusType.
                c.PriviousStatusType = c._statuType;
                c._statuType = status;
            }
            if (rec.ContainsKey("device")) c._deviceType = ToDevice((string)rec["device"]);
            if (rec.ContainsKey("portrait"))
            {
                string crc = (string)rec["portrait"];
                // An empty crc or "0" means the default photo; anything else means the contact has
                // its own.
                ui._Is_Photo_Default = crc.Length == 0 || crc == "0";
            }
            if (rec.ContainsKey("score_level")) c._ScoreLevel = LineCodec.GetInt(rec, "score_level", 0);
            if (rec.ContainsKey("mobile_status"))
            {
                // Empty or unknown mobile_status text gives NA through ParseEnum.
                c._mobile_status = (MobileDeviceStatus)ParseEnum(typeof(MobileDeviceStatus), (string)rec["mobile_status"], MobileDeviceStatus.NA);
            }
            if (rec.ContainsKey("color_ring")) c.ColorRing = (string)rec["color_ring"];
            if (rec.ContainsKey("voiceclip")) c.m_VoiceClip = ToOption((string)rec["voiceclip"]);
            if (rec.ContainsKey("share")) c.m_SharedContent = ToOption((string)rec["share"]);
            if (rec.ContainsKey("accept_sms")) c.AcceptSMS = ToFlag((string)rec["accept_sms"], RelationStatus.Deny);
            if (rec.ContainsKey("local_name"))
            {
                c._locationName = (string)rec["local_name"];
                // An empty local name sets _IsLocalName to false.
                c._IsLocalName = c._locationName.Length > 0;
            }
            if (rec.ContainsKey("groups")) c._parentContactListId = (string)rec["groups"];
            if (rec.ContainsKey("relation"))
            {
                // An empty relation leaves the current value unchanged. Any value other than
                // "pending" or "refused", including "mobile", counts as Approved.
                switch ((string)rec["relation"])
                {
                    case "pending": c._relation_status = RelationStatus.Pending; break;
                    case "refused": c._relation_status = RelationStatus.Refused; break;
                    case "": break;
                    default: c._relation_status = RelationStatus.Approved; break;
                }
            }
            if (rec.ContainsKey("friend_type"))
            {
                SetFriendType(c, (string)rec["friend_type"]);
                // SetFriendType has already guessed BlockPrevType from the URI. When the record
                // also has a relation, that guess is replaced: "mobile" gives MobileBuddy,
                // anything else Buddy.
                if (c._friendsType == FriendsType.BlackList && rec.ContainsKey("relation"))
                {
                    c.BlockPrevType = (string)rec["relation"] == "mobile" ? FriendsType.MobileBuddy : FriendsType.Buddy;
                }
            }

            if (rec.ContainsKey("ivr_enabled")) ui.ivr_enabled = ToFlag((string)rec["ivr_enabled"], RelationStatus.Deny);
            if (rec.ContainsKey("enable_group")) ui.Enable_Group = ToFlag((string)rec["enable_group"], RelationStatus.Deny);
            // provisioning's off value is ClosePhone, unlike the Deny used for the two flags
            // above.
            if (rec.ContainsKey("provisioning")) ui.provsioning = ToFlag((string)rec["provisioning"], RelationStatus.ClosePhone);
            if (rec.ContainsKey("name")) ui.Name = (string)rec["name"];
            if (rec.ContainsKey("province")) ui.Province = (string)rec["province"];
            if (rec.ContainsKey("birthday")) ui.BirthDate = (string)rec["birthday"];
            // Only "1" makes birthday_valid true.
            if (rec.ContainsKey("birthday_valid")) ui.birthday_valid = (string)rec["birthday_valid"] == "1";
            if (rec.ContainsKey("age")) ui.age = (string)rec["age"];
            if (rec.ContainsKey("blood")) ui.BloodType = (string)rec["blood"];
            if (rec.ContainsKey("animal")) ui.lunar_animal = (string)rec["animal"];
            if (rec.ContainsKey("email")) ui.primary_email = (string)rec["email"];
            // A non-empty primary_email wins over email. With email "a", a primary_email of ""
            // keeps "a", while "b" gives "b".
            if (LineCodec.Get(rec, "primary_email", "").Length > 0) ui.primary_email = (string)rec["primary_email"];
            if (rec.ContainsKey("email_personal")) ui.personal_email = (string)rec["email_personal"];
            if (rec.ContainsKey("email_work")) ui.work_email = (string)rec["email_work"];
            if (rec.ContainsKey("email_other")) ui.other_email = (string)rec["email_other"];
            if (rec.ContainsKey("phone_work")) ui.work_phone = (string)rec["phone_work"];
            if (rec.ContainsKey("phone_home")) ui.home_phone = (string)rec["phone_home"];
            if (rec.ContainsKey("phone_other")) ui.other_phone = (string)rec["phone_other"];
            if (rec.ContainsKey("company")) ui.Company = (string)rec["company"];
            if (rec.ContainsKey("website")) ui.Company_website = (string)rec["website"];
            if (rec.ContainsKey("job")) ui.job_title = (string)rec["job"];
            if (rec.ContainsKey("changed_uri")) ui.ChangedUri = (string)rec["changed_uri"];
        }

        /// <summary>
        /// friend_type：buddy / pending / refused 飞信好友（及待确认、被拒绝的申请），mobile 手机好友，
        /// blocked 黑名单，stranger 陌生人，self 自己。
        /// </summary>
        public static void SetFriendType(Contact c, string code)
        {
            // Pending and refused requests still count as Buddy; only _relation_status, set from
            // relation, keeps them apart. Null or any unknown code falls to default and gives
            // Stranger.
            switch (code)
            {
                case "buddy":
                case "pending":
                case "refused":
                    c._friendsType = FriendsType.Buddy;
                    break;
                case "mobile":
                    c._friendsType = FriendsType.MobileBuddy;
                    break;
                case "blocked":
                    // BlockPrevType is set only on the move into the blacklist, so a repeated
                    // "blocked" keeps the type saved the first time. A tel: URI is taken as a
                    // mobile buddy.
                    if (c._friendsType != FriendsType.BlackList)
                    {
                        c.BlockPrevType = (c._Uri != null && c._Uri.StartsWith("tel:")) ? FriendsType.MobileBuddy : FriendsType.Buddy;
                    }
                    c._friendsType = FriendsType.BlackList;
                    break;
                case "self":
                    c._friendsType = FriendsType.Self;
                    break;
                default:
                    c._friendsType = FriendsType.Stranger;
                    break;
            }
        }

        /// <summary>
        /// 自己的资料 → USER 记录（SET_INFO）。
        /// </summary>
        public static string FromOwnUserInfo(UserInfo ui)
        {
            Contact c = ui.contact;
            // uri, sid, mobile and status are not in this record. birthday_valid comes from
            // whether BirthDate is non-empty, not from ui.birthday_valid: a BirthDate of
            // "1990-3-5" is sent as "1990-03-05" with birthday_valid true.
            return LineCodec.EncodeRecord(
                "nick", c._nickName,
                "impresa", c._presence,
                "gender", FromGender(c._genderType),
                "name", ui.Name,
                "province", ui.Province,
                "birthday", FromDate(ui.BirthDate),
                "birthday_valid", LineCodec.FromBool(ui.BirthDate != null && ui.BirthDate.Length > 0),
                "age", ui.age,
                "blood", ui.BloodType,
                "animal", ui.lunar_animal,
                "primary_email", ui.primary_email,
                "email_personal", ui.personal_email,
                "email_work", ui.work_email,
                "email_other", ui.other_email,
                "phone_work", ui.work_phone,
                "phone_home", ui.home_phone,
                "phone_other", ui.other_phone,
                "company", ui.Company,
                "website", ui.Company_website,
                "job", ui.job_title);
        }

        /// <summary>
        /// 日期 "yyyy-M-d" → 服务器的格式 yyyy-MM-dd；认不出的原样返回。
        /// </summary>
        private static string FromDate(string date)
        {
            DateTime value;
            // With InvariantCulture, "1990-3-5" parses and becomes "1990-03-05"; "1990/3/5" fails
            // and is returned unchanged.
            if (DateTime.TryParseExact(date, "yyyy-M-d", CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
            {
                return value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            return date;
        }

        /// <summary>
        /// 复制自己资料中可修改的字段（SET_INFO 成功后）。
        /// </summary>
        public static void CopyOwnUserInfo(UserInfo from, UserInfo to)
        {
            // Copies the same fields FromOwnUserInfo sends, plus the photo flag and path.
            // BirthDate is copied as stored, not in the server format.
            to.contact._nickName = from.contact._nickName;
            to.contact._presence = from.contact._presence;
            to.contact._genderType = from.contact._genderType;
            to.Name = from.Name;
            to.Province = from.Province;
            to.BirthDate = from.BirthDate;
            to.birthday_valid = from.birthday_valid;
            to.age = from.age;
            to.BloodType = from.BloodType;
            to.lunar_animal = from.lunar_animal;
            to.primary_email = from.primary_email;
            to.personal_email = from.personal_email;
            to.work_email = from.work_email;
            to.other_email = from.other_email;
            to.work_phone = from.work_phone;
            to.home_phone = from.home_phone;
            to.other_phone = from.other_phone;
            to.Company = from.Company;
            to.Company_website = from.Company_website;
            to.job_title = from.job_title;
            to._Is_Photo_Default = from._Is_Photo_Default;
            to.Photo_Path = from.Photo_Path;
        }

        #endregion

        #region GROUP

        public static Group ToGroup(Hashtable rec)
        {
            Group g = new Group();
            // A missing id or name becomes an empty string; type is always Group.
            g.id = LineCodec.Get(rec, "id", "");
            g.name = LineCodec.Get(rec, "name", "");
            g.type = FriendsType.Group;
            return g;
        }

        #endregion

        #region PGGROUP

        /// <summary>
        /// PGGROUP 记录 → PGGroup。status：none / pending / rejected / member / owner；
        /// validate：free / approve / forbidden。
        /// </summary>
        public static PGGroup ToPGGroup(Hashtable rec)
        {
            // Name, Introduction and Bulletin default to null, so a record without them differs
            // from one with empty text. The other strings default to empty.
            PGGroup g = new PGGroup();
            g.Uri = LineCodec.Get(rec, "uri", "");
            g.Sid = LineCodec.Get(rec, "sid", "");
            g.Name = LineCodec.Get(rec, "name", null);
            g.Introduction = LineCodec.Get(rec, "intro", null);
            g.Bulletin = LineCodec.Get(rec, "bulletin", null);
            g.Category = LineCodec.Get(rec, "category", "");
            // A missing crc gives "0", the same value the manager sets on list and apply entries.
            g.ThumbCRC = LineCodec.Get(rec, "crc", "0");
            g.MemberLimitCount = LineCodec.GetInt(rec, "limit", 0);
            g.CurrentMemberCount = LineCodec.GetInt(rec, "count", 0);
            g.MemberOnlineCount = LineCodec.GetInt(rec, "online", 0);
            g.MemberUri = LineCodec.Get(rec, "member", "");
            // A missing or unknown status gives NOT_MEMBER. "owner" gives GroupOwner, which also
            // equals the NewMessage alias.
            switch (LineCodec.Get(rec, "status", "none"))
            {
                case "pending": g.SubscriptionStatus = PGGroupSubscriptionStatus.Pending; break;
                case "rejected": g.SubscriptionStatus = PGGroupSubscriptionStatus.Rejected; break;
                case "member": g.SubscriptionStatus = PGGroupSubscriptionStatus.Subscribed; break;
                case "owner": g.SubscriptionStatus = PGGroupSubscriptionStatus.GroupOwner; break;
                default: g.SubscriptionStatus = PGGroupSubscriptionStatus.NOT_MEMBER; break;
            }
            // An unknown or missing validate value gives DefaultType.
            switch (LineCodec.Get(rec, "validate", ""))
            {
                case "free": g.ValidateType = PGGroupValidateType.Free; break;
                case "approve": g.ValidateType = PGGroupValidateType.Fetion_Group_ValidateType_ApproveNeed; break;
                case "forbidden": g.ValidateType = PGGroupValidateType.Fetion_Group_ValidateType_Forbidden; break;
                default: g.ValidateType = PGGroupValidateType.DefaultType; break;
            }
            return g;
        }

        #endregion

        #region AUTH

        /// <summary>
        /// AUTH 记录 → Authorization。
        /// </summary>
        public static Authorization ToAuthorization(Hashtable rec)
        {
            Authorization a = new Authorization();
            a.uri = LineCodec.Get(rec, "uri", "");
            // A missing version becomes "0", the same value FromAuthorization writes for a null
            // version.
            a.version = LineCodec.Get(rec, "version", "0");
            // Each relation field is Agreed unless it reads "rejected" or "checking", so a missing
            // field counts as Agreed.
            a.Birthay = ToBuddyRelation(LineCodec.Get(rec, "birthday", ""));
            a.Business = ToBuddyRelation(LineCodec.Get(rec, "business", ""));
            a.Contact = ToBuddyRelation(LineCodec.Get(rec, "contact", ""));
            a.Email = ToBuddyRelation(LineCodec.Get(rec, "email", ""));
            a.PhoneNumber = ToBuddyRelation(LineCodec.Get(rec, "phone", ""));
            a.GlobalAddedMe = ToBuddyRelation(LineCodec.Get(rec, "added_me", ""));
            // An unknown or missing mobile_chat value gives All.
            switch (LineCodec.Get(rec, "mobile_chat", ""))
            {
                case "to_mobile": a.BuddyMobileChat = IvrRelationStatus.ToMobile; break;
                case "to_pc": a.BuddyMobileChat = IvrRelationStatus.ToPC; break;
                case "checking": a.BuddyMobileChat = IvrRelationStatus.Checking; break;
                case "only_rec": a.BuddyMobileChat = IvrRelationStatus.OnlyRec; break;
                case "rejected": a.BuddyMobileChat = IvrRelationStatus.Rejected; break;
                default: a.BuddyMobileChat = IvrRelationStatus.All; break;
            }
            return a;
        }

        /// <summary>
        /// Authorization → AUTH 记录。
        /// </summary>
        public static string FromAuthorization(Authorization a)
        {
            string chat;
            // Mirrors the switch in ToAuthorization; any value not listed, All included, is
            // written as "all".
            if (a.BuddyMobileChat == IvrRelationStatus.ToMobile) chat = "to_mobile";
            else if (a.BuddyMobileChat == IvrRelationStatus.ToPC) chat = "to_pc";
            else if (a.BuddyMobileChat == IvrRelationStatus.Checking) chat = "checking";
            else if (a.BuddyMobileChat == IvrRelationStatus.OnlyRec) chat = "only_rec";
            else if (a.BuddyMobileChat == IvrRelationStatus.Rejected) chat = "rejected";
            else chat = "all";
            // A null uri becomes empty and a null version "0". Relations missing on read come back
            // as "agreed", so a get followed by a set writes every field out.
            return LineCodec.EncodeRecord(
                "uri", a.uri == null ? "" : a.uri,
                "version", a.version == null ? "0" : a.version,
                "birthday", FromBuddyRelation(a.Birthay),
                "business", FromBuddyRelation(a.Business),
                "contact", FromBuddyRelation(a.Contact),
                "email", FromBuddyRelation(a.Email),
                "phone", FromBuddyRelation(a.PhoneNumber),
                "added_me", FromBuddyRelation(a.GlobalAddedMe),
                "mobile_chat", chat);
        }

        private static BuddyRelationStatus ToBuddyRelation(string code)
        {
            // Matching is exact and case-sensitive, so "Rejected" gives Agreed.
            if (code == "rejected") return BuddyRelationStatus.Rejected;
            if (code == "checking") return BuddyRelationStatus.Checking;
            return BuddyRelationStatus.Agreed;
        }

        private static string FromBuddyRelation(BuddyRelationStatus value)
        {
            // Any value other than Rejected or Checking is written as "agreed".
            if (value == BuddyRelationStatus.Rejected) return "rejected";
            if (value == BuddyRelationStatus.Checking) return "checking";
            return "agreed";
        }

        #endregion
    }
}
