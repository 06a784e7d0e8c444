using System.Collections.Generic;
using System.Linq;
using System.Security;

namespace Zalledor.Security
{
    /// <summary>
    /// The current user lacks the permission the rule names.
    /// </summary>
    public class PermissionException : SecurityException
    {
        public PermissionRule Rule { get; }

        public PermissionException(PermissionRule rule)
            : base(rule?.Description)
        {
            Rule = rule;
        }
    }

    /// <summary>
    /// A named permission a user can be granted; a key without a name is not valid.
    /// </summary>
    public class PermissionKey
    {
        public string Name { get; }
        public bool IsValid => !string.IsNullOrEmpty(Name);

        public PermissionKey(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// A record a permission is granted on.
    /// </summary>
    public interface IRecordInfo
    {
    }

    public partial class PermissionRule
    {
        /// <summary>
        /// Keys and records the rule is made of; rules built from a check have none.
        /// </summary>
        public IEnumerable<PermissionKey> GetAllKeys() => Enumerable.Empty<PermissionKey>();
        public IList<IRecordInfo> GetAllRecords() => new List<IRecordInfo>();
    }
}
