/*
 * Binds a web-panel designer node to a separate dynamic layout web panel, chosen through the
 * DynamicLayout reference, and keeps this node's children in step with the slots that layout
 * defines. Every time the layout is needed, the reference is resolved again through
 * FormDesignerPart.Model, and the root node of the layout's FormDesignerPart is used.
 * OnDynamicLayoutChanged runs the sync only when the layout's structure version differs from
 * LastDynamicLayoutStructureVersionNumber: it adds missing slot children, prunes stale ones and
 * then reorders them. The data source for new variables comes from the parent grid when there is
 * one, otherwise from this node's own BaseTrn, DataProvider or BasedOnSDT. The generation methods
 * gather name maps and sources from this node and pass them to the layout root node, which builds
 * the abstract web forms and event code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Serialization;
using Artech.Common.Properties;
using LanviRa.Resources;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Helpers;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Registers the node as "LayoutContent". It declares a protected SDT variable and a protected
	/// div whose names are built from the InternalName pattern; GetVariables, GetSDTVariableName
	/// and GetInvisibleControlsSectionName look these up by the ids "SDTVariable" and
	/// "InvisibleControlsSection".
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Protected, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Div, ControlVisibilityType_Enum.Protected, "{InternalName}_InvisibleControlsSection", true)]
	internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IVariablesGenerator,
		INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue
	{
		/// <summary>
		/// Caption shown for the node: with a layout named Detail it reads "Content (Detail)", and
		/// with no layout it falls back to InternalName.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return (DynamicLayout != null) ? "Content (" + DynamicLayout.GetName(FormDesignerPart.Model) + ")" : InternalName;
			}
		}

		/// <summary>
		/// Read-only in the property grid and restricted to WebPanel objects, so it is set in code,
		/// for example through the change-layout command, and not typed in.
		/// </summary>
		[NodePropertyDefinition, System.ComponentModel.ReadOnly(true), KBObjectReferenceSettingsAttribute(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.DirectAndIndirect)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				// Storing the new reference alone would leave the recorded structure version of
				// the old layout in place.
				SetPropertyValue("DynamicLayout", value);
				// Resetting the version to -1 makes the check in OnDynamicLayoutChanged see a
				// mismatch unless the new layout's version is itself -1, so the children are
				// rebuilt against the new layout.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// Fallback source for new variable slots, used by GetLayoutVariableSourceFromDataSource
		/// when neither the parent grid nor this node names an SDT or data provider.
		/// </summary>
		[NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
			set { SetPropertyValue("DefaultSource", value); }
		}

		/// <summary>
		/// One of three data-source references that apply when the node is not inside a grid;
		/// IsVisibleProperty hides it under a LayoutGridNode, and GetBaseKBObjectFromParent ignores
		/// it whenever the parent is a BaseGridNode.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		/// <summary>
		/// Column count for extra-small screens; it is shown only while the layout does not render
		/// its grid as a FlexGrid, and its default is read from the layout's multi_columns_xs
		/// custom property.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		/// <summary>
		/// Hidden bookkeeping: the layout structure version this node was last synced against.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// Answers the property grid for this node. The four column properties follow the layout's
		/// grid rendering, the three data-source references are hidden under a LayoutGridNode
		/// parent, and the version counter is never shown. Any other name is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					return GetDynamicLayoutUsesResponsiveGrid();

				case "BaseTrn":
				case "BasedOnSDT":
				case "DataProvider":
					return !(Parent is LayoutGridNode);

				case "LastDynamicLayoutStructureVersionNumber":
					return false;

			}
			return true;
		}
		/// <summary>
		/// Returns false only when the layout's grid declares SflRender with the value "FlexGrid".
		/// It returns true when no layout is set, when the form has no grid element, when the grid
		/// has no custom-properties attribute, or when SflRender is absent, so the column
		/// properties stay visible in those cases.
		/// </summary>
		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			if (DynamicLayout != null)
			{
				// Content Node has a DynamicLayout WebPanel associated
				string flexGridPattern = (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>()).EditableContent;

				var doc = new XmlDocument();
				// The layout's editable web form content is parsed as XML; LoadXml throws
				// XmlException if it is not well-formed.
				doc.LoadXml(flexGridPattern);

				XmlNode gridNode = doc.SelectSingleNode("//grid");
				// Only the first grid element in document order is checked. Its
				// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds a second XML document of
				// Property/Name/Value entries.
				XmlAttribute customPropertiesAttribute = gridNode != null ? gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;

				if (customPropertiesAttribute != null)
				{
					var propertiesDoc = new XmlDocument();
					propertiesDoc.LoadXml(customPropertiesAttribute.Value);
					XmlNode sflRenderPattern = propertiesDoc.SelectSingleNode("//Property/Name[text()='SflRender']");
					if (sflRenderPattern != null)
					{
						// Compares against "FlexGrid" exactly, with case counting: a Value of
						// "flexgrid" still counts as a responsive grid.
						return sflRenderPattern.ParentNode.SelectSingleNode("./Value").InnerText != "FlexGrid";
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Supplies defaults only for the four column properties, each read from the matching
		/// multi_columns_* entry of the layout. It returns false with a null value for every other
		/// property, leaving that property to its normal default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{

				case "ColumnsExtraSmall":
					value = GetColumnsForScreenSize("multi_columns_xs");
					return true;
				case "ColumnsSmall":
					value = GetColumnsForScreenSize("multi_columns_sm");
					return true;
				case "ColumnsMedium":
					value = GetColumnsForScreenSize("multi_columns_md");
					return true;
				case "ColumnsLarge":
					value = GetColumnsForScreenSize("multi_columns_lg");
					return true;
			}
			value = null;
			return false;
		}
		/// <summary>
		/// Follows the same parse path as GetDynamicLayoutUsesResponsiveGrid but returns the
		/// integer Value of the named property. For example, a Value of "3" under multi_columns_md
		/// makes ColumnsMedium default to 3. With no layout, no grid, no attribute or no such
		/// property, the result is 1.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				// Content Node has a DynamicLayout WebPanel associated
				string flexGridPattern = (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>()).EditableContent;

				var doc = new XmlDocument();
				doc.LoadXml(flexGridPattern);

				XmlNode gridNode = doc.SelectSingleNode("//grid");
				XmlAttribute customPropertiesAttribute = gridNode != null ? gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;

				if (customPropertiesAttribute != null)
				{
					var propertiesDoc = new XmlDocument();
					propertiesDoc.LoadXml(customPropertiesAttribute.Value);
					// The property name is placed inside the XPath string literal; the callers in
					// this class pass only the four fixed multi_columns_* names.
					XmlNode sflRenderPattern = propertiesDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (sflRenderPattern != null)
					{
						// int.Parse uses the current culture and throws FormatException when the
						// Value text is not an integer.
						return int.Parse(sflRenderPattern.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			return 1;
		}

		/// <summary>
		/// Fails validation when the layout's web form generator differs from the one used by this
		/// panel's web form, adding an error that names both. DynamicLayout is dereferenced without
		/// a check, so a layout is expected to be set when this runs.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			var template = this.FormDesignerPart.RootElement as WebFormNode;
			var layoutDefinitionRoot = (LayoutDefinitionRootNode)(this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>()).RootElement;
			if (template.WebFormGenerator != layoutDefinitionRoot.WebFormGenerator)
			{
				output.Add(new OutputError(string.Format(Messages.DynamicLayoutWithWebFormGeneratorCannotBeUsed, layoutDefinitionRoot.WebFormGenerator, template.WebFormGenerator)));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Resyncs children with the layout only when its structure version has changed. Slot
		/// children are added and pruned first and reordered only after that, so nodes created in
		/// this pass also get placed.
		/// </summary>
		public void OnDynamicLayoutChanged()
		{
			var layoutRootNode = (LayoutDefinitionRootNode)(this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>()).RootElement;
			if (LastDynamicLayoutStructureVersionNumber != layoutRootNode.StructureVersionNumber)
			{
				var layoutElements = layoutRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

				UpdateVariableSlotsInLayout(layoutElements);
				UpdateActionSlotsInLayout(layoutElements);
				UpdateTextblockSlotsInLayout(layoutElements);
				UpdateAttributesSectionsInLayout(layoutElements);
				UpdateActionsSectionsInLayout(layoutElements);

				ReorderContentNodes(layoutElements);

				// Recording the version turns later calls into no-ops until the layout's structure
				// version changes again.
				LastDynamicLayoutStructureVersionNumber = layoutRootNode.StructureVersionNumber;
			}
		}

		/// <summary>
		/// Moves every IDynamicLayoutContentNode child to the end of Children, in the order of the
		/// layout's UI elements, and then appends the content nodes that have no slot name. Other
		/// children keep their place ahead of them. For example, layout slots A,B with content
		/// children [B, X(no slot), A] become [A, B, X].
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			//All nodes are in the collection at this point.
			//Use LayoutSlotName to preserve order of appearence in the Dynamic Layout Template.

			var content = new List<BaseDesignerNode>();
			foreach (BaseDesignerNode n in Children.Where((BaseDesignerNode n) => n is IDynamicLayoutContentNode))
			{
				content.Add(n);
			}

			Children.RemoveAll(content);

			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				// Matching is by LayoutSlotName equal to the layout element's InternalName. A
				// content node whose non-empty slot name matches no element, or a second node that
				// shares a slot name, is not added back.
				BaseDesignerNode slotNode = content.FirstOrDefault((BaseDesignerNode c) => (c as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName);
				if (slotNode != null)
					Children.Add(slotNode);
			}
			Children.AddRange(content.Where((BaseDesignerNode c) => string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)));
		}

		/// <summary>
		/// Runs only when a base object resolves and offers candidate attributes; otherwise
		/// variable slots are neither added nor pruned in this pass.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseObject = GetBaseKBObjectFromParent();

			if (baseObject != null)
			{
				var inference = (IStructureInference)ObjectStructureHelper.GetStructureInference(baseObject);

				var candidateAttributes = inference.GetCandidateAttributes();

				if (candidateAttributes != null && candidateAttributes.Count > 0)
				{
					List<AbstractAttribute> pk; AbstractAttribute dat; AbstractAttribute img;
					// The key attribute list and the two single attributes dat and img come back
					// as out values and are passed on for each new variable to infer its
					// properties from.
					inference.GetSignificantAttributes(out pk, out dat, out img);
					UpdateVariableContents(candidateAttributes, layoutElements, pk, dat, img);

					RemoveInvalidVariableNodes(layoutElements);
				}
			}
		}

		/// <summary>
		/// Delegates to the layout root, passing this node so the layout can resolve names for this
		/// instance.
		/// </summary>
		internal object GetFreeStyleGridItemRootControlName()
		{
			var layoutRootNode = (LayoutDefinitionRootNode)(DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>()).RootElement;
			return layoutRootNode.GetFreeStyleGridItemRootControlName(this);
		}
		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			
			return ((LayoutDefinitionRootNode)((((DynamicLayout.GetKBObject(base.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>())).RootElement)).GetFreeStyleGridItemRootClasses();
		}
		/// <summary>
		/// Adds a DynamicLayoutActionNode for each layout action definition that no existing action
		/// child claims by slot name, inferring its properties from that definition. It then
		/// removes action children whose slot name matches no layout action.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (var actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				if (this.Children.All((BaseDesignerNode tv) => !(tv is DynamicLayoutActionNode) || ((DynamicLayoutActionNode)tv).LayoutSlotName != actionDefinition.InternalName))
				{
					DynamicLayoutActionNode action = new DynamicLayoutActionNode(this, FormDesignerPart);
					action.LayoutSlotName = actionDefinition.InternalName;
					action.InferPropertiesFromLayout(actionDefinition);
					this.AddNewChild(action);
				}
			}

			var actionsToRemove = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionActionNode> layoutActions = layoutElements.Children.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);

			foreach (var action in this.GetChildrenByType<DynamicLayoutActionNode>())
			{
				var actionCount = layoutActions
							.Where(v => v.InternalName == action.LayoutSlotName)
							.Count();

				//Action's slot is not in the layout
				if (actionCount == 0)
				{ actionsToRemove.Add(action); }
			}

			// Removals are gathered during the loop and applied afterward, so the children being
			// enumerated stay unchanged during it.
			this.Children.RemoveAll(actionsToRemove);
		}

		/// <summary>
		/// Follows the same add-then-prune steps as UpdateActionSlotsInLayout, for text blocks. A
		/// new text block also takes the slot name as its candidate internal name.
		/// </summary>
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (var actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				if (this.Children.All(layoutNode => !(layoutNode is TextBlockNode) || ((TextBlockNode)layoutNode).LayoutSlotName != actionDefinition.InternalName))
				{
					TextBlockNode action = new TextBlockNode(this, FormDesignerPart);
					action.LayoutSlotName = actionDefinition.InternalName;
					action.CandidateInternalName = actionDefinition.InternalName;
					this.AddNewChild(action);
				}
			}

			List<BaseDesignerNode> textsToRemove = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionTextblockNode> layoutTexts = layoutElements.Children.Where(v => v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);

			foreach (var txt in this.GetChildrenByType<TextBlockNode>())
			{
				int txtCount = layoutTexts
							.Where(v => v.InternalName == txt.LayoutSlotName)
							.Count();

				//Text block's slot is not in the layout
				if (txtCount == 0)
				{ textsToRemove.Add(txt); }
			}

			this.Children.RemoveAll(textsToRemove);
		}

		/// <summary>
		/// For each attributes definition in the layout, adds a new AttributesNode with that slot
		/// name. Unlike the slot methods above, it does not look for an existing AttributesNode for
		/// the slot first. The node is then filled with one child per included attribute, and the
		/// child's kind depends on the variable source.
		/// </summary>
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			var baseObject = GetBaseKBObjectFromParent();
			if (baseObject == null)
				return;

			var inference = (IStructureInference)ObjectStructureHelper.GetStructureInference(baseObject);
			List<AbstractAttribute> candidateAtts = inference.GetCandidateAttributes();

			foreach (var attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				#region Attributes

				//Default will be set as candidate attributes.

				var attsNode = new AttributesNode(this, FormDesignerPart)
				{
					LayoutSlotName = attsNodes.InternalName
				};

				this.AddNewChild(attsNode);

				// Which candidates are included depends on the definition's
				// AttributeImportInference: all of them, only those unused by variable children,
				// or none.
				var atts = ExtractAttributesToInclude(candidateAtts, attsNodes);

				//Add the attributes to the node

				DynamicLayoutVariableSourceEnum source = GetLayoutVariableSourceFromDataSource();

				foreach (var att in atts)
				{
					VariableNode slot = null;
					AttributeNode attNode = null;
					SDTVariableNode sdtNode = null;

					switch (source)
					{
						case DynamicLayoutVariableSourceEnum.Variable:
							// Variable source: a variable based on the attribute's key, with its
							// visibility taken from the attribute's VisibleDefault.
							slot = new VariableNode(attsNode, this.FormDesignerPart);
							slot.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
							slot.Visible = att.VisibleDefault;
							attsNode.AddNewChild(slot);
							break;

						case DynamicLayoutVariableSourceEnum.Attribute:
							attNode = new AttributeNode(attsNode, this.FormDesignerPart);
							attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
							attNode.Visible = att.VisibleDefault;
							attsNode.AddNewChild(attNode);
							break;

						case DynamicLayoutVariableSourceEnum.SDT:
							// SDT source: the child points at the SDT field by the attribute's
							// Name and not by a key.
							sdtNode = new SDTVariableNode(attsNode, this.FormDesignerPart);
							sdtNode.Field = att.Name;
							sdtNode.Visible = att.VisibleDefault;
							attsNode.AddNewChild(sdtNode);
							break;

						default:
							break;
					}
				}

				#endregion


			}
		}

		/// <summary>
		/// Adds one ActionsNode per actions definition in the layout, using the definition's
		/// InternalName as both its candidate name and its slot name.
		/// </summary>
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (var attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode attsNode;

				attsNode = new ActionsNode(this, FormDesignerPart);
				attsNode.CandidateInternalName = attsNodes.InternalName;
				attsNode.LayoutSlotName = attsNodes.InternalName;

				this.AddNewChild(attsNode);
			}
		}

		/// <summary>
		/// With All, the candidate list is returned as given. With Unused, candidates whose key a
		/// LayoutVariableNode child already references, either as Attribute or through an
		/// attribute-type BasedOn, are dropped; for example, candidates A,B,C and a variable on A
		/// give B,C. Candidates with a null BasedOn are kept. None or any other value yields an
		/// empty sequence.
		/// </summary>
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.All:
					return candidateAtts;

				case AttributeImportInferenceEnum.Unused:
					var usedAttsKeys = new BaseCollection<Jalnora.Udm.Framework.EntityKey>();
					foreach (LayoutVariableNode lv in GetChildrenByType<LayoutVariableNode>())
					{
						if (lv.Attribute != null)
							usedAttsKeys.Add(lv.Attribute.EntityKey);
						if (lv.BasedOn != null && lv.BasedOn.BasedOn == BasedOnType.Attribute)
							usedAttsKeys.Add(lv.BasedOn.ObjKey);
					}

					// The filter is lazy and runs when the caller enumerates it, against the keys
					// collected above.
					return candidateAtts.Where(att => ((att.BasedOn == null) || (!usedAttsKeys.Contains(att.BasedOn.ObjKey))));

				case AttributeImportInferenceEnum.None:
				default:
					return Enumerable.Empty<AbstractAttribute>();
			}
		}

		/// <summary>
		/// Resolves the object whose structure drives variable inference. Under a BaseGridNode
		/// parent only the grid's settings count, in the order BaseTrn, DataProvider, GridSDT.
		/// Otherwise this node's BaseTrn, DataProvider and BasedOnSDT are used in that order. Null
		/// means none is set. For example, a node outside a grid with both BaseTrn and DataProvider
		/// set resolves to the transaction.
		/// </summary>
		private KBObject GetBaseKBObjectFromParent()
		{
			BaseGridNode bgn;

			if (this.Parent is BaseGridNode)
			{ bgn = (this.Parent as BaseGridNode); }
			else
			{
				if (this.BaseTrn != null)
					return this.BaseTrn.GetKBObject(FormDesignerPart.Model);
				else
				{
					if (this.DataProvider != null)
						return this.DataProvider.GetKBObject(FormDesignerPart.Model);
					else
					{
						if (this.BasedOnSDT != null)
							return this.BasedOnSDT.GetKBObject(FormDesignerPart.Model);
						else
							return null;
					}
				}
			}

			if (bgn.BaseTrn != null)
				return bgn.BaseTrn.GetKBObject(FormDesignerPart.Model);
			else
			{
				if (bgn.DataProvider != null)
					return bgn.DataProvider.GetKBObject(FormDesignerPart.Model);
				else
				{
					if (bgn.GridSDT != null)
						return bgn.GridSDT.GetKBObject(FormDesignerPart.Model);
					else
						return null;
				}
			}
		}

		/// <summary>
		/// Follows the same precedence as GetBaseKBObjectFromParent but returns the kind of source.
		/// A base transaction maps to NoDatasource here, not to Trn, so under
		/// GetLayoutVariableSourceFromDataSource a transaction-based node falls back to
		/// DefaultSource.
		/// </summary>
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			if (this.Parent is BaseGridNode)
			{
				var bgn = (this.Parent as BaseGridNode);

				if (bgn.BaseTrn != null)
					return Datasource_Enum.NoDatasource;
				else
				{
					if (bgn.DataProvider != null)
						return Datasource_Enum.DataProvider;
					else
					{
						if (bgn.GridSDT != null)
							return Datasource_Enum.SDT;
						else
							return Datasource_Enum.NoDatasource;
					}
				}
			}

			if (this.BaseTrn != null)
				return Datasource_Enum.NoDatasource;
			else
			{
				if (this.DataProvider != null)
					return Datasource_Enum.DataProvider;
				else
				{
					if (this.BasedOnSDT != null)
						return Datasource_Enum.SDT;
					else
						return Datasource_Enum.NoDatasource;
				}
			}
		}

		/// <summary>
		/// Removes variable children whose non-empty slot name matches no layout variable
		/// definition. Slotless variables, such as the extra key variables from
		/// UpdateVariableContents, are kept.
		/// </summary>
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> varsToRemove = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionVariableNode> layoutVars = layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);

			foreach (var var in this.GetChildrenByType<LayoutVariableNode>())
			{
				//Variable has a slot that is not in the layout
				if (!string.IsNullOrEmpty(var.LayoutSlotName) && layoutVars.Where(v => v.InternalName == var.LayoutSlotName).Count() == 0)
				{ varsToRemove.Add(var); }
			}

			this.Children.RemoveAll(varsToRemove);
		}

		/// <summary>
		/// Creates a LayoutVariableNode for each layout variable definition that no child claims
		/// yet, inferring its properties from the data source's significant attributes. It then
		/// adds a slotless variable, marked SelectedKey, for every key attribute that no variable
		/// child references. For example, with keys Id and Line where the layout maps only Id, one
		/// extra node is added for Line.
		/// </summary>
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt)
		{
			foreach (var varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (this.Children.All((BaseDesignerNode tv) => (!(tv is LayoutVariableNode) || ((LayoutVariableNode)tv).LayoutSlotName != varDefinition.InternalName)))
				{
					LayoutVariableNode var = new LayoutVariableNode(this, this.FormDesignerPart);

					var.LayoutSlotName = varDefinition.InternalName;
					var.Source = GetLayoutVariableSourceFromDataSource();
					var.InferPropertiesFromDatasource(pkAtts, datt, iatt, candidateAttributes, varDefinition);

					this.AddNewChild(var);
				}
			}

			// Add other key veriables which where not mapped
			foreach (var pkAtt in pkAtts.Where(pk => !GetChildrenByType<LayoutVariableNode>()
				.Where(lv => lv.Attribute != null)
				.Select(lv => lv.Attribute.EntityKey)
				.Contains(pk.BasedOn.ObjKey)))
			{
				var var = new LayoutVariableNode(this, FormDesignerPart);
				var.Source = GetLayoutVariableSourceFromDataSource();
				var.BasedOn = pkAtt.BasedOn;
				var.Attribute = new KBObjectReference(pkAtt.BasedOn.ObjKey);
				var.SelectedKey = true;
				AddNewChild(var);
			}
		}

		/// <summary>
		/// An SDT source yields SDT variables and a data provider or transaction yields plain
		/// variables; NoDatasource and any other value use DefaultSource.
		/// </summary>
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum layoutSource = DefaultSource;

			Datasource_Enum dataSource = GetSelectedSourceFromParent();

			switch (dataSource)
			{
				case Datasource_Enum.SDT:
					layoutSource = DynamicLayoutVariableSourceEnum.SDT;
					break;

				case Datasource_Enum.DataProvider:
				case Datasource_Enum.Trn:
					layoutSource = DynamicLayoutVariableSourceEnum.Variable;
					break;
				case Datasource_Enum.NoDatasource:
				default:
					layoutSource = DefaultSource;
					break;
			}

			return layoutSource;
		}

		/// <summary>
		/// Always produces the detail form; grid forms are built through GetGridAbstractWebForm.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)

		{
			return GetDetailAbstractWebForm(webFormPart);
		}

		/// <summary>
		/// Expects the parent to be a BaseGridNode, since the cast result is used without a check.
		/// The SDT collection name is passed only for SDT grids and is null otherwise, and row
		/// selection follows the grid's own setting.
		/// </summary>
		public string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)(DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>()).RootElement;

			Dictionary<string, string> dynamicLayoutUsedMethods = GetMethodNameTransformationMap(layoutRootNode);

			BaseGridNode grid = (this.Parent as BaseGridNode);

			string sdtArrayDataPropertyName = null;
			bool showRowSeeleection = false;

			if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				sdtArrayDataPropertyName = grid.GetSDTCollection();
			}

			showRowSeeleection = grid.ShouldIncludeRowSelection();

			return layoutRootNode.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, orders, conditions, maxRows, sdtArrayDataPropertyName, showRowSeeleection, dynamicLayoutUsedMethods);
		}

		internal string GetDetailAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)(DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>()).RootElement;

			Dictionary<string, string> dynamicLayoutUsedMethods = GetMethodNameTransformationMap(layoutRootNode);

			return layoutRootNode.GetDetailAbstractWebForm(dynamicLayoutUsedMethods, this, this.FormDesignerPart.RootElement as WebFormNode);
		}

		/// <summary>
		/// Builds the renames from event names in the layout to names in the generated panel. Under
		/// a grid, each layout standard method whose InternalId the grid also defines is mapped to
		/// the grid's event name. Each dynamic method then maps its layout event name to this
		/// node's event name. Dictionary.Add throws ArgumentException if two entries produce the
		/// same source name.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
		{
			var methodNameSourceToTargetMap = new Dictionary<string, string>();

			//Parent Standard Methods (if any)
			if (this.Parent is BaseGridNode)
			{
				IDictionary<string, MethodDefAttribute> parentEvents = this.Parent.GetMethodDefinitionDictionary();

				foreach (MethodDefAttribute layoutDefinitionEvent in layoutRootNode.GetMethodDefinitionDictionary().Values)
				{
					//Is parent method already defined?
					if (parentEvents.ContainsKey(layoutDefinitionEvent.InternalId))
					{
						methodNameSourceToTargetMap.Add(layoutRootNode.GetEventNameFromId(layoutDefinitionEvent.InternalId), this.Parent.GetEventNameFromId(layoutDefinitionEvent.InternalId));
					}
				}
			}

			//Dynamic Methods
			foreach (MethodDefAttribute layoutEvent in GetDynamicMethods())
			{
				LayoutDefinitionEventNode layoutDefinitionEvent = layoutRootNode.GetLayoutDefinitionEventNode(layoutEvent.InternalId);

				methodNameSourceToTargetMap.Add(layoutDefinitionEvent.GetEventNameFromId("Event"), this.GetEventNameFromId(layoutEvent.InternalId));
			}

			return methodNameSourceToTargetMap;
		}

		/// <summary>
		/// Inside a grid only the open-layout command is offered; elsewhere the layout can also be
		/// changed.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.Parent is BaseGridNode)
			{
				yield return new CommandOpenLayout();
			}
			else
			{
				yield return new CommandChangeLayout();
				yield return new CommandOpenLayout();
			}
		}

		/// <summary>
		/// Yields only LayoutVariableNode, although the sync methods also add action, text block,
		/// attributes and actions children in code.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			yield return typeof(LayoutVariableNode);
		}

		#region IDynamicMethodGenerator Members

		/// <summary>
		/// Produces one method definition per layout event. The three transformation maps are
		/// filled by the layout root for this node and turn the event's name pattern into the final
		/// generated name. Events flagged IncludeOnlyIfGridElementsAreSelectable are kept only when
		/// the parent grid has row selection.
		/// </summary>
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			var dynamicMethods = new BaseCollection<MethodDefAttribute>();
			var layoutRoot = (LayoutDefinitionRootNode)GetLayoutDefinitionUIElements().FormDesignerPart.RootElement;
			var controlsTransformationMap = new Dictionary<string, string>();
			var variablesTransformationMap = new Dictionary<string, string>();
			var auxiliarVariablesTransformationMap = new Dictionary<string, string>();

			layoutRoot.GetControlsAndVariablesTransformationMap(this, controlsTransformationMap, variablesTransformationMap, auxiliarVariablesTransformationMap);

			foreach (var eventNode in layoutRoot.GetLayoutDefinitionEventNodes())
			{
				// The parent is cast and queried only for flagged events; outside a BaseGridNode
				// the cast yields null.
				if (!eventNode.IncludeOnlyIfGridElementsAreSelectable || ((this.Parent as BaseGridNode)).ShouldIncludeRowSelection())
				{
					MethodDefAttribute evd = new MethodDefAttribute(eventNode.MethodName, eventNode.MethodType, eventNode.MethodVisibilityTypeEnum,
						eventNode.GetFinalGenerationEventNamePattern(controlsTransformationMap, variablesTransformationMap, auxiliarVariablesTransformationMap), false);
					dynamicMethods.Add(evd);
				}
			}
			return dynamicMethods;
		}

		/// <summary>
		/// Looks up the layout event by the method's InternalId and returns its user-defined
		/// source, after the layout root has mapped names for this node.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string sourceId = method.InternalId;

			LayoutDefinitionUIElementsNode uiElements = this.GetLayoutDefinitionUIElements();

			LayoutDefinitionEventNode layoutDefinitionEvent = (uiElements.Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(sourceId);

			string source = (uiElements.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutDefinitionEvent.GetUserDefinedEventSource(), this);

			return source;
		}

		/// <summary>
		/// Maps a standard layout event's source in the same way as GetMethod, but looks it up by
		/// event id.
		/// </summary>
		public string GetStandardMethodSource(string eventId)
		{
			LayoutDefinitionRootNode layoutDefinitionRoot = (LayoutDefinitionRootNode)(this.GetLayoutDefinitionUIElements().FormDesignerPart.RootElement);
			return layoutDefinitionRoot.GetMappedSource(layoutDefinitionRoot.GetStandardEventNameSourceFromId(eventId), this);
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			//Allow Dynamic Layout to change method signature (e.g. Grid.Load() event only has ()).
			return false;
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Declares one protected variable per auxiliary variable of the layout. The doubled braces
		/// produce literal braces, so an auxiliary variable named Count becomes the pattern
		/// "{InternalName}_Count".
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			var layoutRoot = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			var auxVars = layoutRoot.GetAuxiliarVariables();
			var varDefinitions = new Collection<VariableDefAttribute>();

			foreach (var v in auxVars)
			{
				varDefinitions.Add(new VariableDefAttribute(v.Name, VariableVisibilityType_Enum.Protected, string.Format("{{InternalName}}_{0}", v.Name), false));
			}

			return varDefinitions;
		}

		/// <summary>
		/// Lazily yields the panel's concrete variables. When BasedOnSDT is set, it first yields a
		/// variable typed from that SDT under the "SDTVariable" id declared on the class. It then
		/// yields a clone of each auxiliary layout variable into varPart, keyed by the same name
		/// GetDynamicVariables uses.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.BasedOnSDT != null)
			{
				var variable = new Jalnora.Genexus.Common.Variable(varPart);

				var sdtObject = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);

				SDT sdt = sdtObject as SDT;

				variable.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(sdt, (Jalnora.Genexus.Common.eDBType)254));
				yield return new FormVariable(variable, "SDTVariable");
			}

			var layoutRoot = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

			foreach (var v in layoutRoot.GetAuxiliarVariables())
			{
				yield return new FormVariable((Jalnora.Genexus.Common.Variable)v.Clone(varPart), (string)v.Name);
			}
		}

		#endregion

		#region ICanDeleteChildNode Members

		/// <summary>
		/// Only slotless variables, such as the extra key variables, can be deleted; children bound
		/// to a layout slot cannot.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return child is LayoutVariableNode && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);

			/*
			It makes no sense to delete parameters from here as this code represents nodes built from the layout.
			If the developer duplicates the layout instance and deletes a variable, the mapping won't be right.
			If he deletes it here, the node would be recreated the next time the layout is loaded.			 
			 */
		}

		#endregion

		/// <summary>
		/// Resolves the generated name of the SDT variable declared on the class.
		/// </summary>
		internal string GetSDTVariableName()
		{
			return (string)this.GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Returns the UI elements child of the layout root; every slot sync and method lookup
		/// reads definitions from it.
		/// </summary>
		internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
		{
			var layoutRoot = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			return layoutRoot.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		public string GetGridControlName()
		{
			return (string)this.Parent.GetControlNameFromId("Grid");
		}

		/// <summary>
		/// Built directly from InternalName; for a node named Content1 this gives
		/// "Content1_UserRegion".
		/// </summary>
		public string GetUserRegionControlName()
		{
			return (string)(this.InternalName + "_UserRegion");
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return (string)GetVariableNameFromId(id);
		}

		/// <summary>
		/// Prefixes the layout control name with the parent's internal name; parent Grid1 and
		/// layout name Title give "Grid1_Title".
		/// </summary>
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return (string)(this.Parent.InternalName + "_" + layoutName);
		}

		/// <summary>
		/// The returned list won't include nodes just have inserted 
		/// in the Dynamic Layout Template because they don't
		/// have element to map to in the generated panel.
		/// </summary>
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			// The filter is a non-empty LayoutSlotName, so slotless children such as added key
			// variables are left out as well.
			return Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName))
				.Cast<IDynamicLayoutContentNode>();
		}

		public string GetMultirowIsSelectedVariableName()
		{
			return (Parent.GetVariableNameFromId("ItemSelected"));
		}

		public bool ImplementsGrid()
		{
			return Parent is BaseGridNode;
		}

		/// <summary>
		/// Resolves the div declared on the class for controls that the layout does not place.
		/// </summary>
		public string GetInvisibleControlsSectionName()
		{
			return (this.GetControlNameFromId("InvisibleControlsSection"));
		}

		/// <summary>
		/// Items that are in the WebForm but do not appear in the Layout.
		/// </summary>
		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			// Takes variable children that have no slot or whose slot is missing from
			// slotsInWebForm, and returns the names of their attributes, skipping those with no
			// attribute. For example, with slots {A} and variables on A, B (Price) and a slotless
			// one (Id), the result is Price, Id.
			return this.GetChildrenByType<LayoutVariableNode>()
				.Where(lv => string.IsNullOrEmpty(lv.LayoutSlotName) || !slotsInWebForm.Contains(lv.LayoutSlotName))
				.Select(lv => lv.Attribute != null ? lv.Attribute.GetName(this.FormDesignerPart.Model) : null)
				.Where(n => !string.IsNullOrEmpty(n));
		}

		/// <summary>
		/// Applies the same slot test as GetInvisibleAttributes, but keeps only variables with the
		/// Variable source and returns their generated variable names.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return this.GetChildrenByType<LayoutVariableNode>()
				.Where(lv => string.IsNullOrEmpty(lv.LayoutSlotName) || !slotsInWebForm.Contains(lv.LayoutSlotName))
				.Where(lv => lv.Source == DynamicLayoutVariableSourceEnum.Variable)
				.Select(lv => (string)lv.GetVariableNameFromId("Variable"))
				.Where(n => !string.IsNullOrEmpty(n));
		}

		/// <summary>
		/// Both grid queries here expect a BaseGridNode parent, since the cast result is used
		/// without a check.
		/// </summary>
		public bool HasRowSelection()
		{
			return ((this.Parent as BaseGridNode).ShouldIncludeRowSelection());
		}

		public bool HasActions()
		{
			return !((this.Parent as BaseGridNode).GetAllActions()).IsEmpty();
		}

		/// <summary>
		/// Plain accessors for the column properties; when a property is unset, its value comes
		/// from the layout through GetDefaultValue.
		/// </summary>
		public int GetColumnsExtraSmall()
		{
			return this.ColumnsExtraSmall;
		}

		public int GetColumnsSmall()
		{
			return this.ColumnsSmall;
		}

		public int GetColumnsMedium()
		{
			return this.ColumnsMedium;
		}

		public int GetColumnsLarge()
		{
			return this.ColumnsLarge;
		}

		/// <summary>
		/// Returns a fixed help page identifier for this node.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20896;
		}
	}
}
