/*
 * Implements QueryBuilder by forwarding each clause operation to the native CQueryBuilder held in
 * m_qb. Callers build a query by calling the add methods and the distinct switch in whatever order
 * they need. Each forwarding call is followed by GC.KeepAlive, so the wrapper cannot be finalized
 * while native code is still using the pointer. A union merges another builder's native object, so
 * both builders must be MQueryBuilder instances. Both disposal paths end in ReleaseResources.
 */
using System;
using System.Collections.Generic;

namespace Zalledor.Data.Unmanaged
{
    using Misc;
    using System.Runtime.ExceptionServices;
    using Q;
    using DB.Builders;
    using DB.DataProviders.StanTowaru;
    using DB.DataProviders.Interfaces;
    using DataTypes.Interfaces;
    using System.Collections;
    using Internal.Exceptions;

    public partial class MQueryBuilder : QueryBuilder, IDisposable
    {
        /// <summary>
        /// Every operation reaches the native builder through getQB().
        /// </summary>
        private unsafe Q.CQueryBuilder* m_qb;

        private void __nc__Dispose()
        {
            ReleaseResources();
        }

        /// <summary>
        /// Adds the strings in enumeration order through the single-string overload. An empty
        /// sequence adds nothing, and a null sequence throws NullReferenceException at the foreach.
        /// </summary>
        public override void addSelectClause(IEnumerable<string> clauses)
        {
            foreach (string s in clauses)
            {
                addSelectClause(s);
            }
        }


        public override unsafe void MakeRetDistinct()
        {
            // Passes the address of the native select clause sc, so the distinct flag is set
            // directly inside the native builder.
            Module1.__clrHandle2_CQBSelectClause_MakeRetDistinct(&(getQB()->sc), true);
            GC.KeepAlive(this);
        }

        public override unsafe void
            addUnionClause(QueryBuilder q)
        {
            // The other builder's native object is passed to the native union call.
            Module1.__clrHandle2_CQueryBuilder_addUnionClause(getQB(), getQB(q));
            GC.KeepAlive(this);
        }

        public override unsafe void addLimitClause(int limit)
        {
            // The limit is forwarded unchanged; no range check happens on the managed side.
            Module1.__clrHandle2_CQueryBuilder_addLimitClause(getQB(), limit);
            GC.KeepAlive(this);
        }

        public override unsafe void addLimitClause(int limit, int offset)
        {
            // The limit and offset are forwarded in that order without validation.
            Module1.__clrHandle2_CQueryBuilder_addLimitClause(getQB(), limit, offset);
            GC.KeepAlive(this);
        }

        public override unsafe void addOffsetClause(int offset)
        {
            Module1.__clrHandle2_CQueryBuilder_addOffsetClause(getQB(), offset);
            GC.KeepAlive(this);
        }

        public override unsafe bool Empty
        {
            get
            {
                bool result = Module1.__clrHandle2_CQueryBuilder_empty(getQB());
                GC.KeepAlive(this);
                return result;
            }
        }

        public override unsafe bool HasAnyGroupByClause
        {

            get
            {
                bool result =Module1.__clrHandle2_CQueryBuilder_hasAnyGroupByClause(getQB());
                GC.KeepAlive(this);
                return result;
            }
        }

        protected unsafe Q.CQueryBuilder* getQB(QueryBuilder q)
        {
            // Relies on q being an MQueryBuilder. For any other QueryBuilder, the as cast yields
            // null and the getQB call throws NullReferenceException.
            return (q as MQueryBuilder).getQB();
        }

        protected unsafe Q.CQueryBuilder* getQB()
        {
            return m_qb;
        }
        #region IDisposable Members
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Both branches reach ReleaseResources.
            if (disposing)
                __nc__Dispose();
            else
            {
                ReleaseResources();
            }
        }

        public sealed override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }



        #endregion
    }
}
