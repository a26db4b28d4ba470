/*
 * Writes friends, a direct-message room, a message and two calls into the app's local database and
 * reads them back. The app is started on new data only to get VideoChatApp.Database. Rows are
 * built by deserialising JSON in the server's shape, with Ann and Bob as the two users. The
 * favorite, message visibility and archive updates run after the saves, so the reads check that
 * stored rows changed.
 */
using System.Collections.Generic;
using System.Linq;
using Com.BribeRa.VideoChat;
using Com.BribeRa.VideoChat.Models;
using Newtonsoft.Json;
using Tests.App;
using Xunit;

namespace Tests.Database
{
    public class VideoChatDatabaseTests
    {
        /// <summary>
        /// Ann is id 1 and Bob is id 2. The friend row, room members and calls all refer to these
        /// ids.
        /// </summary>
        private const string Ann = "{\"id\":1,\"username\":\"ann\",\"name\":\"Ann\",\"status\":\"online\"}";
        private const string Bob = "{\"id\":2,\"username\":\"bob\",\"name\":\"Bob\",\"status\":\"offline\"}";

        [Fact]
        public void FriendsChatRoomsMessagesAndCallHistoryAreSavedAndReadBack()
        {
            AppScreen.Start(AppScreen.NewAppData());
            var database = VideoChatApp.Database;
            var friends = JsonConvert.DeserializeObject<List<UserFriend>>($"[{{\"id\":7,\"friendId\":2,\"isFavorite\":false,\"friend\":{Bob}}}]");
            // The members list holds Ann directly and Bob wrapped in a user object. Both must come
            // back as participants.
            var rooms = JsonConvert.DeserializeObject<List<ChatRoom>>($"[{{\"id\":\"r1\",\"ownerId\":1,\"type\":\"DM\",\"name\":\"\",\"isArchived\":false,\"members\":[{Ann},{{\"user\":{Bob}}}]}}]");
            var messages = new List<Message> { new Message { ChatRoomId = "r1", Id = 5, UserId = 2, CreateDate = new System.DateTime(2026, 12, 1, 10, 0, 0), Text = "hello", SenderName = "Bob" } };
            var calls = JsonConvert.DeserializeObject<List<CallHistory>>($"[{{\"id\":3,\"caller\":{Ann},\"callee\":{Bob},\"type\":\"N\",\"createdAt\":\"2026-12-01T09:00:00Z\"}},"
                + $"{{\"id\":4,\"caller\":{Bob},\"callee\":{Ann},\"type\":\"N\",\"answeredAt\":\"2026-12-02T09:00:05Z\",\"createdAt\":\"2026-12-02T09:00:00Z\"}}]");

            database.SaveFriends(friends);
            database.SetFriendFavorite(2, true);
            database.SaveChatRooms(rooms);
            database.SaveMessages("r1", messages);
            // The flags are set on the same object after saving, then written with
            // UpdateMessageProfileVisibility.
            messages[0].ShowProfileName = messages[0].ShowTimestamp = true;
            database.UpdateMessageProfileVisibility(messages[0]);
            database.ArchiveChatRoom("r1", true);
            database.SaveCallHistory(calls);

            var friend = database.RetrieveFriends().Single();
            Assert.Equal(("bob", 2, true), (friend.Username, friend.Id, friend.Favorite));
            // Once r1 is archived, false gives no rooms and true gives r1.
            Assert.Empty(database.RetrieveChatRooms(false));
            var room = database.RetrieveChatRooms(true).Single();
            Assert.Equal(new[] { "ann", "bob" }, room.Participants.Select(p => p.Username).OrderBy(n => n));
            // Room r1 must be found as the direct message with Bob's id 2.
            Assert.Equal("r1", database.RetrieveDirectMessageChatRoomId(2));
            var message = database.RetrieveChatRoom("r1").Messages.Single();
            Assert.Equal(("hello", 2, "Bob", true, true), (message.Text, message.UserId, message.SenderName, message.ShowProfileName, message.ShowTimestamp));
            // Call 4, created a day after call 3, must come first.
            Assert.Equal(new[] { 4, 3 }, database.RetrieveCallHistory(10, 0).Select(c => c.Id));
        }
    }
}
