namespace VPhone.Models
{
    /// <summary>
    /// Who is on the other side of a call: an employee, a client or a client's person found by the
    /// number, or an unknown number (no type and id). A client's person may be connected to its
    /// client (ConnectedObjectType/ID).
    /// </summary>
    public class IdentityModel
    {
        public IdentityType? Type { get; set; }
        public int? ID { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }

        public IdentityType? ConnectedObjectType { get; set; }
        public int? ConnectedObjectID { get; set; }

        public bool IsUnknown => Type == null || ID == null;

        public override string ToString()
        {
            return string.IsNullOrEmpty(Name) ? Number : Name;
        }
    }
}
