/*
 * Declares what a layout content source must supply to the generator: control and variable names,
 * grid settings such as paging mode, scroll bar, row selection, actions and column counts for four
 * screen sizes, a data selector with its parameters, uniqueness, invisible attributes and
 * variables, and its dynamic content nodes.
 */
using System.Collections.Generic;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	public interface ILayoutContent
	{
		string GetGridControlName();

		string GetUserRegionControlName();

		string GetMultirowIsSelectedVariableName();

		string GetGeneratedPanelAuxiliarVariableNameFromId(string id);

		bool ImplementsGrid();

		/// <summary>
		/// Each returned node implements IDynamicLayoutContentNode, which applies its own changes
		/// to the layout XML and to the HTML form.
		/// </summary>
		IEnumerable<IDynamicLayoutContentNode> GetContentNodes();

		string GetGeneratedPanelControlNameFromLayoutName(string layoutName);

		IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm);

		IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm);

		string GetInvisibleControlsSectionName();

		Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode);

		string GetPagingMode();

		string GetScrollBar();

		bool HasRowSelection();

		bool HasActions();

		int GetColumnsExtraSmall();

		int GetColumnsSmall();

		int GetColumnsMedium();

		int GetColumnsLarge();

		DataSelector GetDataSelector();

		bool ShouldSetUniqueInGridControl();

		UniqueType GetUnique();

		string[] GetDataSelectorParameters();
	}
}
