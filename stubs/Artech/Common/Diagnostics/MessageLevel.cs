// Stand-in for the host IDE SDK: the level of an output message.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Diagnostics
{
    public enum MessageLevel
    {
        Message = 0,
        Info = 0,
        Warning = 1,
        Error = 2,
        DeprecatedApi = 3,
        LayoutComplianceIssue = 4,
        MustCorrect = 5,
        Hand = 6,
        Fatal = 7,
        Normal = 8,
        High = 9,
        Critical = 10,
        ShouldBeResolved = 11,
        MustBeResolved = 12,
        Low = 13,
    }
}
