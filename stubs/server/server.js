// Stand-in for the video-chat backend: starts it and answers the REST calls (sockets.js: Socket.IO; store.js: the in-memory store).
/*
 * What the app's code asks of its backend (shared/contract.md), answered from what it is sent:
 * - Start: `node server.js [port]` or `PORT=5080 node server.js`; it listens on 127.0.0.1 and prints
 *   one line. Port 0 takes a free port (the printed line names it). Files come back at
 *   http://127.0.0.1:<port>/files/<key>.
 * - Answers: {"result": ...} on success, {"error": {"code": <status>, "message": "..."}} on failure.
 *   Keys whose value is null are left out.
 * - Sessions: POST /session makes a random token that lasts the `timeout` field in minutes
 *   (fractions allowed, 0 expires at once; 60 when it is missing). Every other route but POST /users,
 *   POST /account/recover and GET /files/* wants `authorization: Bearer <token>`; an unknown or
 *   expired token gets 401 with `TF-Unauthorized-Reason: auth-token-expired`.
 * - Account link (POST /integrations/bribera): accepted when accountNumber and password are both
 *   non-blank and the password is not the account number; refused with 403 otherwise.
 */
'use strict';

const http = require('http');
const express = require('express');
const multer = require('multer');
const store = require('./store');
const { attachSockets } = require('./sockets');

const HOST = '127.0.0.1';
const requestedPort = Number(process.argv[2] || process.env.PORT || 5080);
const DEFAULT_SESSION_MINUTES = 60;

const {
  users, sessions, friendships, friendRequests, chatRooms, attachments, files, calls, callHistory,
  nextId, randomHex, now, text, raw, same, dropNulls, userById, sessionUser, parseIds,
  userJson, friendRequestJson, attachmentJson, roomJson, callMemberJson, callJson, historyJson,
  findCall, callRefusal, memberRoom, addRoomMembers, removeRoomMember, deleteRoom, storeFile,
} = store;

const app = express();
const upload = multer({ storage: multer.memoryStorage(), limits: { fileSize: 50 * 1024 * 1024 } });

app.set('json replacer', dropNulls);
app.use(express.urlencoded({ extended: false }));
app.use(express.json());
app.use((req, res, next) => {
  req.body = req.body || {};
  next();
});

const ok = (res, result = {}) => res.json({ result });
const fail = (res, code, message) => res.status(code).json({ error: { code, message } });

app.post('/session', (req, res) => {
  const username = text(req.body.username);
  const password = raw(req.body.password);
  if (!username || !password) return fail(res, 400, 'Enter your username and password.');
  const user = users.find((u) => same(u.username, username) || same(u.email, username));
  if (!user || user.password !== password) return fail(res, 401, 'The username or password is incorrect.');
  const minutes = parseFloat(req.body.timeout);
  const lifetime = (Number.isFinite(minutes) && minutes >= 0 ? minutes : DEFAULT_SESSION_MINUTES) * 60000;
  const token = randomHex(24);
  const expiresAt = Date.now() + lifetime;
  sessions.set(token, { userId: user.id, expiresAt });
  ok(res, { token, expiresAt: new Date(expiresAt).toISOString(), User: userJson(user) });
});

app.post('/users', (req, res) => {
  const username = text(req.body.username);
  const email = text(req.body.email);
  const password = raw(req.body.password);
  if (!username || !email || !password) return fail(res, 400, 'Username, email and password are required.');
  if (users.some((u) => same(u.username, username))) return fail(res, 409, 'That username is already taken.');
  if (users.some((u) => same(u.email, email))) return fail(res, 409, 'An account with that email already exists.');
  const user = {
    id: nextId('user'), username, email, password, name: text(req.body.name) || null,
    isAssociate: false, devices: new Map(),
  };
  users.push(user);
  ok(res, userJson(user));
});

app.post('/account/recover', (req, res) => {
  const login = text(req.body.username);
  if (!login) return fail(res, 400, 'Enter your username or email.');
  if (!users.some((u) => same(u.username, login) || same(u.email, login))) {
    return fail(res, 404, `No account was found for "${login}".`);
  }
  ok(res);
});

app.get('/files/:key', (req, res) => {
  const file = files.get(req.params.key);
  if (!file) return fail(res, 404, 'File not found.');
  res.type(file.mimetype).send(file.buffer);
});

// Everything below needs a live session.
app.use((req, res, next) => {
  const match = /^Bearer\s+(.*)$/i.exec(req.get('authorization') || '');
  req.user = match && sessionUser(match[1]);
  if (!req.user) {
    res.set('TF-Unauthorized-Reason', 'auth-token-expired');
    return fail(res, 401, 'Your session has expired. Please log in again.');
  }
  next();
});

// ------------------------------------------ the user
app.get('/user', (req, res) => ok(res, userJson(req.user)));

app.put('/user', (req, res) => {
  const body = req.body;
  if ('username' in body) {
    const username = text(body.username);
    if (!username) return fail(res, 400, 'The username cannot be blank.');
    if (users.some((u) => u !== req.user && same(u.username, username))) return fail(res, 409, 'That username is already taken.');
    req.user.username = username;
  }
  const fields = { name: 'name', phone: 'phone', company: 'company', role: 'role', website: 'website',
    facebook: 'facebook', twitter: 'twitter', linkedin: 'linkedIn' };
  for (const [key, field] of Object.entries(fields)) {
    if (key in body) req.user[field] = text(body[key]) || null;
  }
  ok(res, userJson(req.user));
});

app.put('/user/profile-image', upload.single('file'), (req, res) => {
  if (!req.file) return fail(res, 400, 'Send the picture in the part named "file".');
  if (req.user.profileImage) files.delete(req.user.profileImage);
  req.user.profileImage = storeFile(req.file).key;
  ok(res, userJson(req.user));
});

app.put('/user/password', (req, res) => {
  if (raw(req.body.oldPassword) !== req.user.password) return fail(res, 403, 'The current password is incorrect.');
  if (!raw(req.body.newPassword)) return fail(res, 400, 'The new password cannot be blank.');
  req.user.password = raw(req.body.newPassword);
  ok(res);
});

app.post('/user/devices/:token', (req, res) => {
  req.user.devices.set(req.params.token, text(req.body.apsId) || null);
  ok(res);
});

app.delete('/user/devices/:token', (req, res) => {
  req.user.devices.delete(req.params.token);
  ok(res);
});

app.post('/integrations/bribera', (req, res) => {
  const accountNumber = text(req.body.accountNumber);
  const password = raw(req.body.password);
  if (!accountNumber || !password.trim() || password === accountNumber) {
    return fail(res, 403, 'The account number or password is incorrect.');
  }
  req.user.isAssociate = true;
  ok(res, { message: `Member account ${accountNumber} is now linked.` });
});

app.delete('/integrations/bribera', (req, res) => {
  req.user.isAssociate = false;
  ok(res, { message: 'Your member account is no longer linked.' });
});

// ------------------------------------------ friends and requests
app.get('/user/friends', (req, res) => {
  ok(res, friendships.filter((f) => f.userId === req.user.id).map((f) => ({
    id: f.id, friendId: f.friendId, isFavorite: f.isFavorite, friend: userJson(userById(f.friendId)),
  })));
});

app.get('/user/friends/requests', (req, res) => {
  const mine = friendRequests.filter((r) => r.requestorId === req.user.id || r.requesteeId === req.user.id);
  ok(res, mine.map(friendRequestJson));
});

app.post('/user/friends/requests', (req, res) => {
  const me = req.user.id;
  const requestee = userById(req.body.requesteeId);
  if (!requestee) return fail(res, 404, 'That user does not exist.');
  if (requestee.id === me) return fail(res, 400, 'You cannot send a friend request to yourself.');
  if (friendships.some((f) => f.userId === me && f.friendId === requestee.id)) return fail(res, 409, 'You are already friends.');
  const pending = friendRequests.some((r) => (r.requestorId === me && r.requesteeId === requestee.id)
    || (r.requestorId === requestee.id && r.requesteeId === me));
  if (pending) return fail(res, 409, 'A friend request between you is already pending.');
  const request = { id: nextId('friendRequest'), requestorId: me, requesteeId: requestee.id };
  friendRequests.push(request);
  ok(res, friendRequestJson(request));
});

function findRequest(req, res) {
  const request = friendRequests.find((r) => r.id === Number(req.params.id)
    && (r.requestorId === req.user.id || r.requesteeId === req.user.id));
  if (!request) fail(res, 404, 'That friend request does not exist.');
  return request;
}

app.put('/user/friends/requests/:id', (req, res) => {
  const request = findRequest(req, res);
  if (!request) return;
  if (request.requesteeId !== req.user.id) return fail(res, 403, 'Only the person asked can accept this request.');
  for (const [userId, friendId] of [[request.requestorId, request.requesteeId], [request.requesteeId, request.requestorId]]) {
    if (!friendships.some((f) => f.userId === userId && f.friendId === friendId)) {
      friendships.push({ id: nextId('friendship'), userId, friendId, isFavorite: false });
    }
  }
  friendRequests.splice(friendRequests.indexOf(request), 1);
  ok(res);
});

app.delete('/user/friends/requests/:id', (req, res) => {
  const request = findRequest(req, res);
  if (!request) return;
  friendRequests.splice(friendRequests.indexOf(request), 1);
  ok(res);
});

app.put('/user/friends/:friendId', (req, res) => {
  const friendship = friendships.find((f) => f.userId === req.user.id && f.friendId === Number(req.params.friendId));
  if (!friendship) return fail(res, 404, 'That person is not one of your friends.');
  friendship.isFavorite = ['true', '1'].includes(text(req.body.isFavorite).toLowerCase());
  ok(res);
});

app.delete('/user/friends/:friendId', (req, res) => {
  const me = req.user.id;
  const friendId = Number(req.params.friendId);
  const both = (f) => (f.userId === me && f.friendId === friendId) || (f.userId === friendId && f.friendId === me);
  if (!friendships.some(both)) return fail(res, 404, 'That person is not one of your friends.');
  for (let i = friendships.length - 1; i >= 0; i--) if (both(friendships[i])) friendships.splice(i, 1);
  ok(res);
});

app.get('/users', (req, res) => {
  const limit = Math.min(Math.max(parseInt(req.query.limit, 10) || 20, 1), 100);
  const offset = Math.max(parseInt(req.query.offset, 10) || 0, 0);
  const query = text(req.query.query).toLowerCase();
  const found = users
    .filter((u) => u.id !== req.user.id)
    .filter((u) => !query || [u.username, u.name, u.email].some((v) => v && v.toLowerCase().includes(query)))
    .sort((a, b) => a.username.toLowerCase().localeCompare(b.username.toLowerCase()) || a.id - b.id);
  ok(res, found.slice(offset, offset + limit).map(userJson));
});

// ------------------------------------------ calls
app.post('/calls', (req, res) => {
  const name = text(req.body.name);
  if (!name) return fail(res, 400, 'Enter a room name.');
  if (findCall(name)) return fail(res, 409, 'A room with that name already exists.');
  const call = {
    id: randomHex(12), ownerId: req.user.id, name, password: raw(req.body.password) || null,
    type: text(req.body.type) === 'AO' ? 'AO' : 'N', opentokSessionId: `session-${randomHex(16)}`,
    members: [], banned: new Set(), admitted: new Set(),
  };
  calls.set(call.id, call);
  ok(res, callJson(call, req.user.id));
});

app.post('/calls/:idOrName/join', (req, res) => {
  const call = findCall(req.params.idOrName) || findCall(req.body.name);
  if (!call) return fail(res, 404, 'No room with that name was found.');
  if (call.banned.has(req.user.id)) return fail(res, 403, 'You are not allowed to join this room.');
  if (call.password && call.ownerId !== req.user.id && raw(req.body.password) !== call.password) {
    return fail(res, 403, raw(req.body.password) ? 'The room password is incorrect.' : 'This room needs a password.');
  }
  call.admitted.add(req.user.id);
  ok(res, callJson(call, req.user.id));
});

function enterableCall(req, res) {
  const call = findCall(req.params.id);
  const refusal = call && callRefusal(call, req.user);
  if (!call) fail(res, 404, 'That room does not exist.');
  else if (refusal) fail(res, 403, refusal);
  return call && !refusal ? call : null;
}

app.get('/calls/:id', (req, res) => {
  const call = enterableCall(req, res);
  if (call) ok(res, callJson(call, req.user.id));
});

app.get('/calls/:id/members', (req, res) => {
  const call = enterableCall(req, res);
  if (call) ok(res, call.members.map(callMemberJson));
});

app.post('/calls/:id/opentok/token', (req, res) => {
  const call = enterableCall(req, res);
  if (!call) return;
  if (!call.members.some((m) => m.userId === req.user.id)) {
    call.members.push({ id: nextId('callMember'), userId: req.user.id, muted: false, paused: false });
  }
  ok(res, { token: `token-${randomHex(24)}` });
});

const visibleHistory = (user) => callHistory.filter((h) => (h.callerId === user.id || h.calleeId === user.id) && !h.hiddenFor.has(user.id));

app.get('/user/call-history', (req, res) => {
  const rows = visibleHistory(req.user).sort((a, b) => b.createdAt.localeCompare(a.createdAt) || b.id - a.id);
  ok(res, rows.map(historyJson));
});

app.delete('/user/call-history', (req, res) => {
  visibleHistory(req.user).forEach((h) => h.hiddenFor.add(req.user.id));
  ok(res);
});

app.delete('/user/call-history/:id', (req, res) => {
  const row = visibleHistory(req.user).find((h) => h.id === Number(req.params.id));
  if (!row) return fail(res, 404, 'That call is not in your history.');
  row.hiddenFor.add(req.user.id);
  ok(res);
});

// ------------------------------------------ chat rooms
function roomOf(req, res) {
  const room = memberRoom(req.params.id, req.user);
  if (!room) fail(res, 404, 'That chat room does not exist.');
  return room;
}

app.get('/user/chat-rooms', (req, res) => {
  const rooms = [...chatRooms.values()].filter((r) => r.memberIds.includes(req.user.id))
    .sort((a, b) => b.updatedAt.localeCompare(a.updatedAt));
  ok(res, rooms.map((r) => roomJson(r, req.user.id)));
});

app.post('/chat-rooms', (req, res) => {
  const me = req.user.id;
  const others = [...new Set(parseIds(req.body.members))].filter((id) => id !== me);
  const unknown = others.find((id) => !userById(id));
  if (unknown) return fail(res, 404, `User ${unknown} does not exist.`);
  if (others.length === 0) return fail(res, 400, 'Choose at least one person.');
  const type = text(req.body.type) === 'DM' ? 'DM' : 'G';
  if (type === 'DM') {
    if (others.length !== 1) return fail(res, 400, 'A direct message is between two people.');
    const existing = [...chatRooms.values()].find((r) => r.type === 'DM'
      && r.memberIds.length === 2 && r.memberIds.includes(me) && r.memberIds.includes(others[0]));
    if (existing) return ok(res, roomJson(existing, me));
  }
  const room = {
    id: randomHex(12), ownerId: me, type, name: text(req.body.name) || null, memberIds: [me, ...others],
    archivedBy: new Set(), pushOff: new Set(), messages: [], createdAt: now(), updatedAt: now(),
  };
  chatRooms.set(room.id, room);
  ok(res, roomJson(room, me));
});

app.get('/chat-rooms/:id', (req, res) => {
  const room = roomOf(req, res);
  if (room) ok(res, roomJson(room, req.user.id));
});

// The owner deletes the room for everyone; anyone else only leaves it.
app.delete('/chat-rooms/:id', (req, res) => {
  const room = roomOf(req, res);
  if (!room) return;
  if (room.ownerId === req.user.id) deleteRoom(room);
  else removeRoomMember(room, req.user.id);
  ok(res);
});

app.post('/chat-rooms/:id/members', (req, res) => {
  const room = roomOf(req, res);
  if (!room) return;
  const ids = parseIds(req.body.members);
  const unknown = ids.find((id) => !userById(id));
  if (unknown) return fail(res, 404, `User ${unknown} does not exist.`);
  addRoomMembers(room, ids);
  ok(res);
});

app.delete('/chat-rooms/:id/members', (req, res) => {
  const room = roomOf(req, res);
  if (!room) return;
  const ids = parseIds(req.body.members ?? req.query.members).filter((id) => room.memberIds.includes(id));
  if (ids.some((id) => id !== req.user.id) && room.ownerId !== req.user.id) {
    return fail(res, 403, 'Only the owner can remove people.');
  }
  ids.forEach((id) => removeRoomMember(room, id));
  ok(res);
});

for (const [action, archived] of [['archive', true], ['unarchive', false]]) {
  app.put(`/chat-rooms/:id/${action}`, (req, res) => {
    const room = roomOf(req, res);
    if (!room) return;
    if (archived) room.archivedBy.add(req.user.id);
    else room.archivedBy.delete(req.user.id);
    ok(res);
  });
}

app.get('/chat-rooms/:id/attachments', (req, res) => {
  const room = roomOf(req, res);
  if (!room) return;
  const limit = Math.max(parseInt(req.query.limit, 10) || 100, 1);
  const sent = attachments.filter((a) => a.chatRoomId === room.id && a.messageId)
    .sort((a, b) => b.createdAt.localeCompare(a.createdAt) || b.id - a.id);
  ok(res, sent.slice(0, limit).map(attachmentJson));
});

app.post('/chat-rooms/:id/attachments', upload.single('file'), (req, res) => {
  const room = roomOf(req, res);
  if (!room) return;
  if (!req.file) return fail(res, 400, 'Send the file in the part named "file".');
  const { key, name } = storeFile(req.file);
  const attachment = {
    id: nextId('attachment'), chatRoomId: room.id, userId: req.user.id, messageId: null,
    name, mimetype: files.get(key).mimetype, s3Key: key, createdAt: now(),
  };
  attachments.push(attachment);
  ok(res, attachmentJson(attachment));
});

app.use((req, res) => fail(res, 404, `No route for ${req.method} ${req.path}.`));

app.use((err, req, res, next) => {
  const status = err.status || err.statusCode || (err instanceof multer.MulterError ? 400 : 500);
  if (status >= 500) console.error(err);
  fail(res, status, err.message || 'Something went wrong.');
});

const server = http.createServer(app);
attachSockets(server);
server.listen(requestedPort, HOST, () => {
  store.config.baseUrl = `http://${HOST}:${server.address().port}`;
  console.log(`listening on ${store.config.baseUrl}`);
});
