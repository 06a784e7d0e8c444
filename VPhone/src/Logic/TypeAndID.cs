using VPhone.Models;

namespace VPhone.Logic
{
    /// <summary>
    /// A record: its kind and id.
    /// </summary>
    public class TypeAndID
    {
        public IdentityType Type { get; }
        public int ID { get; }

        public TypeAndID(IdentityType type, int id)
        {
            Type = type;
            ID = id;
        }
    }
}
