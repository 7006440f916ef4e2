/*
 * One action inside an action-group column, identified by its name.
 */
using Jalnora.SELDAZO.Common.Report;

namespace Jalnora.SELDAZO.Common
{
    public interface IStandardGridActionGroupMember
    {
        string GetName();
    }
}
