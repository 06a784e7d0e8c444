namespace VPhone.Model
{
    /// <summary>
    /// The SIP account of a user (tb_vphone_user).
    /// </summary>
    public class VoipUserModel
    {
        public string DisplayName { get; set; }
        public string UserName { get; set; }
        public string RegisterName { get; set; }
        public string RegisterPassword { get; set; }
        public string Domain { get; set; }
        public int Port { get; set; }
    }
}
