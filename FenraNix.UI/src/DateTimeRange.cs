using System;
using FenraNix.Utils;

namespace FenraNix.UI
{
    /// <summary>
    /// A date range: unbounded (the default), custom (fixed start and end), relative to today
    /// (Offset units of RangeType from the start of the current unit, Size units long, either end
    /// may be open) or fixed at now (Size units of RangeType before or after now, rounded to
    /// FixedType). <see cref="GetInterval"/> gives the inclusive interval for the current time.
    /// </summary>
    public readonly struct DateTimeRange
    {
        private enum Kind { Unbounded, Custom, Relative, FixedNow }

        private readonly Kind m_kind;
        private readonly DateTime m_start;
        private readonly DateTime m_end;
        private readonly bool m_infinityStart;
        private readonly bool m_infinityEnd;

        public bool IsCustomRange => m_kind == Kind.Custom;
        public bool IsInfinityStart => m_kind == Kind.Unbounded || m_kind == Kind.Relative && m_infinityStart;
        public bool IsInfinityEnd => m_kind == Kind.Unbounded || m_kind == Kind.Relative && m_infinityEnd;
        public bool IsFixedNow => m_kind == Kind.FixedNow;
        public DateTimePrecision FixedType { get; }
        public DateTimePrecision RangeType { get; }
        public int Offset { get; }
        public int Size { get; }

        public DateTimeRange(DateTime start, DateTime end) : this()
        {
            m_kind = Kind.Custom;
            m_start = start;
            m_end = end;
        }
        public DateTimeRange(DateTimePrecision rangeType, bool forward, int size, DateTimePrecision fixedType) : this()
        {
            m_kind = Kind.FixedNow;
            RangeType = rangeType;
            Offset = forward ? 1 : -1;
            Size = size;
            FixedType = fixedType;
        }
        public DateTimeRange(DateTimePrecision rangeType, int offset, int size, bool infinityStart, bool infinityEnd) : this()
        {
            m_kind = Kind.Relative;
            RangeType = rangeType;
            Offset = offset;
            Size = size;
            m_infinityStart = infinityStart;
            m_infinityEnd = infinityEnd;
        }

        public DateTimeRangeValue GetInterval()
        {
            switch (m_kind)
            {
                case Kind.Custom:
                    return new DateTimeRangeValue(m_start, m_end);
                case Kind.FixedNow:
                    {
                        var now = DateTime.Now.RoundTo(FixedType);
                        return Offset > 0
                            ? new DateTimeRangeValue(now, now.SafeAdd(RangeType, Size))
                            : new DateTimeRangeValue(now.SafeAdd(RangeType, -Size), now);
                    }
                case Kind.Relative:
                    {
                        var start = DateTime.Today.RoundTo(RangeType).SafeAdd(RangeType, Offset);
                        var end = start.SafeAdd(RangeType, Size).SafeAdd(DateTimePrecision.Day, -1);
                        return new DateTimeRangeValue(m_infinityStart ? DateTime.MinValue : start, m_infinityEnd ? DateTime.MaxValue : end);
                    }
                default:
                    return new DateTimeRangeValue(DateTime.MinValue, DateTime.MaxValue);
            }
        }
    }
}
