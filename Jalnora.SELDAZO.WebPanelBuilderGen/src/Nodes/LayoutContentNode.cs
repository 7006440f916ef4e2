/*
 * Binds a designed web panel, or one item of a grid, to a separate layout web panel referenced by
 * DynamicLayout, and keeps this node's children in step with that layout's slots. When the
 * layout's structure version differs from the stored one, OnDynamicLayoutChanged creates and
 * removes variable, action, text block, image and section children, reorders them to layout order
 * and records the version. The data source is the parent grid's base transaction, data provider or
 * SDT, or this node's own when it is not under a grid. That source decides which attributes are
 * inferred and whether slot variables become attributes, variables or SDT fields. Form, event and
 * variable generation is handed to the layout's root node, together with maps that rename layout
 * names to this node's generated names. Responsive column counts take their defaults from the
 * layout's grid custom properties, and paging properties from shared content-page helpers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using PagingMode = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PagingMode;
using Messages = LanviRa.Resources.Messages;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The MethodDef, VariableDef and ControlDef names carry the {InternalName} placeholder, so
	/// each content instance gets its own toggle event, SDT variable and invisible-controls table;
	/// GetSDTVariableName and GetInvisibleControlsSectionName look these up by the same ids.
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LayoutContent", CaptionProperties = "DynamicLayout", InternalNameVisible = false, ManagesChildrenSet = true)]
	[ChildDefinition(typeof(LayoutVariableNode), true, true)]
	[ChildDefinition(typeof(DynamicLayoutActionNode), true, true)]
	[ChildDefinition(typeof(TextBlockNode), true, true)]
	[ChildDefinition(typeof(ImageNode), true, true)]
	[ChildDefinition(typeof(ActionsNode), true, true)]
	[ChildDefinition(typeof(AttributesNode), true, true)]
	[ChildDefinition(typeof(CollectionViewNode), true, true)]
	[MethodDef(EventsInternalId.SwitchToGridView, MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	[ControlDef(ControlsId.InvisibleControlsSection, ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "{InternalName}_InvisibleControlsSection", true)]
	public class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator,
		ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IGridElementContent, IContentPageProperties
	{
		/// <summary>
		/// The id here keys both the MethodDef attribute on the class and the implementer attribute
		/// on GenerateSwitchGridViewCode, so the two must stay equal.
		/// </summary>
		internal static class EventsInternalId
		{
			public const string SwitchToGridView = "SwitchToGridView";
		}

		public LayoutContentNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Rows per page; GetPagingMode treats zero or a negative count as no paging.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[System.ComponentModel.Description("Rows Per Page")] 
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}
		
		/// <summary>
		/// Visible only as resolved against Page, and read by GetPagingMode only when Page is above
		/// zero.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]    
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

		/// <summary>
		/// Example: Page = 10 with InfiniteScrolling gives "InfiniteScrolling"; Page = 0 with
		/// InfiniteScrolling, or any page size with another mode, gives "OnePageAtATime".
		/// </summary>
		public string GetPagingMode()
		{
			if (Page > 0 && PagingMode == PagingMode.InfiniteScrolling)
				return "InfiniteScrolling";
			
			return "OnePageAtATime";
		}

		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]    
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		/// <summary>
		/// Every value other than Form maps to "Grid", so a new ScrollBar member would also come
		/// out as "Grid".
		/// </summary>
		public string GetScrollBar()
		{
			if (ScrollBar != ScrollBar.Form)
				return "Grid";

			return "Form";
		}

		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]   
		[NodePropertyDefinition]  
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}
		
		/// <summary>
		/// Only the direct parent is checked, so this is null whenever the content is not placed
		/// straight under a grid node.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		/// <summary>
		/// Until a layout is chosen the caption is the internal name; afterwards it reads, for
		/// example, "Content (ProductCard)", using the layout object's name in the model.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (DynamicLayout == null)
					return base.InternalName;
				else
					return "Content (" + DynamicLayout.GetName(FormDesignerPart.Model) + ")";
			}
		}

		/// <summary>
		/// Keys the ControlDef attribute on the class and the lookup in
		/// GetInvisibleControlsSectionName.
		/// </summary>
		internal static class ControlsId
		{
            public const string InvisibleControlsSection = "InvisibleControlsSection";
        }

		[NodePropertyDefinition]
		[System.ComponentModel.ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.SoftReference)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			// Resetting the stored version to -1 forces the next OnDynamicLayoutChanged to resync
			// even when the new layout has the same structure version as the old one, as long as
			// that version is not -1 itself.
			set 
			{ 
				SetPropertyValue("DynamicLayout", value);
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// Read by GetLayoutVariableSourceFromDataSource when the resolved source is a transaction,
		/// or a data source kind its switch does not list; data providers and SDTs override it.
		/// </summary>
		[NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
			set { SetPropertyValue("DefaultSource", value); }
		}

		// Outside a grid the layout's variables are plain form variables; in a grid they belong to
		// the grid's lines.
		public bool GeneratesPlainVars
		{
			get { return GetParent<BaseGridNode>() == null; }
		}

		/// <summary>
		/// One of three source references checked in the order BaseTrn, DataProvider, BasedOnSDT
		/// when the content is not directly under a grid.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		/// <summary>
		/// The four column counts share one rule: visible only when the layout's grid is not
		/// rendered as FlexGrid, with defaults read from that grid's multi_columns_* custom
		/// properties.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// When set, GetVariables adds the SDTVariable typed from this SDT, and
		/// GetSelectedSourceFromParent uses its object type to tell SDT from CollectionTransaction.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference BasedOnSDT
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("BasedOnSDT");
			}
			set
			{
				SetPropertyValue("BasedOnSDT", value);
			}
		}

		/// <summary>
		/// Dereferences BasedOnSDT directly; GetVariables reads it only after checking BasedOnSDT
		/// is set.
		/// </summary>
		public KBObject BasedOnSDTObject
		{
			get { return KBObject.Get(Model, this.BasedOnSDT.EntityKey); }
		}

		/// <summary>
		/// Structure version of the layout at the last sync; compared and updated by
		/// OnDynamicLayoutChanged and reset to -1 by the DynamicLayout setter.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// Properties not named in the switch fall through to visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsLarge":
				case "ColumnsMedium":
					return GetDynamicLayoutUsesResponsiveGrid();
				case "DataProvider":
				case "BaseTrn":
				case "BasedOnSDT":
					// Source properties are hidden only under a LayoutGridNode parent; under other
					// parents, including other kinds of grid, they stay visible.
					return Parent is LayoutGridNode ? false : true;
				case "LastDynamicLayoutStructureVersionNumber":
					// Internal bookkeeping for the sync, kept out of the property grid.
					return false;
				case "PagingMode":
				case "Page":
				case "PageOptions":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
			}

			return true;
		}

		/// <summary>
		/// Loads the layout's web form XML, takes the first grid element, parses its
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute as a second XML document of Property entries
		/// with Name and Value, and looks for the SflRender property. A missing layout, grid,
		/// attribute or property all give true.
		/// </summary>
		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			WebPanel layoutObject = (WebPanel)DynamicLayout?.GetKBObject(this.FormDesignerPart.Model);
			if (layoutObject != null)
			{
				string webpanelXML = layoutObject.Parts.Get<WebFormPart>().EditableContent;
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(webpanelXML);
				XmlAttribute att = doc.SelectSingleNode("//grid")?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (att != null)
				{
					string customProps = att.Value;
					XmlDocument customPropsDoc = new XmlDocument();
					customPropsDoc.LoadXml(customProps);
					XmlNode propValueNode = customPropsDoc.SelectSingleNode("//Property/Name[text()='SflRender']");
					if (propValueNode != null)
					{
						// Example: a Property with Name SflRender and Value FlexGrid gives false
						// and hides the column counts; any other Value gives true.
						return propValueNode.ParentNode.SelectSingleNode("./Value").InnerText != "FlexGrid";
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returning false with a null value leaves the default for unlisted properties to the
		/// caller.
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
				case "Page":
				case "PageOptions":
				case "PagingMode":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Same lookup as GetDynamicLayoutUsesResponsiveGrid, but for the named property. Example:
		/// multi_columns_md with Value 3 gives 3; a missing layout, grid, attribute or property
		/// gives 1. A Value that is not an integer makes int.Parse throw FormatException.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			WebPanel layoutObject = (WebPanel)DynamicLayout?.GetKBObject(this.FormDesignerPart.Model);
			if (layoutObject != null)
			{
				string webpanelXML = layoutObject.Parts.Get<WebFormPart>().EditableContent;
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(webpanelXML);
				XmlAttribute att = doc.SelectSingleNode("//grid")?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (att != null)
				{
					string customProps = att.Value;
					XmlDocument customPropsDoc = new XmlDocument();
					customPropsDoc.LoadXml(customProps);
					XmlNode propValueNode = customPropsDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (propValueNode != null)
					{
						return int.Parse(propValueNode.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			return 1;
		}

		/// <summary>
		/// Fails with an error when the layout reference does not resolve, and when the layout was
		/// built for a different web form generator than this panel; only the first error carries a
		/// designer position.
		/// </summary>
		protected override bool InternalValidateData(Artech.Common.Diagnostics.OutputMessages output)
		{
		 	WebFormNode webFormRootElement = FormDesignerPart.RootElement as WebFormNode;
			WebPanel layoutObject = (WebPanel) DynamicLayout?.GetKBObject(FormDesignerPart.Model);
			if (layoutObject == null)
			{
				output.Add(new Artech.Common.Diagnostics.OutputError(Messages.DynamicLayoutDoesNotExist, Artech.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			LayoutDefinitionRootNode layoutRootElement = layoutObject.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
			// The message receives the layout's generator first and this panel's second.
			if(webFormRootElement.WebFormGenerator != layoutRootElement.WebFormGenerator)
            {
				output.Add(new Artech.Common.Diagnostics.OutputError(
					string.Format(Messages.DynamicLayoutWithWebFormGeneratorCannotBeUsed, layoutRootElement.WebFormGenerator,  webFormRootElement.WebFormGenerator)));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sync entry point; a matching version makes the call a no-op, so repeated calls cost only
		/// the lookup until the layout's structure changes.
		/// </summary>
		public void OnDynamicLayoutChanged()
		{
			WebPanel layoutObject = (WebPanel)DynamicLayout?.GetKBObject(this.FormDesignerPart.Model);
			// A content whose layout is not chosen yet, or was deleted since, has no slots to follow.
			if (layoutObject == null)
				return;
			LayoutDefinitionRootNode layoutRootElement = layoutObject.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
			if (layoutRootElement.StructureVersionNumber != LastDynamicLayoutStructureVersionNumber)
			{
				// Slot children are created and dropped first so that ReorderContentNodes sees the
				// final set; the version is stored last, after all updates have run.
				LayoutDefinitionUIElementsNode uiElementsNode = layoutRootElement.GetChildByType<LayoutDefinitionUIElementsNode>();
				UpdateVariableSlotsInLayout(uiElementsNode);
				UpdateActionSlotsInLayout(uiElementsNode);
				UpdateTextblockSlotsInLayout(uiElementsNode);
				UpdateImageSlotsInLayout(uiElementsNode);
				UpdateAttributesSectionsInLayout(uiElementsNode);
				UpdateActionsSectionsInLayout(uiElementsNode);
				ReorderContentNodes(uiElementsNode);
				LastDynamicLayoutStructureVersionNumber = layoutRootElement.StructureVersionNumber;
			}
		}

		/// <summary>
		/// Takes every slot-content child out, re-adds one per layout element in the layout's
		/// order, matched by slot name to the element's internal name, then appends those with an
		/// empty slot name. Other children keep their places ahead of the re-added ones. Example:
		/// layout A, B and children B, A, free give A, B, free. A non-empty slot name that matches
		/// no layout element is not re-added.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> oldContentNodes = new List<BaseDesignerNode>();
			foreach (BaseDesignerNode node in Children.Where(n => n is IDynamicLayoutContentNode))
			{
				oldContentNodes.Add(node);
			}
			Children.RemoveAll(oldContentNodes);
			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				Children.Add(oldContentNodes.FirstOrDefault(n => (n as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName));
			}
			Children.AddRange(oldContentNodes.Where(c => String.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)));
		}

		/// <summary>
		/// Candidate attributes come from the structure inference of the base object, and key,
		/// description and image attributes only when there are candidates. With no base object the
		/// lists stay empty and datt and iatt stay null, so slot variables are still created, only
		/// without inference.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<AbstractAttribute> pkAtts = new List<AbstractAttribute>();
			AbstractAttribute datt = null;
			AbstractAttribute iatt = null;
			List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();
			KBObject basedOnSDT = this.GetBaseKBObjectFromParent();

			if (basedOnSDT != null)
			{
				IStructureInference inference = ObjectStructureHelper.GetStructureInference(basedOnSDT);
				candidateAttributes = inference.GetCandidateAttributes();

				if (candidateAttributes != null && candidateAttributes.Count > 0)
					inference.GetSignificantAttributes(out pkAtts, out datt, out iatt);
			}

			UpdateVariableContents(candidateAttributes, layoutElements, pkAtts, datt, iatt);
			RemoveInvalidVariableNodes(layoutElements);
		}

		/// <summary>
		/// Both helpers dereference DynamicLayout without a null check, so they need a layout that
		/// resolves.
		/// </summary>
		internal object GetFreeStyleGridItemRootControlName()
		{
			return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootControlName(this);
		}

		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootClasses();
		}

		/// <summary>
		/// Adds a DynamicLayoutActionNode, seeded from the definition, for each layout action
		/// lacking a child with that slot name, then drops action children whose slot name matches
		/// no layout action anymore.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{

			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				if (Children.All(tv => !(tv is DynamicLayoutActionNode) || (tv as DynamicLayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
				{
					DynamicLayoutActionNode var = new DynamicLayoutActionNode(this, FormDesignerPart);
					var.LayoutSlotName = actionDefinition.InternalName;
					var.InferPropertiesFromLayout(actionDefinition);
					AddNewChild(var);
				}
			}

			List<BaseDesignerNode> invalidVariableNodeChildren = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionActionNode> layoutActionDefinitions = layoutElements.Children.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);
			foreach (DynamicLayoutActionNode var in GetChildrenByType<DynamicLayoutActionNode>())
			{
				if (layoutActionDefinitions.Where(v => v.InternalName == var.LayoutSlotName).Count() == 0)
					invalidVariableNodeChildren.Add(var);
			}
			Children.RemoveAll(invalidVariableNodeChildren);
		}

		/// <summary>
		/// Same two passes for text blocks; a new text block also takes the slot name as its
		/// candidate internal name.
		/// </summary>
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionTextblockNode txtDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				if (Children.All(layoutNode => !(layoutNode is TextBlockNode) ||
											   (layoutNode as TextBlockNode).LayoutSlotName != txtDefinition.InternalName))
				{
                    TextBlockNode newTextBlock = new TextBlockNode(this, FormDesignerPart);
					newTextBlock.LayoutSlotName = txtDefinition.InternalName;
					newTextBlock.CandidateInternalName = txtDefinition.InternalName;
					AddNewChild(newTextBlock);
				}
			}

            List<BaseDesignerNode> invalidTxtNodeChildren = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionTextblockNode> layoutTxtDefinitions = layoutElements.Children.OfType<LayoutDefinitionTextblockNode>();
			foreach (TextBlockNode txt in GetChildrenByType<TextBlockNode>())
			{
                if (layoutTxtDefinitions.Where(v => v.InternalName == txt.LayoutSlotName).Count() == 0)
                    invalidTxtNodeChildren.Add(txt);
            }
            Children.RemoveAll(invalidTxtNodeChildren);
		}

        /// <summary>
        /// Images run removal before creation, the reverse of text blocks, which ends in the same
        /// set of children.
        /// </summary>
        private void UpdateImageSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            IEnumerable<LayoutDefinitionImageNode> layoutImageDefinitions = layoutElements.Children.OfType<LayoutDefinitionImageNode>();

			Children.RemoveAll(new List<BaseDesignerNode>(GetChildrenByType<ImageNode>().Where(img => !layoutImageDefinitions.Any(v => v.InternalName == img.LayoutSlotName))));

			foreach (LayoutDefinitionImageNode txtDefinition in layoutElements.GetChildrenByType<LayoutDefinitionImageNode>())
			{
				if (Children.All(layoutNode => !(layoutNode is ImageNode) ||
											   (layoutNode as ImageNode).LayoutSlotName != txtDefinition.InternalName))
				{
					ImageNode newImage = new ImageNode(this, FormDesignerPart);
					newImage.LayoutSlotName = txtDefinition.InternalName;
					newImage.CandidateInternalName = txtDefinition.InternalName;
					AddNewChild(newImage);
				}
			}
		}

		/// <summary>
		/// Each layout attributes section gets a new AttributesNode filled with one child per
		/// included attribute. The child kind follows the variable source: Attribute gives an
		/// AttributeNode on the attribute, Variable gives a VariableNode based on it, SDT gives an
		/// SDTVariableNode with the attribute name as its field. Each child starts with the
		/// attribute's default visibility.
		/// </summary>
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject basedOnObj = GetBaseKBObjectFromParent();
			// Falls back to an empty list when there is no base object or its inference is null,
			// so ExtractAttributesToInclude never sees null.
			List<AbstractAttribute> candidateAtts = (basedOnObj == null ? null : ObjectStructureHelper.GetStructureInference(basedOnObj)?.GetCandidateAttributes()) ?? new List<AbstractAttribute>();
			foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{

				AttributesNode attributeNode = new AttributesNode(this, FormDesignerPart);
				attributeNode.LayoutSlotName = attsNodes.InternalName;
				AddNewChild(attributeNode);

				IEnumerable<AbstractAttribute> attsToInclude = ExtractAttributesToInclude(candidateAtts, attsNodes);
				DynamicLayoutVariableSourceEnum src = GetLayoutVariableSourceFromDataSource();
				foreach (AbstractAttribute att in attsToInclude)
				{
					switch (src)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							{
								AttributeNode attNode = new AttributeNode(attributeNode, FormDesignerPart);
								attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
								attNode.Visible = att.VisibleDefault;
								attributeNode.AddNewChild(attNode);
								break;
							}
						case DynamicLayoutVariableSourceEnum.Variable:
							{
								VariableNode varNode = new VariableNode(attributeNode, FormDesignerPart);
								varNode.BasedOn = new SELDAZO.Common.Types.BasedOnReference(att.BasedOn.ObjKey);
								varNode.Visible = att.VisibleDefault;
								attributeNode.AddNewChild(varNode);
								break;
							}
						case DynamicLayoutVariableSourceEnum.SDT:
							{
								SDTVariableNode varNode = new SDTVariableNode(attributeNode, FormDesignerPart);
								varNode.Field = att.Name;
								varNode.Visible = att.VisibleDefault;
								attributeNode.AddNewChild(varNode);
								break;
							}
					}
				}
			}
		}

		/// <summary>
		/// One ActionsNode per layout actions section, named and slotted after the section.
		/// </summary>
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode actionsNodes in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actionsNode = new ActionsNode(this, FormDesignerPart);
				actionsNode.CandidateInternalName = actionsNodes.InternalName;
				actionsNode.LayoutSlotName = actionsNodes.InternalName;
				AddNewChild(actionsNode);
			}
		}

		/// <summary>
		/// All passes every candidate; Unused keeps candidates whose BasedOn key no
		/// LayoutVariableNode uses, either as its Attribute or as an attribute-based BasedOn, and
		/// keeps candidates with no BasedOn; None and any other value give nothing. Example:
		/// candidates CustomerId and CustomerName with a slot variable on CustomerId make Unused
		/// yield only CustomerName.
		/// </summary>
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			AttributeImportInferenceEnum attsImport = attsNodes.AttributeImportInference;
			IEnumerable<AbstractAttribute> result;
			switch (attsImport)
			{
				case AttributeImportInferenceEnum.All:
					{
						result = candidateAtts;
						break;
					}
				case AttributeImportInferenceEnum.Unused:
					{
						BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
						foreach (LayoutVariableNode var in GetChildrenByType<LayoutVariableNode>())
						{
							if (var.Attribute != null)
							{
								usedAttsKeys.Add(var.Attribute.EntityKey);
							}
							if (var.BasedOn != null && var.BasedOn.BasedOn == SELDAZO.Common.Types.BasedOnType.Attribute)
							{
								usedAttsKeys.Add(var.BasedOn.ObjKey);
							}
						}
						// Evaluated lazily, after usedAttsKeys is filled.
						result = candidateAtts.Where(att => att.BasedOn == null || !usedAttsKeys.Contains(att.BasedOn.ObjKey));
						break;
					}
				case AttributeImportInferenceEnum.None:
				default:
					{
						result = System.Linq.Enumerable.Empty<AbstractAttribute>();
						break;
					}
			}
			return result;
		}

		/// <summary>
		/// A direct grid parent supplies the source in the order BaseTrn, DataProvider, SdtOrBC;
		/// otherwise this node's BaseTrn, DataProvider and BasedOnSDT are tried in that order. Null
		/// when none is set.
		/// </summary>
		private KBObject GetBaseKBObjectFromParent()
		{
			if (Parent is BaseGridNode)
			{
				BaseGridNode parentGrid = (Parent as BaseGridNode);
				if (parentGrid.BaseTrn != null)
					return parentGrid.BaseTrn.GetKBObject(FormDesignerPart.Model);
				else if (parentGrid.DataProvider != null)
					return parentGrid.DataProvider.GetKBObject(FormDesignerPart.Model);
				else if (parentGrid.SdtOrBC != null)
					return parentGrid.SdtOrBC.GetKBObject(FormDesignerPart.Model);
			}
			else
			{
				if (this.BaseTrn != null)
					return this.BaseTrn.GetKBObject(FormDesignerPart.Model);
				else if (this.DataProvider != null)
					return this.DataProvider.GetKBObject(FormDesignerPart.Model);
				else if (BasedOnSDT != null)
					return BasedOnSDT.GetKBObject(FormDesignerPart.Model);
			}

			return null;
		}

		/// <summary>
		/// Mirrors GetBaseKBObjectFromParent, with the SDT-or-collection reference split by object
		/// type: an SDT gives SDT and a transaction gives CollectionTransaction. When nothing
		/// matches, the result is Transaction, which sends GetLayoutVariableSourceFromDataSource to
		/// DefaultSource.
		/// </summary>
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			if (Parent is BaseGridNode)
			{
				BaseGridNode parentGrid = (Parent as BaseGridNode);
				if (parentGrid.BaseTrn != null)
					return Datasource_Enum.Transaction;
				else if (parentGrid.DataProvider != null)
					return Datasource_Enum.DataProvider;
				else if (parentGrid.SdtOrBC != null && parentGrid.SdtOrBC.Type == ObjClass.SDT)
					return Datasource_Enum.SDT;
				else if (parentGrid.SdtOrBC != null && parentGrid.SdtOrBC.Type == ObjClass.Transaction)
					return Datasource_Enum.CollectionTransaction;
			}
			else
			{
				if (this.BaseTrn != null)
					return Datasource_Enum.Transaction;
				else if (this.DataProvider != null)
					return Datasource_Enum.DataProvider;
				else if (BasedOnSDT != null && BasedOnSDT.Type == ObjClass.SDT)
					return Datasource_Enum.SDT;
				else if (BasedOnSDT != null && BasedOnSDT.Type == ObjClass.Transaction)
					return Datasource_Enum.CollectionTransaction;
			}

			return Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Transaction;
		}

        /// <summary>
        /// Variables with an empty slot name are never removed here; only slot-bound ones whose
        /// slot vanished from the layout are.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> toDelete = new List<BaseDesignerNode>();

			IEnumerable<LayoutDefinitionVariableNode> layoutVariableDefinitions = layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);
			foreach (LayoutVariableNode var in GetChildrenByType<LayoutVariableNode>())
			{
				if (!String.IsNullOrEmpty(var.LayoutSlotName) && !layoutVariableDefinitions.Any(v => v.InternalName == var.LayoutSlotName))
					toDelete.Add(var);
			}
            Children.RemoveAll(toDelete);
        }

        /// <summary>
        /// First pass: each layout variable definition with no matching child gets a
        /// LayoutVariableNode whose source and properties are inferred from the data source. For
        /// the Variable source the candidate name is the based-on attribute's name, else the slot
        /// name. Second pass: each key attribute no LayoutVariableNode already references gets a
        /// slotless variable marked SelectedKey. Having no slot, these go to the end in
        /// ReorderContentNodes and count as outside the web form for GetInvisibleAttributes and
        /// GetInvisibleVariables.
        /// </summary>
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt)
		{
			foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (Children.All(tv => !(tv is LayoutVariableNode) || (tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
				{
					LayoutVariableNode var = new LayoutVariableNode(this, FormDesignerPart);
					var.LayoutSlotName = varDefinition.InternalName;
					var.Source = GetLayoutVariableSourceFromDataSource();
					var.InferPropertiesFromDatasource(pkAtts, datt, iatt, candidateAttributes, varDefinition);
					if (var.Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						if(var.IsBasedOnAttribute())
						{
							var.CandidateInternalName = new KBObjectReference(var.AttributeBasedOn()).GetName(Model);
                        }
						else { 
							var.CandidateInternalName = var.LayoutSlotName;
						}
					}
					AddNewChild(var);
				}
			}

			// Example: key CustomerId with no child whose Attribute points at CustomerId adds one
			// key variable; on the next sync that child exists, so none is added.
			foreach (AbstractAttribute pk in pkAtts.Where(pk => !GetChildrenByType<LayoutVariableNode>().Where(lv => lv.Attribute != null).Select(lv => lv.Attribute.EntityKey).Contains(pk.BasedOn.ObjKey)))
			{
				LayoutVariableNode var = new LayoutVariableNode(this, FormDesignerPart);
				var.Source = GetLayoutVariableSourceFromDataSource();
				var.BasedOn = pk.BasedOn;
				var.Attribute = new KBObjectReference(pk.BasedOn.ObjKey);
				var.SelectedKey = true;
				if (var.Source == DynamicLayoutVariableSourceEnum.Variable && var.IsBasedOnAttribute())
				{
					var.CandidateInternalName = new KBObjectReference(var.AttributeBasedOn()).GetName(Model);
				}				
				AddNewChild(var);
			}
		}

		/// <summary>
		/// Transaction, and any kind the switch does not list, keep DefaultSource; DataProvider and
		/// CollectionDataProvider force Variable; SDT and CollectionTransaction force SDT.
		/// </summary>
		private Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			var result = DefaultSource;
			switch (GetSelectedSourceFromParent())
			{
				case Datasource_Enum.Transaction:
					result = DefaultSource;
					break;
				case Datasource_Enum.DataProvider:
				case Datasource_Enum.CollectionDataProvider:
					result = DynamicLayoutVariableSourceEnum.Variable;
					break;
				case Datasource_Enum.SDT:
				case Datasource_Enum.CollectionTransaction:
					result = DynamicLayoutVariableSourceEnum.SDT;
					break;
			}

			return result;
		}

		/// <summary>
		/// Outside the grid path the detail form is the content's abstract web form.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			return GetDetailAbstractWebForm(webFormPart);
		}

		/// <summary>
		/// Needs a direct BaseGridNode parent and a resolvable layout. The SDT collection name is
		/// passed only for SDT grids and is null otherwise; row selection and the method name map
		/// also go to the layout root.
		/// </summary>
		public string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			LayoutDefinitionRootNode layoutRootElement = ((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
			BaseGridNode gridNode = Parent as BaseGridNode;
			string sdtCollectionName = gridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid ? gridNode.GetSDTCollection() : null;
			bool showSelectionColumn = gridNode.ShouldIncludeRowSelection();
			Dictionary<string, string> methodNameDictionary = GetMethodNameTransformationMap(layoutRootElement);

			return layoutRootElement.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, orders, conditions, maxRows, sdtCollectionName, showSelectionColumn, methodNameDictionary);
		}

		internal string GetDetailAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutDefinitionRootNode layoutRootElement = ((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
			Dictionary<string, string> methodNameDictionary = GetMethodNameTransformationMap(layoutRootElement);
            return layoutRootElement.GetDetailAbstractWebForm(methodNameDictionary, this, this.FormDesignerPart.RootElement as WebFormNode);
		}

		/// <summary>
		/// Gives no code unless an ICollectionView ancestor offers alternate content views;
		/// otherwise writes the toggle using a view-selector variable derived from this node's
		/// internal name.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute(EventsInternalId.SwitchToGridView)]
		public string GenerateSwitchGridViewCode()
		{
			if (!(GetParentOfType<ICollectionView>(this)?.HasAlternateContentViews() ?? false)) return null;
			StringBuilder sb = new StringBuilder();
			ICollectionViewExtensions.AddSwitchGridViewCode(this, IGridExtensions.ViewSelectorVariableName(InternalName), GetParentOfType<ICollectionView>(this).GetAvailableContentViewOptions(), sb);
			return sb.ToString();
		}

		/// <summary>
		/// Maps layout event names to this panel's event names. Under a grid, each layout method
		/// whose internal id the grid also defines maps to the grid's event, so layout code reaches
		/// the grid's handler; then each dynamic method maps the layout event's name to this
		/// node's. Dictionary.Add throws ArgumentException if a name appears twice.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			if (Parent is BaseGridNode)
			{
				IDictionary<string, MethodDefAttribute> parentGridMethods = Parent.GetMethodDefinitionDictionary();
				var overlappingMethods = layoutDefinitionRootNode.GetMethodDefinitionDictionary().Values.Where(md => parentGridMethods.ContainsKey(md.InternalId));
				foreach (var md in overlappingMethods)
				{
					result.Add(layoutDefinitionRootNode.GetEventNameFromId(md.InternalId), Parent.GetEventNameFromId(md.InternalId));
                }
			}

			var dynamicMethods = GetDynamicMethods();
			foreach (var md in dynamicMethods)
			{
				LayoutDefinitionEventNode evtNode = layoutDefinitionRootNode.GetLayoutDefinitionEventNode(md.InternalId);
				result.Add(evtNode.GetEventNameFromId("Event"), base.GetEventNameFromId(md.InternalId));
			}

			return result;
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			yield return typeof(LayoutVariableNode);
		}

		/// <summary>
		/// Empty when no layout resolves. Otherwise the name maps are filled first, because each
		/// event's final name pattern is resolved through them.
		/// </summary>
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> dynamicMethods = new BaseCollection<MethodDefAttribute>();
			LayoutDefinitionUIElementsNode layoutUIElements = GetLayoutDefinitionUIElements();
			if (layoutUIElements != null)
			{
				LayoutDefinitionRootNode layoutUIElementsRoot = (LayoutDefinitionRootNode)layoutUIElements.FormDesignerPart.RootElement;

				Dictionary<string, string> layoutControlGeneratedNames = new Dictionary<string, string>();
				Dictionary<string, string> layoutSlotNamesInLayout = new Dictionary<string, string>();
				Dictionary<string, string> layoutVariableNamesInLayout = new Dictionary<string, string>();
				layoutUIElementsRoot.GetControlsAndVariablesTransformationMap(this, layoutControlGeneratedNames, layoutSlotNamesInLayout, layoutVariableNamesInLayout);

				foreach (LayoutDefinitionEventNode md in layoutUIElementsRoot.GetLayoutDefinitionEventNodes())
				{
					// Events that require selectable elements are left out unless the parent grid
					// has row selection; a non-grid parent leaves them out.
					if (!md.IncludeOnlyIfGridElementsAreSelectable || ((Parent as BaseGridNode)?.ShouldIncludeRowSelection() ?? false))
					{
						// The enum casts go by numeric value, so the layout's method type and
						// visibility members must line up with the generator's.
						MethodDefAttribute mdNode = new MethodDefAttribute(md.MethodName, (MethodType_Enum)md.MethodType, (MethodVisibilityType_Enum)md.MethodVisibilityTypeEnum, md.GetFinalGenerationEventNamePattern(layoutControlGeneratedNames, layoutSlotNamesInLayout, layoutVariableNamesInLayout), false);
						dynamicMethods.Add(mdNode);
					}
				}
			}
			return dynamicMethods;
		}

		/// <summary>
		/// Resolves the user-written source of the layout event with the method's id and rewrites
		/// it for this content; a layout must resolve.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string id = method.InternalId;
			LayoutDefinitionUIElementsNode layoutUIElements = GetLayoutDefinitionUIElements();
			LayoutDefinitionEventNode evtNode = (layoutUIElements.Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(id);
			return (layoutUIElements.Parent as LayoutDefinitionRootNode).GetMappedSource(evtNode.GetUserDefinedEventSource(), this);
		}

		/// <summary>
		/// Same mapping for standard events, found by event id.
		/// </summary>
		public string GetStandardMethodSource(string eventId)
		{
			LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)this.GetLayoutDefinitionUIElements().FormDesignerPart.RootElement;
			return layoutRootNode.GetMappedSource(layoutRootNode.GetStandardEventNameSourceFromId(eventId), this);
		}

		/// <summary>
		/// Dynamic methods take no parameters and do not keep user-defined ones.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// Doubled braces make string.Format emit a literal {InternalName}; example: auxiliary
		/// variable Index gives "{InternalName}_Index", a private name per content instance.
		/// </summary>
		public IEnumerable<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> dynamicVariables = new Collection<VariableDefAttribute>();
			foreach (Artech.Genexus.Common.Variable v in ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetAuxiliarVariables())
			{
				dynamicVariables.Add(new VariableDefAttribute(v.Name, VariableVisibilityType_Enum.Private, string.Format("{{InternalName}}_{0}", v.Name), false));
			}
			return dynamicVariables;
		}

		/// <summary>
		/// Lazy iterator: first the SDT variable typed from BasedOnSDT's structure under the
		/// "SDTVariable" id the class attribute declares, then a clone of each layout auxiliary
		/// variable keyed by its own name, matching the ids GetDynamicVariables returns.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (BasedOnSDT != null)
            {
				Variable v = new Variable(varPart);
				v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(this.BasedOnSDTObject, KBObjectUtils.StructureObject.GetDbType(this.BasedOnSDTObject, string.Empty)));
				yield return new FormVariable(v, "SDTVariable");
			}
			var layoutDef = (LayoutDefinitionRootNode) DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			foreach (Artech.Genexus.Common.Variable v in layoutDef.GetAuxiliarVariables())
            {
				yield return new FormVariable(v.Clone(varPart), v.Name);
            }
		}

		/// <summary>
		/// Only slotless layout variables may be deleted; slot-bound children follow the layout
		/// sync instead.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return child is LayoutVariableNode && String.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
		}

		internal string GetSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Each step is null-conditional, so a missing layout, object or part, or a root of another
		/// type, gives null rather than an exception.
		/// </summary>
		internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
		{
			return (this.DynamicLayout?.GetKBObject(this.FormDesignerPart.Model)?.Parts?.Get<FormDesignerPart>()?.RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		public string GetGridControlName()
		{
			return Parent.GetControlNameFromId("Grid");
		}

		public string GetUserRegionControlName()
		{
			return base.InternalName + "_UserRegion";
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetVariableNameFromId(id);
		}

		/// <summary>
		/// Example: under grid Grid1 the layout name Title gives "Grid1_Title"; outside a grid this
		/// node's internal name is the prefix.
		/// </summary>
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return (Parent is BaseGridNode ? Parent.InternalName : this.InternalName) + "_" + layoutName;
		}

		/// <summary>
		/// Slotless children are left out, so only nodes that fill a layout slot are returned.
		/// </summary>
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return Children.Where(c => c is IDynamicLayoutContentNode && !String.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Cast<IDynamicLayoutContentNode>();
		}

		public string GetMultirowIsSelectedVariableName()
		{
			return Parent.GetVariableNameFromId("ItemSelected");
		}

		public bool ImplementsGrid()
		{
			return Parent is BaseGridNode;
		}

		public string GetInvisibleControlsSectionName()
		{
			return GetControlNameFromId("InvisibleControlsSection");
		}

		/// <summary>
		/// Variables with no slot, or a slot absent from the web form, whose Attribute is an
		/// attribute object; the result is their attribute names, with unresolved or empty names
		/// dropped.
		/// </summary>
		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return GetChildrenByType<LayoutVariableNode>().Where(lv => String.IsNullOrEmpty(lv.LayoutSlotName) || !slotsInWebForm.Contains(lv.LayoutSlotName)).Where(lv => lv.Attribute?.EntityKey?.Type == Artech.Genexus.Common.ObjClass.Attribute).Select(lv => lv.Attribute?.GetName(FormDesignerPart.Model)).Where(n => !String.IsNullOrEmpty(n));
		}

		/// <summary>
		/// Same selection for Variable-source nodes, named through each node's "Variable" id.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return GetChildrenByType<LayoutVariableNode>().Where(lv => String.IsNullOrEmpty(lv.LayoutSlotName) || !slotsInWebForm.Contains(lv.LayoutSlotName)).Where(lv => lv.Source == DynamicLayoutVariableSourceEnum.Variable).Select(lv => lv.GetVariableNameFromId("Variable")).Where(n => !String.IsNullOrEmpty(n));
		}

		/// <summary>
		/// Both assume a direct BaseGridNode parent.
		/// </summary>
		public bool HasRowSelection()
		{
			return (this.Parent as BaseGridNode).ShouldIncludeRowSelection();
		}

		public bool HasActions()
		{
			return !(this.Parent as BaseGridNode).GetAllActions().IsEmpty();
		}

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

		public Artech.Genexus.Common.Objects.DataSelector GetDataSelector()
		{
			return null;
		}

		/// <summary>
		/// True only for a base-table grid whose Unique setting carries data.
		/// </summary>
		public bool ShouldSetUniqueInGridControl()
		{
			return GetUnique()?.Data != null && (this.Parent as BaseGridNode).GridType == BaseGridNode.GridType_Enum.WithBaseTable;
		}

		public UniqueType GetUnique()
		{
			if (ImplementsGrid())
				return (this.Parent as BaseGridNode).Unique;

			return null;
		}

		public string[] GetDataSelectorParameters()
		{
			return null;
		}

		bool IGridElementContent.HasSecurity
		{
			get { return false; }
		}

		string IGridElementContent.GetCode()
		{
			return this.InternalName;
		}

		Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GetLayoutContentViewImage(this.Model);
		}

		string IGridElementContent.GetOnActiveViewSecurityCondition()
		{
			return null;
		}

		string IGridElementContent.GetContainerControlName()
		{
			return Parent.GetControlNameFromId("MainGridResponsiveTable");
		}

		/// <summary>
		/// Yields, in order, the paging container, the settings container and the left and right
		/// grid-associated action regions, each only when the parent grid has it.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			BaseGridNode bgn = this.GetParent<BaseGridNode>();
			if (bgn.ShouldGeneratePaging())
            {
				yield return IGridExtensions.PagingControlContainerName(bgn.InternalName);
            }
			if (bgn.ShouldGenerateGridSettings())
			{
				yield return IGridExtensions.SettingsControlContainerName(bgn.InternalName);
			}
			if (bgn.HasActionWithPosition("Grid-Associated (Left)"))
				yield return bgn.GetControlNameFromId(Nodes.ActionsNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
			if (bgn.HasActionWithPosition("Grid-Associated (Right)"))
				yield return bgn.GetControlNameFromId(Nodes.ActionsNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
		}

		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
			//NOP
		}

		IFilterContext IGridElementContent.GetFilterContext()
		{
			return GetParentOfType<IFilterContext>(this);
		}

		/// <summary>
		/// Content forms are built through GetGridAbstractWebForm and GetDetailAbstractWebForm
		/// instead.
		/// </summary>
		string IGridElementContent.GetAbstractWebForm() => throw new NotSupportedException();

		public override int GetHelpPageId()
		{
			return 20896;
		}

		/// <summary>
		/// Hands the interface the same designer part as the base class.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart => base.FormDesignerPart;
	}
}
