// Stand-in for the host IDE SDK: a document whose code the parser checks.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Artech.Common.Language.Parser
{
    public interface ICodeDocument
    {
        KBModel Model { get; }
        Guid ObjectType { get; }
        Guid PartType { get; }
        Artech.Architecture.Language.Parser.ParserInfo ParserInfo { get; }
        T GetInfoProvider<T>() where T : class, ICodeDocumentInfoProvider;
    }
}
