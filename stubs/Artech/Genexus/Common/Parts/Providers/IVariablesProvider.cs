// Stand-in for the host IDE SDK: the variables a code document can use.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Language.Parser;
using Artech.Genexus.Common;

namespace Artech.Genexus.Common.Parts.Providers
{
    public interface IVariablesProvider : ICodeDocumentInfoProvider
    {
        Variable GetVariable(string name);
        Variable GetVariable(int id);
    }
}
