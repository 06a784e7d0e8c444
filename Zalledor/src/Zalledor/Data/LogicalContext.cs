using System;

namespace Zalledor.Data
{
    /// <summary>
    /// The context work runs in: the user (and the real one when acting for another), the head
    /// office company, its branch, the company's table index and whether permission checks are
    /// skipped. CTX is the current one. A switcher from GlobalContextSwitcherFactory starts from
    /// a copy of it; SwitchInCallContext makes the changed copy current, and the user and company
    /// go to AllarenAppContext too.
    /// </summary>
    public static class LogicalContext
    {
        public static ContextData CTX { get; private set; } = new ContextData();

        public static IContextDataSwitcher GlobalContextSwitcherFactory() => new ContextDataSwitcher(CTX);

        public class ContextData
        {
            public int UserID { get; set; }
            public int RealUserID { get; set; }
            public int CentralaID { get; set; }
            public int? OddzialID { get; set; }
            public int FMIndexTab { get; set; }
            public bool SkipPermissions { get; set; }

            internal ContextData Copy() => (ContextData)MemberwiseClone();
        }

        private class ContextDataSwitcher : ContextData, IContextDataSwitcher
        {
            public ContextDataSwitcher(ContextData current)
            {
                UserID = current.UserID;
                RealUserID = current.RealUserID;
                CentralaID = current.CentralaID;
                OddzialID = current.OddzialID;
                FMIndexTab = current.FMIndexTab;
                SkipPermissions = current.SkipPermissions;
            }

            /// <summary>
            /// Another company brings its own table index, and no office of the one before.
            /// </summary>
            int IContextDataSwitcher.CentralaID
            {
                get => CentralaID;
                set
                {
                    if (value != CentralaID)
                    {
                        FMIndexTab = DB.DbManager.ExecuteScalar<int?>("SELECT fm_idindextab FROM tb_firma WHERE fm_index = {0}", value) ?? 0;
                        OddzialID = null;
                    }
                    CentralaID = value;
                }
            }

            /// <summary>
            /// The context is one for the whole program here, so every switch reaches all threads.
            /// </summary>
            public void SwitchInCallContext(bool inherit = true)
            {
                CTX = Copy();
                AllarenAppContext.UserID = UserID;
                AllarenAppContext.RealUserID = RealUserID;
                AllarenAppContext.CompanyID = CentralaID;
                AllarenAppContext.CompanyOfficeID = OddzialID;
                AllarenAppContext.CompanyTableIndex = FMIndexTab;
            }

            public void Dispose()
            {
            }
        }
    }

    /// <summary>
    /// A changeable copy of the current context; SwitchInCallContext makes it current.
    /// </summary>
    public interface IContextDataSwitcher : IDisposable
    {
        int UserID { get; set; }
        int RealUserID { get; set; }
        int CentralaID { get; set; }
        int? OddzialID { get; set; }
        int FMIndexTab { get; set; }
        bool SkipPermissions { get; set; }

        void SwitchInCallContext(bool inherit = true);
    }
}
