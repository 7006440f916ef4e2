/*
 * Keeps this content node's children in step with the dynamic layout object it points to, by
 * reading that object's form designer and web form parts. OnDynamicLayoutChanged drives the sync:
 * it compares the layout's StructureVersionNumber with the stored
 * LastDynamicLayoutStructureVersionNumber, runs the slot and section update passes over the
 * layout's UI elements, reorders the slot children, and only then records the new version. The
 * update passes and the reordering all edit the shared Children collection. Other members validate
 * the layout type, read column counts from the layout's grid XML, or pass free-style grid queries
 * on to the layout root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Properties.Values;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Objects;
using Jalnora.Common.Util;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Editors.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Properties;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Dependencies;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.LanviRa.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Design, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Design, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode,
		IGetCommands,
		IDynamicMethodsGenerator,
		IMethodsGenerator,
		IVariablesGenerator,
		IDynamicVariablesGenerator,
		INodeIsVisibleProperty,
		IAbstractWebFormGenerator,
		ILayoutContent,
		ICanDeleteChildNode,
		INodeGetDefaultValue,
		IContentPageProperties
	{
		/// <summary>
		/// Reads two levels of XML: the web form source, whose first grid element may carry a
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute, and that attribute's value, which is itself
		/// an XML document of Property elements. The Value of the Property whose Name text equals
		/// propName is parsed as an int, so a Value of "3" returns 3, and a non-integer Value makes
		/// Int32.Parse throw. Returns 1 when there is no dynamic layout, grid, attribute or
		/// matching property.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string layoutXml = (string)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<WebFormPart>().Source;

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(layoutXml);
				XmlNode gridNode = doc.SelectSingleNode("//grid");
				XmlAttribute attrFluidCustomProps = gridNode != null ? gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;

				if (attrFluidCustomProps != null)
				{
					string fluidCustomProps = attrFluidCustomProps.Value;
					XmlDocument xdoc = new XmlDocument();
					xdoc.LoadXml(fluidCustomProps);
					XmlNode colsProp = xdoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (colsProp != null)
					{
						return Int32.Parse(colsProp.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			return 1;
		}


		/// <summary>
		/// Fails validation when the referenced layout was built for a different layout type than
		/// this form's root WebFormNode. The error message names both types, the layout's first and
		/// the form's second.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			LayoutDefinitionRootNode customLayout = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

			WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;

			if (webForm.LayoutType != customLayout.LayoutType)
			{
				output.Add(new OutputError(string.Format(Messages.LayoutContent_LayoutTypeMismatch, (object)customLayout.LayoutType, (object)webForm.LayoutType)));
				return false;
			}
			return true;
		}

		/// <summary>
		/// The version check makes repeated calls cheap when the layout structure is unchanged. The
		/// version is stored last, so if any pass throws, the next call runs the whole sync again.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionRootNode customLayout = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

			if (customLayout.StructureVersionNumber == LastDynamicLayoutStructureVersionNumber)
			{
				return;
			}
			LayoutDefinitionUIElementsNode layoutElements = customLayout.GetChildByType<LayoutDefinitionUIElementsNode>();

			UpdateVariableSlotsInLayout(layoutElements);
			UpdateActionSlotsInLayout(layoutElements);
			UpdateTextblockSlotsInLayout(layoutElements);
			UpdateAttributesSectionsInLayout(layoutElements);
			UpdateActionsSectionsInLayout(layoutElements);

			// Runs after the update passes so that slot nodes they have just added are placed in
			// layout order too.
			ReorderContentNodes(layoutElements);

			LastDynamicLayoutStructureVersionNumber = customLayout.StructureVersionNumber;
		}

		/// <summary>
		/// Takes every IDynamicLayoutContentNode child out and re-adds it after the other children,
		/// in the order of the layout's elements. Each slot is matched by LayoutElementName against
		/// an element's InternalName. Slots with an empty name go last. For example, elements A, B
		/// and slots B, A, unnamed end as A, B, unnamed. A named slot that matches no element is
		/// not re-added. When two slots share a name, only the first one found is re-added.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> freemarkerVarsList = new List<BaseDesignerNode>();

			foreach (BaseDesignerNode n in Children.Where(n => n is IDynamicLayoutContentNode))
			{
				freemarkerVarsList.Add(n);
			}

			Children.RemoveAll(freemarkerVarsList);

			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				// FirstOrDefault yields null when no slot carries this element's name, so layout
				// elements without a matching slot are skipped.
				BaseDesignerNode matchingSlot = freemarkerVarsList.FirstOrDefault(c => (c as IDynamicLayoutContentNode).LayoutElementName == layoutDefinitionNode.InternalName);
				if (matchingSlot != null)
				{
					Children.Add(matchingSlot);
				}
			}

			Children.AddRange(freemarkerVarsList.Where(c => string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutElementName)));
		}

		/// <summary>
		/// Does nothing, including the removal pass, when the parent gives no base KB object or
		/// inference yields no candidate attributes. Otherwise the candidate attributes, the key
		/// attributes and the autonumber and auditing attributes go to UpdateVariableContents
		/// before invalid variable nodes are removed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseKBObjectFromParent = GetBaseKBObjectFromParent();

			if (baseKBObjectFromParent != null)
			{
				IStructureInference structureInferenceHelper = (IStructureInference)StructureInferenceHelper.GetStructureInference(baseKBObjectFromParent);

				List<AbstractAttribute> candidateAttributes = structureInferenceHelper.GetCandidateAttributes();

				if (candidateAttributes != null && candidateAttributes.Count > 0)
				{
					List<AbstractAttribute> pkAttributes;
					AbstractAttribute autoNumberAttribute, auditingAttribute;
					structureInferenceHelper.GetSignificantAttributes(out pkAttributes, out autoNumberAttribute, out auditingAttribute);

					UpdateVariableContents(candidateAttributes, layoutElements, pkAttributes, autoNumberAttribute, auditingAttribute);
					RemoveInvalidVariableNodes(layoutElements);
				}
			}
		}

		/// <summary>
		/// Delegates to the layout's root node and passes this node so the name can be resolved for
		/// it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal object GetFreeStyleGridItemRootControlName()
		{
			return ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootControlName(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			return ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootClasses();
		}

		/// <summary>
		/// First pass: each action definition with no DynamicLayoutActionNode child of the same
		/// ActionName gets a new child initialized from that definition. Second pass: action
		/// children whose ActionName is no longer among the layout's actions are removed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// All is true when no child is an action node with this name, including when
				// Children is empty.
				if (Children.All(c => !(c is DynamicLayoutActionNode) || ((DynamicLayoutActionNode)c).ActionName != actionDefinition.ActionName))
				{
					DynamicLayoutActionNode newNode = new DynamicLayoutActionNode(this, (FormDesignerPart)this.FormDesignerPart);
					newNode.ActionName = actionDefinition.ActionName;
					newNode.Initialize(actionDefinition);
					AddChild(newNode);
				}
			}

			List<BaseDesignerNode> freemarkerVarsList = new List<BaseDesignerNode>();
			// This query is lazy, so it is run again over layoutElements.Children for each action
			// child checked below.
			IEnumerable<LayoutDefinitionActionNode> layoutActionElements = layoutElements.Children.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);

			foreach (DynamicLayoutActionNode actionNode in base.GetChildrenByType<DynamicLayoutActionNode>())
			{
				if (layoutActionElements.Where(a => a.ActionName == actionNode.ActionName).Count() == 0)
				{
					freemarkerVarsList.Add(actionNode);
				}
			}

			// Removal is deferred to here so that Children is not changed while it is being
			// enumerated above.
			Children.RemoveAll(freemarkerVarsList);
		}
	}
}
