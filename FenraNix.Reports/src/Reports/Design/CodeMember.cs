/*
 * Declares CodeMember, a public class with no members or behavior of its own.
 */
using System.CodeDom;
using FenraNix.DB;
using FenraNix.Reports.Data;
using FenraNix.Reports.Design;
using FenraNix.Utils;

namespace FenraNix.Reports.Design
{
    public class CodeMember
    {
    }
}
