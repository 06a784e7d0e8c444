/*
 * Holds the host, port, root directory, HTTP root and credentials of an FTP server, filled from an
 * address string, by copying, or from the database. Load selects the host row by id joined with
 * one credentials row, and the selected columns are aliased to the property names they fill.
 */
using System;
using System.Linq;
using FenraNix.DB;
using FenraNix.Sql;
using VPhone.Data;

namespace VPhone.Framework.IO
{
    public class FtpServerConnectionInfo
    {
        public string FullAddress => String.IsNullOrEmpty(Host) ? null : $"{Host}:{Port}";
        public string Host { get; set; }
        /// <summary>
        /// Port 21 is used unless an address or the database supplies another.
        /// </summary>
        public int Port { get; set; } = 21;
        public string RootDirectory { get; set; }
        public string HttpRootPath { get; set; }

        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Needed by the object initializer in Clone.
        /// </summary>
        public FtpServerConnectionInfo()
        {
            
        }
        public FtpServerConnectionInfo(string address, string user, string password)
        {
            if (String.IsNullOrEmpty(address))
                throw new ArgumentException("Value cannot be null or empty.", nameof(address));
            if (String.IsNullOrEmpty(user))
                throw new ArgumentException("Value cannot be null or empty.", nameof(user));

            address = address.Replace("\\", "/");
            if (!address.StartsWith("ftp://", StringComparison.CurrentCultureIgnoreCase))
                address = "ftp://" + address;

            var requestUri = new Uri(address);

            Host = requestUri.Host;
            RootDirectory = requestUri.AbsolutePath;
            if (requestUri.Port > 0)
                Port = requestUri.Port;

            UserName = user;
            // Password may be null or empty, since only address and user are checked. HttpRootPath
            // is left unset and must be assigned before FileHostService accepts this object.
            Password = password;
        }

        public FtpServerConnectionInfo Clone()
        {
            return new FtpServerConnectionInfo()
            {
                Host = Host,
                Port = Port,
                RootDirectory = RootDirectory,
                HttpRootPath = HttpRootPath,
                UserName = UserName,
                Password = Password
            };
        }

        public static FtpServerConnectionInfo Load(int ftpServerId, int? allarenUserId = null)
        {
            var builder = new SqlQuerySelect();

            var tableHost = builder.From.Add("tb_ftphost");
            var tableUser = new SqlTable("tb_ftpuser", "u");

            // With no user id, only credential rows whose p_idpracownika is null match; otherwise
            // only that user's row matches.
            builder.Join.AddOnExpression(SqlClauseJoinEntryType.Inner, tableUser,
                SqlExpression.And(
                SqlExpression.AreEquals(tableHost.Column("fth_idhost"), tableUser.Column("fth_idhost")),
                (allarenUserId == null) ?
                SqlExpression.IsNull(tableUser.Column("p_idpracownika")) :
                SqlExpression.AreEquals(tableUser.Column("p_idpracownika"), SqlExpression.Argument(allarenUserId))));
            builder.Where.Add(SqlExpression.AreEquals(tableHost.Column("fth_idhost"), SqlExpression.Argument(ftpServerId)));

            builder.Select.Add(tableHost.Column("fth_address"), "Host");
            builder.Select.Add(tableHost.Column("fth_port"), "Port");
            builder.Select.Add(tableHost.Column("fth_filespath"), "RootDirectory");
            builder.Select.Add(tableUser.Column("ftu_login"), "UserName");
            builder.Select.Add(tableUser.Column("ftu_password"), "Password");

            builder.Limit = 1;

            // Returns null when no row matches; HttpRootPath is not among the selected columns and
            // stays unset.
            return DbManager.Execute<FtpServerConnectionInfo>(builder).FirstOrDefault();
        }
    }
}
