/*
 * Checks a login and password against the employee and password tables in one SQL query and can
 * then install the user, company and office into the logical call context. The public LoginUser
 * calls the private overload with tablesVersion 1, which also reads the office, and on a
 * DbException tries once more with 0; a DbException on that second try is rethrown. VerifyUserCore
 * builds and runs the query and returns the ids as a tuple. VerifyUser reuses it without joining
 * companies or touching the context.
 */
using System;
using System.ComponentModel.Composition;
using System.Data.Common;
using Zalledor.Data;
using Zalledor.Data.DB;
using Zalledor.Internal.Enums;
using Zalledor.Security.Cryptography;
using Zalledor.Settings;
using FenraNix.DB;
using FenraNix.Sql;

namespace Zalledor.App
{
    [Export(typeof(IAllarenAppContextManager))]
    internal class AllarenAppContextManager : IAllarenAppContextManager
    {
        #region Properties

        /// <summary>
        /// Both flags are passed straight through from DbManager.
        /// </summary>
        public bool IsTestDatabase => DbManager.IsTestingDatabase;
        public bool IsDevelopersDatabase => DbManager.IsDevelopersDatabase;

        #endregion

        #region Log

        public int LoginUser(string login, string password, bool switchContext, bool allowIgnorePasswordCheckForServiceMode)
        {
            // retry counts 1 then 0 and is passed on as tablesVersion, so only the first attempt
            // selects the tm_oddzial office column.
            for (var retry = 1; retry >= 0; retry--)
            {
                try
                {
                    return LoginUser(login, password, switchContext, allowIgnorePasswordCheckForServiceMode, retry);
                }
                catch (DbException)
                {
                    if (retry == 0)
                        throw;
                }
            }

            return LoginUser(login, password, switchContext, allowIgnorePasswordCheckForServiceMode, 0);
        }
        /// <summary>
        /// switchContext is false here, so only the password, the active flag and the login right
        /// are checked, and the context is left as it is.
        /// </summary>
        public int VerifyUser(string login, string password) => VerifyUserCore(login, password, false, false, 0).userId;

        private (int userId, int companyId, int? officeId, int? companyIndex) VerifyUserCore(string login, string password, bool switchContext, bool allowIgnorePasswordCheckForServiceMode, int tablesVersion)
        {
            var setCompany = switchContext;

            int userId;
            int companyId = 0;
            int? officeId = null;
            int? companyIndex=null;

            // A null password is hashed as an empty string, and the MD5 text is upper-cased
            // because both branches of the password filter compare upper-cased values.
            var pwd = CryptographyHelper.ToMD5(password ?? string.Empty).ToUpper();

            // Główne zapytanie
            var q = new SqlQuerySelect();

            var p = q.From.Add(eDataType.Pracownicy);
            // The inner join drops any employee with no row in tm_hasla, so such a login fails as
            // an invalid login.
            var m = q.Join.AddOn(SqlClauseJoinEntryType.Inner, "tm_hasla", "tm_login", p, "p_login");

            // The login right is selected rather than filtered, so a user without it gets its own
            // message instead of the invalid-login one. It is bit 0 of p_uprawnieniapriv being
            // set, or, on databases without group support, bit 19 of p_zablokowany being clear.
            if (DbVersionManager.SupportsAllarenGroups)
                q.Select.Add(SqlExpression.IsBitOn(p.Column("p_uprawnieniapriv"), 0), "hasLoginRight");
            else
                q.Select.Add(SqlExpression.IsBitOff(p.Column("p_zablokowany"), 19), "hasLoginRight");

            q.Where.AddEquals(p.Column("p_czyaktywny"), SqlExpression.True);

            var expLogin = SqlExpression.AreEquals(p.Column("p_login"), SqlExpression.Argument(login));
            // With this setting on, the value may match either p_login or p_email.
            if (AllarenSettings.SynchUsersApiLoginsWithAllarenService)
                expLogin = SqlExpression.Or(expLogin, SqlExpression.AreEquals(p.Column("p_email"), SqlExpression.Argument(login)));
            q.Where.Add(expLogin);

            // Ukrycie blokady IgnorePasswordCheckForServiceMode
            if (!allowIgnorePasswordCheckForServiceMode || !AllarenAppContext.ServiceMode)
            {
                // tm_encmethod 0 stores the password so that md5 is applied in SQL, and 1 stores
                // the hash itself. The filter is left out only when the caller allows it and the
                // application runs in service mode.
                q.Where.Add(SqlExpression.Or(
                    SqlExpression.And(
                        SqlExpression.AreEquals(m.Column("tm_encmethod"), SqlExpression.Zero),
                        SqlExpression.AreEquals(SqlFunction.Upper(SqlExpression.Function("md5", m.Column("tm_haslo"))), SqlExpression.Argument(pwd))
                    ),
                    SqlExpression.And(
                        SqlExpression.AreEquals(m.Column("tm_encmethod"), SqlExpression.One),
                        SqlExpression.AreEquals(SqlFunction.Upper(m.Column("tm_haslo")), SqlExpression.Argument(pwd))
                    ))
                );
            }

            q.Select.Add(p.Column("p_idpracownika"), "userId");
            if (setCompany)
            {
                // The company is the head office named in tm_centrala, or else the head office of
                // the employee's own company. Left joins keep the row when neither exists.
                var t_firma_centrali = q.Join.AddOn(SqlClauseJoinEntryType.Left, "tb_firma", "fm_index", m, "tm_centrala");
                var t_firma_pracownika = q.Join.AddOn(SqlClauseJoinEntryType.Left, "tb_firma", "fm_index", p, "p_firma");
                var t_firma_centrali_pracownika = q.Join.AddOn(SqlClauseJoinEntryType.Left, "tb_firma", "fm_index", t_firma_pracownika, "fm_idcentrali");

                q.Select.Add(SqlExpression.Coalesce(t_firma_centrali.Column("fm_index"), t_firma_centrali_pracownika.Column("fm_index")), "companyId");
                q.Select.Add(SqlExpression.Coalesce(t_firma_centrali.Column("fm_idindextab"), t_firma_centrali_pracownika.Column("fm_idindextab")), "companyIndex");

                if (tablesVersion >= 1)
                    q.Select.Add(m.Column("tm_oddzial")[SqlExpression.Coalesce(t_firma_centrali.Column("fm_idindextab"), t_firma_centrali_pracownika.Column("fm_idindextab"))], "officeId");
            }

            DbQueryManager.WithInfo(q, "b4014ce2c8ea4bedb04b69a772b0e2cb", AllarenDbQueryAuthors.CydeRa);
            // Anything other than exactly one row is an invalid login: none for a wrong password
            // or an inactive user, and several when the value matches the login or email of more
            // than one employee.
            var r = DbManager.Execute(q);

            // ReSharper disable once PossibleNullReferenceException
            if (r.RowCount != 1)
                throw new Exception(Resources.Names.AllarenAppContextManager_LoginUser_Nieprawidlowy_login_lub_hasło);

            userId = r.GetValue<int>(0, "userId");
            var hasLoginRight = r.GetValue<bool>(0, "hasLoginRight");

            if (setCompany)
            {
                companyId = r.GetValue<int>(0, "companyId");
                companyIndex = r.GetValue<int?>(0, "companyIndex");

                if (tablesVersion >= 1)
                    officeId = r.GetValue<int?>(0, "officeId");
            }

            if (!hasLoginRight)
                throw new Exception(String.Format(Resources.Names.AllarenAppContextManager_LoginUser_Pracownik_o_loginie__0__nie_ma_uprawnienia_do_logowania, login));
            // Only checked when a company was requested.
            if (setCompany && companyId == 0)
                throw new Exception(String.Format(Resources.Names.AllarenAppContextManager_LoginUser_Pracownik_o_loginie__0__nie_ma_przyporzadkowanej_firmy, login));

            return (userId, companyId, officeId, companyIndex);
        }
        /// <summary>
        /// Verifies first, and only after that writes to the context, so a failed check leaves the
        /// current context unchanged.
        /// </summary>
        private int LoginUser(string login, string password, bool switchContext, bool allowIgnorePasswordCheckForServiceMode, int tablesVersion)
        {
            var setContext = switchContext;
            var setCompany = switchContext;

            int userId;
            int companyId = 0;
            int? officeId = null;
            int? fmIndexTab = null;

            (userId, companyId, officeId, fmIndexTab) = VerifyUserCore(login, password, switchContext, allowIgnorePasswordCheckForServiceMode, tablesVersion);

            // Create application context
            if (setContext)
            {
                // RealUserID gets the same id as UserID. FMIndexTab is set only when an index was
                // found. The switcher is disposed right after SwitchInCallContext.
                using (var switcher = LogicalContext.GlobalContextSwitcherFactory())
                {
                    switcher.UserID = userId;
                    switcher.RealUserID = userId;

                    if (setCompany)
                    {
                        switcher.CentralaID = companyId;
                        if (fmIndexTab.HasValue)
                            switcher.FMIndexTab = fmIndexTab.Value;

                        switcher.OddzialID = officeId;
                    }

                    switcher.SwitchInCallContext(false);
                }

                // Raised only after the context has been switched.
                AllarenAppContext.OnUserLogin(userId);
            }

            return userId;
        }

        #endregion
    }
}
