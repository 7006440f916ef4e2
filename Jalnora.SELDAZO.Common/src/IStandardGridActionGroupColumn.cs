/*
 * A grid column that groups actions under one caption and lists the member actions.
 */
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common
{
    public interface IStandardGridActionGroupColumn : IStandardGridColumn
    {
        string GetCaption();
        IEnumerable<IStandardGridActionGroupMember> GetMemberActions();
    }
}
