/*
 * Maps a multi-value meaning to its input type and provides many small pointer helpers over native
 * structures. The forwarding methods give a pointer a paired structure type and pass it on. A
 * routine such as gst is therefore reached both from ghu with an nx pointer and from gnh with an
 * rr pointer. The resetting methods write zero into the 4-byte field at byte offset 36 and return
 * the same pointer. The last group stores an address in that field, reads it back, and compares it
 * with zero or with the structure's own address. These helpers share no state beyond the memory
 * passed to them.
 */
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Runtime.CompilerServices;
using System.Security;
using System.Resources;
using System.Windows;
using System.Data.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Zalledor.Common;
using Zalledor.Common.Configurator;
using Zalledor.Common.Configurator.DTO;
using Zalledor.Common.Configurator.Unmanaged;
using Zalledor.Common.Collections.Unmanaged;
using Zalledor.Common.Global;
using Zalledor.Common.TinyTypes;
using Zalledor.Common.Util;
using Zalledor.Common.Validation;
using Zalledor.Core;
using Zalledor.Core.Configuration;
using Zalledor.Core.Configuration.Entity;
using Zalledor.Core.Configuration.Entity.Unmanaged;
using Zalledor.Core.Configuration.Unmanaged;
using Zalledor.Core.Identifiables;
using Zalledor.Core.Identifiables.Unmanaged;
using Zalledor.Core.Kernel;
using Zalledor.Core.Kernel.Unmanaged;
using Zalledor.Core.Logging;
using Zalledor.Core.Logging.Unmanaged;
using Zalledor.Core.Unmanaged;
using Zalledor.Data;
using Zalledor.Data.Db;
using Zalledor.Data.Db.FieldSources;
using Zalledor.Data.Db.FieldSources.Unmanaged;
using Zalledor.Data.Db.Queries.Conditions.Unmanaged;
using Zalledor.Data.Db.Queries.Fields;
using Zalledor.Data.Db.Queries.Lookups;
using Zalledor.Data.Db.Queries.Sorting;
using Zalledor.Data.Db.Queries.Tables;
using Zalledor.Data.Db.Queries.Tables.Unmanaged;
using Zalledor.Data.Db.Queries.Unmanaged;
using Zalledor.Data.Db.Unmanaged;
using Zalledor.Data.DT;
using Zalledor.Data.DT.CommonSQL;
using Zalledor.Data.DT.CommonSQL.Updates;
using Zalledor.Data.DT.CommonSQL.Updates.Resolvers;
using Zalledor.Data.DT.Conditions;
using Zalledor.Data.DT.Conditions.Custom;
using Zalledor.Data.DT.Conditions.Custom.Groups;
using Zalledor.Data.DT.Conditions.IDKarty;
using Zalledor.Data.DT.Conditions.Track;
using Zalledor.Data.DT.Conditions.Track.Comparisons;
using Zalledor.Data.DT.Conditions.Unmanaged;
using Zalledor.Data.DT.Core;
using Zalledor.Data.DT.Core.Unmanaged;
using Zalledor.Data.DT.CursorsAndQueries;
using Zalledor.Data.DT.CursorsAndQueries.Columns.Unmanaged;
using Zalledor.Data.DT.CursorsAndQueries.Localization;
using Zalledor.Data.DT.CursorsAndQueries.Unmanaged;
using Zalledor.Data.DT.MultiValues.Declarations;
using Zalledor.Data.DT.Reports.Kernel;
using Zalledor.Data.DT.Unmanaged;
using Zalledor.Data.DT.Vitimas;
using Zalledor.Data.DT.Vitimas.Unmanaged;
using Zalledor.Internal.Enums;
using Zalledor.Internal.Structs;
using Zalledor.Logic.Common;
using Zalledor.Logic.Logging;
using Zalledor.Logic.Modules;
using Zalledor.Logic.Modules.Communication.Tcp.Server.dto;
using Zalledor.Logic.Modules.Communication.Unmanaged;
using Zalledor.Logic.Modules.Core;
using Zalledor.Logic.Modules.Core.Config;
using Zalledor.Logic.Modules.Core.ObsługaBłędów.Unmanaged;
using Zalledor.Logic.Modules.SQL.Structures;
using Zalledor.Logic.Modules.SQL.Structures.Unmanaged;
using Zalledor.Logic.Modules.Unmanaged;
using Zalledor.Logic.Modules.Writers.Unmanaged;
using Zalledor.Logic.SilnikAlarmówy.DTO.Boundries;
using Zalledor.Services.Logging;
using Zalledor.Services.Logging.Logs;
using Zalledor.Services.Metrics;
using Zalledor.Services.Models;
using Zalledor.Services.Modules;
using DT.Core;
using InternalEventBus;
using InternalEventBus.Modules;
using Urzadzenia;
using eDriverCategory = Zalledor.Data.Db.Queries.Conditions.Unmanaged.eDriverCategory;
using eFieldOption = Zalledor.Data.DT.CursorsAndQueries.Unmanaged.eFieldOption;
using eRelationship = Zalledor.Data.DT.CursorsAndQueries.Unmanaged.eRelationship;
using eUpdateKind = Zalledor.Data.DT.Unmanaged.eUpdateKind;
using eWarunkiSprzecznościRezultatu = RMD.eWarunkiSprzecznościRezultatu;
using osMessageList = Zalledor.Data.DT.osMessageList;
using osMessageRecord = Zalledor.Data.DT.osMessageRecord;
using sort_order = Zalledor.Data.DT.Unmanaged.sort_order;

unsafe internal partial class Module1
{
	/// <summary>
	/// Reads the first four bytes behind meaning as an int and reinterprets them as a
	/// ZnaczenieWartosciDowolnej value. It then asks the MVDeclarationsManager singleton for the
	/// input type declared for that value. The meaning pointer is dereferenced without a check, so
	/// it must point to readable memory. For example, a meaning stored as 3 is looked up as
	/// ZnaczenieWartosciDowolnej 3.
	/// </summary>
	internal static eMVInputType gds(NMV.CMVInfoManagerImpl* manager, eMVZnaczenie* meaning)
	{
		return MVDeclarationsManager.Instance.GetInputTypeForMeaning((ZnaczenieWartosciDowolnej)(*(int*)meaning));
	}

	/// <summary>
	/// Returns the numeric value of the data type enum, so a member whose underlying value is 5
	/// yields 5. There is no range check, so values outside the declared members pass through
	/// unchanged.
	/// </summary>
	internal static int ght(eDataType type)
	{
		return (int)type;
	}

	/// <summary>
	/// Changes only the static type of the address from nx to rr and forwards it to gst. Nothing is
	/// copied, so gst works on the caller's memory in place. gnh calls gst with an rr pointer
	/// directly, so both entry points meet in one routine.
	/// </summary>
	internal static void ghu(std.nx* target)
	{
		gst((std.rr*)target);
	}

	/// <summary>
	/// Passes the same address on as rq to gsq, the routine that gnf also calls. The pairing nx
	/// with rr, ny with rq and onward runs the two letter sequences in opposite directions.
	/// </summary>
	internal static void ghv(std.ny* target)
	{
		gsq((std.rq*)target);
	}

	internal static void ghw(std.nz* target)
	{
		gsn((std.rp*)target);
	}

	internal static void ghx(std.oa* target)
	{
		gsk((std.ro*)target);
	}

	internal static void ghy(std.ob* target)
	{
		gsh((std.rn*)target);
	}

	internal static void ghz(std.oc* target)
	{
		gse((std.rm*)target);
	}

	/// <summary>
	/// Forwards to gsb as an rl pointer. gmv reaches the same routine from the rl side, so any
	/// change to gsb affects both callers.
	/// </summary>
	internal static void gia(std.od* target)
	{
		gsb((std.rl*)target);
	}

	internal static void gib(std.oe* target)
	{
		gry((std.rk*)target);
	}

	internal static void gic(std.of* target)
	{
		grv((std.rj*)target);
	}

	internal static void gid(std.og* target)
	{
		grs((std.ri*)target);
	}

	internal static void gie(std.oh* target)
	{
		grp((std.rh*)target);
	}

	internal static void gif(std.oi* target)
	{
		grm((std.rg*)target);
	}

	internal static void gig(std.oj* target)
	{
		grj((std.rf*)target);
	}

	internal static void gih(std.ok* target)
	{
		grg((std.re*)target);
	}

	internal static void gii(std.ol* target)
	{
		grd((std.rd*)target);
	}

	/// <summary>
	/// The om address is forwarded as rc to gra, the same target that gmd calls.
	/// </summary>
	internal static void gij(std.om* target)
	{
		gra((std.rc*)target);
	}

	internal static void gik(std.oo* target)
	{
		gqx((std.rb*)target);
	}

	internal static void gil(std.op* target)
	{
		gqu((std.ra*)target);
	}

	internal static void gim(std.oq* target)
	{
		gqr((std.qz*)target);
	}

	internal static void gin(std.os* target)
	{
		gqo((std.qy*)target);
	}

	internal static void gio(std.ot* target)
	{
		gql((std.qx*)target);
	}

	internal static void gip(std.ou* target)
	{
		gqi((std.qw*)target);
	}

	internal static void giq(std.ov* target)
	{
		gqf((std.qv*)target);
	}

	internal static void gir(std.ow* target)
	{
		gqc((std.qu*)target);
	}

	/// <summary>
	/// Hands the ox address to gpz typed as qt. glk separately clears the field at offset 36 of the
	/// ox structure itself.
	/// </summary>
	internal static void gis(std.ox* target)
	{
		gpz((std.qt*)target);
	}

	internal static void git(std.oy* target)
	{
		gpw((std.qs*)target);
	}

	internal static void giu(std.oz* target)
	{
		gpt((std.qr*)target);
	}

	internal static void giv(std.pa* target)
	{
		gpq((std.qq*)target);
	}

	internal static void giw(std.pb* target)
	{
		gpn((std.qp*)target);
	}

	internal static void gix(std.pc* target)
	{
		gpk((std.qo*)target);
	}

	internal static void giy(std.pd* target)
	{
		gph((std.qn*)target);
	}

	internal static void giz(std.pe* target)
	{
		gpe((std.qm*)target);
	}

	internal static void gja(std.pf* target)
	{
		gpb((std.ql*)target);
	}

	/// <summary>
	/// Typed as qk, the address reaches goy, which gkt also calls for code that already holds a qk
	/// pointer.
	/// </summary>
	internal static void gjb(std.pg* target)
	{
		goy((std.qk*)target);
	}

	internal static void gjc(std.ph* target)
	{
		gov((std.qj*)target);
	}

	internal static void gjd(std.pi* target)
	{
		gos((std.qi*)target);
	}

	internal static void gje(std.pj* target)
	{
		gop((std.qh*)target);
	}

	internal static void gjf(std.pk* target)
	{
		gom((std.qg*)target);
	}

	internal static void gjg(std.pl* target)
	{
		goj((std.qf*)target);
	}

	internal static void gjh(std.pm* target)
	{
		gog((std.qe*)target);
	}

	internal static void gji(std.pn* target)
	{
		god((std.qd*)target);
	}

	internal static void gjj(std.po* target)
	{
		goa((std.qc*)target);
	}

	/// <summary>
	/// Forwards pp as qb to gnx. On the qb side, gtq, gtr, gts and gtt set, read and test the field
	/// at byte 36.
	/// </summary>
	internal static void gjk(std.pp* target)
	{
		gnx((std.qb*)target);
	}

	internal static void gjl(std.pq* target)
	{
		gnu((std.qa*)target);
	}

	internal static void gjm(std.ps* target)
	{
		gnr((std.pz*)target);
	}

	internal static void gjn(std.pt* target)
	{
		gno((std.py*)target);
	}

	internal static void gjo(std.pu* target)
	{
		gnl((std.px*)target);
	}

	/// <summary>
	/// Last of the cast-and-forward group: the pv address goes to gni as pw. gjr calls gni with a
	/// pw pointer, and gsw through gsz work on that same pw field at byte 36.
	/// </summary>
	internal static void gjp(std.pv* target)
	{
		gni((std.pw*)target);
	}

	/// <summary>
	/// Clears the 4-byte field at byte offset 36 and returns target unchanged, so the call can sit
	/// inside an expression. For a target at address 4096, the int at 4132 becomes 0 and 4096 is
	/// returned.
	/// </summary>
	internal static std.pv* gjq(std.pv* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// Calls gni with a pw pointer and no cast; gjp reaches the same routine from a pv pointer.
	/// </summary>
	internal static void gjr(std.pw* target)
	{
		gni(target);
	}

	/// <summary>
	/// Same reset as gjq, for the pu type. Only the int at offset 36 is written; every other byte
	/// of the structure keeps whatever it held before.
	/// </summary>
	internal static std.pu* gjs(std.pu* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// Calls gnl directly with a px pointer; gjo gets there by casting from pu.
	/// </summary>
	internal static void gjt(std.px* target)
	{
		gnl(target);
	}

	internal static std.pt* gju(std.pt* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gjv(std.py* target)
	{
		gno(target);
	}

	internal static std.ps* gjw(std.ps* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gjx(std.pz* target)
	{
		gnr(target);
	}

	internal static std.pq* gjy(std.pq* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gjz(std.qa* target)
	{
		gnu(target);
	}

	internal static std.pp* gka(std.pp* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gkb(std.qb* target)
	{
		gnx(target);
	}

	/// <summary>
	/// Sets the po field at offset 36 to 0. The other bytes are left as they were, so this prepares
	/// only that one field.
	/// </summary>
	internal static std.po* gkc(std.po* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// Calls goa with a qc pointer. gtx can later test whether the qc field at offset 36 is still
	/// zero.
	/// </summary>
	internal static void gkd(std.qc* target)
	{
		goa(target);
	}

	internal static std.pn* gke(std.pn* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gkf(std.qd* target)
	{
		god(target);
	}

	internal static std.pm* gkg(std.pm* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gkh(std.qe* target)
	{
		gog(target);
	}

	internal static std.pl* gki(std.pl* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gkj(std.qf* target)
	{
		goj(target);
	}

	internal static std.pk* gkk(std.pk* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gkl(std.qg* target)
	{
		gom(target);
	}

	internal static std.pj* gkm(std.pj* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gkn(std.qh* target)
	{
		gop(target);
	}

	internal static std.pi* gko(std.pi* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gkp(std.qi* target)
	{
		gos(target);
	}

	internal static std.ph* gkq(std.ph* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gkr(std.qj* target)
	{
		gov(target);
	}

	/// <summary>
	/// Writes zero at byte 36 of a pg structure and returns the same address. target is
	/// dereferenced without a null check, so it must point to at least 40 writable bytes.
	/// </summary>
	internal static std.pg* gks(std.pg* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gkt(std.qk* target)
	{
		goy(target);
	}

	internal static std.pf* gku(std.pf* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gkv(std.ql* target)
	{
		gpb(target);
	}

	internal static std.pe* gkw(std.pe* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gkx(std.qm* target)
	{
		gpe(target);
	}

	internal static std.pd* gky(std.pd* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gkz(std.qn* target)
	{
		gph(target);
	}

	internal static std.pc* gla(std.pc* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void glb(std.qo* target)
	{
		gpk(target);
	}

	internal static std.pb* glc(std.pb* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gld(std.qp* target)
	{
		gpn(target);
	}

	internal static std.pa* gle(std.pa* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void glf(std.qq* target)
	{
		gpq(target);
	}

	internal static std.oz* glg(std.oz* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void glh(std.qr* target)
	{
		gpt(target);
	}

	internal static std.oy* gli(std.oy* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void glj(std.qs* target)
	{
		gpw(target);
	}

	internal static std.ox* glk(std.ox* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gll(std.qt* target)
	{
		gpz(target);
	}

	internal static std.ow* glm(std.ow* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gln(std.qu* target)
	{
		gqc(target);
	}

	internal static std.ov* glo(std.ov* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void glp(std.qv* target)
	{
		gqf(target);
	}

	internal static std.ou* glq(std.ou* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void glr(std.qw* target)
	{
		gqi(target);
	}

	internal static std.ot* gls(std.ot* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void glt(std.qx* target)
	{
		gql(target);
	}

	/// <summary>
	/// Same zeroing for os. Callers holding an os pointer reach gqo through gin's cast to qy
	/// instead.
	/// </summary>
	internal static std.os* glu(std.os* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void glv(std.qy* target)
	{
		gqo(target);
	}

	internal static std.oq* glw(std.oq* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// Calls gqr with a qz pointer, the same routine gim reaches by casting an oq pointer.
	/// </summary>
	internal static void glx(std.qz* target)
	{
		gqr(target);
	}

	internal static std.op* gly(std.op* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void glz(std.ra* target)
	{
		gqu(target);
	}

	internal static std.oo* gma(std.oo* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gmb(std.rb* target)
	{
		gqx(target);
	}

	internal static std.om* gmc(std.om* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gmd(std.rc* target)
	{
		gra(target);
	}

	internal static std.ol* gme(std.ol* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gmf(std.rd* target)
	{
		grd(target);
	}

	internal static std.ok* gmg(std.ok* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gmh(std.re* target)
	{
		grg(target);
	}

	/// <summary>
	/// Zeroes offset 36 in an oj structure. The returned pointer can go straight into gig, which
	/// forwards it to grj as rf.
	/// </summary>
	internal static std.oj* gmi(std.oj* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gmj(std.rf* target)
	{
		grj(target);
	}

	internal static std.oi* gmk(std.oi* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gml(std.rg* target)
	{
		grm(target);
	}

	internal static std.oh* gmm(std.oh* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gmn(std.rh* target)
	{
		grp(target);
	}

	internal static std.og* gmo(std.og* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gmp(std.ri* target)
	{
		grs(target);
	}

	internal static std.of* gmq(std.of* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// The rj side of the of/rj pair: it calls grv directly, just as gic does after its cast.
	/// </summary>
	internal static void gmr(std.rj* target)
	{
		grv(target);
	}

	internal static std.oe* gms(std.oe* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gmt(std.rk* target)
	{
		gry(target);
	}

	internal static std.od* gmu(std.od* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gmv(std.rl* target)
	{
		gsb(target);
	}

	internal static std.oc* gmw(std.oc* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gmx(std.rm* target)
	{
		gse(target);
	}

	internal static std.ob* gmy(std.ob* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gmz(std.rn* target)
	{
		gsh(target);
	}

	/// <summary>
	/// Zeroing reset for oa. It returns target so the result can be passed on at once, for example
	/// to ghx, which casts oa to ro.
	/// </summary>
	internal static std.oa* gna(std.oa* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gnb(std.ro* target)
	{
		gsk(target);
	}

	internal static std.nz* gnc(std.nz* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gnd(std.rp* target)
	{
		gsn(target);
	}

	internal static std.ny* gne(std.ny* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static void gnf(std.rq* target)
	{
		gsq(target);
	}

	/// <summary>
	/// Last of the two-parameter resets: the nx field at byte 36 becomes 0 and target is returned.
	/// </summary>
	internal static std.nx* gng(std.nx* target, void* place)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// Reaches gst with an rr pointer, the routine ghu uses after its cast from nx.
	/// </summary>
	internal static void gnh(std.rr* target)
	{
		gst(target);
	}

	/// <summary>
	/// One-parameter reset for pw that zeroes the field at offset 36. Afterwards gsz returns true
	/// and gsx returns null until gsw stores an address.
	/// </summary>
	internal static std.pw* gnk(std.pw* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// Same reset for px: gtd becomes true and gtb returns null.
	/// </summary>
	internal static std.px* gnn(std.px* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// Resets py; gth then reports true and gtf yields null.
	/// </summary>
	internal static std.py* gnq(std.py* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// For pz: after this call gtl returns true and gtj returns null.
	/// </summary>
	internal static std.pz* gnt(std.pz* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// For qa: afterwards gtp is true and gtn returns null.
	/// </summary>
	internal static std.qa* gnw(std.qa* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// For qb: gtt then succeeds and gtr gives null.
	/// </summary>
	internal static std.qb* gnz(std.qb* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// For qc: gtx then succeeds and gtv gives null.
	/// </summary>
	internal static std.qc* goc(std.qc* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// For qd: gub returns true and gtz returns null after this call.
	/// </summary>
	internal static std.qd* gof(std.qd* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// For qe: guf returns true and gud returns null after this call.
	/// </summary>
	internal static std.qe* goi(std.qe* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.qf* gol(std.qf* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.qg* goo(std.qg* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.qh* gor(std.qh* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// For qi: guv returns true and gut returns null after this call.
	/// </summary>
	internal static std.qi* gou(std.qi* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.qj* gox(std.qj* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.qk* gpa(std.qk* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.ql* gpd(std.ql* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.qm* gpg(std.qm* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.qn* gpj(std.qn* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.qo* gpm(std.qo* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.qp* gpp(std.qp* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// Zeroes the qq field at byte 36. Both glf and giv end in gpq for this type.
	/// </summary>
	internal static std.qq* gps(std.qq* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.qr* gpv(std.qr* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.qs* gpy(std.qs* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.qt* gqb(std.qt* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.qu* gqe(std.qu* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.qv* gqh(std.qv* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.qw* gqk(std.qw* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.qx* gqn(std.qx* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.qy* gqq(std.qy* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.qz* gqt(std.qz* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.ra* gqw(std.ra* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.rb* gqz(std.rb* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.rc* grc(std.rc* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// Writes 0 into the rd structure at offset 36 and returns it; the rest of the structure is
	/// unchanged.
	/// </summary>
	internal static std.rd* grf(std.rd* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.re* gri(std.re* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.rf* grl(std.rf* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.rg* gro(std.rg* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.rh* grr(std.rh* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.ri* gru(std.ri* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.rj* grx(std.rj* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.rk* gsa(std.rk* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.rl* gsd(std.rl* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.rm* gsg(std.rm* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.rn* gsj(std.rn* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.ro* gsm(std.ro* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.rp* gsp(std.rp* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	internal static std.rq* gss(std.rq* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// Final reset, for rr. The same 40-byte minimum applies, since the write covers bytes 36 to
	/// 39.
	/// </summary>
	internal static std.rr* gsv(std.rr* target)
	{
		*(int*)((byte*)target + 36) = 0;
		return target;
	}

	/// <summary>
	/// Stores the address of pointer, cast to int, in the pw field at byte 36 that gnk clears.
	/// Passing null stores 0, which gsz then reports as empty. Passing target itself makes gsy
	/// true.
	/// </summary>
	internal static void gsw(std.pw* target, std.rs* pointer)
	{
		*(int*)((byte*)target + 36) = (int)pointer;
	}

	/// <summary>
	/// Converts the stored int back into an rs pointer. It returns whatever gsw last put there, or
	/// null after gnk.
	/// </summary>
	internal static std.rs* gsx(std.pw* target)
	{
		return (std.rs*)*(int*)((byte*)target + 36);
	}

	/// <summary>
	/// True when the field holds target's own address, compared as int. With target at 4096 and the
	/// field holding 4096, it returns true; after gsw stores 8192, it returns false. The U1
	/// attribute marshals the result as one byte for native callers.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gsy(std.pw* target)
	{
		return *(int*)((byte*)target + 36) == (int)target;
	}

	/// <summary>
	/// True only while the field is 0, as after gnk or after gsw with null. A self reference gives
	/// false here and true in gsy, so for a non-null target the two tests never both succeed.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gsz(std.pw* target)
	{
		return *(int*)((byte*)target + 36) == 0;
	}

	/// <summary>
	/// Stores an rt address in the px field at offset 36, the same slot that gnn clears and gtb
	/// reads.
	/// </summary>
	internal static void gta(std.px* target, std.rt* pointer)
	{
		*(int*)((byte*)target + 36) = (int)pointer;
	}

	/// <summary>
	/// Reads the px field back as an rt pointer; a stored 0 comes back as null.
	/// </summary>
	internal static std.rt* gtb(std.px* target)
	{
		return (std.rt*)*(int*)((byte*)target + 36);
	}

	/// <summary>
	/// Self-reference test for px. With target at 8192 and 8192 stored by gta, it returns true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gtc(std.px* target)
	{
		return *(int*)((byte*)target + 36) == (int)target;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gtd(std.px* target)
	{
		return *(int*)((byte*)target + 36) == 0;
	}

	/// <summary>
	/// Set helper for py, taking an ru address. gtf, gtg and gth read and test the same four bytes.
	/// </summary>
	internal static void gte(std.py* target, std.ru* pointer)
	{
		*(int*)((byte*)target + 36) = (int)pointer;
	}

	internal static std.ru* gtf(std.py* target)
	{
		return (std.ru*)*(int*)((byte*)target + 36);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gtg(std.py* target)
	{
		return *(int*)((byte*)target + 36) == (int)target;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gth(std.py* target)
	{
		return *(int*)((byte*)target + 36) == 0;
	}

	/// <summary>
	/// Each type from pz to qi repeats this set, get, self-test and zero-test quartet over offset
	/// 36, with its own pointer type.
	/// </summary>
	internal static void gti(std.pz* target, std.rv* pointer)
	{
		*(int*)((byte*)target + 36) = (int)pointer;
	}

	internal static std.rv* gtj(std.pz* target)
	{
		return (std.rv*)*(int*)((byte*)target + 36);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gtk(std.pz* target)
	{
		return *(int*)((byte*)target + 36) == (int)target;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gtl(std.pz* target)
	{
		return *(int*)((byte*)target + 36) == 0;
	}

	internal static void gtm(std.qa* target, std.rw* pointer)
	{
		*(int*)((byte*)target + 36) = (int)pointer;
	}

	internal static std.rw* gtn(std.qa* target)
	{
		return (std.rw*)*(int*)((byte*)target + 36);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gto(std.qa* target)
	{
		return *(int*)((byte*)target + 36) == (int)target;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gtp(std.qa* target)
	{
		return *(int*)((byte*)target + 36) == 0;
	}

	/// <summary>
	/// Records an rx address in the qb field; gnz resets it to 0.
	/// </summary>
	internal static void gtq(std.qb* target, std.rx* pointer)
	{
		*(int*)((byte*)target + 36) = (int)pointer;
	}

	internal static std.rx* gtr(std.qb* target)
	{
		return (std.rx*)*(int*)((byte*)target + 36);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gts(std.qb* target)
	{
		return *(int*)((byte*)target + 36) == (int)target;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gtt(std.qb* target)
	{
		return *(int*)((byte*)target + 36) == 0;
	}

	internal static void gtu(std.qc* target, std.ry* pointer)
	{
		*(int*)((byte*)target + 36) = (int)pointer;
	}

	internal static std.ry* gtv(std.qc* target)
	{
		return (std.ry*)*(int*)((byte*)target + 36);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gtw(std.qc* target)
	{
		return *(int*)((byte*)target + 36) == (int)target;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gtx(std.qc* target)
	{
		return *(int*)((byte*)target + 36) == 0;
	}

	/// <summary>
	/// qd variant: pointer becomes the int at byte 36, so gtz returns that same rz address.
	/// </summary>
	internal static void gty(std.qd* target, std.rz* pointer)
	{
		*(int*)((byte*)target + 36) = (int)pointer;
	}

	internal static std.rz* gtz(std.qd* target)
	{
		return (std.rz*)*(int*)((byte*)target + 36);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gua(std.qd* target)
	{
		return *(int*)((byte*)target + 36) == (int)target;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gub(std.qd* target)
	{
		return *(int*)((byte*)target + 36) == 0;
	}

	internal static void guc(std.qe* target, std.sa* pointer)
	{
		*(int*)((byte*)target + 36) = (int)pointer;
	}

	internal static std.sa* gud(std.qe* target)
	{
		return (std.sa*)*(int*)((byte*)target + 36);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gue(std.qe* target)
	{
		return *(int*)((byte*)target + 36) == (int)target;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool guf(std.qe* target)
	{
		return *(int*)((byte*)target + 36) == 0;
	}

	/// <summary>
	/// Set for qf with an sb address. Storing qf's own address here makes gui true.
	/// </summary>
	internal static void gug(std.qf* target, std.sb* pointer)
	{
		*(int*)((byte*)target + 36) = (int)pointer;
	}

	internal static std.sb* guh(std.qf* target)
	{
		return (std.sb*)*(int*)((byte*)target + 36);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gui(std.qf* target)
	{
		return *(int*)((byte*)target + 36) == (int)target;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool guj(std.qf* target)
	{
		return *(int*)((byte*)target + 36) == 0;
	}

	internal static void guk(std.qg* target, std.sc* pointer)
	{
		*(int*)((byte*)target + 36) = (int)pointer;
	}

	internal static std.sc* gul(std.qg* target)
	{
		return (std.sc*)*(int*)((byte*)target + 36);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gum(std.qg* target)
	{
		return *(int*)((byte*)target + 36) == (int)target;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gun(std.qg* target)
	{
		return *(int*)((byte*)target + 36) == 0;
	}

	/// <summary>
	/// qh variant: after guo(target, p), gup returns p, and gur returns false unless p is null.
	/// </summary>
	internal static void guo(std.qh* target, std.sd* pointer)
	{
		*(int*)((byte*)target + 36) = (int)pointer;
	}

	internal static std.sd* gup(std.qh* target)
	{
		return (std.sd*)*(int*)((byte*)target + 36);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool guq(std.qh* target)
	{
		return *(int*)((byte*)target + 36) == (int)target;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool gur(std.qh* target)
	{
		return *(int*)((byte*)target + 36) == 0;
	}

	/// <summary>
	/// Last quartet, for qi. gus stores an se address at byte 36, overwriting whatever gou or an
	/// earlier gus left there.
	/// </summary>
	internal static void gus(std.qi* target, std.se* pointer)
	{
		*(int*)((byte*)target + 36) = (int)pointer;
	}

	/// <summary>
	/// Reads the qi field as an se pointer; the result is null when gou has reset it.
	/// </summary>
	internal static std.se* gut(std.qi* target)
	{
		return (std.se*)*(int*)((byte*)target + 36);
	}

	/// <summary>
	/// Returns true when the qi field equals target's address; the result is marshaled as one byte.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool guu(std.qi* target)
	{
		return *(int*)((byte*)target + 36) == (int)target;
	}

	/// <summary>
	/// Returns true while the qi field is zero, the state that gou leaves behind.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool guv(std.qi* target)
	{
		return *(int*)((byte*)target + 36) == 0;
	}
}
