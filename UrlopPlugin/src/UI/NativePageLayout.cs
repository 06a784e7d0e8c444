/*
 * Tells the host whether the vacation tab is hidden for a record: it is hidden when the
 * DTZdarzenie's record is not in a vacation procedure, as judged by UrlopHelper. Only the page
 * whose UID matches UrlopPageProvider.UrlopPageGuid, compared case-insensitively, gets an answer;
 * every other page gets null.
 */
using Zalledor.Data.DT;
using Zalledor.Services;
using System;
using System.ComponentModel.Composition;
using Zalledor.UI.Native;
using UrlopPlugin.Extensions;
using Zalledor.Data.DB.Tables;
using Zalledor.Logic;
using UrlopPlugin.UI.ViewModels;

namespace UrlopPlugin.UI
{
    [Export("0C985D2A-B6B9-4177-A9AD-37F99A90EEAF", typeof(INativePageLayoutProvider))]
    public class NativePageLayout : INativePageLayoutProvider
    {
        /// <summary>
        /// Kept between calls, so a call whose dt is not a DTZdarzenie reuses the last computed
        /// value, or false if none was ever computed.
        /// </summary>
        private bool? hide = null;
        public bool? NativPageInHideMode(IDT dt, string nativPageUID)
        {
            if (dt != null && dt is DTZdarzenie)
            {
                var zdarzenie = dt as DTZdarzenie;             
                var isUrlop = Helpers.UrlopHelper.IsActionInVacationProcedures(zdarzenie.Record);
                hide = !isUrlop;
            }

            if (nativPageUID.ToUpper() == UrlopPageProvider.UrlopPageGuid.ToUpper())
                return hide ?? false;
            else
                return null;
        }
    }
}
