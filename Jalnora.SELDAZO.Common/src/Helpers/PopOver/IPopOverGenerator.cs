/*
 * Pop-over contract that nests: GetPopOverGenerators returns generators of this same type,
 * GetPopOverDirectElements returns this level's nodes, and HasParent flags a nested instance.
 */
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common.Helpers.PopOver
{
    public interface IPopOverGenerator
    {
        string PopOverUCName { get; }
        string PopOverWebComponentName { get; }
        string PopOverSectionName { get; }
        string PopOverControlsSDT { get; }
        string PopOverControlsSDTITem { get; }
        string PopOverSelectedUrl { get; }

        bool HasParent { get; }

        IEnumerable<IPopOverGenerator> GetPopOverGenerators();
        IEnumerable<IPopOverNode> GetPopOverDirectElements();
    }
}
