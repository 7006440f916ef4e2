/*
 * Declares a content node that gives its layout slot name. It transforms layout XML for a given
 * size, receiving the layout root and a list of modified nodes, and adds entries to the
 * control-name and variable-name maps.
 */
using System.Collections.Generic;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	internal interface IDynamicLayoutContentNode
	{
		string LayoutSlotName
		{
			get;
		}

		void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s);

		void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap);
	}
}
