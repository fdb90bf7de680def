// Stand-in for the Google Sheets API (not reachable here): answers
// GET /v4/spreadsheets/{id}/values/{range} with the cells of {folder}/{id}.csv in the A1 range,
// as the API's ValueRange JSON (trailing empty cells and rows left out, as the API does); 404 for
// an unknown id. Usage: node server.js [port] [folder]   (or SHEETS_PORT, SHEETS_DATA; defaults
// 8701 and ./data beside this file), listens on 127.0.0.1.
const fs = require('fs');
const http = require('http');
const path = require('path');

const port = Number(process.argv[2] || process.env.SHEETS_PORT || 8701);
const folder = path.resolve(process.argv[3] || process.env.SHEETS_DATA || path.join(__dirname, 'data'));

// Rows of a CSV text: fields split at commas, a quoted field may hold commas, quotes ("") and
// line breaks.
function parseCsv(text) {
    const rows = [];
    let row = [], field = '', quoted = false;
    for (let i = 0; i < text.length; i++) {
        const c = text[i];
        if (quoted) {
            if (c === '"' && text[i + 1] === '"') { field += '"'; i++; }
            else if (c === '"') quoted = false;
            else field += c;
        } else if (c === '"') quoted = true;
        else if (c === ',') { row.push(field); field = ''; }
        else if (c === '\n' || c === '\r') {
            if (c === '\r' && text[i + 1] === '\n') i++;
            row.push(field); rows.push(row); row = []; field = '';
        } else field += c;
    }
    if (field !== '' || row.length > 0) { row.push(field); rows.push(row); }
    return rows;
}

// Column letters to a 0-based index: A is 0, Z 25, AA 26.
function column(letters) {
    let n = 0;
    for (const c of letters) n = n * 26 + c.charCodeAt(0) - 64;
    return n - 1;
}

// Cells of an A1 range such as A2:I, Sheet1!B3:D10 or A:C; an open end runs to the last row or
// column.
function cut(rows, range) {
    const a1 = range.slice(range.lastIndexOf('!') + 1).toUpperCase();
    const m = /^([A-Z]*)(\d*)(?::([A-Z]*)(\d*))?$/.exec(a1);
    if (!m) return null;
    const firstCol = m[1] ? column(m[1]) : 0;
    const firstRow = m[2] ? Number(m[2]) - 1 : 0;
    const single = m[3] === undefined;
    const lastCol = single ? (m[1] ? firstCol : Infinity) : (m[3] ? column(m[3]) : Infinity);
    const lastRow = single ? (m[2] ? firstRow : Infinity) : (m[4] ? Number(m[4]) - 1 : Infinity);
    const values = rows.slice(firstRow, lastRow + 1).map((r) => {
        const cells = r.slice(firstCol, lastCol + 1);
        while (cells.length && cells[cells.length - 1] === '') cells.pop();
        return cells;
    });
    while (values.length && values[values.length - 1].length === 0) values.pop();
    return values;
}

function send(res, status, body) {
    res.writeHead(status, { 'Content-Type': 'application/json; charset=utf-8' });
    res.end(JSON.stringify(body));
}

function error(res, status, message, code) {
    send(res, status, { error: { code: status, message: message, status: code } });
}

http.createServer((req, res) => {
    const m = /^\/v4\/spreadsheets\/([^/]+)\/values\/([^/]+)$/.exec(new URL(req.url, 'http://localhost').pathname);
    if (req.method !== 'GET' || !m) return error(res, 404, 'Not found.', 'NOT_FOUND');
    const id = decodeURIComponent(m[1]);
    const range = decodeURIComponent(m[2]);
    const file = path.join(folder, id + '.csv');
    if (!/^[\w-]+$/.test(id) || !fs.existsSync(file)) return error(res, 404, 'Requested entity was not found.', 'NOT_FOUND');
    const values = cut(parseCsv(fs.readFileSync(file, 'utf8').replace(/^\uFEFF/, '')), range);
    if (!values) return error(res, 400, 'Unable to parse range: ' + range, 'INVALID_ARGUMENT');
    const body = { range: range, majorDimension: 'ROWS' };
    if (values.length) body.values = values;
    send(res, 200, body);
}).listen(port, '127.0.0.1', () => console.log('Google Sheets API stand-in on http://127.0.0.1:' + port + ' serving ' + folder));
