// Runs DynamoDB on loopback for the module: dynalite (the served npm package) in memory, with the
// table HAN-DanhMucRuou (string hash key Id) created at start. Runs until stopped.
// Usage: node start.js [port]   (or DYNAMODB_PORT; default 8703), listens on 127.0.0.1.
const http = require('http');
const dynalite = require('dynalite');

const port = Number(process.argv[2] || process.env.DYNAMODB_PORT || 8703);
const table = {
    TableName: 'HAN-DanhMucRuou',
    AttributeDefinitions: [{ AttributeName: 'Id', AttributeType: 'S' }],
    KeySchema: [{ AttributeName: 'Id', KeyType: 'HASH' }],
    ProvisionedThroughput: { ReadCapacityUnits: 5, WriteCapacityUnits: 5 }
};

// dynalite checks that a request is signed but not the signature itself.
function call(operation, body) {
    return new Promise((resolve, reject) => {
        const date = new Date().toISOString().replace(/[-:]|\.\d+/g, '');
        const req = http.request({
            host: '127.0.0.1',
            port: port,
            method: 'POST',
            headers: {
                'Content-Type': 'application/x-amz-json-1.0',
                'X-Amz-Target': 'DynamoDB_20120810.' + operation,
                'X-Amz-Date': date,
                'Authorization': 'AWS4-HMAC-SHA256 Credential=local/' + date.slice(0, 8)
                    + '/ap-southeast-1/dynamodb/aws4_request, SignedHeaders=host;x-amz-date, Signature=0'
            }
        }, (res) => {
            let text = '';
            res.on('data', (chunk) => text += chunk);
            res.on('end', () => res.statusCode === 200 ? resolve(JSON.parse(text)) : reject(new Error(text)));
        });
        req.on('error', reject);
        req.end(JSON.stringify(body));
    });
}

const server = dynalite({ createTableMs: 0, deleteTableMs: 0, updateTableMs: 0 });
server.listen(port, '127.0.0.1', () => {
    call('CreateTable', table).then(() => {
        console.log('DynamoDB (dynalite) on http://127.0.0.1:' + port + ' with table ' + table.TableName);
    }, (err) => {
        console.error(err.message);
        process.exit(1);
    });
});
