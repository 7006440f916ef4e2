/*
 * Describes an expandable row detail: the web component to show and its parameters, the expand
 * action variable's id and name, and the names of the web component, detail section and grid user
 * control.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.Common.Helpers
{
    public interface IRowDetailWebComponentContainer
    {
        KBObjectReference DetailWebComponent { get; }

        ObjectParametersType DetailWebComponentParameters { get; }

        string ExpandActionVariableId { get; }
        string ExpandActionVariableName { get; }

        string WebComponentName { get; }
        string RowDetailSectionName { get; }

        string ExtendedGridUCControlName { get; }
    }
}
