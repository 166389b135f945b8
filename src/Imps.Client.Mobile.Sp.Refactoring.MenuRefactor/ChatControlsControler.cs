/*
 * Decides, for one chat session, whether each chat-screen menu command should be enabled, and for
 * the SMS items whether they are checked. The IsAllow* and CheckUp* predicates read fields of the
 * ChattingSession, the global login state in Common and contact details from ContactsManager. The
 * Set* methods write those results onto a MenuItem. Camera sharing, voice clips and
 * CheckUpVoiceClip all build on IsAllowFileShare, while invite-call and add-buddy share
 * IsFetionBuddyRetation. Everything is static, and IsAllowPhoneCall is the only predicate that
 * writes back to the session, as it fills _MobileNumber.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Controls;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    /// <summary>
    /// 聊天页面菜单获取工具
    /// </summary>
    public class ChatControlsControler
    {
        /// <summary>
        /// 设置语音邀请是否可用[IVR,Old]
        /// </summary>
        /// <param name="tag">会话</param>
        /// <param name="miChatVoiceInvite">语音邀请IVR菜单</param>
        public static void SetVoiceInviteEnable(ChattingSession tag, MenuItem miChatVoiceInvite)
        {
            // Enabled is overwritten on every call, so the item reflects the session only as of
            // the last call.
            miChatVoiceInvite.Enabled = IsAllowInviteCall(tag);
        }

        /// <summary>
        /// The checks run in order and the first one that decides returns at once. The global
        /// _IsIVREndInvited flag, the ArtOfWar login mode and an inactive session each block the
        /// call. A multi chat is judged only by participant count and send type. A single chat
        /// needs a buddy friend type and a known contact whose ivr_enabled is not ClosePhone and
        /// who is not offline.
        /// </summary>
        public static bool IsAllowInviteCall(ChattingSession tag)
        {
            if (Common._IsIVREndInvited == false)
            {
                return false;
            }
            else if (Common._loginStatu == Imps.Client.Mobile.Util.LoginModel.ArtOfWar)
            {
                return false;
            }
            else if (tag.IsEnableActive == false)
            {
                return false;
            }
            else if (ChatCommonMethod.IsMultiChat(tag))
            {
                // Count - 1 > 8 lets up to 9 entries through: with 10 entries, 10 - 1 = 9 > 8 and
                // the call is refused; with 9 entries, 8 > 8 is false and it is allowed. A
                // BatchSms session is refused whatever its size.
                if (tag._MessageInstance._IMSendManager.uriList.Count - 1 > 8 || tag._SendType == SendType.BatchSms)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else if (IsFetionBuddyRetation(tag._FriendType) == false)
            {
                return false;
            }
            else
            {
                // A contact with no stored user details cannot be called.
                UserInfo userinfo = ContactsManager.GetUserDetailsByUri(tag._Uri);
                if (userinfo == null)
                {
                    return false;
                }
                else if (userinfo.ivr_enabled == RelationStatus.ClosePhone)
                {
                    return false;
                }
                else if (TreeViewPresenceChangeManager.IsOfflineStatus(userinfo.contact, true))
                {
                    return false;
                }
                else
                    return true;
            }
        }

        /// <summary>
        /// 设置电话呼出是否可用[Old,IPPhone]
        /// </summary>
        /// <param name="tag">会话</param>
        /// <param name="miChatVoicePhone">电话呼出IPPhone菜单</param>
        public static void SetVoicePhoneEnable(ChattingSession tag, MenuItem miChatVoicePhone)
        {
            miChatVoicePhone.Enabled = IsAllowPhoneCall(tag);
        }

        //输入号码自动拨号
        public static bool IsAllowPhoneCall(ChattingSession tag)
        {
            // Multi chats are always refused, and so are stranger and email friend types.
            if (ChatCommonMethod.IsMultiChat(tag))
            {
                return false;
            }
            else if (tag._FriendType == FriendsType.SIPC_StrangerMessage || tag._FriendType == FriendsType.SIPC_EmailContact)
            {
                return false;
            }
            else if (tag._FriendType == FriendsType.SIPC_MobileBuddy)
            {
                // Evaluating this predicate for a mobile buddy overwrites tag._MobileNumber with
                // the id that GetFetionId returns, then allows the call without checking that
                // value.
                tag._MobileNumber = ContactsManagerEx.GetFetionId(tag._Uri, FriendsType.SIPC_MobileBuddy);
                return true;
            }
            else if (tag._MobileNumber != null && tag._MobileNumber != "")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置文件发送菜单是否可用[Old,IM]
        /// </summary>
        /// <param name="tag">会话</param>
        /// <param name="miChatShareFile">发送文件IM菜单</param>
        public static void SetShareFileBroswer(ChattingSession tag, MenuItem miChatShareFile)
        {
            miChatShareFile.Enabled = IsAllowFileShare(tag);
        }

        public static void SetVoiceClipMessage(ChattingSession tag, MenuItem miVoiceClipMessage)
        {
            // The voice clip item follows IsAllowVoiceClip, which itself ends by requiring
            // IsAllowFileShare.
            miVoiceClipMessage.Enabled = IsAllowVoiceClip(tag);
        }

        /// <summary>
        /// 设置拍照发送是否可用[Old,IM]
        /// </summary>
        /// <param name="tag">会话</param>
        /// <param name="miChatShareCamera">拍照IM菜单</param>
        public static void SetShareFileCamera(ChattingSession tag, MenuItem miChatShareCamera)
        {
            // This is equivalent to assigning the result of IsAllowCameraFileShare directly to
            // Enabled.
            if (IsAllowCameraFileShare(tag))
            {
                miChatShareCamera.Enabled = true;
            }
            else
            {
                miChatShareCamera.Enabled = false;
            }
        }

        public static bool IsAllowCameraFileShare(ChattingSession tag)
        {
            // The file-share rules are checked first, so Camera.IsHaveCamera runs only when
            // sharing is allowed; both must pass.
            if (IsAllowFileShare(tag))
            {
                if (Camera.IsHaveCamera())
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsFetionBuddyRetation(FriendsType friendtype)
        {
            // The five listed types return false, and every other FriendsType value, including any
            // not named here, returns true. IsAllowInviteCall and SetmiAddBuddy rely on this
            // split.
            switch (friendtype)
            {
                case FriendsType.SIPC_MobileBuddy:
                case FriendsType.SIPC_EmailContact:
                case FriendsType.SIPC_StrangerMessage:
                case FriendsType.SIPC_SmsContact:
                case FriendsType.SIPC_UnknownContact:
                    return false;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// 分析语音聊天是否可用(1.是否相应的联系人好友不是离线状态;2.相容文件发送)
        /// </summary>
        /// <param name="tag">会话</param>
        public static bool IsAllowVoiceClip(ChattingSession tag)
        {
            // Stranger sessions and inactive sessions are refused before any contact lookup.
            if (tag._SendType == SendType.SIPC_StrangerMessage || tag.IsEnableActive == false)
            {
                return false;
            }
            else if (tag._MessageInstance != null && tag._MessageInstance._IMSendManager != null)
            {
                //语音对讲开关
                UserInfo userinfo = ContactsManager.GetUserDetailsByUri(tag._Uri);
                // The contact's voice clip option must be On and the login mode must not be
                // ArtOfWar. When the user details or the contact are missing, this check is
                // skipped and it does not block.
                if (userinfo != null && userinfo.contact != null)
                {
                    if (userinfo.contact.m_VoiceClip != OptionType.On || Common._loginStatu == Imps.Client.Mobile.Util.LoginModel.ArtOfWar)
                    {
                        return false;
                    }
                }

                // Only one-to-one chats can use voice clips; multi chats fall through to false.
                if (tag._ChatType == ChatType.OneToOne)
                {
                    StatusType statu = ContactsManager.GetStatuType(tag._Uri);
                    // This status test uses GetStatuType, not the IsOfflineStatus helper used
                    // elsewhere. Offline and Hidden both refuse.
                    if (statu == StatusType.Offline || statu == StatusType.Hidden)
                    {
                        return false;
                    }
                    // The final answer comes from IsAllowFileShare, so every file-share rule also
                    // applies to voice clips.
                    return IsAllowFileShare(tag);
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// 判断当前聊天过程中文件发送是否应该可用[IM]
        /// </summary>
        /// <param name="tag">会话</param>
        public static bool IsAllowFileShare(ChattingSession tag)
        {
            // The checks run in order: ArtOfWar login, an inactive session, a stranger send type
            // and a missing message instance or send manager each refuse. Only two session shapes
            // can pass: a one-to-one chat with a PC buddy, or a multi chat whose send type is
            // MsgOrSms_BatchChat.
            if (Common._loginStatu == Imps.Client.Mobile.Util.LoginModel.ArtOfWar)
            {
                return false;
            }
            else if (tag.IsEnableActive == false)
            {
                return false;
            }
            else if (tag._SendType == SendType.SIPC_StrangerMessage)
            {
                return false;
            }
            else if (tag._MessageInstance == null || tag._MessageInstance._IMSendManager == null)
            {
                return false;
            }
            else if (tag._ChatType == ChatType.OneToOne && tag._FriendType == FriendsType.SIPC_PCBuddy)
            {
                if (tag._FriendType == FriendsType.SIPC_SmsContact || tag._FriendType == FriendsType.SIPC_StrangerMessage)
                {
                    return false;
                }
                else
                {
                    //联系人
                    UserInfo userinfo = ContactsManager.GetUserDetailsByUri(tag._Uri);
                    // For a PC buddy, an offline contact is refused, and SharedContent set to On
                    // allows at once. Missing user details skip both checks and end in false.
                    if (userinfo != null && userinfo.contact != null)
                    {
                        if (TreeViewPresenceChangeManager.IsOfflineStatus(userinfo.contact, true))
                        {
                            return false;
                        }
                        if (userinfo.contact.m_SharedContent == OptionType.On)
                        {
                            return true;
                        }
                    }

                    // Without SharedContent, sharing is still allowed when the relation is OK and
                    // IsSmsStatus holds. For example, an online contact with SharedContent Off,
                    // relation OK and SMS status passes here.
                    if (userinfo != null && userinfo.contact != null && userinfo.contact._relation_status == RelationStatus.OK && TreeViewPresenceChangeManager.IsSmsStatus(userinfo.contact, true))
                    {
                        return true;
                    }
                    //通用Permission
                    return false;
                }
            }
            else if (tag._ChatType == ChatType.Multi && tag._SendType == SendType.MsgOrSms_BatchChat)
            {
                //群聊Permission
                return true;
            }
            // Any other combination is refused, for example a one-to-one chat with a non-PC friend
            // type or a multi chat whose send type is BatchSms.
            return false;
        }

        /// <summary>
        /// 设置加为好友是否可用
        /// </summary>
        /// <param name="tag">会话标识</param>
        /// <param name="miChatOptionAddBuddy">加为好友菜单</param>
        public static void SetmiAddBuddy(Imps.Client.Mobile.Util.TabPageTag tag, MenuItem miChatOptionAddBuddy)
        {
            // This takes a TabPageTag and reads its Uri property, not a ChattingSession. Non-buddy
            // friend types are always disabled.
            if (IsFetionBuddyRetation(tag._FriendType) == false)
            {
                miChatOptionAddBuddy.Enabled = false;
            }
            else if (tag.Uri == null || tag.Uri == "")
            {
                // With no uri, the item is disabled only when the tab is in SMS-send mode, and
                // enabled otherwise.
                if (tag._IsSendSms)
                {
                    //临时会话按短信发送
                    miChatOptionAddBuddy.Enabled = false;
                }
                else
                {
                    //不可能不可以发邀请
                    miChatOptionAddBuddy.Enabled = true;
                }
            }
            else
            {
                UserInfo userinfo = ContactsManager.GetUserDetailsByUri(tag.Uri);
                // A contact whose relation is OK or ClosePhone counts as already added. Missing
                // user details or any other relation leave the item enabled.
                if (userinfo != null && userinfo.contact != null && (userinfo.contact._relation_status == RelationStatus.OK || userinfo.contact._relation_status == RelationStatus.ClosePhone))
                {
                    //用户已经是好友了 
                    miChatOptionAddBuddy.Enabled = false;
                }
                else
                {
                    miChatOptionAddBuddy.Enabled = true;
                }
            }
        }

        /// <summary>
        /// 设置发送短信菜单是否可用
        /// </summary>
        /// <param name="tag">会话标识</param>
        /// <param name="miChatOptionSms">发送短信菜单</param>
        public static void SetSendSms(ChattingSession tag, MenuItem miChatOptionSms)
        {
            // A stranger send type disables the item and leaves Checked untouched.
            if (tag._SendType == SendType.SIPC_StrangerMessage)
            {
                miChatOptionSms.Enabled = false;
            }
            else
            {
                // Checked starts from the session's SMS flag, and the branches below may override
                // it.
                miChatOptionSms.Checked = tag._IsSendSms;
                if (ChatCommonMethod.IsMultiChat(tag))
                {
                    // The receiver limit comes from system config. With a limit of 30, for
                    // instance, 31 uris disable the item. In a multi chat that is within the limit
                    // and not BatchSms, Enabled is left as it was.
                    if (tag._MessageInstance._IMSendManager.uriList != null && tag._MessageInstance._IMSendManager.uriList.Count > Convert.ToInt32(ToolsUtility._systemConfig.Parameters.batch_sms_max_receivers))
                    {
                        miChatOptionSms.Enabled = false;
                    }
                    else if (tag._SendType == SendType.BatchSms)
                    {
                        miChatOptionSms.Enabled = false;
                        miChatOptionSms.Checked = true;
                    }
                }
                else
                {
                    // Mobile buddies and SMS contacts can only receive SMS, so the item is forced
                    // on and locked.
                    if (tag._FriendType == FriendsType.SIPC_MobileBuddy || tag._FriendType == FriendsType.SIPC_SmsContact)
                    {
                        miChatOptionSms.Checked = true;
                        miChatOptionSms.Enabled = false;
                    }
                    else
                    {
                        if (tag._FriendType == FriendsType.SIPC_StrangerMessage)
                        {
                            miChatOptionSms.Enabled = false;
                        }
                        else
                        {
                            miChatOptionSms.Enabled = true;
                        }
                        //菜单设置
                        Contact contact = ContactsManager.GetContactByUri(tag._Uri);
                        // The contact lookup can only turn Enabled off: offline presence or
                        // AcceptSMS set to ClosePhone disables it. When no contact is found, the
                        // earlier value stays.
                        if (contact != null)
                        {
                            if (TreeViewPresenceChangeManager.IsOfflineStatus(contact, true))
                            {
                                miChatOptionSms.Enabled = false;
                            }
                            if (contact.AcceptSMS == RelationStatus.ClosePhone)
                            {
                                //对方拒收短信
                                miChatOptionSms.Enabled = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 设置最近话题菜单
        /// </summary>
        /// <param name="tag">会话标识</param>
        /// <param name="miChatInputSend">最近话题菜单</param>
        public static void SetLastSentMsg(ChattingSession tag, MenuItem miChatInputSend)
        {
            //陌生人状态，不允许查看最近话题
            if (tag._FriendType == FriendsType.SIPC_StrangerMessage)
            {
                miChatInputSend.Enabled = false;
                return;
            }
            //设置菜单
            if (miChatInputSend.MenuItems.Count == 0)
            {
                // The item is enabled only when it already has sub-items, so its submenu must be
                // filled before this is called.
                miChatInputSend.Enabled = false;
            }
            else
            {
                miChatInputSend.Enabled = true;
            }
        }

        /// <summary>
        /// 设置历史聊天记录菜单
        /// </summary>
        /// <param name="tag">会话标识</param>
        /// <param name="miChatOptionHistory">历史聊天记录菜单</param>
        public static void SetMessageHistoryMenuItem(ChattingSession tag, MenuItem miChatOptionHistory)
        {
            // Batch sessions have no history. A multi-party stranger session is disabled, while
            // any other stranger session leaves Enabled unchanged.
            if (tag._SendType == SendType.MsgOrSms_BatchChat || tag._SendType == SendType.BatchSms)
            {
                miChatOptionHistory.Enabled = false;
            }
            else if (tag._SendType == SendType.SIPC_StrangerMessage)
            {
                if (tag._MessageInstance != null && tag._MessageInstance._IMSendManager != null && tag._MessageInstance._IMSendManager.MultiParty)
                {
                    miChatOptionHistory.Enabled = false;
                }
            }
            else
            {
                miChatOptionHistory.Enabled = true;
            }
        }

        /// <summary>
        /// 设置群聊菜单是否可用
        /// </summary>
        /// <param name="tag">会话标识</param>
        /// <param name="miChatInviteMultiChat">群聊菜单</param>
        public static void SetInviteMultiChat(ChattingSession tag, MenuItem miChatInviteMultiChat)
        {
            // Whether a group chat may be started is decided entirely by
            // ChatCommonMethod.CheckUpInviteMultiChat.
            miChatInviteMultiChat.Enabled = ChatCommonMethod.CheckUpInviteMultiChat(tag);
        }

        public static bool IsAllowInsertFace(ChattingSession tag)
        {
            // Emoticon insertion is refused when either the friend type or the send type is
            // stranger, or the session is inactive; otherwise it is allowed.
            if (tag._FriendType == FriendsType.SIPC_StrangerMessage || tag._SendType == SendType.SIPC_StrangerMessage || tag.IsEnableActive == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike SetSendSms, this does not check receiver counts or presence. Checked is derived
        /// from the send type via CommonManager.CheckSendSms, and the item stays enabled except for
        /// stranger and SMS-contact sessions.
        /// </summary>
        public static void SetChatOptionSmsEnable(ChattingSession tag, MenuItem miChatOptionSms)
        {
            if (tag._FriendType == FriendsType.SIPC_StrangerMessage || tag._SendType == SendType.SIPC_StrangerMessage)
            {
                miChatOptionSms.Enabled = false;
            }
            else if (tag._FriendType == FriendsType.SIPC_SmsContact)
            {
                miChatOptionSms.Checked = true;
                miChatOptionSms.Enabled = false;
            }
            else
            {
                if (CommonManager.CheckSendSms(tag._SendType))
                    miChatOptionSms.Checked = true;
                else
                    miChatOptionSms.Checked = false;
                miChatOptionSms.Enabled = true;
            }
        }

        public static bool CheckUpVoiceClip(ChattingSession tag)
        {
            // This returns exactly what IsAllowFileShare returns. It does not check the voice clip
            // option or the presence status that IsAllowVoiceClip checks.
            if (IsAllowFileShare(tag))
            {
                return true;
            }
            return false;
        }
    }
}
