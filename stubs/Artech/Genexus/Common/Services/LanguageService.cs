// Stand-in for the host IDE SDK: the language service, which hands out parser engines.
using Artech.Architecture.Language.Parser;

namespace Artech.Genexus.Common.Services
{
    public class LanguageService
    {
        public IParserEngine CreateEngine() => new ParserManager();
    }
}
