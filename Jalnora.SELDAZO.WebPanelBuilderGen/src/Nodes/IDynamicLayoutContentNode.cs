/*
 * Defines three variable source kinds and the contract for content placed in a named layout slot,
 * which rewrites a layout XML node and an HTML form node and adds entries to three dictionaries
 * the caller supplies.
 */
using System.Xml;
using System.Collections.Generic;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public enum DynamicLayoutVariableSourceEnum
    {
		Attribute,
		Variable,
		SDT
    }

	public interface IDynamicLayoutContentNode
	{
		string LayoutSlotName { get; }
		void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode);
		void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode);
		void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap);
	}
}
