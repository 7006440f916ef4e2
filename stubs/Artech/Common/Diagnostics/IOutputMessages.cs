// Stand-in for the host IDE SDK: a list of output messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Diagnostics
{
    public interface IOutputMessages : IEnumerable<BaseMessage>
    {
        void Add(BaseMessage message);
        bool HasErrors { get; }
    }
}
