/*
 * Creates a content node under the given designer node and binds it to the chosen data source,
 * then returns it. With standard attributes it builds an AttributesNode filled from the selected
 * object's inferred candidate attributes; otherwise it builds a LayoutContentNode driven by the
 * given dynamic layout definition. The new child is added to the node before it is configured.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public static class AttributesAdditionActionHelper
	{
		public static BaseDesignerNode GenerateAttributesStructure(BaseDesignerNode node, Datasource_Enum selectedSource, KBObject selectedKBObj, bool generateAttributes, bool useStandardAttributes, DynamicLayoutDefinition layoutDefinition)
		{
			BaseDesignerNode result = null;
			AttributesNode attrCntNode = null;
			LayoutContentNode layoutCntNode = null;
			// Stays null when no object is selected, so the attributes node then receives null
			// instead of candidate attributes.
			IStructureInference structInf = selectedKBObj != null ? ObjectStructureHelper.GetStructureInference(selectedKBObj) : null;
			if (useStandardAttributes)
			{
				attrCntNode = new AttributesNode(node, node.FormDesignerPart);
				result = attrCntNode;
				node.AddNewChild(attrCntNode);
				// Only an SDT source is recorded on the attributes node; other source kinds leave
				// no reference.
				if (selectedSource == Datasource_Enum.SDT)
				{
					attrCntNode.BasedOnSDT = new KBObjectReference(selectedKBObj);
				}
				attrCntNode.InferAttributesContentFromAttributes(structInf != null ? structInf.GetCandidateAttributes() : null, generateAttributes);
			}
			else
			{
				layoutCntNode = new LayoutContentNode(node, node.FormDesignerPart);
				result = layoutCntNode;
				node.AddNewChild(layoutCntNode);
				// A source outside these three cases sets no reference, but the layout is still
				// applied below.
				switch (selectedSource)
				{
					case Datasource_Enum.BusinessComponent:
						layoutCntNode.BaseTrn = new KBObjectReference(selectedKBObj);
						break;
					case Datasource_Enum.Query:
						layoutCntNode.DataProvider = new KBObjectReference(selectedKBObj);
						break;
					case Datasource_Enum.SDT:
						layoutCntNode.BasedOnSDT = new KBObjectReference(selectedKBObj);
						break;
				}
				layoutCntNode.DynamicLayout = layoutDefinition.DynamicLayoutObject;
				// generateAttributes true makes attributes the default source for layout items;
				// false makes it variables.
				layoutCntNode.DefaultSource = generateAttributes ? DynamicLayoutVariableSourceEnum.Attribute : DynamicLayoutVariableSourceEnum.Variable;
				// Invoked last, once DynamicLayout and DefaultSource both hold their new values.
				layoutCntNode.OnDynamicLayoutChanged();
			}

			return result;
		}
	}
}
