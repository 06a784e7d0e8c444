namespace VPhone.Models
{
    /// <summary>
    /// A row of the employee list; CanChat tells whether the employee may be written to.
    /// </summary>
    public class EmployeeListModel
    {
        public int ID { get; set; }
        public string Login { get; set; }
        public string Name { get; set; }
        public string Department { get; set; }
        public string InnerPhoneNumber { get; set; }
        public string CellPhoneNumber { get; set; }
        public bool CanChat { get; set; }
    }
}
