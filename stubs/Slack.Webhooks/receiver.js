// Stand-in for a Slack incoming webhook (no Slack here): records each POSTed body, answers "ok"
// as Slack does, gives the bodies back on GET /messages and clears them on DELETE /messages.
// Usage: node receiver.js [port]   (or SLACK_PORT; default 8702), listens on 127.0.0.1.
const http = require('http');

const port = Number(process.argv[2] || process.env.SLACK_PORT || 8702);
let messages = [];

http.createServer((req, res) => {
    if (req.url === '/messages' && req.method === 'GET') {
        res.writeHead(200, { 'Content-Type': 'application/json; charset=utf-8' });
        res.end(JSON.stringify(messages));
    } else if (req.url === '/messages' && req.method === 'DELETE') {
        messages = [];
        res.writeHead(200, { 'Content-Type': 'text/plain' });
        res.end('ok');
    } else if (req.method === 'POST') {
        const chunks = [];
        req.on('data', (chunk) => chunks.push(chunk));
        req.on('end', () => {
            const body = Buffer.concat(chunks).toString('utf8');
            try {
                messages.push(JSON.parse(body));
            } catch (e) {
                res.writeHead(400, { 'Content-Type': 'text/plain' });
                res.end('invalid_payload');
                return;
            }
            res.writeHead(200, { 'Content-Type': 'text/plain' });
            res.end('ok');
        });
    } else {
        res.writeHead(404, { 'Content-Type': 'text/plain' });
        res.end('not_found');
    }
}).listen(port, '127.0.0.1', () => console.log('Slack webhook receiver on http://127.0.0.1:' + port));
