// Stand-in for the video-chat backend: the Socket.IO server (subscribe, unsubscribe and send from the app; `receive` to the channels).
'use strict';

const { Server } = require('socket.io');
const {
  friendships, chatRooms, attachments, calls, callHistory, online,
  nextId, now, text, clean, userById, sessionUser, parseIds,
  userJson, messageJson, roomJson, callJson, findCall, callRefusal, addRoomMembers, removeRoomMember, deleteRoom, useSocketServer,
} = require('./store');

let io = null;

function publish(targets, eventName, channel, payload) {
  io.to(targets).emit('receive', clean({ event: eventName, eventName, channel, payload }));
}

function socketError(socket, channel, code, message) {
  socket.emit('receive', { event: 'error', eventName: 'error', channel: text(channel), error: { code, message } });
}

function tellFriendsStatus(userId, status) {
  for (const f of friendships.filter((row) => row.userId === userId)) {
    publish(`user:${f.friendId}`, 'user:online-status', `user:${f.friendId}`, { id: userId, status });
  }
}

function goOnline(socket, userId) {
  if (socket.data.userId === userId) return;
  goOffline(socket);
  socket.data.userId = userId;
  if (!online.has(userId)) online.set(userId, new Set());
  online.get(userId).add(socket.id);
  if (online.get(userId).size === 1) tellFriendsStatus(userId, 'online');
}

function goOffline(socket) {
  const userId = socket.data.userId;
  if (!userId) return;
  delete socket.data.userId;
  const sockets = online.get(userId);
  if (!sockets) return;
  sockets.delete(socket.id);
  if (sockets.size === 0) {
    online.delete(userId);
    tellFriendsStatus(userId, 'offline');
  }
}

// Checks the token and the channel; gives {user, kind, id, target} or sends an error and gives null.
function authorize(socket, data, subscribing) {
  const user = sessionUser(data.token);
  const match = /^(user|chatRoom|call):(.+)$/.exec(text(data.channel));
  const [, kind, id] = match || [];
  let target = null;
  let refusal = null;
  if (!user) {
    refusal = [401, 'Your session has expired. Please log in again.'];
  } else if (!match) {
    refusal = [400, 'Unknown channel.'];
  } else if (kind === 'user') {
    target = userById(id);
    if (!target) refusal = [404, 'That user does not exist.'];
    else if (subscribing && target.id !== user.id) refusal = [403, 'You can only listen to your own channel.'];
  } else if (kind === 'chatRoom') {
    target = chatRooms.get(id);
    if (!target) refusal = [404, 'That chat room does not exist.'];
    else if (!target.memberIds.includes(user.id)) refusal = [403, 'You are not in this chat room.'];
  } else {
    target = calls.get(id);
    const callRefused = target && callRefusal(target, user);
    if (!target) refusal = [404, 'That room does not exist.'];
    else if (callRefused) refusal = [403, callRefused];
  }
  if (refusal) {
    socketError(socket, data.channel, ...refusal);
    return null;
  }
  return { user, kind, id, target };
}

// The app sends one JSON object a message; its channel is trimmed here once.
function parseData(message) {
  let data = message;
  if (typeof message === 'string') {
    try { data = JSON.parse(message); } catch { data = null; }
  }
  data = data && typeof data === 'object' ? data : {};
  data.channel = text(data.channel);
  return data;
}

function attachSockets(httpServer) {
  io = new Server(httpServer, { path: '/socket.io', allowEIO3: true });
  useSocketServer(io);
  io.on('connection', onConnection);
  return io;
}

function onConnection(socket) {
  socket.on('subscribe', (message) => {
    const data = parseData(message);
    const access = authorize(socket, data, true);
    if (!access) return;
    socket.join(data.channel);
    if (access.kind === 'user') goOnline(socket, access.user.id);
  });

  socket.on('unsubscribe', (message) => {
    const data = parseData(message);
    const channel = data.channel;
    socket.leave(channel);
    if (channel === `user:${socket.data.userId}`) goOffline(socket);
    const user = sessionUser(data.token);
    const call = channel.startsWith('call:') && calls.get(channel.slice(5));
    if (user && call) call.members = call.members.filter((m) => m.userId !== user.id);
  });

  socket.on('send', (message) => {
    const data = parseData(message);
    const access = authorize(socket, data, false);
    if (!access) return;
    const eventName = text(data.eventName) || text(data.event);
    if (!eventName) return socketError(socket, data.channel, 400, 'The message has no eventName.');
    const payload = data.payload && typeof data.payload === 'object' ? data.payload : {};
    const handler = Object.hasOwn(handlers, eventName) ? handlers[eventName] : relay;
    const refusal = handler(access, payload, data.channel, eventName);
    if (refusal) socketError(socket, data.channel, refusal[0], refusal[1]);
  });

  socket.on('disconnect', () => goOffline(socket));
}

const relay = (access, payload, channel, eventName) => publish(channel, eventName, channel, payload);
const needs = (access, kind) => (access.kind === kind ? null : [400, `This event belongs on a ${kind} channel.`]);
const ownerOnly = (access) => (access.target.ownerId === access.user.id ? null : [403, 'Only the owner can do that.']);
const userChannels = (ids) => ids.map((id) => `user:${id}`);

// Each handler does the event's work and publishes it; it gives [code, message] when it refuses.
const handlers = {
  'chatRoom:message:add'(access, payload, channel, eventName) {
    const refusal = needs(access, 'chatRoom');
    if (refusal) return refusal;
    const room = access.target;
    const wanted = Array.isArray(payload.attachments) ? payload.attachments.map((a) => text(a && a.s3Key)) : [];
    const found = attachments.filter((a) => a.chatRoomId === room.id && !a.messageId && wanted.includes(a.s3Key));
    const body = typeof payload.message === 'string' ? payload.message : '';
    if (!body.trim() && found.length === 0) return [400, 'A message needs text or an attachment.'];
    const message = { id: nextId('message'), chatRoomId: room.id, userId: access.user.id, message: body, createdAt: now() };
    room.messages.push(message);
    room.updatedAt = message.createdAt;
    found.forEach((a) => { a.messageId = message.id; });
    publish([channel, ...userChannels(room.memberIds)], eventName, channel, messageJson(message));
  },

  'chatRoom:invite'(access, payload, channel, eventName) {
    const refusal = needs(access, 'chatRoom');
    if (refusal) return refusal;
    const invitee = userById(payload.user && payload.user.id);
    if (!invitee) return [404, 'That user does not exist.'];
    addRoomMembers(access.target, [invitee.id]);
    publish(`user:${invitee.id}`, eventName, channel, { user: userJson(invitee), room: roomJson(access.target, invitee.id) });
  },

  'chatRoom:members:invite'(access, payload, channel, eventName) {
    const refusal = needs(access, 'chatRoom');
    if (refusal) return refusal;
    const members = parseIds(payload.members).map(userById).filter(Boolean);
    if (members.length === 0) return [400, 'Choose at least one person.'];
    addRoomMembers(access.target, members.map((u) => u.id));
    publish([channel, ...userChannels(members.map((u) => u.id))], eventName, channel,
      { members: members.map(userJson), room: roomJson(access.target, null) });
  },

  'chatRoom:member:kick'(access, payload, channel, eventName) {
    const refusal = needs(access, 'chatRoom') || ownerOnly(access);
    if (refusal) return refusal;
    const member = userById(payload.member && payload.member.id);
    if (!member || !access.target.memberIds.includes(member.id)) return [404, 'That person is not in this chat room.'];
    if (member.id === access.user.id) return [400, 'The owner cannot remove themselves.'];
    publish([channel, `user:${member.id}`], eventName, channel, { member: userJson(member) });
    removeRoomMember(access.target, member.id);
  },

  'chatRoom:member:leave'(access, payload, channel, eventName) {
    const refusal = needs(access, 'chatRoom');
    if (refusal) return refusal;
    publish([channel, `user:${access.user.id}`], eventName, channel, { user: userJson(access.user) });
    removeRoomMember(access.target, access.user.id);
  },

  'chatRoom:update'(access, payload, channel, eventName) {
    const refusal = needs(access, 'chatRoom') || ownerOnly(access);
    if (refusal) return refusal;
    const room = access.target;
    room.name = text(payload.room && payload.room.name) || null;
    room.updatedAt = now();
    publish(channel, eventName, channel, { room: { id: room.id, ownerId: room.ownerId, name: room.name } });
  },

  'chatRoom:delete'(access, payload, channel, eventName) {
    const refusal = needs(access, 'chatRoom') || ownerOnly(access);
    if (refusal) return refusal;
    const room = access.target;
    publish([channel, ...userChannels(room.memberIds)], eventName, channel, { room: { id: room.id, ownerId: room.ownerId, name: room.name } });
    deleteRoom(room);
  },

  'fcm:chatRoom:subscribe'(access) {
    const refusal = needs(access, 'chatRoom');
    if (refusal) return refusal;
    access.target.pushOff.delete(access.user.id);
  },

  'fcm:chatRoom:unsubscribe'(access) {
    const refusal = needs(access, 'chatRoom');
    if (refusal) return refusal;
    access.target.pushOff.add(access.user.id);
  },

  'user:call:incoming'(access, payload, channel, eventName) {
    const refusal = needs(access, 'user');
    if (refusal) return refusal;
    const call = findCall(payload.call && payload.call.id);
    if (!call) return [404, 'That room does not exist.'];
    const callee = access.target;
    callHistory.push({
      id: nextId('history'), callerId: access.user.id, calleeId: callee.id, callId: call.id,
      type: call.type, answeredAt: null, createdAt: now(), hiddenFor: new Set(),
    });
    publish(channel, eventName, channel, { caller: userJson(access.user), call: callJson(call, callee.id) });
  },

  'call:answer'(access, payload, channel, eventName) {
    const refusal = needs(access, 'call');
    if (refusal) return refusal;
    const row = callHistory.filter((h) => h.callId === access.target.id && h.calleeId === access.user.id && !h.answeredAt).pop();
    if (row) row.answeredAt = now();
    publish(channel, eventName, channel, { user: userJson(access.user) });
  },

  'call:members:toggle-media'(access, payload, channel, eventName) {
    const refusal = needs(access, 'call');
    if (refusal) return refusal;
    const call = access.target;
    const type = text(payload.type);
    if (type !== 'audio' && type !== 'video') return [400, 'The type is "audio" or "video".'];
    const flag = type === 'audio' ? 'muted' : 'paused';
    const me = access.user.id;
    const userId = Number(payload.userId) || 0;
    const out = { type, userId, requesterId: me };
    if (userId === me) {
      const member = call.members.find((m) => m.userId === me);
      // The others' apps take any toggle of another's as meant for them: a self toggle goes to no one.
      if (member) member[flag] = !member[flag];
      return null;
    }
    const ownerRefusal = ownerOnly(access);
    if (ownerRefusal) return ownerRefusal;
    if (userId === 0) {
      call.members.filter((m) => m.userId !== me).forEach((m) => { m[flag] = true; });
      return publish(channel, eventName, channel, out);
    }
    const member = call.members.find((m) => m.userId === userId);
    if (!member) return [404, 'That person is not in this call.'];
    member[flag] = !member[flag];
    publish(`user:${userId}`, eventName, channel, out);
  },

  'call:members:kick'(access, payload, channel, eventName) {
    return removeFromCall(access, payload, channel, eventName, false);
  },

  'call:members:ban'(access, payload, channel, eventName) {
    return removeFromCall(access, payload, channel, eventName, true);
  },

  'user:friendRequest'(access, payload, channel, eventName) {
    const refusal = needs(access, 'user');
    if (refusal) return refusal;
    publish(channel, eventName, channel, payload);
  },
};

function removeFromCall(access, payload, channel, eventName, ban) {
  const refusal = needs(access, 'call') || ownerOnly(access);
  if (refusal) return refusal;
  const call = access.target;
  const userId = Number(payload.userId) || 0;
  if (!userById(userId)) return [404, 'That user does not exist.'];
  if (userId === call.ownerId) return [400, 'The owner cannot be removed.'];
  call.members = call.members.filter((m) => m.userId !== userId);
  if (ban) {
    call.banned.add(userId);
    call.admitted.delete(userId);
  }
  publish(channel, eventName, channel, { userId });
  io.in(`user:${userId}`).socketsLeave(channel);
}

module.exports = { attachSockets };
