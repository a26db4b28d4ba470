// Stand-in for the video-chat backend: the in-memory store, the JSON shapes and the rules that the REST routes and the sockets share.
'use strict';

const crypto = require('crypto');
const path = require('path');

const RECENT_MESSAGES = 100;
const config = { baseUrl: '' };   // set by server.js once it listens
let io = null;                    // the Socket.IO server, handed in by sockets.js

const users = [];              // {id, username, email, password, name, phone, ..., profileImage, isAssociate, devices}
const sessions = new Map();    // token -> {userId, expiresAt}
const friendships = [];        // one row each way: {id, userId, friendId, isFavorite}
const friendRequests = [];     // {id, requestorId, requesteeId}
const chatRooms = new Map();   // id -> {id, ownerId, type, name, memberIds, archivedBy, pushOff, messages, createdAt, updatedAt}
const attachments = [];        // {id, chatRoomId, userId, messageId, name, mimetype, s3Key, createdAt}
const files = new Map();       // key -> {mimetype, buffer}
const calls = new Map();       // id -> {id, ownerId, name, password, type, opentokSessionId, members, banned, admitted}
const callHistory = [];        // {id, callerId, calleeId, callId, type, answeredAt, createdAt, hiddenFor}
const online = new Map();      // userId -> Set of socket ids subscribed to the user's own channel

const counters = {};
const nextId = (kind) => (counters[kind] = (counters[kind] || 0) + 1);
const randomHex = (bytes) => crypto.randomBytes(bytes).toString('hex');
const now = () => new Date().toISOString();
const text = (value) => (value === undefined || value === null ? '' : String(value).trim());
const raw = (value) => (value === undefined || value === null ? '' : String(value));
const same = (a, b) => text(a).toLowerCase() === text(b).toLowerCase();
const dropNulls = (key, value) => (value === null ? undefined : value);
const clean = (value) => JSON.parse(JSON.stringify(value, dropNulls));

const userById = (id) => users.find((u) => u.id === Number(id));
const fileUrl = (key) => `${config.baseUrl}/files/${key}`;

function sessionUser(token) {
  const session = sessions.get(text(token));
  if (!session) return null;
  if (session.expiresAt <= Date.now()) {
    sessions.delete(text(token));
    return null;
  }
  return userById(session.userId) || null;
}

function parseIds(value) {
  if (value === undefined || value === null) return [];
  if (Array.isArray(value)) return value.flatMap(parseIds);
  if (typeof value === 'object') return value.id ? parseIds(value.id) : [];
  if (typeof value === 'number') return Number.isInteger(value) && value > 0 ? [value] : [];
  const s = String(value).trim();
  if (s.startsWith('[')) {
    try { return parseIds(JSON.parse(s)); } catch { return []; }
  }
  return s.split(',').map((part) => Number(part.trim())).filter((n) => Number.isInteger(n) && n > 0);
}

// ---------------------------------------------------------------- shapes
function userJson(u) {
  return {
    id: u.id, username: u.username, email: u.email, name: u.name,
    profileImage: u.profileImage, profileImageUrl: u.profileImage ? fileUrl(u.profileImage) : null,
    status: online.has(u.id) ? 'online' : 'offline',
    phone: u.phone, company: u.company, role: u.role, website: u.website,
    facebook: u.facebook, twitter: u.twitter, linkedIn: u.linkedIn, isAssociate: u.isAssociate,
  };
}

const friendRequestJson = (r) => ({
  id: r.id, requestorId: r.requestorId, requesteeId: r.requesteeId,
  requestor: userJson(userById(r.requestorId)), requestee: userJson(userById(r.requesteeId)),
});

const attachmentJson = (a) => ({
  id: a.id, messageId: a.messageId, name: a.name, url: fileUrl(a.s3Key),
  mimetype: a.mimetype, s3Key: a.s3Key, createdAt: a.createdAt,
});

const messageJson = (m) => ({
  id: m.id, chatRoomId: m.chatRoomId, message: m.message,
  attachments: attachments.filter((a) => a.messageId === m.id).map(attachmentJson),
  user: userJson(userById(m.userId)), createdAt: m.createdAt,
});

const roomJson = (room, viewerId) => ({
  id: room.id, ownerId: room.ownerId, type: room.type, name: room.name,
  isArchived: room.archivedBy.has(viewerId), owner: userJson(userById(room.ownerId)),
  createdAt: room.createdAt, updatedAt: room.updatedAt,
  members: room.memberIds.map((id) => userJson(userById(id))),
  messages: room.messages.slice(-RECENT_MESSAGES).map(messageJson),
});

const callMemberJson = (m) => ({ id: m.id, user: userJson(userById(m.userId)), muted: m.muted, paused: m.paused });

const callJson = (call, viewerId) => ({
  id: call.id, ownerId: call.ownerId, name: call.name,
  password: viewerId === call.ownerId ? call.password : null,
  type: call.type, isStatic: false, opentokSessionId: call.opentokSessionId,
  members: call.members.map(callMemberJson),
});

const historyJson = (h) => ({
  id: h.id, caller: userJson(userById(h.callerId)), callee: userJson(userById(h.calleeId)),
  type: h.type, answeredAt: h.answeredAt, createdAt: h.createdAt,
});

// ---------------------------------------------------------------- rules shared by REST and sockets
function findCall(idOrName) {
  const key = text(idOrName);
  if (!key) return null;
  return calls.get(key) || [...calls.values()].find((c) => same(c.name, key)) || null;
}

// Why `user` may not enter the call, or null when they may.
function callRefusal(call, user) {
  if (call.banned.has(user.id)) return 'You are not allowed to join this room.';
  const entered = call.ownerId === user.id || call.admitted.has(user.id) || call.members.some((m) => m.userId === user.id);
  if (call.password && !entered) return 'This room needs a password.';
  return null;
}

function memberRoom(id, user) {
  const room = chatRooms.get(text(id));
  return room && room.memberIds.includes(user.id) ? room : null;
}

function addRoomMembers(room, ids) {
  const added = ids.filter((id) => !room.memberIds.includes(id));
  room.memberIds.push(...added);
  if (added.length) room.updatedAt = now();
}

function removeRoomMember(room, userId) {
  room.memberIds = room.memberIds.filter((id) => id !== userId);
  room.archivedBy.delete(userId);
  io.in(`user:${userId}`).socketsLeave(`chatRoom:${room.id}`);
  if (room.memberIds.length === 0) {
    deleteRoom(room);
  } else if (room.ownerId === userId) {
    room.ownerId = room.memberIds[0];
  }
}

function deleteRoom(room) {
  chatRooms.delete(room.id);
  for (let i = attachments.length - 1; i >= 0; i--) {
    if (attachments[i].chatRoomId === room.id) {
      files.delete(attachments[i].s3Key);
      attachments.splice(i, 1);
    }
  }
  io.socketsLeave(`chatRoom:${room.id}`);
}

function storeFile(file) {
  const name = path.basename(String(file.originalname || 'file').replace(/\\/g, '/'));
  const key = randomHex(12) + path.extname(name).replace(/[^.\w]/g, '').toLowerCase();
  files.set(key, { mimetype: file.mimetype || 'application/octet-stream', buffer: file.buffer });
  return { key, name };
}

function useSocketServer(server) {
  io = server;
}

module.exports = {
  config, useSocketServer,
  users, sessions, friendships, friendRequests, chatRooms, attachments, files, calls, callHistory, online,
  nextId, randomHex, now, text, raw, same, dropNulls, clean, userById, sessionUser, parseIds,
  userJson, friendRequestJson, attachmentJson, messageJson, roomJson, callMemberJson, callJson, historyJson,
  findCall, callRefusal, memberRoom, addRoomMembers, removeRoomMember, deleteRoom, storeFile,
};
