// Loopback WebDAV server for the tests: one user, everything under a temporary folder.
// Usage: node webdav.js <port> <folder> <user> <password>
const webdav = require('webdav-server').v2;
const [port, folder, user, password] = process.argv.slice(2);
const users = new webdav.SimpleUserManager();
const account = users.addUser(user, password, false);
const privileges = new webdav.SimplePathPrivilegeManager();
privileges.setRights(account, '/', ['all']);
const server = new webdav.WebDAVServer({
  hostname: '127.0.0.1',
  port: Number(port),
  httpAuthentication: new webdav.HTTPBasicAuthentication(users, 'tests'),
  privilegeManager: privileges,
  rootFileSystem: new webdav.PhysicalFileSystem(folder)
});
server.start(() => console.log('webdav on 127.0.0.1:' + port));
