using System;

namespace Zalledor.Modules.Users.Works
{
    /// <summary>
    /// A user's work: the work record, its user and when it started.
    /// </summary>
    public class UserWork
    {
        public int ID { get; }
        public int UserID { get; }
        public DateTime Start { get; }

        public UserWork(int id, int userId, DateTime start)
        {
            ID = id;
            UserID = userId;
            Start = start;
        }
    }
}
