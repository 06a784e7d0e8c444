/*
 * An exception whose message is a fixed Polish text followed by the given days, joined with
 * commas.
 */
namespace UrlopPlugin.Exceptions
{
    using System;

    class VacationConflictException : Exception
    {
        public VacationConflictException(string[] days) : base("Planowana data urlopu koliduje z zaplanowanym wcześniej urlopem: " + string.Join(",", days)) { }
    }
}
