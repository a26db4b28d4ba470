/*
 * Keeps the app's local SQLite copy of friends, chat rooms, room participants, room messages and
 * call history on one connection from the platform's IDatabase service. Construction creates any
 * missing tables and compares the stored Settings.DatabaseVersion with
 * SqlDatabase.DatabaseVersion, rebuilding the tables when the stored one is older. The data
 * methods run their statements inside lock(locker) and log start and completion through
 * AnalyticsHelper. They catch and report any exception instead of throwing, so a failed read
 * returns null, false or 0. Most Save methods replace: they delete the stored rows and insert the
 * given ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.BribeRa.VideoChat.Helpers;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Models.Core;
using Com.BribeRa.VideoChat.Services;
using Xamarin.Forms;
using SQLite;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Constants;
using Xamarin.Essentials;


namespace Com.BribeRa.VideoChat.Database
{
    public class VideoChatDatabase
    {
        public object App { get; private set; }

        /// <summary>
        /// Guards the one shared connection; a multi-step change such as delete-then-insert runs
        /// inside one lock block, so other callers in this class never see a table between the
        /// steps.
        /// </summary>
        readonly object locker = new object();
        /// <summary>
        /// Taken once from the IDatabase dependency service in the constructor and used for every
        /// statement afterwards.
        /// </summary>
        private readonly SQLiteConnection connection;

        public VideoChatDatabase()
        {
            // DependencyService.Get returns null when no IDatabase implementation is registered,
            // and GetConnection then throws out of the constructor.
            connection = DependencyService.Get<IDatabase>().GetConnection();
            // Runs here so the tables exist, and any upgrade is done, before any other method of
            // this instance can be called.
            CreateDatabase();
        }

        /// <summary>
        /// Creating the tables is repeated on every start. The version check then has three
        /// outcomes. With no stored version, it marks a first run and records the current one. A
        /// stored version lower than the current one, say 3 against 4, rebuilds the tables. An
        /// equal or higher one changes nothing.
        /// </summary>
        public void CreateDatabase()
        {
            AnalyticsHelper.JustLog("DatabaseCreate");

            // The two tables created with raw SQL have composite primary keys. A user appears only
            // once per room in ChatRoomParticipant. A message row is unique by room, id and
            // FileUrl together, so one message id can have several file rows.
            lock (locker)
            { connection.CreateTable<UserFriend>();
                connection.CreateTable<ChatRoom>();

                //Storing participants in a different table to simplify reading statements.
                connection.Execute("CREATE TABLE IF NOT EXISTS ChatRoomParticipant(ChatRoomId TEXT, UserId INTEGER, Username TEXT, ProfileImage TEXT, ProfileImageUrl TEXT, Name TEXT, Email TEXT, Status TEXT, Phone TEXT, Website TEXT, Company TEXT, Role TEXT, Facebook TEXT, LinkedIn TEXT, Twitter TEXT, IsAssociate INTEGER, Code NUMBER, Message TEXT, IsConnectionError NUMBER, Timeout NUMBER, PRIMARY KEY (ChatRoomId, UserId))");


                // IsMe and ShowProfileName detect the first message in a group
                connection.Execute("CREATE TABLE IF NOT EXISTS ChatRoomMessages(ChatRoomId TEXT, Id INTEGER, UserId INTEGER, CreateDate TEXT, Message TEXT, FileUrl TEXT, FileMimeType TEXT, SenderName TEXT, ProfileUrl TEXT, IsMe INTEGER, ShowProfileName INTEGER, ShowTimestamp INTEGER, PRIMARY KEY (ChatRoomId, Id, FileUrl))");

                connection.CreateTable<CallHistory>();


            }

            if (!Settings.DatabaseVersion.HasValue)
            {
                AnalyticsHelper.JustLog("DatabaseCreatedFirstTime");
                // From here on the stored version equals the current one, so the upgrade branch
                // runs again only after SqlDatabase.DatabaseVersion is raised.
                Settings.DatabaseVersion = SqlDatabase.DatabaseVersion;
            }
            else if (Settings.DatabaseVersion.HasValue && Settings.DatabaseVersion < SqlDatabase.DatabaseVersion)
            {
                // Nothing here catches: an exception from the upgrade leaves the constructor.
                // Because the version is written only at the end of UpgradeDatabase, the next
                // construction tries the upgrade again.
                UpgradeDatabase();
                SecureStorage.RemoveAll(); // Remove saved credentials
            }
        }

        /// <summary>
        /// Drops the five mapped tables and recreates them with the same statements as
        /// CreateDatabase, discarding their cached rows. The raw SQL here and in CreateDatabase has
        /// to be changed together, or first-run and upgraded installs get different tables.
        /// </summary>
        public void UpgradeDatabase()
        {
            // Logs the version being left behind before it is overwritten at the end.
            AnalyticsHelper.JustLog("DatabaseUpgrade", new Dictionary<string, string>{
                {"PreviousAppVersion", Settings.DatabaseVersion.ToString() },
                {"UpgradeVersion", "19" }
            });

            lock (locker)
            {
                connection.DropTable<UserFriend>();
                connection.DropTable<ChatRoom>();
                connection.DropTable<ChatRoomParticipant>();
                connection.DropTable<Message>();
                connection.DropTable<CallHistory>();

                connection.CreateTable<UserFriend>();
                connection.CreateTable<ChatRoom>();

                //Storing participants in a different table to simplify reading statements.
                connection.Execute("CREATE TABLE IF NOT EXISTS ChatRoomParticipant(ChatRoomId TEXT, UserId INTEGER, Username TEXT, ProfileImage TEXT, ProfileImageUrl TEXT, Name TEXT, Email TEXT, Status TEXT, Phone TEXT, Website TEXT, Company TEXT, Role TEXT, Facebook TEXT, LinkedIn TEXT, Twitter TEXT, IsAssociate INTEGER, Code NUMBER, Message TEXT, IsConnectionError NUMBER, Timeout NUMBER, PRIMARY KEY (ChatRoomId, UserId))");


                // IsMe and ShowProfileName detect the first message in a group
                connection.Execute("CREATE TABLE IF NOT EXISTS ChatRoomMessages(ChatRoomId TEXT, Id INTEGER, UserId INTEGER, CreateDate TEXT, Message TEXT, FileUrl TEXT, FileMimeType TEXT, SenderName TEXT, ProfileUrl TEXT, IsMe INTEGER, ShowProfileName INTEGER, ShowTimestamp INTEGER, PRIMARY KEY (ChatRoomId, Id, FileUrl))");

                connection.CreateTable<CallHistory>();

                // Written last, inside the lock, so it only advances once every drop and create
                // above has succeeded.
                Settings.DatabaseVersion = SqlDatabase.DatabaseVersion;
            }
        }

        #region Friend        

        /// <summary>
        /// Save a collection of friends to the database
        /// </summary>
        /// <param name="friends">Friend collection to save</param>
        public void SaveFriends(ICollection<UserFriend> friends)
        {
            try
            {
                // A null collection fails here on Count, before anything is deleted, and the catch
                // reports it.
                AnalyticsHelper.JustLog("SaveFriendsDb", new Dictionary<string, string>
                {
                    { "Count", friends.Count.ToString() }
                });

                lock (locker)
                {
                    // Deleting every row first makes the given collection the whole friend list:
                    // friends left out of it are gone, and an empty collection empties the table.
                    connection.Execute("DELETE from Friends");
                    connection.InsertAll(friends);
                }

                AnalyticsHelper.JustLog("SaveFriendsDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("SaveFriendsDbException", ex);
            }
        }

        /// <summary>
        /// Toggles favorite status of a user
        /// </summary>
        /// <param name="id">UserId</param>
        /// <param name="status">Favorite status</param>
        public void SetFriendFavorite(int id, bool status)
        {
            try
            {
                AnalyticsHelper.JustLog("SetFriendFavoriteDb");

                lock (locker)
                {
                    // Parameters are bound, so status goes in as 1 or 0; an id with no row updates
                    // nothing and raises no error.
                    connection.Execute("Update Friends set Favorite = ? where UserId = ?", status, id);
                }

                AnalyticsHelper.JustLog("SetFriendFavoriteDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("SetFriendFavoriteDbException", ex);
            }
        }

        /// <summary>
        /// Deletes a friend from the database
        /// </summary>
        /// <param name="friend">UserFriend to delete</param>
        public void DeleteFriend(UserFriend friend)
        {
            try
            {
                AnalyticsHelper.JustLog("DeleteFriendDb");

                lock (locker)
                {
                    // Finds the row by the mapped primary key of UserFriend; sqlite-net throws
                    // when the type has none, which the catch reports, and a friend that is not
                    // stored deletes nothing.
                    connection.Delete(friend);
                }

                AnalyticsHelper.JustLog("DeleteFriendDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("DeleteFriendDbException", ex);
            }
        }

        /// <summary>
        /// Retrieves a list of friends
        /// </summary>
        /// <returns>The Friends list</returns>
        public List<UserFriend> RetrieveFriends()
        {
            // Stays null if the query throws, so callers get null on failure and an empty list for
            // an empty table.
            List<UserFriend> userFriends = null;

            try
            {
                AnalyticsHelper.JustLog("RetrieveFriendsDb");

                lock (locker)
                {
                    userFriends = connection.Query<UserFriend>("select * from Friends");
                }

                AnalyticsHelper.JustLog("RetrieveFriendsDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("RetrieveFriendsDbException", ex);
            }

            return userFriends;
        }

        /// <summary>
        /// Retrieves a list of friends as users
        /// </summary>
        /// <returns>The Friends list</returns>
        public List<VideoChatUser> RetrieveFriendsAsUsers()
        {
            List<VideoChatUser> users = null;

            try
            {
                AnalyticsHelper.JustLog("RetrieveFriendsAsUsersDb");

                lock (locker)
                {
                    // Reads the same Friends rows as RetrieveFriends into VideoChatUser objects;
                    // properties are filled by matching column names, and any property without a
                    // matching column keeps its default.
                    users = connection.Query<VideoChatUser>("select * from Friends");
                }

                AnalyticsHelper.JustLog("RetrieveFriendsAsUsersDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("RetrieveFriendsAsUsersDbException", ex);
            }

            return users;
        }

        /// <summary>
        /// Updates a friend's online status
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <param name="status">Status</param>
        public void UpdateFriendOnlineStatus(int userId, string status)
        {
            try
            {
                AnalyticsHelper.JustLog("UpdateVideoChatUserOnlineStatusDb", new Dictionary<string, string>
                {
                    { "UserId", userId.ToString() },
                    { "Status", status }
                });

                lock (locker)
                {
                    // Both tables are updated under one lock, so a user's status agrees in the
                    // friend list and in every room the user belongs to.
                    connection.Execute("UPDATE Friends SET Status = ? where UserId = ?",status, userId);
                    connection.Execute("UPDATE ChatRoomParticipant SET Status = ? where UserId = ?", status, userId);
                }

                AnalyticsHelper.JustLog("UpdateVideoChatUserOnlineStatusDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("UpdateVideoChatUserOnlineStatusDbException", ex);
            }
        }
        #endregion

        #region ChatRoom        

        /// <summary>
        /// Deletes a particular chat room
        /// </summary>
        /// <param name="chatRoomId">Chat room to delete</param>
        public void DeleteChatRoom(string chatRoomId)
        {
            try
            {
                // chatRoomId.ToString() throws on null before any delete, and the catch reports
                // it.
                AnalyticsHelper.JustLog("DeleteChatRoomDb", new Dictionary<string, string>
                {
                    { "Id", chatRoomId.ToString() }
                });

                lock (locker)
                {
                    // Removes the room row and its participant rows; the room's stored messages in
                    // ChatRoomMessages are not touched here.
                    connection.Execute("DELETE from ChatRooms where Id = ?", chatRoomId);
                    connection.Execute("DELETE from ChatRoomParticipant where ChatRoomId = ?", chatRoomId);
                }

                AnalyticsHelper.JustLog("DeleteChatRoomDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("DeleteChatRoomDbException", ex);
            }
        }
        /// <summary>
        /// Deletes chat room participant
        /// </summary>
        /// <param name="chatRoomId">Chat room of the participant</param>
        /// <param name="userId">User id of the participant</param>
        public void DeleteChatRoomParticipant(string chatRoomId, int userId)
        {
            try
            {
                AnalyticsHelper.JustLog("DeleteChatRoomParticipantDb", new Dictionary<string, string>
                {
                    { "Id", chatRoomId.ToString() }
                });

                lock (locker)
                {
                    // Both key columns are matched, so at most one row goes, given the table's
                    // (ChatRoomId, UserId) primary key.
                    connection.Execute("DELETE from ChatRoomParticipant where ChatRoomId = ? and UserId = ?", chatRoomId, userId);
                }

                AnalyticsHelper.JustLog("DeleteChatRoomParticipantDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("DeleteChatRoomParticipantDbException", ex);
            }
        }

        /// <summary>
        /// Updates chat room name
        /// </summary>
        /// <param name="chatRoomId">Chat room to rename</param>
        /// <param name="name">New name</param>
        public void UpdateChatRoomName(string chatRoomId, string name)
        {
            try
            {
                AnalyticsHelper.JustLog("UpdateChatRoomNameDb", new Dictionary<string, string>
                {
                    { "Id", chatRoomId.ToString() },
                    { "NewName", name }
                });

                lock (locker)
                {
                    // An unknown id updates no row and raises no error.
                    connection.Execute("UPDATE ChatRooms SET Name = ? where Id = ?", name, chatRoomId);
                }

                AnalyticsHelper.JustLog("UpdateChatRoomNameCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("UpdateChatRoomNameException", ex);
            }
        }

        /// <summary>
        /// Adds one room and its participants with plain inserts, no replace. The participants are
        /// inserted as Participants holds them, whereas SaveChatRooms wraps each one in a
        /// ChatRoomParticipant that carries the room id.
        /// </summary>
        public void SaveChatRoom(ChatRoom chatRoom)
        {
            try
            {
                AnalyticsHelper.JustLog("SaveChatRoomDb", new Dictionary<string, string>
                {
                    { "Id", chatRoom.Id }
                });

                lock (locker)
                {
                    connection.Insert(chatRoom);
                    // Runs after the room insert; if it throws, the room row added above is not
                    // removed, and the catch reports the error.
                    connection.InsertAll(chatRoom.Participants);
                }

                AnalyticsHelper.JustLog("SaveChatRoomDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("SaveChatRoomDbException", ex);
            }
        }

        /// <summary>
        /// Sets the new-message flag and the last message date together. SaveMessage and
        /// SaveNewMessages run the same update with the flag fixed to true, while this one can also
        /// clear it.
        /// </summary>
        public void UpdateChatRoomMessageDate(string chatRoomId, bool newMessage, DateTime newMessageDate)
        {
            try
            {
                AnalyticsHelper.JustLog("UpdateChatRoomMessageDateDb", new Dictionary<string, string>
                {
                    { "Id", chatRoomId },
                    { "Date", newMessageDate.ToString() }
                });

                lock (locker)
                {
                    // newMessageDate is bound as a parameter, so its stored form follows the
                    // connection's DateTime setting.
                    connection.Execute("UPDATE ChatRooms SET NewMessage = ?, LastMessageDate = ? WHERE Id = ?", newMessage, newMessageDate, chatRoomId);
                }

                AnalyticsHelper.JustLog("UpdateChatRoomMessageDateDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("UpdateChatRoomMessageDateDbException", ex);
            }
        }

        public void AddChatRoomParticipants(string chatRoomId, List<ChatRoomParticipant> newUsers)
        {
            try
            {
                AnalyticsHelper.JustLog("AddChatRoomParticipantsDb", new Dictionary<string, string>
                {
                    { "Id", chatRoomId }
                });

                lock (locker)
                {
                    // chatRoomId is used only in the log; each participant must already carry its
                    // own ChatRoomId, because the rows are inserted as given.
                    connection.InsertAll(newUsers);
                }

                AnalyticsHelper.JustLog("AddChatRoomParticipantsDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("AddChatRoomParticipantsDbException", ex);
            }
        }

        /// <summary>
        /// Saves chat rooms to the database
        /// </summary>
        /// <param name="chatRooms">Chat rooms to save</param>
        public void SaveChatRooms(ICollection<ChatRoom> chatRooms)
        {
            try
            {
                // A null collection throws on Count here, before the deletes, and nothing changes.
                AnalyticsHelper.JustLog("SaveChatRoomsDb", new Dictionary<string, string>
                {
                    { "Count", chatRooms.Count.ToString() }
                });

                lock (locker)
                {
                    // Every room and every participant row is cleared first, so the collection
                    // becomes the full room list; messages are kept.
                    connection.Execute("DELETE from ChatRooms");
                    connection.Execute("DELETE from ChatRoomParticipant");

                    connection.InsertAll(chatRooms);

                    // One InsertAll runs per room after the rooms themselves: two rooms with 3 and
                    // 1 participants give 3 calls and 2 + 4 rows. Each user is wrapped with the
                    // room id so the row lands in that room. A user listed twice in one room
                    // breaks the (ChatRoomId, UserId) key and ends the loop in the catch.
                    foreach (var cr in chatRooms)
                    {
                        var crps = new List<ChatRoomParticipant>();

                        foreach (var user in cr.Participants)
                        {
                            crps.Add(new ChatRoomParticipant(cr.Id, user));
                        }

                        connection.InsertAll(crps);
                    }
                }

                AnalyticsHelper.JustLog("SaveChatRoomsDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("SaveChatRoomsDbException", ex);
            }
        }

        /// <summary>
        /// Archives a chat room
        /// </summary>
        /// <param name="chatRoomId">Chat room to archive or unarchive</param>
        /// <param name="isArchived">true to archive, false to unarchive</param>
        public void ArchiveChatRoom(string chatRoomId, bool isArchived)
        {
            try
            {
                AnalyticsHelper.JustLog("ArchiveChatRoomDb", new Dictionary<string, string>
                {
                    { "Id", chatRoomId },
                    { "Archived", isArchived.ToString() }
                });

                lock (locker)
                {
                    // isArchived binds as 1 or 0, the same values that RetrieveChatRooms and
                    // ChatRoomCount compare Archived against.
                    connection.Execute("UPDATE ChatRooms SET Archived = ? WHERE Id = ? ", isArchived, chatRoomId);
                }

                AnalyticsHelper.JustLog("ArchiveChatRoomDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("ArchiveChatRoomDbException", ex);
            }
        }

        /// <summary>
        /// Gets a particular chat room
        /// </summary>
        /// <returns></returns>
        public ChatRoom RetrieveChatRoom(string id)
        {
            // Stays null when no room has the id or when a query throws.
            ChatRoom chatRoom = null;

            try
            {
                AnalyticsHelper.JustLog("RetrieveChatRoomDb", new Dictionary<string, string>
                {
                    { "Id", id }
                });

                lock (locker)
                {
                    // Get chat room
                    chatRoom = connection.FindWithQuery<ChatRoom>("select * from ChatRooms where Id = ?", id);

                    // Get participants
                    if (chatRoom != null)
                    {

                        // Appended to whatever Participants already holds, in no set order, unlike
                        // RetrieveChatRooms, which orders by Name.
                        var participants = connection.Query<ChatRoomParticipant>("select * from ChatRoomParticipant where ChatRoomId = ?", id);
                        chatRoom.Participants.AddRange(participants);

                        // Get messages
                        var messages = connection.Query<Message>("select * from ChatRoomMessages where ChatRoomId = ? order by CreateDate", id);
                        // Messages come oldest first by CreateDate and replace the room's
                        // collection rather than adding to it.
                        chatRoom.Messages = new TrulyObservableCollection<Message>(messages);
                    }
                }

                AnalyticsHelper.JustLog("RetrieveChatRoomDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("RetrieveChatRoomDbException", ex);
            }

            return chatRoom;

        }

        /// <summary>
        /// Retrieves a list of chat rooms from the database.
        /// </summary>
        /// <returns>The chat rooms.</returns>
        public List<ChatRoom> RetrieveChatRooms(bool archivedRooms)
        {
            // Runs 1 + 2n queries under one lock for n rooms: 5 rooms take 11 queries.
            List<ChatRoom> chatRooms = null;

            try
            {
                AnalyticsHelper.JustLog("RetrieveChatRoomsDb");

                lock (locker)
                {
                    // Get chat rooms
                   chatRooms  = connection.Query<ChatRoom>("select * from ChatRooms where Archived = ?",archivedRooms);

                    // Get participants
                    foreach (var cr in chatRooms)
                    {
                        // If a participant or message query throws, the catch returns the list
                        // already read, with the remaining rooms left unfilled.
                        var participants = connection.Query<ChatRoomParticipant>("select * from ChatRoomParticipant where ChatRoomId = ? order by Name", cr.Id);
                        cr.Participants.AddRange(participants);

                        // Get messages
                        var messages = connection.Query<Message>("select * from ChatRoomMessages where ChatRoomId = ? order by CreateDate", cr.Id);
                        cr.Messages = new TrulyObservableCollection<Message>(messages);
                    }
                }

                AnalyticsHelper.JustLog("RetrieveChatRoomsDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("RetrieveChatRoomsDbException", ex);
            }

            return chatRooms;
        }

        public List<ChatRoom> RetrieveAllChatRoomsWithoutParticipants()
        {
            // Covers archived and unarchived rooms, newest CreateDate first, and fills no
            // participants or messages, so it takes a single query.
            List<ChatRoom> chatRooms = null;

            try
            {
                AnalyticsHelper.JustLog("RetrieveChatRoomsWithoutParticipantsDb");

                lock (locker)
                {
                    // Get chat rooms
                    chatRooms = connection.Query<ChatRoom>("select * from ChatRooms order by CreateDate desc");
                }

                AnalyticsHelper.JustLog("RetrieveChatRoomsWithoutParticipantsDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("RetrieveChatRoomsWithoutParticipantsDbException", ex);
            }

            return chatRooms;
        }

        public string RetrieveDirectMessageChatRoomId(int userId)
        {
            // Looks through every room the user takes part in and returns the first one of Type
            // "DM". The participant query has no order, so which room is chosen when there are
            // several is not fixed. Returns null when none is found or when a query throws.
            string chatRoomId = null;
            try
            {
                AnalyticsHelper.JustLog("RetrieveDirectMessageConversationDb");

                lock(locker)
                {
                    var participants = connection.Query<ChatRoomParticipant>("select * from ChatRoomParticipant where UserId = ?", userId);

                    foreach (var participant in participants)
                    {
                            var room = connection.FindWithQuery<ChatRoom>("select * from ChatRooms where Id = ? and Type = ?", participant.ChatRoomId, "DM");

                            if (room != null)
                            {
                                chatRoomId = room.Id;
                                break;
                            }
                     }
                }

                AnalyticsHelper.JustLog("RetrieveDirectMessageConversationDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("RetrieveDirectMessageConversationDbException", ex);
            }

            return chatRoomId;
        }


        #endregion

        #region Message        
        /// <summary>
        /// Saves the messages of a chat room to the database, replacing the stored ones
        /// </summary>
        /// <param name="chatRoomId">Chat room id</param>
        /// <param name="messages">Collection of messages</param>
        public void SaveMessages(string chatRoomId, ICollection<Message> messages)
        {
            try
            {
                // A null collection throws on Count before the delete, leaving the stored messages
                // as they were.
                AnalyticsHelper.JustLog("SaveMessagesDb", new Dictionary<string, string>
                {
                    { "Id", chatRoomId },
                    { "Count",  messages.Count.ToString() }
                });

                lock (locker)
                {
                    //Remove existing messages of the chat room.
                    connection.Execute("DELETE from ChatRoomMessages where ChatRoomId = ?", chatRoomId);

                    // Rows land in the room named by each message's own ChatRoomId; nothing checks
                    // it against chatRoomId, which decides only which rows are deleted.
                    connection.InsertAll(messages);
                }

                AnalyticsHelper.JustLog("SaveMessagesDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("SaveMessagesDbException", ex);
            }

        }

        /// <summary>
        /// Saves new messages to the database
        /// </summary>
        /// <param name="chatRoomId">Chat room id</param>
        /// <param name="messages">Messages collection to save</param>
        /// <param name="markAsNew">Mark message as new</param>
        public void SaveNewMessages(string chatRoomId, ICollection<Message> messages, bool markAsNew = false)
        {

            try
            {
                AnalyticsHelper.JustLog("SaveNewMessagesDb", new Dictionary<string, string>
                {
                    { "ChatRoomId", chatRoomId },
                    { "Count",  messages.Count.ToString() }
                });

                lock (locker)
                {
                    // The second argument runs all the inserts in one transaction, so a failing
                    // message rolls back the whole batch; the returned count of added rows is
                    // logged.
                    var result = connection.InsertAll(messages,true);

                    if (markAsNew)
                    {
                        // LastMessageDate takes the first message's date, so for a batch dated t1
                        // then t2 it becomes t1. With markAsNew on an empty collection,
                        // ElementAt(0) throws and the catch reports it.
                        connection.Execute("UPDATE ChatRooms SET NewMessage = ?, LastMessageDate = ? WHERE Id = ?", true, messages.ElementAt(0).CreateDate, chatRoomId);
                    }

                    AnalyticsHelper.JustLog("SaveNewMessagesDbResult: " + result.ToString());
                }

                AnalyticsHelper.JustLog("SaveNewMessagesDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("SaveNewMessagesDbException", ex);
            }
        }
        /// <summary>
        /// Updates only the two display flags of one stored message, found by the full (ChatRoomId,
        /// Id, FileUrl) key.
        /// </summary>
        public void UpdateMessageProfileVisibility(Message message)
        {
            try
            {
                AnalyticsHelper.JustLog("UpdateMessageProfileVisibilityDb", new Dictionary<string, string>
                {
                    { "ChatRoomId", message.ChatRoomId},
                    { "Id", message.Id.ToString()},
                    { "FileUrlIsNull", (message.FileUrl == null).ToString()}
                });

                lock (locker)
                {

                    // FileUrl is matched with IS, so a null FileUrl finds rows whose FileUrl is
                    // NULL, which = would never match. result is the number of rows changed, 0
                    // when none matched.
                    var result = connection.Execute("UPDATE ChatRoomMessages SET ShowProfileName = ?, ShowTimestamp = ? WHERE ChatRoomId = ? and Id = ? and FileUrl IS ?", message.ShowProfileName, message.ShowTimestamp, message.ChatRoomId, message.Id, message.FileUrl);

                    AnalyticsHelper.JustLog("Result: " + result.ToString());
                }

                AnalyticsHelper.JustLog("UpdateMessageProfileVisibilityDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("UpdateMessageProfileVisibilityDbException", ex);
            }
        }

        /// <summary>
        /// Saves a message to the database
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="markAsNew">Mark message as new</param>
        public void SaveMessage(Message message, bool markAsNew = false)
        {
            try
            {
                AnalyticsHelper.JustLog("SaveMessageDb", new Dictionary<string, string>
                {
                    { "ChatRoomId", message.ChatRoomId},
                    { "Id", message.Id.ToString()}
                });

                lock (locker)
                {
                    // If this insert throws, the room update below is skipped and the catch
                    // reports the error.
                    connection.Insert(message);

                    // Mark a message as new to display a notification
                    if (markAsNew)
                    {
                        connection.Execute("UPDATE ChatRooms SET NewMessage = ?, LastMessageDate = ? WHERE Id = ?", true, message.CreateDate, message.ChatRoomId);
                    }
                }

                AnalyticsHelper.JustLog("SaveMessageDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("SaveMessageDbException", ex);
            }

        }

        /// <summary>
        /// Deletes a message
        /// </summary>
        /// <param name="chatRoomId">Chat room id</param>
        /// <param name="messageId">Message id</param>
        public void DeleteMessage(string chatRoomId, int messageId)
        {
            try
            {
                AnalyticsHelper.JustLog("DeleteMessageDb", new Dictionary<string, string>
                {
                    { "ChatRoomId", chatRoomId},
                    { "Id", messageId.ToString()}
                });

                lock (locker)
                {
                    // FileUrl is not matched, so every row with that message id in the room is
                    // removed, whatever its file.
                    connection.Execute("DELETE from ChatRoomMessages WHERE ChatRoomId = ? and Id = ?", chatRoomId, messageId);
                }

                AnalyticsHelper.JustLog("DeleteMessageDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("DeleteMessageDbException", ex);
            }
        }

        /// <summary>
        /// Clear new message status of a chat room
        /// </summary>
        /// <param name="chatRoomId">Chat room id</param>
        public void ClearNewMessage(string chatRoomId)
        {
            try
            {
                AnalyticsHelper.JustLog("ClearNewMessageDb", new Dictionary<string, string>
                {
                    { "Hash", chatRoomId.ToString()}
                });

                lock (locker)
                {
                    // Clears only the flag; LastMessageDate is kept.
                    connection.Execute("UPDATE ChatRooms SET NewMessage = ? WHERE Id = ?", false, chatRoomId);
                }

                AnalyticsHelper.JustLog("ClearNewMessageDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("ClearNewMessageDbException", ex);
            }
        }

        #endregion


        public bool HasFriends()
        {
            // Stays 0 if the query throws, so a failure reads as no friends.
            int count = 0;
            try
            {
                AnalyticsHelper.JustLog("HasFriendsDb");

                lock (locker)
                {
                    count = connection.ExecuteScalar<int>("select count(1) from Friends");
                }

                AnalyticsHelper.JustLog("HasFriendsDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("HasFriendsDbException", ex);
            }

            return count > 0;
        }

        public bool HasChatRooms()
        {
            // Counts rooms whether archived or not; an error also gives false.
            int count = 0;
            try
            {
                AnalyticsHelper.JustLog("HasChatRoomsDb");

                lock (locker)
                {
                    count = connection.ExecuteScalar<int>("select count(1) from ChatRooms");
                }

                AnalyticsHelper.JustLog("HasChatRoomsDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("HasChatRoomsDbException", ex);
            }

            return count > 0;
        }

        public int ChatRoomCount(bool archived)
        {
            // Also 0 when the query throws, so callers cannot tell a failure from no rooms.
            int count = 0;
            try
            {
                AnalyticsHelper.JustLog("ChatRoomCountDb", new Dictionary<string, string>
                {
                    { "Archived", archived.ToString()}
                });

                lock (locker)
                {
                    count = connection.ExecuteScalar<int>("select count(1) from ChatRooms where Archived = ?", archived);
                }

                AnalyticsHelper.JustLog("ChatRoomCountDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("ChatRoomCountDbException", ex);
            }

            return count;
        }

        #region Call History

        /// <summary>
        /// Save a collection of call history to the database
        /// </summary>
        /// <param name="history">Call History collection to save</param>
        public void SaveCallHistory(ICollection<CallHistory> history)
        {
            try
            {
                AnalyticsHelper.JustLog("SaveCallHistoryDb", new Dictionary<string, string>
                {
                    { "Count", history.Count.ToString() }
                });

                lock (locker)
                {
                    // Replaces the whole history with the given collection; an empty one clears
                    // it.
                    connection.Execute("DELETE from CallHistory");
                    connection.InsertAll(history);
                }

                AnalyticsHelper.JustLog("SaveCallHistoryDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("SaveCallHistoryDbException", ex);
            }
        }

        /// <summary>
        /// Retrieves a list of call history
        /// </summary>
        /// <returns>The call history list</returns>
        public List<CallHistory> RetrieveCallHistory(int limit, int offset)
        {
            List<CallHistory> callHistory = null;

            try
            {
                AnalyticsHelper.JustLog("RetrieveCallHistoryDb");

                lock (locker)
                {
                    // Pages newest first by CreateTime: a limit of 20 and offset of 40 return the
                    // 41st to 60th most recent calls. Returns null if the query throws.
                    callHistory = connection.Query<CallHistory>("select * from CallHistory order by CreateTime desc limit ? offset ?", limit, offset);
                }

                AnalyticsHelper.JustLog("RetrieveCallHistoryDbCompleted");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report("RetrieveCallHistoryDbException", ex);
            }

            return callHistory;
        }

        #endregion
        /// <summary>
        /// Empties friends, rooms, participants and messages but keeps the tables and the stored
        /// version. Call history stays, and with no try block any exception reaches the caller.
        /// </summary>
        public void TruncateTables()
        {
            connection.DeleteAll<UserFriend>();
            connection.DeleteAll<ChatRoom>();
            connection.DeleteAll<ChatRoomParticipant>();
            connection.DeleteAll<Message>();
        }
    }
}
