// Stand-in for the NetEase IM (NIM) C# SDK, namespaces NIM, NIM.Session, NIM.Team, NIM.User,
// NIM.SysMessage, NIM.DataSync, NIM.Messagelog and NIM.Friend. No package registry here serves
// that SDK. This is a plain in-process replacement written from SmartCampus's callers, with only
// the members they use: it keeps what this process sends (messages, recent sessions, teams) in
// memory and answers from that; there is no IM server behind it.
using System;
using System.Collections.Generic;
using System.Linq;
using NIM.Messagelog;
using NIM.Session;
using NIM.Team;
using NimUtility;

namespace NIM
{
    public enum ResponseCode
    {
        kNIMResSuccess = 200,
        kNIMResNotExist = 404,
        kNIMResParameterError = 414,
    }

    public enum NIMLoginStep
    {
        kNIMLoginStepLogin = 3,
    }

    public enum NIMLogoutType
    {
        kNIMLogoutChangeAccout = 1,
        kNIMLogoutAppExit = 3,
    }

    public enum NIMMessageType
    {
        kNIMMessageTypeText = 0,
        kNIMMessageTypeImage = 1,
        kNIMMessageTypeFile = 6,
        kNIMMessageTypeNotification = 5,
        kNIMMessageTypeCustom = 100,
    }

    public enum NIMClientType
    {
        kNIMClientTypeAndroid = 1,
        kNIMClientTypePCWindows = 4,
    }

    public enum NIMProxyType
    {
        kNIMProxyNone = 0,
    }

    public class NIMLoginResult
    {
        public NIMLoginStep LoginStep { get; set; }
        public ResponseCode Code { get; set; }
    }

    public class NIMLogoutResult { }

    public class NIMKickoutResult { }
    public class NIMMultiSpotLoginNotifyResult { }
    public class ConfigMultiportPushParam { }

    public delegate void ConfigMultiportPushDelegate(ResponseCode response, ConfigMultiportPushParam param);

    public class ClientAPI
    {
        public delegate void LoginResultDelegate(NIMLoginResult result);
        public delegate void LogoutResultDelegate(NIMLogoutResult result);
        public delegate void KickoutResultHandler(NIMKickoutResult result);
        public delegate void MultiSpotLoginNotifyResultHandler(NIMMultiSpotLoginNotifyResult result);

        internal static string AppKey;
        /// <summary>The logged-in account, null before Login and after Logout.</summary>
        internal static string Account;
        static LoginResultDelegate autoRelogin;
        static KickoutResultHandler kickout;
        static Action disconnected;
        static MultiSpotLoginNotifyResultHandler multiSpot;
        static ConfigMultiportPushDelegate multiportChanged;

        public static bool Init(string appKey, string appDataDir, string appInstallDir = "", NimConfig config = null)
        {
            AppKey = string.IsNullOrEmpty(appKey) ? config?.AppKey : appKey;
            return !string.IsNullOrEmpty(AppKey);
        }

        public static void Login(string appKey, string account, string token, LoginResultDelegate handler = null)
        {
            // Login only checks that Init has run and that the strings are non-empty, so any
            // non-empty token logs in, whereas the SDK checks the account and token against its
            // server.
            bool ok = AppKey != null && !string.IsNullOrEmpty(appKey) && !string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(token);
            if (ok)
                Account = account;
            // as the SDK does, the result comes from its own thread
            System.Threading.ThreadPool.QueueUserWorkItem(_ => handler?.Invoke(new NIMLoginResult { LoginStep = NIMLoginStep.kNIMLoginStepLogin, Code = ok ? ResponseCode.kNIMResSuccess : ResponseCode.kNIMResParameterError }));
        }

        public static void Logout(NIMLogoutType logoutType, LogoutResultDelegate @delegate)
        {
            Account = null;
            @delegate?.Invoke(new NIMLogoutResult());
        }

        public static void Cleanup()
        {
            Account = null;
            AppKey = null;
            autoRelogin = null;
            kickout = null;
            disconnected = null;
            multiSpot = null;
            multiportChanged = null;
            Store.Clear();
        }

        /// <summary>
        /// In this stub the handlers stored by these Reg methods are never called, unlike the SDK,
        /// which calls them when the login is kicked out, the link drops, an auto-relogin runs or
        /// another device logs in.
        /// </summary>
        public static void RegKickoutCb(KickoutResultHandler handler) { kickout = handler; }
        public static void RegDisconnectedCb(Action handler) { disconnected = handler; }
        public static void RegAutoReloginCb(LoginResultDelegate handler, string jsonExtension = null) { autoRelogin = handler; }
        public static void RegMultiSpotLoginNotifyCb(MultiSpotLoginNotifyResultHandler handler) { multiSpot = handler; }
        public static void RegMulitiportPushEnableChangedCb(ConfigMultiportPushDelegate cb) { multiportChanged = cb; }

        public static void IsMultiportPushEnabled(ConfigMultiportPushDelegate cb)
        {
            cb?.Invoke(ResponseCode.kNIMResSuccess, new ConfigMultiportPushParam());
        }

        public static void EnableMultiportPush(ConfigMultiportPushDelegate cb)
        {
            cb?.Invoke(ResponseCode.kNIMResSuccess, new ConfigMultiportPushParam());
            multiportChanged?.Invoke(ResponseCode.kNIMResSuccess, new ConfigMultiportPushParam());
        }
    }

    public class GlobalAPI
    {
        internal static (NIMProxyType type, string host, int port, string user, string password) Proxy;

        public static void SetProxy(NIMProxyType type, string host, int port, string user, string password)
        {
            // The proxy is only stored, since nothing here opens a connection; the SDK routes its
            // connections through it.
            Proxy = (type, host, port, user, password);
        }
    }

    public class ToolsAPI
    {
        /// <summary>MD5 of the UTF-8 text, lower-case hex.</summary>
        public static string GetMd5(string input)
        {
            byte[] hash = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(input ?? ""));
            return string.Concat(hash.Select(b => b.ToString("x2")));
        }
    }

    public class VChatAPI
    {
        /// <summary>
        /// The body is empty here, while the SDK's Cleanup releases its audio and video chat
        /// module.
        /// </summary>
        public static void Cleanup() { }
    }

    #region messages
    public class NIMIMMessage
    {
        public NIMMessageType MessageType { get; set; }
        public string ReceiverID { get; set; }
        public bool MultiSync { get; set; }
        public NIM.Session.NIMSessionType SessionType { get; set; }
        public string SenderID { get; set; }
        public string SenderNickname { get; internal set; }
        public long TimeStamp { get; set; }
        public string ResourceId { get; set; }
        public string SenderDeviceId { get; internal set; }
        public NIMClientType SenderClientType { get; set; }
        public string LocalFilePath { get; set; }
    }

    public class NIMTextMessage : NIMIMMessage
    {
        public NIMTextMessage() { MessageType = NIMMessageType.kNIMMessageTypeText; }
        public string TextContent { get; set; }
    }

    public class NIMMessageAttachment
    {
        public string DisplayName { get; set; }
        public string FileExtension { get; set; }
        public long Size { get; set; }
        public string RemoteUrl { get; set; }
    }

    public class NIMImageAttachment : NIMMessageAttachment
    {
        public int Height { get; set; }
        public int Width { get; set; }
    }

    public class NIMImageMessage : NIMIMMessage
    {
        public NIMImageMessage() { MessageType = NIMMessageType.kNIMMessageTypeImage; ImageAttachment = new NIMImageAttachment(); }
        public NIMImageAttachment ImageAttachment { get; set; }
    }

    public class NIMFileMessage : NIMIMMessage
    {
        public NIMFileMessage() { MessageType = NIMMessageType.kNIMMessageTypeFile; FileAttachment = new NIMMessageAttachment(); }
        public NIMMessageAttachment FileAttachment { get; set; }
    }

    public class NIMCustomMessage<T> : NIMIMMessage
    {
        public NIMCustomMessage() { MessageType = NIMMessageType.kNIMMessageTypeCustom; }
        public virtual T CustomContent { get; set; }
        public string Extention { get; set; }
    }

    public class NIMTeamNotification
    {
        public List<string> IdCollection { get; set; }
    }

    public class NotificationData
    {
        public NIMTeamNotification Data { get; set; }
    }

    public class NIMTeamNotificationMessage : NIMIMMessage
    {
        public NIMTeamNotificationMessage() { MessageType = NIMMessageType.kNIMMessageTypeNotification; }
        public NotificationData NotifyMsgData { get; set; }
    }

    public class NIMReceivedMessage
    {
        public NIMIMMessage MessageContent { get; set; }
    }

    public class NIMReceiveMessageEventArgs : EventArgs
    {
        public NIMReceivedMessage Message { get; set; }
    }

    public class RecallNotification
    {
        public string MsgId { get; set; }
        public NIM.Session.NIMSessionType SessionType { get; set; }
        public string SenderId { get; set; }
        public string ReceiverId { get; set; }
    }

    public delegate void RecallMessageDelegate(ResponseCode result, RecallNotification[] notify);
    public delegate void ReceiveBatchMesaagesDelegate(List<NIMReceivedMessage> msgsList);
    public delegate void ReportUploadProgressDelegate(long uploadedSize, long totalSize);

    public class TalkAPI
    {
        /// <summary>
        /// This stub never raises this handler, so no incoming message ever arrives; the SDK raises
        /// it for each message it receives from the server.
        /// </summary>
        public static EventHandler<NIMReceiveMessageEventArgs> OnReceiveMessageHandler { get; set; }
        static RecallMessageDelegate recallCb;
        static ReceiveBatchMesaagesDelegate batchCb;

        /// <summary>
        /// The recall and batch callbacks are stored but never called here, while the SDK calls
        /// them when messages are recalled or arrive in a batch.
        /// </summary>
        public static void RegRecallMessageCallback(RecallMessageDelegate cb) { recallCb = cb; }
        public static void RegReceiveBatchMessagesCb(ReceiveBatchMesaagesDelegate cb) { batchCb = cb; }

        /// <summary>
        /// Keeps the message with its time tag and id, then adds or updates the recent session of
        /// its receiver and raises SessionAPI.RecentSessionChangedHandler.
        /// </summary>
        public static void SendMessage(NIMIMMessage message, ReportUploadProgressDelegate action = null)
        {
            // The message only goes into Store.Messages and never reaches another client, unlike
            // the SDK, which sends it to the server. Upload progress is reported once as 0 of 0,
            // whatever the file size.
            message.SenderID = ClientAPI.Account;
            message.SenderClientType = NIMClientType.kNIMClientTypePCWindows;
            if (message.TimeStamp == 0)
                message.TimeStamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            if (string.IsNullOrEmpty(message.ResourceId))
                message.ResourceId = Guid.NewGuid().ToString("N");
            if (message is NIMFileMessage file && file.FileAttachment.Size == 0 && System.IO.File.Exists(message.LocalFilePath))
                file.FileAttachment.Size = new System.IO.FileInfo(message.LocalFilePath).Length;
            if (message is NIMImageMessage image && image.ImageAttachment.Size == 0 && System.IO.File.Exists(message.LocalFilePath))
                image.ImageAttachment.Size = new System.IO.FileInfo(message.LocalFilePath).Length;
            Store.Messages.Add(message);
            action?.Invoke(0, 0);

            SessionInfo session;
            var command = Store.Sessions.TryGetValue(message.ReceiverID, out session) ? NIMSessionCommand.kNIMSessionCommandUpdate : NIMSessionCommand.kNIMSessionCommandAdd;
            session = new SessionInfo
            {
                Id = message.ReceiverID,
                SessionType = message.SessionType,
                Timetag = message.TimeStamp,
                MsgType = message.MessageType,
                Content = (message as NIMTextMessage)?.TextContent ?? "",
                MsgId = message.ResourceId,
                Sender = message.SenderID,
                Command = command,
            };
            Store.Sessions[message.ReceiverID] = session;
            SessionAPI.RecentSessionChangedHandler?.Invoke(null, new SessionChangedEventArgs { Info = session });
        }

        /// <summary>Removes a kept message and calls back with its recall notification.</summary>
        public static void RecallMessage(string msgId, string notify, RecallMessageDelegate cb)
        {
            // Only the local copy is removed, whereas the SDK's recall goes through the server and
            // also reaches the other side of the session.
            NIMIMMessage msg = Store.Messages.FirstOrDefault(m => m.ResourceId == msgId);
            if (msg == null)
            {
                cb?.Invoke(ResponseCode.kNIMResNotExist, new RecallNotification[0]);
                return;
            }
            Store.Messages.Remove(msg);
            cb?.Invoke(ResponseCode.kNIMResSuccess, new[] { new RecallNotification { MsgId = msgId, SessionType = msg.SessionType, SenderId = msg.SenderID, ReceiverId = msg.ReceiverID } });
        }
    }
    #endregion

    /// <summary>What this process has sent and created.</summary>
    internal static class Store
    {
        internal static readonly List<NIMIMMessage> Messages = new List<NIMIMMessage>();
        internal static readonly Dictionary<string, SessionInfo> Sessions = new Dictionary<string, SessionInfo>();
        internal static readonly Dictionary<string, NIMTeamInfo> Teams = new Dictionary<string, NIMTeamInfo>();
        internal static readonly Dictionary<string, List<NIMTeamMemberInfo>> Members = new Dictionary<string, List<NIMTeamMemberInfo>>();

        internal static void Clear()
        {
            Messages.Clear();
            Sessions.Clear();
            Teams.Clear();
            Members.Clear();
        }
    }
}

namespace NIM.Session
{
    public enum NIMSessionType
    {
        kNIMSessionTypeP2P = 0,
        kNIMSessionTypeTeam = 1,
    }

    public enum NIMSessionCommand
    {
        kNIMSessionCommandAdd = 0,
        kNIMSessionCommandRemove = 1,
        kNIMSessionCommandUpdate = 5,
        kNIMSessionCommandMsgDeleted = 7,
    }

    public class SessionInfo
    {
        public NIMSessionType SessionType { get; set; }
        public string Id { get; set; }
        public long Timetag { get; set; }
        public NIMMessageType MsgType { get; set; }
        public string Content { get; set; }
        public NIMSessionCommand Command { get; set; }
        public string MsgId { get; set; }
        public string Sender { get; set; }
    }

    public class SesssionInfoList
    {
        public List<SessionInfo> SessionList { get; set; }
    }

    public class SessionChangedEventArgs : EventArgs
    {
        public SessionInfo Info { get; set; }
    }

    public delegate void QueryRecentHandler(int totalUnreadCount, SesssionInfoList result);

    public class SessionAPI
    {
        public static EventHandler<SessionChangedEventArgs> RecentSessionChangedHandler;

        public static void QueryAllRecentSession(QueryRecentHandler handler)
        {
            // The unread total is always 0 in this stub, whereas the SDK reports the unread
            // messages of the listed sessions.
            handler?.Invoke(0, new SesssionInfoList { SessionList = Store.Sessions.Values.OrderByDescending(s => s.Timetag).ToList() });
        }
    }
}

namespace NIM.Messagelog
{
    public class MsglogQueryResult
    {
        public int Count { get; set; }
        public NIMIMMessage[] MsglogCollection { get; set; }
    }

    public delegate void QueryMsglogResultDelegate(ResponseCode code, string accountId, NIMSessionType sType, MsglogQueryResult result);

    public class MessagelogAPI
    {
        /// <summary>The kept messages of that session, newest first, at most limit.</summary>
        public static void QueryMsglogOnline(string id, NIMSessionType sType, int limit, long sTimetag, long eTimetag, long endMsgId, bool reverse, bool saveLocal, QueryMsglogResultDelegate action)
        {
            string me = ClientAPI.Account;
            // Only messages that this process sent can match. sTimetag, eTimetag, endMsgId,
            // reverse and saveLocal are ignored, unlike the SDK, which pages the server history by
            // them. A limit of 0 gives an empty result.
            var found = Store.Messages.Where(m => m.SessionType == sType && (sType == NIMSessionType.kNIMSessionTypeTeam
                    ? m.ReceiverID == id
                    : (m.SenderID == me && m.ReceiverID == id) || (m.SenderID == id && m.ReceiverID == me)))
                .OrderByDescending(m => m.TimeStamp).Take(limit).ToArray();
            action?.Invoke(ResponseCode.kNIMResSuccess, id, sType, new MsglogQueryResult { Count = found.Length, MsglogCollection = found });
        }
    }
}

namespace NIM.Team
{
    public enum NIMNotificationType
    {
        kNIMNotificationIdTeamInvite = 0,
        kNIMNotificationIdLocalCreateTeam = 2000,
        kNIMNotificationIdLocalGetTeamList = 2007,
    }

    public enum NIMTeamUserType
    {
        kNIMTeamUserTypeNomal = 0,
        kNIMTeamUserTypeCreator = 1,
        kNIMTeamUserTypeLocalWaitAccept = 100,
    }

    public class NIMTeamInfo
    {
        public string Name { get; set; }
        public string TeamIcon { get; set; }
        public string TeamId { get; set; }
        public bool TeamValid { get; set; }
    }

    public class NIMTeamMemberInfo
    {
        public NIMTeamUserType Type { get; set; }
        public string AccountId { get; set; }
    }

    public class NIMTeamEvent
    {
        public ResponseCode ResponseCode { get; set; }
        public List<string> IdCollection { get; set; }
        public NIMNotificationType NotificationType { get; set; }
        public string TeamId { get; set; }
    }

    public class NIMTeamEventData
    {
        public NIMTeamEvent TeamEvent { get; set; }
    }

    public class NIMTeamEventArgs : EventArgs
    {
        public NIMTeamEventData Data { get; set; }
    }

    public delegate void QueryCachedTeamInfoResultDelegate(string tid, NIMTeamInfo info);
    public delegate void QueryTeamMembersInfoResultDelegate(string tid, int memberCount, bool includeUserInfo, NIMTeamMemberInfo[] infoList);
    public delegate void QueryMyTeamsInfoResultDelegate(NIMTeamInfo[] infoList);
    public delegate void TeamChangedNotificationDelegate(NIMTeamEventData data);

    public class TeamAPI
    {
        public static EventHandler<NIMTeamEventArgs> TeamEventNotificationHandler;
        static long nextTeam = 2026000000;

        static void Notify(TeamChangedNotificationDelegate action, ResponseCode code, NIMNotificationType type, string tid, List<string> ids)
        {
            var data = new NIMTeamEventData { TeamEvent = new NIMTeamEvent { ResponseCode = code, NotificationType = type, TeamId = tid, IdCollection = ids } };
            action?.Invoke(data);
            if (code == ResponseCode.kNIMResSuccess)
                TeamEventNotificationHandler?.Invoke(null, new NIMTeamEventArgs { Data = data });
        }

        /// <summary>Makes a team of the logged-in user (its creator) and the chosen members.</summary>
        public static void CreateTeam(NIMTeamInfo info, string[] idList, string postscript, TeamChangedNotificationDelegate action)
        {
            info.TeamId = (++nextTeam).ToString();
            info.TeamValid = true;
            info.TeamIcon = info.TeamIcon ?? "";
            Store.Teams[info.TeamId] = info;
            Store.Members[info.TeamId] = new List<NIMTeamMemberInfo> { new NIMTeamMemberInfo { AccountId = ClientAPI.Account, Type = NIMTeamUserType.kNIMTeamUserTypeCreator } };
            Invite(info.TeamId, idList, postscript, null);
            Notify(action, ResponseCode.kNIMResSuccess, NIMNotificationType.kNIMNotificationIdLocalCreateTeam, info.TeamId, idList.ToList());
        }

        public static void QueryAllMyTeamsInfo(QueryMyTeamsInfoResultDelegate action)
        {
            action?.Invoke(Store.Teams.Values.Where(t => Store.Members[t.TeamId].Any(m => m.AccountId == ClientAPI.Account)).ToArray());
        }

        public static void QueryCachedTeamInfo(string tid, QueryCachedTeamInfoResultDelegate action)
        {
            action?.Invoke(tid, Store.Teams.TryGetValue(tid ?? "", out var info) ? info : null);
        }

        public static void QueryTeamMembersInfo(string tid, QueryTeamMembersInfoResultDelegate action)
        {
            var members = Store.Members.TryGetValue(tid ?? "", out var list) ? list.ToArray() : null;
            action?.Invoke(tid, members?.Length ?? 0, false, members);
        }

        /// <summary>Adds the ids not yet in the team and calls back with them.</summary>
        public static void Invite(string tid, string[] idList, string postscript, TeamChangedNotificationDelegate action)
        {
            if (!Store.Members.TryGetValue(tid ?? "", out var members))
            {
                Notify(action, ResponseCode.kNIMResNotExist, NIMNotificationType.kNIMNotificationIdTeamInvite, tid, new List<string>());
                return;
            }
            var added = (idList ?? new string[0]).Where(id => !string.IsNullOrEmpty(id) && members.All(m => m.AccountId != id)).Distinct().ToList();
            members.AddRange(added.Select(id => new NIMTeamMemberInfo { AccountId = id, Type = NIMTeamUserType.kNIMTeamUserTypeNomal }));
            Notify(action, ResponseCode.kNIMResSuccess, NIMNotificationType.kNIMNotificationIdTeamInvite, tid, added);
        }

        /// <summary>Adds the logged-in user to a team it was invited to.</summary>
        public static void AcceptTeamInvitation(string tid, string invitor, TeamChangedNotificationDelegate action)
        {
            Invite(tid, new[] { ClientAPI.Account }, "", action);
        }
    }
}

namespace NIM.User
{
    public class UserNameCard
    {
        public string AccountId { get; set; }
        public string NickName { get; set; }
        public string IconUrl { get; set; }
    }

    public class UserNameCardChangedArgs : EventArgs
    {
        public List<UserNameCard> UserNameCardList { get; internal set; }
    }

    public delegate void GetUserNameCardResultDelegate(UserNameCard[] list);

    public class UserAPI
    {
        public static EventHandler<UserNameCardChangedArgs> UserNameCardChangedHandler;

        /// <summary>The stand-in knows no names or icons: it answers no cards, so callers keep their local names.</summary>
        public static void QueryUserNameCardOnline(List<string> accountIdList, GetUserNameCardResultDelegate resultDelegate)
        {
            resultDelegate?.Invoke(new UserNameCard[0]);
        }
    }
}

namespace NIM.SysMessage
{
    public enum NIMSysMsgType
    {
        kNIMSysMsgTypeTeamInvite = 2,
    }

    public class NIMSysMessageContent
    {
        public NIMSysMsgType MsgType { get; set; }
        public string ReceiverId { get; set; }
        public string SenderId { get; set; }
        public string Attachment { get; set; }
        public long Timetag { get; set; }
        public long Id { get; set; }
    }

    public class NIMSysMessage
    {
        public NIMSysMessageContent Content { get; set; }
    }

    public class NIMSysMsgEventArgs : EventArgs
    {
        public NIMSysMessage Message { get; internal set; }
    }

    public class SysMsgAPI
    {
        public static EventHandler<NIMSysMsgEventArgs> ReceiveSysMsgHandler;
    }
}

namespace NIM.DataSync
{
    public enum NIMDataSyncType { kNIMDataSyncTypeUnreadMsg = 2 }
    public enum NIMDataSyncStatus { kNIMDataSyncStatusComplete = 1 }

    public delegate void DataSyncDelegate(NIMDataSyncType syncType, NIMDataSyncStatus status, string jsonAttachment);

    public class DataSyncAPI
    {
        static DataSyncDelegate completeCb;

        /// <summary>
        /// The stored callback is never called in this stub, while the SDK calls it when a data
        /// sync completes.
        /// </summary>
        public static void RegCompleteCb(DataSyncDelegate cb) { completeCb = cb; }
    }
}

namespace NIM.Friend
{
    public class NIMFriendProfile { }
}
