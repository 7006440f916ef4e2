/*
 * Represents one section of attributes in the web panel designer and turns it into form markup.
 * GetSupportChildsTypes, IsVisibleProperty and GetDefaultValue decide which children and
 * properties are allowed, shown or defaulted, based on the parent node, the root WebFormNode's
 * generator (Classic or Responsive) and whether BasedOnSDT is set. Markup comes out in three ways:
 * GetWebForm builds a classic table, GetAbstractWebForm builds a card-style responsive block, and
 * the ApplyTransformation methods insert the section into a layout definition slot found by
 * LayoutSlotName. When BasedOnSDT is set, the node also supplies an SDT-typed variable, a
 * load-method stub and SDT-bound children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Helpers.DataStore;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections.Descriptors;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers1;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.JustWeb, "{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.JustWeb, "{InternalName}_SDT", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Label, ControlVisibilityType_Enum.JustWeb, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.JustWeb, "AttributesContainerTable_{InternalName}", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.UserDesigned, MethodVisibilityType_Enum.Public, "'U_LoadSDT({InternalName})'", true)]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		/// <summary>
		/// The fixed list of child types is always accepted; the extra SDT child types depend on
		/// the node's SDT context, which is checked each time the list is enumerated.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			yield return typeof(VariableNode);
			yield return typeof(AttributeNode);
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
			yield return typeof(ActionNode);
			yield return typeof(ActionGroupNode);
			yield return typeof(TextBlockNode);
			yield return typeof(FreeStyleGridNode);
			yield return typeof(GridNode);
			yield return typeof(LayoutGridNode);
			yield return typeof(LayoutContentNode);
			yield return typeof(WebComponentNode);
			yield return typeof(ActionsNode);
			yield return typeof(EmbeddedPageNode);
			yield return typeof(ImageNode);
			yield return typeof(MultipleSelectionNode);
			yield return typeof(UserRegionNode);
			yield return typeof(QueryViewerNode);
			// With an SDT of its own, the node accepts both SDT fields and nested AttributesNode
			// sections, which can take a sub-level. Without one, it accepts only SDT fields, and
			// only when its grandparent is a FreeStyleGridNode bound to an SDT.
			if (BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (Parent != null && Parent.Parent != null && Parent.Parent is FreeStyleGridNode && ((FreeStyleGridNode)Parent.Parent).GridSDT != null)
			{
				yield return typeof(SDTVariableNode);
			}
		}

        /// <summary>
        /// Inside a grid or a multiple selection, the caption is always "Summary", even if the node
        /// has a name. Otherwise the name is used, and the base caption is used only when the name
        /// is null or empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (Parent is MultipleSelectionNode || Parent is BaseGridNode)
                    return "Summary";
                else if (!string.IsNullOrEmpty(InternalName))
                    return InternalName;
                else
                    return base.InternalCaption;
            }
        }

		/// <summary>
		/// These are the commands offered on this node; they are created fresh on each enumeration,
		/// in the order yielded.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
		}

		/// <summary>
		/// A non-empty Title adds the title text block in GetWebForm and, under the Responsive
		/// generator, makes IconImage and Collapsible visible.
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Title")]
		[NodePropertyDefinition]
		[Description("Icon")]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title")]
		[NodePropertyDefinition]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}

		/// <summary>
		/// Visible only when Title is non-empty and Collapsible is true, as checked in
		/// IsVisibleProperty.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ShowBorders
		{
			get { return GetPropertyValue<bool>("ShowBorders"); }
			set { SetPropertyValue("ShowBorders", value); }
		}

		/// <summary>
		/// Names the slot in the layout definition that this section fills. The transformation
		/// methods and the DescriptionsLayout default look the slot up by this name; when it is
		/// empty, the default comes from the designer settings.
		/// </summary>
		[DefaultValue("")]
		[ReadOnly(true)]
		[NodePropertyDefinition]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Takes Left or Top. When no value is set, GetDefaultValue supplies it from the layout
		/// slot or the designer settings.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public AlignEnum Align
		{
			get { return GetPropertyValue<AlignEnum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public ClassType SectionClass
        {
            get
            {
                // Read through GetClassType rather than GetPropertyValue. Its ToString() is
                // appended to the base container class in GetAttributesComponentContentWebForm.
                return (ClassType)GetClassType(this, "SectionClass");
            }
            set
            {
                SetPropertyValue("SectionClass", value);
            }
        }

		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		[NodePropertyDefinition]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		/// <summary>
		/// Returns null when no SDT is referenced, and also when the reference resolves to an
		/// object that is not an SDT, because of the "as SDT" cast.
		/// </summary>
		public SDT BasedOnSdtObject
		{
			get
			{
				KBObjectReference lkBasedOnSDT = BasedOnSDT;
				return (lkBasedOnSDT == null ? null : lkBasedOnSDT.GetKBObject(FormDesignerPart.Model)) as SDT;
			}
		}

		/// <summary>
		/// When BasedOnSDT is set and this is empty, the section owns a top-level SDT variable.
		/// GetLevelSDT then returns that variable and GenerateLoadSDTHelperCode emits a stub; with
		/// a level, both defer to the parent SDT node.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		[NodePropertyDefinition]
		public string BasedOnSDTLevel
		{
			get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
			set { SetPropertyValue("BasedOnSDTLevel", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Most cases depend on the root WebFormNode's generator. For example, under Responsive
		/// with Title "Info" and Collapsible false, IconImage and Collapsible are shown but
		/// StartCollapsed is hidden; under Classic, only Align among the generator-dependent
		/// properties is shown. Properties not listed are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Align":
					return (((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic;
				case "StartCollapsed":
					return (((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive
						&& !string.IsNullOrEmpty(Title)
						&& Collapsible;
				case "SectionClass":
				case "ShowBorders":
				case "ResponsiveSizes":
					return (((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
				case "BasedOnSDT":
				case "BasedOnSDTLevel":
					// In a free-style section, the SDT properties appear only once an SDT has been
					// set. Everywhere else they are always shown.
					if (Parent is FreeStyleSectionNode)
						return BasedOnSDT != null;
					else
						return true;
				case "Collapsible":
				case "IconImage":
					return (((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive
						&& !string.IsNullOrEmpty(Title);
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true only when a non-null default was produced. A property name without a
		/// resolver throws, so each property whose default resolver attribute routes here must be
		/// handled in this switch.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "Align":
					// Sections inside a grid or multiple selection default to right alignment; all
					// other sections default to left.
					if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
						value = AlignEnum.Right;
					else
						value = AlignEnum.Left;
					break;
				case "DescriptionsLayout":
					// Without a layout slot, the designer-wide DescriptionsLayout setting applies.
					// With a slot, the layout definition's own default for that slot applies.
					if (string.IsNullOrEmpty(LayoutSlotName))
					{
						WebPanelDesignerSettings settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.DescriptionsLayout;
					}
					else
						value = GetDescriptionsLayoutFromLayoutObject();
					break;
				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			return value != null;
		}

		private string GetDescriptionsLayoutFromLayoutObject()
		{
			// Searches the layout definition of the nearest LayoutContentNode ancestor for the
			// attributes slot whose InternalName equals LayoutSlotName.
			LayoutDefinitionAttributesNode layoutDefinitionAttributesNode = GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == LayoutSlotName);
			// If no slot matches, the default falls back to "Top".
			if (layoutDefinitionAttributesNode == null)
				return "Top";
			return layoutDefinitionAttributesNode.DefaultDescriptionsLayout;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Classic output is one outer table holding an optional title row and then a single row
		/// with the generated attributes. Left alignment adds no align attribute, so only Right and
		/// Center change the table tag.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> attrs = new Dictionary<string, object>();

			if (Align == AlignEnum.Right)
				attrs.Add("align", "right");
			else if (Align == AlignEnum.Center)
				attrs.Add("align", "center");

			sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, attrs));

			if (!string.IsNullOrEmpty(Title))
			{
				sb.Append("<TR><TD>");
				// The title is rendered with the fixed "TextBlock_Subtitle" class, under the
				// control name registered for TitleTextblock.
				sb.Append(WebForm.TextBlock((string)GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", Title));
				sb.Append("</TD></TR>");
			}

			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append("</TD></TR>");

			sb.Append(WebForm.EndTable());

			return sb.ToString();
		}

		/// <summary>
		/// Wraps the responsive section content in the card start and end markup produced by
		/// CardComponentGeneratorHelper, so the content sits between them.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder content = new StringBuilder();
			CardComponentGeneratorHelper.AppendAbstractWebFormStart(content, this);
			GetAttributesComponentContentWebForm(webFormPart, content);
			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(content);
			return content.ToString();
		}

		/// <summary>
		/// Before generating, registers the container table's control name in the root
		/// WebFormNode's NonDeletableTables. The responsive generator is then given that name, the
		/// computed class and ResponsiveSizes.
		/// </summary>
		private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
		{
			string tableName = (string)GetControlNameFromId("AttributesContainerTable");
			(((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).NonDeletableTables.Add(tableName);
			// SectionClass is appended after the fixed base class, e.g. "Card" gives
			// "LanviRaTable_TabularContentContainer Card"; an empty class leaves the base
			// class alone.
			string sectionClass = !string.IsNullOrEmpty(SectionClass.ToString()) ? "LanviRaTable_TabularContentContainer " + SectionClass.ToString() : "LanviRaTable_TabularContentContainer";
			WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, sectionClass, ResponsiveSizes, this, ref sb, webFormPart);
		}

		public string ControlResponsiveTable_ContainerNode()
		{
			return (string)GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		/// <summary>
		/// Builds a responsive container table around the section content and parses it as XML, so
		/// the content must be well-formed or LoadXml throws. It then keeps only the root element's
		/// inner XML. Every node matching the slot's XPath gets its controlName set to the
		/// container control and its content replaced by that inner XML.
		/// </summary>
		public void ApplyTransformation(System.Xml.XmlNode xml, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
		{
			StringBuilder content = new StringBuilder();
			content.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, ControlResponsiveTable_ContainerNode(), null));
			content.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
			content.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());
			GetAttributesComponentContentWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), content);
			content.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableCell());
			content.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableRow());
			content.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTable());
			XmlDocument docAttributesComponentContentWebForm = new XmlDocument();
			docAttributesComponentContentWebForm.LoadXml(content.ToString());
			string attributeComponentWithoutHeader = docAttributesComponentContentWebForm.DocumentElement.InnerXml;
			// The slot is looked up by LayoutSlotName among the layout node's direct children.
			LayoutDefinitionAttributesNode layoutDefinitionAttributesNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionAttributesNode;
			foreach (XmlNode node in xml.SelectNodes(layoutDefinitionAttributesNode.AttributesTableXpathSearchExpression))
			{
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "controlName", (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				node.InnerXml = attributeComponentWithoutHeader;
			}
		}

		/// <summary>
		/// The HTML-form counterpart uses the classic GetWebForm output instead of the responsive
		/// markup. It strips the outer table the same way and sets an id rather than a controlName
		/// on each node matched by the slot's HTML XPath.
		/// </summary>
		public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
		{
			XmlDocument wfDoc = new XmlDocument();
			wfDoc.LoadXml(GetWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			string attributeComponent = wfDoc.DocumentElement.InnerXml;

			LayoutDefinitionAttributesNode layoutDefinitionAttributesNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionAttributesNode;

			foreach (XmlNode node in htmlForm.SelectNodes(layoutDefinitionAttributesNode.AttributesTableHTMLXpathSearchExpression))
			{
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "id", (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				node.InnerXml = attributeComponent;
			}
		}

		/// <summary>
		/// Maps the slot's "Action" control name to this section's container control name, so
		/// references to the layout's placeholder control are renamed to the generated one.
		/// </summary>
		public void AddControlsToTransformationMap(Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode layoutDefinitionAttributesNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionAttributesNode;
			controlNameMap[layoutDefinitionAttributesNode.GetControlNameFromId("Action")] =
				GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		/// <summary>
		/// Yields at most one variable, under the "SDTVariable" id: a variable whose custom type is
		/// created from the referenced SDT. Without an SDT, nothing is yielded.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			if (BasedOnSDT != null)
			{
				Variable variable = new Variable(varsPart);
				SDT varSDT = BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				variable.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(varSDT, Jalnora.Genexus.Common.eDBType.NULL));
				yield return new FormVariable(variable, "SDTVariable");
			}
		}

		/// <summary>
		/// Produces code only for a section owning a top-level SDT, meaning BasedOnSDT is set and
		/// BasedOnSDTLevel is empty; it returns null in all other cases. The stub is a single
		/// comment line naming the variable resolved for the SDTVariable id.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if (BasedOnSDT == null ||
				!string.IsNullOrEmpty(BasedOnSDTLevel))
				return null;

			return String.Format("// Load content in SDT {0}",
				BasedOnSDTVariableName());
		}

		/// <summary>
		/// The generated UserSDTLoad method takes no parameters, and any parameters the user added
		/// are not kept.
		/// </summary>
		public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return false;
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			Jalnora.SELDAZO.WebPanelBuilderGen.Helpers1.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
		}

		internal string BasedOnSDTVariableName()
		{
			return (string)GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Resolves the variable that holds this section's SDT data. A section with its own
		/// top-level SDT returns its own variable. Otherwise it asks the nearest SDT ancestor: a
		/// grid answers with its main SDT, and an AttributesNode recurses upward. For example, a
		/// nested section with level "Items" inside a section with an SDT and no level returns the
		/// outer section's variable. Any other ancestor throws.
		/// </summary>
		internal string GetLevelSDT()
		{
			if (BasedOnSDT != null && string.IsNullOrEmpty(BasedOnSDTLevel))
				return BasedOnSDTVariableName();
			BaseDesignerNode parentSDTNode = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
			if (parentSDTNode is BaseGridNode)
				return ((BaseGridNode)parentSDTNode).GetMainSDT();
			else if (parentSDTNode is AttributesNode)
				return ((AttributesNode)parentSDTNode).GetLevelSDT();
			else
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, BaseDesignerNode.GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
		}

		/// <summary>
		/// Chooses one help page inside a grid and another everywhere else.
		/// </summary>
		public override int GetHelpPageId()
		{
			return Parent is BaseGridNode ? 20003 : 19925;
		}

		/// <summary>
		/// Adds one child per candidate, in list order, and takes each child's visibility from the
		/// candidate's VisibleDefault; an empty list adds nothing. Without an SDT, useAttributes
		/// chooses between attribute children and variable children; with an SDT, each candidate
		/// becomes an SDT field child bound by the candidate's name.
		/// </summary>
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach (AbstractAttribute candidate in candidateAttributes)
			{
				if (BasedOnSDT == null)
				{
					if (useAttributes)
					{
						AttributeNode attributeNode = new AttributeNode(this, this.FormDesignerPart);
						// The attribute child references the candidate's BasedOn object by its
						// key, whereas the variable child below takes BasedOn itself.
						attributeNode.Attribute = new KBObjectReference(candidate.BasedOn.ObjKey);
						attributeNode.Visible = candidate.VisibleDefault;
						AddNewChild(attributeNode);
					}
					else
					{
						VariableNode variableNode = new VariableNode(this, this.FormDesignerPart);
						variableNode.BasedOn = candidate.BasedOn;
						variableNode.Visible = candidate.VisibleDefault;
						AddNewChild(variableNode);
					}
				}
				else
				{
					SDTVariableNode node = new SDTVariableNode(this, this.FormDesignerPart);
					node.Field = candidate.Name;
					node.Visible = candidate.VisibleDefault;
					AddNewChild(node);
				}
			}
		}
	}
}
