/*
 * Describes a data item that shows pills. It exposes the conditional pill rules, a pill provider
 * reference with its parameters, the names and ids of the pill, pill collection and pills column
 * variables, and the user control and data item control names. It also gives the
 * collection-loading subroutine name, a pills-only flag, and whether the item sits in a standard
 * grid.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Pills;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public interface IDataItemWithPills
	{
        ConditionalPills ConditionalPills { get; }
		
		string PillsColumnVariableName { get; }
		string PillVariableName { get; }
		string PillCollectionVariableName { get; }
		
		KBObjectReference PillProvider { get; }
        ObjectParametersType PillProviderParameters { get; }

        bool IsInStandardGridContext { get; }
        string PillVariableId { get; }
        string PillCollectionVariableId { get; }
        string PillColumnVariableId { get; }
        string UserControlControlName { get; }
        string LoadCollectionSubroutineName { get; }
        bool ShowPillsOnly { get; }

        string DataItemControlName { get; }

    }
}
