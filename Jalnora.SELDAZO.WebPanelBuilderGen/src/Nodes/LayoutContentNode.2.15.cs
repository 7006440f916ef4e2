/*
 * Keeps a layout content node of a web panel form in step with the dynamic layout web panel it
 * references through DynamicLayout. Each access to that layout goes through its KB object in the
 * current model, reading either its web form XML or the root node of its form designer part.
 * OnDynamicLayoutChanged runs the slot and section updates only when the layout's version number
 * has moved. It then reorders the content children to match the layout's element order and stores
 * the version it handled. Validation rejects a missing layout, or one whose parent node type
 * differs from this form's.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.GXplorer.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Internal;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutElementsNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PanelControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Control, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Global, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Reads a per-screen-size column count stored on the layout's web form. The first grid
		/// element's PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds its own XML document of
		/// Property entries, and the Value beside the Name equal to propName is returned. It falls
		/// back to 1 when there is no layout, no grid, no such attribute or no matching property. A
		/// matching Value that is not an integer makes int.Parse throw.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			int columnsForScreenSize = 1;
			if (DynamicLayout != null)
			{
				string webFormContent = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;

				XmlDocument webFormXml = new XmlDocument();
				webFormXml.LoadXml(webFormContent);

				XmlNode gridNode = webFormXml.SelectSingleNode("//grid");
				XmlAttribute customPropertiesAttribute = (gridNode != null) ? gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;
				if (customPropertiesAttribute != null)
				{
					XmlDocument defaultContainerDesignInfoXml = new XmlDocument();
					defaultContainerDesignInfoXml.LoadXml(customPropertiesAttribute.Value);

					XmlNode contentProps = defaultContainerDesignInfoXml.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (contentProps != null)
					{
						return int.Parse(contentProps.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}

			return columnsForScreenSize;
		}

		/// <summary>
		/// Stops at the first problem found and adds exactly one error to output; the mismatch
		/// message gets the layout's parent node type first, then this form's.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
			if (DynamicLayout == null)
			{
				output.Add(new OutputError(Messages.DynamicLayoutDoesNotExist));
				return (false);
			}
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;

			if (webFormNode.LayoutParentNodeType != layoutDefinitionRootNode.LayoutParentNodeType)
			{
				output.Add(new OutputError(string.Format(Messages.MSG_LayoutParentNodeLayoutMismatch, layoutDefinitionRootNode.LayoutParentNodeType, webFormNode.LayoutParentNodeType)));
				return (false);
			}
			else
			{
				return (true);
			}
		}

		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			// The version check makes repeated calls cheap. The version is stored only after all
			// updates and the reorder finish, so if one of them throws, the next call runs them
			// again.
			if (layoutDefinitionRootNode.VersionNumber != this.LastDynamicLayoutStructureVersionNumber)
			{
				LayoutDefinitionUIElementsNode layoutElements = layoutDefinitionRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

				UpdateVariableSlotsInLayout(layoutElements);
				UpdateActionSlotsInLayout(layoutElements);
				UpdateTextblockSlotsInLayout(layoutElements);
				UpdateAttributesSectionsInLayout(layoutElements);
				UpdateActionsSectionsInLayout(layoutElements);

				// Runs after the updates so that nodes they add are placed in order too.
				ReorderContentNodes(layoutElements);

				LastDynamicLayoutStructureVersionNumber = layoutDefinitionRootNode.VersionNumber;
			}
		}

		/// <summary>
		/// Regroups children: those that are not dynamic layout content keep their relative order
		/// at the front, followed by content nodes in layout element order, then unbound content
		/// nodes. For example, children [A bound to L2, X plain, B bound to L1, C unbound] with
		/// elements [L1, L2] become [X, B, A, C]. A node bound to a layout node that is not a
		/// direct child of layoutElements is not added back.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToMove = new List<BaseDesignerNode>();
			foreach (BaseDesignerNode node in Children.Where(n => n is IDynamicLayoutContentNode))
			{
				nodesToMove.Add(node);
			}

			Children.RemoveAll(nodesToMove);

			// Each layout element appends the content node bound to it. When none is bound,
			// nothing is added.
			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				BaseDesignerNode contentNode = nodesToMove.FirstOrDefault(d => (d as IDynamicLayoutContentNode != null) &&
					((d as IDynamicLayoutContentNode).GetAssociatedLayoutNode() == layoutDefinitionNode));
				if (contentNode != null)
				{
					Children.Add(contentNode);
				}
			}

			// Unbound content nodes keep their previous relative order at the end.
			Children.AddRange(nodesToMove.Where((c) => (c as IDynamicLayoutContentNode).GetAssociatedLayoutNode() == null));
		}

		/// <summary>
		/// Variable contents are updated and invalid variable nodes removed only when the base
		/// object's inference yields at least one candidate attribute. A null base object or a null
		/// or empty attribute list leaves the variable children as they are.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseKBObject = GetBaseKBObjectFromParent();

			if (baseKBObject != null)
			{
				IStructureInference structureInference = (IStructureInference)baseKBObject.GetInferenceSource();
				List<AbstractAttribute> attrs = structureInference.GetCandidateAttributes();

				if (attrs != null)
				{
					if (attrs.Count > 0)
					{
						List<AbstractAttribute> keyAttributes;
						AbstractAttribute identifyingAttribute, standardAttribute;
						structureInference.GetSignificantAttributes(out keyAttributes, out identifyingAttribute, out standardAttribute);

						UpdateVariableContents(attrs, layoutElements, keyAttributes, identifyingAttribute, standardAttribute);

						RemoveInvalidVariableNodes(layoutElements);
					}
				}
			}
		}

		/// <summary>
		/// Delegates to the layout's root definition node, passing this node;
		/// GetFreeStyleGridItemRootClasses below delegates the same way without it. Both
		/// dereference DynamicLayout, so it must be set.
		/// </summary>
		internal object GetFreeStyleGridItemRootControlName()
		{
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			return (layoutDefinitionRootNode.GetFreeStyleGridItemRootControlName(this));
		}

		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			return (((LayoutDefinitionRootNode)(((WebPanel)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement)).GetFreeStyleGridItemRootClasses());
		}

		/// <summary>
		/// Works in two passes. The first adds a DynamicLayoutActionNode, named after and linked to
		/// its definition, for each action definition that no existing action child is bound to.
		/// The second drops action children whose LayoutActionNode is no longer among the direct
		/// action children of layoutElements. Matching is by reference.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				if (Children.All((BaseDesignerNode n) => !(n is DynamicLayoutActionNode) ||
					((n as DynamicLayoutActionNode).GetAssociatedLayoutNode() != actionDefinition)))
				{
					DynamicLayoutActionNode layoutActionNode = new DynamicLayoutActionNode(this, (FormDesignerPart)FormDesignerPart);
					layoutActionNode.InternalName = actionDefinition.InternalName;
					layoutActionNode.SetLayoutActionNode(actionDefinition);

					this.Add(layoutActionNode);
				}
			}

			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();

			IEnumerable<LayoutDefinitionActionNode> childLayoutActions = layoutElements.Children.Where((v) => v is LayoutDefinitionActionNode).Select((v) => v as LayoutDefinitionActionNode);
			foreach (DynamicLayoutActionNode actionNode in base.GetChildrenByType<DynamicLayoutActionNode>())
			{
				// childLayoutActions is a lazy query, so it is re-run against
				// layoutElements.Children for each action node.
				if (System.Linq.Enumerable.Count(childLayoutActions.Where((v) => v == actionNode.LayoutActionNode)) == 0)
				{
					nodesToRemove.Add(actionNode);
				}
			}

			Children.RemoveAll(nodesToRemove);
		}
	}
}
