/*
 * Temporarily switches the current employee context through a native CPracownikSwitch object. The
 * constructor that takes an ID switches immediately, and Unswitch reverts the switch. Dispose
 * calls Unswitch, which releases and frees the native switch, so the switch lasts as long as this
 * object is undisposed. The UserID setter switches again, and the getter reports the context
 * currently in effect.
 */
using System;
using System.ComponentModel.Composition;
using Zalledor.Data.Unmanaged.DataAccess;
using Zalledor.Internal.Exceptions;
using Zalledor.Logic;
using System.Collections.Concurrent;

namespace Zalledor.Data.Unmanaged
{
  using System.Runtime.ExceptionServices;
  using Q;
  using Helpers;
 
  public unsafe partial class MPracownikSwitch : IUserContext
  {
    /// <summary>
    /// Null whenever no switch is active. Unswitch uses this null check to decide whether there is
    /// anything to undo.
    /// </summary>
    private CPracownikSwitch* m_switch;

    /// <summary>
    /// konstruktor - tymczasowa zmiana bie??cego pracownika
    /// </summary>
    /// <param name="p_idpracownika">ID pracownika</param>
    /// <remarks>po wywo??niu tego konstruktora zwracany jest kontekst pracownika odpowiadaj?ce parametrowi p_idpracownika</remarks>
    public MPracownikSwitch(int p_idpracownika)
    {
      // Starts as null before Switch runs, so a failed switch leaves nothing for Unswitch to
      // release.
      m_switch = null;
      Switch(p_idpracownika);
    }

    /// <summary>
    /// konstruktor - brak zmiany bie??cego pracownika
    /// </summary>
    public MPracownikSwitch()
    {
      m_switch = null;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
      // Both branches unswitch, so the employee context is restored on explicit disposal and on
      // finalization alike.
      if (disposing) Unswitch();else{Unswitch();}
    }
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    public virtual int UserID
    {
      // Read from UserInfo rather than from the switch, so it shows whichever user context is
      // current.
      get { return UserInfo.UserID; }
      set
      { Switch(value); }
    }

    public void Unswitch()
    {
      CPracownikSwitch* p_switch;
      // The null check makes repeated Unswitch calls no-ops. The native release comes before the
      // 32-byte block is freed, and the pointer is then cleared to prevent a second free.
      if ((p_switch = this.m_switch) != null)
      {
        Module1.__clrHandle2_CPracownikSwitch_zwolnij(p_switch);
        Module1.delete((void*)p_switch, 32u);
        this.m_switch = null;
      }
      GC.KeepAlive(this);
    }
  }


}
