/*
 * Defines the designer node for an attributes section of a web panel. The class attributes declare
 * the section's controls, SDT variable and event/procedure methods. GetSupportChildsTypes limits
 * which child nodes it may hold. IsVisibleProperty and GetDefaultValue decide property visibility
 * and defaults from the root WebFormNode's generator, the parent node and the designer settings.
 * GetWebForm and GetAbstractWebForm render the section as HTML or as responsive abstract markup,
 * and the ApplyTransformation methods insert that markup into a layout template slot found by
 * LayoutSlotName. The remaining members generate the SDT variable, method code and children built
 * from attribute lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every control, variable and method name pattern below embeds {InternalName}, so each section
	// instance gets its own names; the first argument of each definition is the id that
	// GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId are called with further
	// down.
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons),
	InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = nameof(Title))]

    [ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "TextBlock_Attributes_{InternalName}")]
    [ControlDef("TitleCell", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "TitleCell_Attributes_{InternalName}")]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "AttributesContainerTable_{InternalName}")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "ResponsiveTable_MainAttributes_{InternalName}")]
    [ControlDef("TitleContainerTable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "TitleContainerTable_{InternalName}")]
    [ControlDef("CollapsibleImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}")]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Public, "{InternalName}_SDT")]
    [ControlDef("Icon", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "Icon_{InternalName}")]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "CollapsibleImageContainer_{InternalName}")]

    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "TextBlock_Attributes_{InternalName}.Click")]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click")]
    [MethodDef("UserSDTLoad", MethodType_Enum.Procedure, MethodVisibilityType_Enum.PrivateUserImpl, "'U_LoadSDT({InternalName})'")]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'")]

    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue,IVariablesGenerator,IMethodsGenerator,INodeIsVisibleProperty,IGetRowsCells, IGetCommands,IDynamicLayoutContentNode, ICardComponent
	{
		#region Protected methods
		// Yields twenty child types that are always allowed, then adds SDT-specific types only
		// when the section or its enclosing free style grid is bound to an SDT.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			yield return typeof(VariableNode);
			yield return typeof(AttributeNode);
			yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
			yield return typeof(ActionNode);
			yield return typeof(ComboNode);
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

			// A section bound to an SDT may hold SDT field nodes and nested AttributesNode
			// children; a nested section can then set BasedOnSDTLevel and resolve its SDT through
			// GetLevelSDT.
			if (this.BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (this.Parent != null && this.Parent.Parent is FreeStyleGridNode) //Added to allow Attributes "free style"
			{
				// Reached only when this section has no SDT of its own and sits under a free style
				// grid; SDT field children are allowed only if that grid itself is based on an
				// SDT, and nested attribute sections are not offered in this case.
				if ((this.Parent.Parent as FreeStyleGridNode).GridSDT != null)
					yield return typeof(SDTVariableNode);
			}
		}

		#endregion

		#region BaseDesignerNode Overridden Members

        // Inside a grid or multiple selection node the section is shown as "Summary" instead of
        // the base caption.
        public override string InternalCaption
        {
            get
            {
                if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                    return "Summary";
                return base.InternalCaption;
            }
        }

        // Yields new command instances on each enumeration: grid creation from transaction, data
        // provider or SDT, attribute filling from the same three sources, adding an SDT and adding
        // a multiple selection.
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

        #endregion

        #region Properties

        // Each property is stored in the node's property bag under a string key, so the key passed
        // to GetPropertyValue and SetPropertyValue must stay identical to the property name.
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get
            {
                return GetPropertyValue<string>("Title");
            }
            set { SetPropertyValue("Title", value); }
        }

        // Shown only with the Advanced generator and a non-empty Title, as decided in
        // IsVisibleProperty.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        [Description("Icon")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference IconImage
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("IconImage");
            }
            set { SetPropertyValue("IconImage", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        [DefaultValue(false)]
        public bool Collapsible
        {
            get
            {
                return GetPropertyValue<bool>("Collapsible");
            }
            set { SetPropertyValue("Collapsible", value); }
        }

        // Needs both a Title and Collapsible set before IsVisibleProperty shows it.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get
            {
                return GetPropertyValue<bool>("StartCollapsed");
            }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        // When non-empty, the section is bound to a slot of a layout template: the descriptions
        // layout default, the ApplyTransformation methods and AddControlsToTransformationMap all
        // look up the template child whose InternalName equals this value.
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get
            {
                return GetPropertyValue<string>("LayoutSlotName");
            }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

		#region IDescriptionsLayout Members

		// Allowed values are Left and Top; the default comes from GetDefaultValue, which reads
		// either the designer settings or the layout template.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(Values = "{Left;Top}")]
		public string DescriptionsLayout
		{
			get
			{
				return GetPropertyValue<string>("DescriptionsLayout");
			}
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		#endregion

        // Only shown under the Bootstrap generator; its default is Right inside grids and multiple
        // selections and Left elsewhere.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public AlignEnum Align
		{
			get
			{
				return GetPropertyValue<AlignEnum>("Align");
			}
			set { SetPropertyValue("Align", value); }
		}

        // The default resolver is tied to Title because GetDefaultValue picks a different default
        // class depending on whether Title is empty.
        [BaseDesignerNodeDefaultValueResolver(nameof(Title))]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ClassType SectionClass
		{
			get
			{
				return (ClassType)GetClassType(this, "SectionClass");
			}
			set { SetPropertyValue("SectionClass", value); }
		}

        // Setting an SDT makes GetVariables declare the section's SDT variable and lets SDT field
        // children be added.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference BasedOnSDT
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("BasedOnSDT");
            }
            set { SetPropertyValue("BasedOnSDT", value); }
        }
        // Left empty on a root SDT section; when filled, the section uses a level of an enclosing
        // SDT, GenerateLoadSDTHelperCode produces no load code and GetLevelSDT resolves the name
        // from a parent node.
        [NodePropertyDefinition]
        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string BasedOnSDTLevel
        {
            get
            {
                return GetPropertyValue<string>("BasedOnSDTLevel");
            }
            set { SetPropertyValue("BasedOnSDTLevel", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // Visibility depends on the generator chosen on the root WebFormNode: Advanced-only
        // properties are hidden under other generators and Align is hidden unless Bootstrap is
        // used. Any property not matched below, including the SDT ones outside a free style
        // section, is visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Collapsible":
                case "IconImage":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Advanced && !String.IsNullOrEmpty(Title);
                case "StartCollapsed":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Advanced && !String.IsNullOrEmpty(Title) && Collapsible;
                case "SectionClass":
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Advanced;
                case "Align":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap;
                case "BasedOnSDTLevel":
                case "BasedOnSDT":
                    // Inside a free style section the SDT properties are shown only once an SDT is
                    // already set; otherwise the break falls through to returning true.
                    if (this.Parent is FreeStyleSectionNode)
                        return this.BasedOnSDT != null;
                    break;
                default:
                    break;
            }
            return true;
        }

        // Any property name without a case here throws, so every property marked with a default
        // value resolver must be handled in this switch. The method reports success only when a
        // non-null value was produced.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "Align":
                    // Sections in a grid or multiple selection act as summaries and default to
                    // right alignment, for example Right under a GridNode and Left under a
                    // GroupNode.
                    if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                        value = AlignEnum.Right;
                    else
                        value = AlignEnum.Left;
                    break;
                case "DescriptionsLayout":
                    // An unbound section takes the designer settings' layout; a section bound to a
                    // template slot takes the template's value instead.
                    if (string.IsNullOrEmpty(this.LayoutSlotName))
                        value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
                    else
                        value = GetDescriptionsLayoutFromLayoutObject();
                    break;
                case "SectionClass":
                    WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    // Two separate setting classes exist for sections with and without a title; an
                    // empty Title selects the without-title class.
                    if ((string.IsNullOrEmpty(this.Title)))
                        value = new ClassType(this.FormDesignerPart.Model, settings.AttributesSectionWithoutTitleDefaultClass);
                    else
                        value = new ClassType(this.FormDesignerPart.Model, settings.AttributesSectionWithTitleDefaultClass);
                    break;

                default:
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return value != null;
        }

        // Walks up to the enclosing LayoutContentNode, takes its layout definition elements and
        // looks for an attributes slot with the same name as LayoutSlotName. If no slot matches,
        // "Top" is returned rather than failing.
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            //  If the layout template has defined the value then use it
            LayoutDefinitionAttributesNode layoutAttributes = ((BaseDesignerNode)this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionAttributesNode>()
                .FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);

            if (layoutAttributes == null)
                return "Top";

            return layoutAttributes.DefaultDescriptionsLayout;
        }
        #region IGetRowsCells Members
        // Row and cell layout is computed entirely by WebFormHelper from this node.
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion

		#region IWebFormGenerator Members

		// Builds a table whose align attribute is set only for Center or Right; Left adds no
		// attribute. An optional title row holding a TextBlock with the TextBlock_Subtitle class
		// comes first, then a single row whose cell receives the generated child content.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder stbAttributes = new StringBuilder();

			Dictionary<string, Object> attributes = new Dictionary<string, Object>();

			switch (this.Align)
			{
				case AlignEnum.Center: attributes.Add("align", "center");
					break;
				case AlignEnum.Right: attributes.Add("align", "right");
					break;
			}
			stbAttributes.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, attributes));

			if (!(string.IsNullOrEmpty(Title)))
			{
				var controlName = this.GetControlNameFromId("TitleTextblock");
				var webComponentName = "TextBlock_Subtitle";
				stbAttributes.Append("<TR><TD>");
				stbAttributes.Append(WebForm.TextBlock(controlName, webComponentName, Title));
				stbAttributes.Append("</TD></TR>");
			}

			stbAttributes.Append("<TR><TD>");

			// The helper appends the children's markup into the same builder through the ref
			// parameter, so it must run between the opening and closing of this cell.
			WebFormHelper.GenerateAttributesInFormSection(this, ref stbAttributes, webFormPart);

			stbAttributes.Append("</TD></TR>");
			stbAttributes.Append(WebForm.EndTable());

			return stbAttributes.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		// Wraps the responsive content in the card component start and end markup shared with
		// other ICardComponent nodes. The container table name is first added to the root's
		// NonDeletableTables collection, then passed to the helper with the
		// LanviRaTable_TabularContentContainer class.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder stbAttributes = new StringBuilder();

			CardComponentGeneratorHelper.AppendAbstractWebFormStart(stbAttributes, this);

			string attributesContainerTable = this.GetControlNameFromId("AttributesContainerTable");

            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(attributesContainerTable);

            WebFormHelper.GenerateResponsiveAttributesInFormSection(attributesContainerTable, @"LanviRaTable_TabularContentContainer", ResponsiveSizes, this, ref stbAttributes, webFormPart);

            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(stbAttributes);

            return stbAttributes.ToString();
		}

        #endregion

        #region Controls

        // Each accessor resolves the runtime name of the control declared under the same id in the
        // ControlDef attributes; the id strings must match exactly.
        public string ControlResponsiveTable_ContainerNode()
        {
            return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        public string ControlTitleCell()
        {
            return this.GetControlNameFromId("TitleCell");
        }

        public string ControlTitleContainerTable()
        {
            return this.GetControlNameFromId("TitleContainerTable");
        }

        public string ControlIcon()
        {
            return this.GetControlNameFromId("Icon");
        }

        public string ControlTitleTextBlock()
        {
            return this.GetControlNameFromId("TitleTextblock");
        }

        public string ControlCollapsibleImageContainer()
        {
            return this.GetControlNameFromId("CollapsibleImageContainer");
        }

        public string ControlCollapsibleImage()
        {
            return this.GetControlNameFromId("CollapsibleImage");
        }

        public string ControlAttributesContainerTable()
        {
            return this.GetControlNameFromId("AttributesContainerTable");
        }
        #endregion

        #region Events

        // Resolves the name of the ToggleSubroutine procedure declared in the MethodDef
        // attributes.
        public string EventToggleSubroutine()
        {
            return this.GetEventNameFromId("ToggleSubroutine");
        }
        #endregion

        // These settings-backed accessors supply the images and theme classes the card helper
        // needs for collapsible sections and icons.
        public KBObjectReference GetCollapsibleOpenImage()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
        }

        public KBObjectReference GetCollapsibleCollapsedImage()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage;
        }

        public String GetIconThemeClass()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass;
        }

        public String GetCollapsedContainerThemeClass()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass;
        }

        // Uses the resolved SectionClass, which falls back to the with-title or without-title
        // default from the settings.
        public String GetComponentThemeClass()
        {
            return this.SectionClass.ToString();
        }

        //Control transformation in any other UI Form
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            string attributesXml;
            XmlDocument document = new XmlDocument();
            // LoadXml needs a single well-formed root element, so the abstract form output must
            // stay valid XML.
            document.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            attributesXml = document.DocumentElement.InnerXml;

            var layoutNodeToApply = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            //Replace the control name in the main Attributes container table
            var attributesContainerTablenNode = layoutNodeToApply.AttributesTableXpathSearchExpression;
            XmlNodeList nodes = xml.SelectNodes(attributesContainerTablenNode);

            foreach (XmlNode node in nodes)
            {
                WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                node.InnerXml = attributesXml;
            }
        }

        // Same steps as ApplyTransformation, but for the HTML form: it renders GetWebForm, uses
        // the slot's HTML search expression and sets the "id" property rather than "controlName".
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            string attributesXml;
            XmlDocument document = new XmlDocument();
            document.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            attributesXml = document.DocumentElement.InnerXml;

            var layoutNodeToApply = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            //Replace the control name in the main Attributes container table
            var attributesContainerTablenNode = layoutNodeToApply.AttributesTableHTMLXpathSearchExpression;
            XmlNodeList nodes = htmlForm.SelectNodes(attributesContainerTablenNode);

            foreach (XmlNode node in nodes)
            {
                WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                node.InnerXml = attributesXml;
            }
        }

		// Maps the slot's "Action" control name to this section's responsive container,
		// overwriting any earlier entry for that key; the variable maps are left unchanged.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode layoutAtt = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			controlNameMap[layoutAtt.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		#region IVariablesGenerator Members

		// Yields one variable, typed as the referenced SDT through AttCustomType and tied to the
		// "SDTVariable" definition, when BasedOnSDT is set; otherwise it yields nothing.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			if (BasedOnSDT != null)
			{
				Variable variable = new Variable(varsPart);
				var col = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject((KBObject)col, eDBType.UNKNOWN));
				yield return new FormVariable(variable, "SDTVariable");
			}
		}

		#endregion

		#region IMethodsGenerator Members
        // Returns null unless this section is a root SDT section: an SDT is set and no level is
        // chosen. For a variable named Orders the result is the single line "// Load content in
        // SDT Orders", left for the user to fill in.
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            if (BasedOnSDT == null || !string.IsNullOrEmpty(this.BasedOnSDTLevel))
                return null;

            String nodeSDTName = BasedOnSDTVariableName();
            return String.Format("// Load content in SDT {0}",nodeSDTName);
        }

        // No parameters are generated for any declared method.
        public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// User-edited parameters are never kept for these methods.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

        // The toggle procedure body is produced by the shared card helper from this node and the
        // form part.
        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, FormDesignerPart);
        }

        public void AppendInitializationCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
        }

        // Both the title click and the collapse image click events get the same generated body.
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        public string GenerateTitleClickEvent()
        {
            return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, FormDesignerPart);
        }

        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        // A root SDT section returns its own variable name. Otherwise the nearest SDT parent is
        // found: a grid returns its main SDT, an attributes section is asked recursively, and
        // anything else or no parent throws. For example, a section with a level inside a root
        // section using variable Orders resolves to Orders.
        internal string GetLevelSDT()
        {
            if (this.BasedOnSDT != null && String.IsNullOrEmpty(this.BasedOnSDTLevel))
                return BasedOnSDTVariableName();

            BaseDesignerNode node = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
            if (node == null)
                throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));

            if (node is BaseGridNode)
            {
                var gridNode = node as BaseGridNode;
                return gridNode.GetMainSDT();
            }

            AttributesNode attRoot = node as AttributesNode;
            if (attRoot != null)
            {
                return attRoot.GetLevelSDT();
            }
            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));
        }

        #endregion

        // Chooses a help page depending on whether the section sits inside a grid.
        public override int GetHelpPageId()
        {
            if (this.Parent is BaseGridNode)
                return 20003;
            else
                return 19925;
        }

        // Adds one child per candidate in list order, and an empty list adds nothing. SDT sections
        // get SDTVariableNode children keyed by field name. Otherwise useAttributes chooses
        // between AttributeNode children referencing the underlying attribute and VariableNode
        // children based on it, and each child's visibility comes from VisibleDefault.
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute att in candidateAttributes)
            {
                // Should add an attribute in an SDT based Grid
                if (this.BasedOnSDT != null)
                {
                    SDTVariableNode newNode = new SDTVariableNode(this, FormDesignerPart);
                    newNode.Field = att.Name;
                    newNode.Visible = att.VisibleDefault;
                    this.AddNewChild(newNode);
                }
                // Should add an attribute in a Transaction / Data Provider based Grid
                else
                {
                    if (useAttributes)
                    {
                        AttributeNode newNode = new AttributeNode(this, FormDesignerPart);
                        newNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                        newNode.Visible = att.VisibleDefault;
                        this.AddNewChild(newNode);
                    }
                    else
                    {
                        VariableNode newNode = new VariableNode(this, FormDesignerPart);
                        newNode.BasedOn = att.BasedOn;
                        newNode.Visible = att.VisibleDefault;
                        this.AddNewChild(newNode);
                    }
                }
            }
        }
        #endregion
    }
}
