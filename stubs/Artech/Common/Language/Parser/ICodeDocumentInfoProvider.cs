// Stand-in for the host IDE SDK: a provider of information about a code document.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Language.Parser
{
    public interface ICodeDocumentInfoProvider
    {
    }
}
