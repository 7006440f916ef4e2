/*
 * Keeps this node's children in step with the structure of the web panel named by DynamicLayout,
 * and reads settings from that panel. OnDynamicLayoutChanged loads the panel's layout root and,
 * only when its version number differs from the one last recorded, runs the variable, action and
 * textblock slot updates and the section updates, then reorders the content children and stores
 * the new version. Validation, the column lookup and the free-style grid item queries reach the
 * same panel through DynamicLayout and FormDesignerPart.Model.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Collections;
	using Artech.Common.Diagnostics;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml;
	using System.Runtime.CompilerServices;

	[ControlDef("InvisibleControlsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Ignored, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Ignored, "{InternalName}_SDT", true)]
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	internal partial class LayoutContentNode : BaseDesignerNode,
		Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicMethodsGenerator,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator,
		Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator,
		ILayoutContent,
		Jalnora.SELDAZO.ObjectDesigner.Interop.ICanDeleteChildNode,
		Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
		IContentPageProperties
	{
		public void OnDynamicLayoutChanged()
		{
			var webPanel = ((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model))
				.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
			
			// The stored version lets repeated notifications skip the rebuild when the layout
			// structure is unchanged; it is written only after every update step has run.
			if (LastDynamicLayoutStructureVersionNumber != webPanel.VersionNumber)
			{
				// Other parts of generators (namely ReorderContentNodes) depend on the layout elements
				// already being created and updated. Order of these calls is deliberate.
				var layoutElements = webPanel.GetChildByType<LayoutDefinitionUIElementsNode>();
				UpdateVariableSlotsInLayout(layoutElements);
				UpdateActionSlotsInLayout(layoutElements);
				UpdateTextblockSlotsInLayout(layoutElements);
				UpdateAttributesSectionsInLayout(layoutElements);
				UpdateActionsSectionsInLayout(layoutElements);
				ReorderContentNodes(layoutElements);
				LastDynamicLayoutStructureVersionNumber = webPanel.VersionNumber;
			}
		}

		/// <summary>
		/// Pulls out every IDynamicLayoutContentNode child and re-adds them in the order of
		/// layoutElements.Children, matching Identifier.Name to LayoutElementName. Other children
		/// keep their place ahead of these. Example: layout A, B and content B, X (null name), A
		/// gives A, B, X.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			var tempContentContainer = new List<BaseDesignerNode>();

			foreach (var node in ChildrenRelations.Where(n => n is IDynamicLayoutContentNode))
				tempContentContainer.Add(node);

			ChildrenRelations.RemoveAll(tempContentContainer);

			foreach (var layoutDefinitionNode in layoutElements.Children)
			{
				var matchingContentNode = tempContentContainer.FirstOrDefault(x => layoutDefinitionNode.Identifier.Name == (x as IDynamicLayoutContentNode)?.LayoutElementName);
				if (matchingContentNode != null)
					ChildrenRelations.Add(matchingContentNode);
			}

			// Content nodes without a layout element name go last. A node whose name matches no
			// layout element is not re-added, so it leaves the children.
			ChildrenRelations.AddRange(tempContentContainer.Where(c => (c as IDynamicLayoutContentNode)?.LayoutElementName == null));
		}

		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseObj = GetBaseKBObjectFromParent();

			// With no base object, or one with no candidate attributes, the variable slots are
			// left as they are.
			if (baseObj != null)
			{
				IStructureInference sdt = baseObj as IStructureInference;
				List<AbstractAttribute> candidateAttributes = sdt.GetCandidateAttributes();

				List<AbstractAttribute> keyAttributes = null;
				AbstractAttribute pwdAttribute = null, grpAttribute = null;
				if (candidateAttributes != null && candidateAttributes.Count > 0)
				{
					// The key attributes and the password and group attributes picked out here are
					// passed on, so UpdateVariableContents can treat them differently from the
					// other candidates.
					sdt.GetSignificantAttributes(out keyAttributes, out pwdAttribute, out grpAttribute);

					UpdateVariableContents(candidateAttributes, layoutElements, keyAttributes, pwdAttribute, grpAttribute);
					RemoveInvalidVariableNodes(layoutElements);
				}
			}
		}

		// Updates existing layoutDefinition actionlist nodes with DynamicLayoutActionNodes.
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Adds a DynamicLayoutActionNode for each action definition whose OriginalSectionName
			// matches no child's name. ControlPath keeps that section name and is what the removal
			// pass below matches on.
			foreach (var actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				if (ChildrenRelations.All(x => x.Identifier.Name != actionDefinition.OriginalSectionName))
				{
					var existingDynamicActionGroup = new DynamicLayoutActionNode(this, FormDesignerPart);
					existingDynamicActionGroup.ControlPath = actionDefinition.OriginalSectionName;
					existingDynamicActionGroup.Initialize(actionDefinition);
					AppendChild(existingDynamicActionGroup);
				}
			}

			// Second pass removes action nodes whose ControlPath no longer names any action
			// definition. They are gathered first and removed after the loop, so the child list is
			// not changed while it is being enumerated.
			var childrenToRemove = new List<BaseDesignerNode>();
			var actionListNodes = layoutElements.Children
				.Where(v => v is LayoutDefinitionActionNode)
				.Select(v => (v as LayoutDefinitionActionNode));

			foreach (var actionGroupNode in this.GetChildrenByType<DynamicLayoutActionNode>())
			{
				if (actionListNodes.Where(c => c.OriginalSectionName == actionGroupNode.ControlPath).Count() == 0)
					childrenToRemove.Add(actionGroupNode);
			}

			ChildrenRelations.RemoveAll(childrenToRemove);
		}

		/// <summary>
		/// Parses the Design XML of the panel's WebFormPart, takes the first grid element, and
		/// parses its PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute as a second XML document. It
		/// returns the integer Value next to the Name equal to propName.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				var theme = DynamicLayout.GetKBObject(FormDesignerPart.Model)
					.Parts.Get<WebFormPart>().Design;
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(theme);
				var gridNode = xmlDoc.SelectSingleNode("//grid");
				var gridCustomProperties = gridNode?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (gridCustomProperties != null)
				{
					string customProps = gridCustomProperties.Value;

					XmlDocument xmlDoc1 = new XmlDocument();
					xmlDoc1.LoadXml(customProps);

					var customPropNode = xmlDoc1.SelectSingleNode($"//Property/Name[text()='{propName}']");
					if (customPropNode != null)
						return customPropNode.ParentNode.SelectSingleNode("./Value").InnerText.ToInt();
				}
			}
			// Falls back to 1 column when there is no layout, no grid, no custom properties
			// attribute or no matching property.
			return 1;
		}

		/// <summary>
		/// Passes only when this part's root Guid equals the Guid of the layout panel's current
		/// designer root. Otherwise it adds an error that quotes both Guids and returns false.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode rootOfDynamicLayout = FormDesignerPart.RootElement as WebFormNode;
			var actualRoot =
				(LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			if (rootOfDynamicLayout.Guid == actualRoot.Guid)
				return true;

			output.Add(new OutputError(string.Format("This is an old webpanel object ({0}), which is not used by current model ({1}).", actualRoot.Guid, rootOfDynamicLayout.Guid)));
			return false;
		}

		/// <summary>
		/// Reads the classes from the layout panel's root node, so the result follows the layout
		/// and not this part.
		/// </summary>
		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			var webPanel = (WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model);
			var part = webPanel.Parts.Get<FormDesignerPart>();
			var root = (LayoutDefinitionRootNode)part.RootElement;
			return root.GetFreeStyleGridItemRootClasses();
		}

		internal object GetFreeStyleGridItemRootControlName()
		{
			var webPanel = (WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model);
			var part = webPanel.Parts.Get<FormDesignerPart>();
			var node = (LayoutDefinitionRootNode)part.RootElement;
			// Hands the layout root and this node to the two-argument overload.
			return GetFreeStyleGridItemRootControlName(node, this);
		}
	}
}
