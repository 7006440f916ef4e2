/*
 * Keeps a layout-content node in step with the dynamic layout it points to. It reads column
 * settings from that layout's web form XML and checks that the form and layout themes match. When
 * the layout changes, it resynchronizes the child slots and reorders them to follow the layout's
 * definition order. A structure version number recorded after each sync lets unchanged layouts be
 * skipped.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Xml;

	using Artech.Architecture.Common.Objects;
	using Artech.Common.Diagnostics;
	using Artech.Genexus.Common.Parts;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

	[ControlDef("InvisibleControlsSection", ControlType_Enum.Container, ControlVisibilityType_Enum.NotVisibleByDefault, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.NotVisibleByDefault, "{InternalName}_SDT", true)]
	[CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Loads the layout's web form XML and finds the first grid element. Its
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute is parsed as a second XML document, and the
		/// method returns the integer Value beside the Property whose Name equals propName. For
		/// example, a Property with Name "X" and Value "3" gives 3 for propName "X". With no
		/// layout, grid, attribute or matching Name, the result is 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string layoutXml = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(layoutXml);
				XmlNode layoutRoot = doc.SelectSingleNode("//grid");
				// Without a grid the attribute stays null, which leads to the default of 1.
				XmlAttribute columnProperty = layoutRoot != null ? layoutRoot.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;

				if (columnProperty != null)
				{
					string customPropertiesRawValue = columnProperty.Value;
					XmlDocument propertiesDoc = new XmlDocument();
					propertiesDoc.LoadXml(customPropertiesRawValue);
					XmlNode node = propertiesDoc.SelectSingleNode(string.Concat("//Property/Name[text()='", propName, "']"));

					if (node != null)
					{
						// Value is read from the same Property element that holds the matched
						// Name; text that is not an integer makes Convert.ToInt32 throw instead of
						// returning 1.
						return Convert.ToInt32(node.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}

			return 1;
		}

		/// <summary>
		/// Passes only when the form theme equals the layout definition's theme. Otherwise it adds
		/// one error naming the layout theme first and the form theme second, and returns false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;
			LayoutDefinitionRootNode layoutDefinitionRoot = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

			if (webForm.Theme == layoutDefinitionRoot.Theme)
			{
				return true;
			}

			output.Add(new OutputError(string.Format(Properties.Resources.DynamicLayoutThemeMismatch, layoutDefinitionRoot.Theme, webForm.Theme)));
			return false;
		}

		/// <summary>
		/// Returns at once when the definition's structure version equals the one recorded by the
		/// last completed sync. Because the version is stored only after every step has run, a step
		/// that throws leaves it unchanged, so the next call retries.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionRootNode layoutDefinitionRoot = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

			if (layoutDefinitionRoot.StructureVersionNumber == LastDynamicLayoutStructureVersionNumber)
			{
				return;
			}

			LayoutDefinitionUIElementsNode layoutDefinitionElements = layoutDefinitionRoot.GetChildByType<LayoutDefinitionUIElementsNode>();

			UpdateVariableSlotsInLayout(layoutDefinitionElements);
			UpdateActionSlotsInLayout(layoutDefinitionElements);
			UpdateTextblockSlotsInLayout(layoutDefinitionElements);
			UpdateImageSlotsInLayout(layoutDefinitionElements);
			UpdateAttributesSectionsInLayout(layoutDefinitionElements);
			UpdateActionsSectionsInLayout(layoutDefinitionElements);
			// Reordering runs after every update step, so nodes those steps added are placed as
			// well.
			ReorderContentNodes(layoutDefinitionElements);

			LastDynamicLayoutStructureVersionNumber = layoutDefinitionRoot.StructureVersionNumber;
		}

		/// <summary>
		/// Pulls all dynamic-content children out and re-adds them in the order of the layout
		/// definition's children, after the remaining children. For example, A (def2), B (def1) and
		/// C (no definition) with definitions [def1, def2] end as B, A, C. Only the first node per
		/// definition is re-added, and a node whose definition is not among layoutElements'
		/// children is not re-added at all.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> toBeMoved = new List<BaseDesignerNode>();

			// The nodes are copied into a list first so Children is not changed while it is being
			// enumerated.
			foreach (BaseDesignerNode childNode in Children.Where(n => n is IDynamicLayoutContentNode))
			{
				toBeMoved.Add(childNode);
			}

			Children.RemoveAll(toBeMoved);

			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				// Every layout definition child adds its matching removed node here; when no removed
				// node points at that definition, FirstOrDefault yields null and nothing is added
				// for it.
				BaseDesignerNode matchingNode = toBeMoved.FirstOrDefault(c => ((IDynamicLayoutContentNode)c).LayoutDefinitionNode == layoutDefinitionNode);
				if (matchingNode != null)
				{
					Children.Add(matchingNode);
				}
			}

			// Nodes with no definition keep their relative order and go last.
			Children.AddRange(toBeMoved.Where(c => (c as IDynamicLayoutContentNode).LayoutDefinitionNode == null));
		}

		/// <summary>
		/// Candidate attributes are inferred from the parent's base object, and significant ones
		/// are requested only when at least one candidate exists. Without a base object, an empty
		/// list and nulls reach UpdateVariableContents.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<AbstractAttribute> significantVariables = new List<AbstractAttribute>();
			AbstractAttribute significantDynVariables = null;
			AbstractAttribute significantGeoAreaDynVariables = null;
			List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();

			KBObject baseObject = GetBaseKBObjectFromParent();

			if (baseObject != null)
			{
				IStructureInference inference = StructureInferenceHelper.GetInference(baseObject);
				candidateAttributes = inference.GetCandidateAttributes();

				if (candidateAttributes != null && candidateAttributes.Count > 0)
				{
					inference.GetSignificantAttributes(out significantVariables, out significantDynVariables, out significantGeoAreaDynVariables);
				}
			}

			UpdateVariableContents(candidateAttributes, layoutElements, significantVariables, significantDynVariables, significantGeoAreaDynVariables);
			RemoveInvalidVariableNodes(layoutElements);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal object GetFreeStyleGridItemRootControlName()
		{
			// Delegates to the layout definition root, passing this node.
			return ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootControlName(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			return ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootClasses();
		}

		/// <summary>
		/// Creates an action node for each action definition whose name matches no child of any
		/// type. It then removes action children whose name matches no action definition.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				if (Children.All(n => n.Name != actionDefinition.Name))
				{
					DynamicLayoutActionNode actionNode = new DynamicLayoutActionNode(this, (FormDesignerPart)base.FormDesignerPart);
					actionNode.Name = actionDefinition.Name;
					actionNode.LayoutDefinitionNode = actionDefinition;
					AddChildNode(actionNode);
				}
			}

			List<BaseDesignerNode> invalidUIElements = new List<BaseDesignerNode>();

			// This query is lazy, so it is re-run for each child checked below.
			IEnumerable<LayoutDefinitionActionNode> layoutActionDefinitionNodes = layoutElements.Children
				.Where(v => v is LayoutDefinitionActionNode)
				.Select(v => v as LayoutDefinitionActionNode);

			foreach (DynamicLayoutActionNode childNode in GetChildrenByType<DynamicLayoutActionNode>())
			{
				if (layoutActionDefinitionNodes.Where(a => a.Name == childNode.Name).Count() != 0)
				{
					continue;
				}

				invalidUIElements.Add(childNode);
			}

			// Stale nodes are gathered during the loop and removed together afterwards.
			Children.RemoveAll(invalidUIElements);
		}
	}
}
