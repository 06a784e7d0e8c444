using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using Zalledor.App.Commands.Menu.Account;
using Zalledor.Attributes;
using Zalledor.Data.DB;

namespace Zalledor.App.Tests
{
    public class AccountTests : IClassFixture<AppDatabaseFixture>
    {
        public AccountTests(AppDatabaseFixture db)
        {
            if (DbManager.ConnectionString != db.ConnectionString)
                DbManager.Initialize(db.ConnectionString);
        }

        [Fact]
        public void SwitchCompanyOffice_OffersAllOfficesThenTheUsersBranches_AndPreselectsAnotherOne()
        {
            DbManager.ExecuteNonQuery("INSERT INTO tb_firma (fm_index, fm_idcentrali, fm_nazwaskr, fm_flagacentr) VALUES (2, 3, 'ODDZIAL', 0), (3, 3, 'CENTRALA', 1), (4, 4, 'OBCY', 0)");
            var userId = DbManager.ExecuteScalar<int>("INSERT INTO tb_pracownicy (p_login, p_uprawnieniapriv, p_firma) VALUES ('jan', 1, 1) RETURNING p_idpracownika");
            DbManager.ExecuteNonQuery("INSERT INTO ts_seriepracownikow (fm_index, p_idpracownika) VALUES (1, {0}), (2, {0}), (3, {0})", userId);
            AllarenAppContext.OnUserLogin(userId);
            AllarenAppContext.CompanyOfficeID = 2;

            var type = typeof(SwitchCompanyOfficeCommand).GetNestedType("SwitchCompanyOfficeViewModel", BindingFlags.NonPublic);
            var model = Activator.CreateInstance(type, true);
            var offices = (IList<ValueWithCaption>)type.GetProperty("CompanyOfficeDataSource").GetValue(model);

            // All offices (null) first, then the branches of the user's companies by name, last first;
            // the head office and the company the user has no access to are left out.
            Assert.Equal(new object[] { null, 2, 1 }, offices.Select(x => x.Value));
            Assert.Equal("ODDZIAL", offices[1].Caption);
            Assert.Null(type.GetProperty("SwitchToCompanyOfficeId").GetValue(model));
        }
    }
}
