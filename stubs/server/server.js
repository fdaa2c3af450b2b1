// A plain stand-in for the game's server, for the WSTest scene (src/WSMain.cs): a Socket.IO
// server that keeps users, tokens and the commands it is sent in memory and plays no game rules.
// Every event is acked with one object {result, timestamp}, timestamp being this server's clock
// in milliseconds since 1970, as a string (WSMain parses it with long.Parse).
//   register     {userid, password}        -> register_successed | userid_exist | bad_request
//   login        {userid, password}        -> a new token | not_exist | wrong_password
//   get_all_data {userid, token}           -> the user's record as JSON text | wrong_token
//   client_op    {userid, token, list[...]} -> ok (commands stored) | wrong_token | bad_request
// Port: first argument, else WS_SERVER_PORT, else 4567; it listens on 127.0.0.1 only.
'use strict';
const http = require('http');
const crypto = require('crypto');
const { Server } = require('socket.io');

const port = Number(process.argv[2] || process.env.WS_SERVER_PORT || 4567);
const users = new Map();  // userid -> {userid, password, register_time, ops: [{command, timestamp, server_time}]}
const tokens = new Map(); // token -> userid, for every token login gave

function answer(result, extra) {
    return Object.assign({ result: result, timestamp: String(Date.now()) }, extra);
}

// The user that a {userid, token} pair stands for, or null.
function userOf(data) {
    const userid = tokens.get(data.token);
    return userid !== undefined && userid === data.userid ? users.get(userid) : null;
}

const handlers = {
    register(data) {
        if (typeof data.userid !== 'string' || data.userid === '' || typeof data.password !== 'string')
            return answer('bad_request');
        if (users.has(data.userid))
            return answer('userid_exist');
        users.set(data.userid, { userid: data.userid, password: data.password, register_time: String(Date.now()), ops: [] });
        return answer('register_successed');
    },
    login(data) {
        const user = users.get(data.userid);
        if (!user)
            return answer('not_exist');
        if (user.password !== data.password)
            return answer('wrong_password');
        const token = crypto.randomBytes(16).toString('hex');
        tokens.set(token, user.userid);
        return answer(token);
    },
    get_all_data(data) {
        const user = userOf(data);
        if (!user)
            return answer('wrong_token');
        return answer(JSON.stringify({ userid: user.userid, register_time: user.register_time, ops: user.ops }));
    },
    client_op(data) {
        const user = userOf(data);
        if (!user)
            return answer('wrong_token');
        if (!Array.isArray(data.list))
            return answer('bad_request');
        const now = String(Date.now());
        for (const op of data.list)
            user.ops.push({ command: String(op && op.command), timestamp: String(op && op.timestamp), server_time: now });
        return answer('ok', { count: data.list.length });
    },
};

const httpServer = http.createServer();
const io = new Server(httpServer);
io.on('connection', (socket) => {
    console.log('connected ' + socket.id);
    socket.onAny((ev, ...args) => {
        const ack = typeof args[args.length - 1] === 'function' ? args.pop() : null;
        const data = args[0] && typeof args[0] === 'object' ? args[0] : {};
        const handler = Object.prototype.hasOwnProperty.call(handlers, ev) ? handlers[ev] : null;
        const reply = handler ? handler(data) : answer('unknown_event');
        console.log(ev + ' ' + JSON.stringify(data) + ' -> ' + reply.result);
        if (ack)
            ack(reply);
    });
    socket.on('disconnect', (reason) => console.log('disconnected ' + socket.id + ' ' + reason));
});
httpServer.listen(port, '127.0.0.1', () => console.log('listening on http://127.0.0.1:' + httpServer.address().port));
