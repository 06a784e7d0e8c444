/*
 * WebDAV credential variants: username and password, or a bearer token.
 */
namespace Foundation.Shell.Contracts.V1.Mounts;

public record WebDavBasicCredentials(string Username, string Password) : WebDavCredentials;

public record WebDavBearerCredentials(string Token) : WebDavCredentials;
