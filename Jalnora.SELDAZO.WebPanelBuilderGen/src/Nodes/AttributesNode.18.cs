/*
 * Defines the designer node for an attributes section of a web panel: which child nodes it may
 * hold, which commands it offers, and the properties a user edits on it. From those properties it
 * produces three kinds of output. GetWebForm builds a plain table, with an optional title row
 * above the attributes. GetAbstractWebForm and the layout transformations build a responsive
 * container instead. When BasedOnSDT is set, the node also declares an SDT-typed variable and a
 * load-method stub. GetLevelSDT walks up to SDT-bound ancestors to find the SDT expression that
 * child fields resolve against. Most checks read the root WebFormNode's generator type, so the
 * node must already be attached to a form part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;
using KBModel = Jalnora.Architecture.Common.Objects.KBModel;
using Helpers1 = Jalnora.SELDAZO.ObjectDesigner.Helpers;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers.WebPanelBuilder;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Region = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;
using WebForm = Jalnora.Genexus.Common.Helpers.WebForm;
using WebLayout = Jalnora.Genexus.Common.Helpers.WebLayout;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared in these attributes are the keys later passed to GetControlNameFromId and
	/// GetVariableNameFromId. Each id expands its {InternalName} template, so a section named
	/// Customer yields a variable pattern of Customer_SDT and a title control pattern of
	/// TextBlock_Attributes_Customer.
	/// </summary>
	[NodeDefinition("Attributes", 
		CaptionProperties=new string[] { "InternalName" }, 
		InternalNameDescription="Name", 
		InternalNameVisible=true,
		DynamicImagePath= "LanviRa.Resources.Icons, Attributes",
		ResourceType=typeof(LanviRa.Resources.Icons))]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Descendants, "{InternalName}", AllowSuffixChange=true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Descendants, "{InternalName}_SDT", AllowSuffixChange=true)]
	[ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Descendants, "TextBlock_Attributes_{InternalName}", AllowSuffixChange=true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Descendants, "AttributesContainerTable_{InternalName}", AllowSuffixChange=true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.Load, MethodVisibilityType_Enum.Self, "'U_LoadSDT({InternalName})'", AllowSuffixChange=true)]

    public class AttributesNode : BaseDesignerNode, 
		IWebFormGenerator,
		INodeGetDefaultValue,
		IGetCommands, 
		IVariablesGenerator,
        IAbstractWebFormGenerator,
		IMethodsGenerator,
		IGetRowsCells,
		INodeIsVisibleProperty,
		IDescriptionsLayout,
		IDynamicLayoutContentNode,
        ICardComponent
	{
		#region Overriden methods

        // The first twenty child types are always allowed. SDT field children are added only when
        // this section, or the free-style grid two levels up, is bound to an SDT.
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
            yield return typeof (ImageNode);
            yield return typeof(MultipleSelectionNode);
            yield return typeof(UserRegionNode);
            yield return typeof (QueryViewerNode);
            // Only an SDT-bound section may nest another AttributesNode. A nested section can then
            // resolve its SDT level through GetLevelSDT on this node.
            if (this.BasedOnSDT != null)
            {
                yield return typeof(SDTVariableNode);
                yield return typeof(AttributesNode);
            }
            else if (this.Parent != null && this.Parent.Parent != null &&
                this.Parent.Parent is FreeStyleGridNode &&
                ((FreeStyleGridNode)this.Parent.Parent).GridSDT != null)
            {
                // The grandparent check covers a section placed inside a free-style grid row. Here
                // SDT fields are allowed, but nested attribute sections are not.
                yield return typeof(SDTVariableNode);
            }
        }

		// A section directly under a grid or a multiple-selection node is shown as "Summary",
		// whatever its name. Elsewhere the caption is the internal name, and the base caption is
		// used only when the name is empty.
		public override string InternalCaption
		{
            get
            {
                if (this.Parent is MultipleSelectionNode)
                    return "Summary";
                if (this.Parent is BaseGridNode)
                    return "Summary";
                return string.IsNullOrEmpty(this.InternalName)?
                    base.InternalCaption : this.InternalName;
            }
		}

        #endregion

        #region IGetCommands Members

        // Each enumeration creates new command instances, so callers never share command state
        // between menus.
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
        
		[NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get { return this.GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }

		// The visible resolver sends this property's visibility to IsVisibleProperty. There it
		// appears only for layout-page forms that have a non-empty Title.
		[NodePropertyDefinition, Description("Icon"), KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeVisibleResolver("Title")]
		public KBObjectReference IconImage
		{
			get { return this.GetPropertyValue<KBObjectReference>("IconImage"); }
			set { this.SetPropertyValue("IconImage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
        [DefaultValue(false)]
		public bool Collapsible
		{
			get { return this.GetPropertyValue<bool>("Collapsible"); }
			set { this.SetPropertyValue("Collapsible", value); }
		}

		// The resolver lists both Title and Collapsible, matching IsVisibleProperty, which
		// requires a title and Collapsible true before showing StartCollapsed.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return this.GetPropertyValue<bool>("StartCollapsed"); }
			set { this.SetPropertyValue("StartCollapsed", value); }
		}

		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue(true)]
		public bool ShowBorders
		{
			get { return this.GetPropertyValue<bool>("ShowBorders"); }
			set { this.SetPropertyValue("ShowBorders", value); }
		}

        // Read-only for the user. When it is non-empty, it selects the slot in the parent layout's
        // definition that this section fills, and it drives the DescriptionsLayout default.
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get { return this.GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        // Only Center and Right add an align attribute in GetWebForm. Left leaves the table with
        // no alignment attribute.
        public enum AlignEnum
        {
            Left,
            Center,
            Right
        }

		// The default comes from GetDefaultValue, either from the designer settings or from the
		// layout slot definition.
		[NodePropertyDefinition(Values="{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
		{
			get{ return this.GetPropertyValue<string>("DescriptionsLayout"); }
			set{ this.SetPropertyValue("DescriptionsLayout", value); }
		}

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public AlignEnum Align
        {
            get { return this.GetPropertyValue<AlignEnum>("Align"); }
            set { this.SetPropertyValue("Align", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public ClassType SectionClass
        {
            // Read through a shared helper rather than GetPropertyValue.
            // GetAttributesComponentContentWebForm relies on its ToString, so an empty string
            // there means no extra class.
            get { return (ClassType)BaseDesignerNode.GetClassType(this, "SectionClass"); }
            set { this.SetPropertyValue("SectionClass", value); }
        }

        /// <summary>
        /// Sdt that this UI block (Based On section) is based on.
        /// </summary>
        [NodePropertyDefinition, KBObjectReferenceSettings(typeof(SDT)),Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("BasedOnSDT");
            }
            set { base.SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// Sdt that this UI block (Based On section) is based on.
        /// </summary>
        public Jalnora.Genexus.Common.Objects.SDT BasedOnSdtObject
        {
            // Resolves the reference against the form part's model. The result is null either when
            // no SDT is set or when the referenced object is not an SDT.
            get
            {
                return this.BasedOnSDT == null ? 
                    null : 
                    this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) 
                    as Jalnora.Genexus.Common.Objects.SDT;
            }
        }

        [NodePropertyDefinition, Category("SDT"),BaseDesignerNodeVisibleResolver("OnParentChange")]
        /// <summary>
        /// Level of SDT that this UI block (Based On section) is based on.
        /// </summary>
        public string BasedOnSDTLevel
        {
            get { return this.GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { this.SetPropertyValue("BasedOnSDTLevel", value); }
        }

        /// <summary>
        /// Indicates the minimum and maximum responsive sizes for the main panel for this separator.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Controls enabled state of the properties.
        /// for example: the announcement of the property in the designer should be based
        /// on business rules that wouldn't be able to ve evaluated without the reference
        /// chain to the part root node. All parent relationship should be set before this method
        /// is invoked.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <returns>if the property is enabled for this node.</returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every branch except BasedOn* reads the root element as a WebFormNode. Calling this
            // before the node is attached to a form part would fail.
            switch (propertyName)
            {
                case "Align":
                    // Align is only offered for data-selector forms, which are the forms where
                    // GetWebForm's plain table is aligned.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DataSelector;
                case "ResponsiveSizes":
                case "SectionClass":
                case "ShowBorders":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.LayoutPage;
                case "BasedOnSDTLevel":
                case "BasedOnSDT":
                    // Inside a free-style section, the SDT properties are shown only once a value
                    // is already set. This keeps an existing binding editable without inviting new
                    // ones.
                    if (this.Parent is FreeStyleSectionNode)
                        return this.BasedOnSDT != null;
                    return true;
                case "StartCollapsed":
                    // Three conditions must all hold: a layout-page generator, a non-empty Title,
                    // and Collapsible set. For example, a titled but non-collapsible section hides
                    // StartCollapsed.
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.LayoutPage)
                        return false;
                    if (string.IsNullOrEmpty(this.Title))
                        return false;
                    return this.Collapsible;
                case "IconImage":
                case "Collapsible":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.LayoutPage)
                        return false;
                    return !string.IsNullOrEmpty(this.Title);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Gets a default value and makes it effective if the user does not set anything to it.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <param name="value">Calculated value.</param>
        /// <returns>If the method could calulate a default value for the property.</returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Only three properties have computed defaults. Any other name reaching here means an
            // attribute routed to this resolver without a matching case.
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "DescriptionsLayout":
                    // A section outside any layout slot takes the designer-wide setting. A slotted
                    // section asks the slot definition in its enclosing layout.
                    if (string.IsNullOrEmpty(this.LayoutSlotName))
                    {
                        Settings.WebPanelDesignerSettings settings = 
                            this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.DescriptionsLayout;
                    }
                    else
                    {
                        value = this.GetDescriptionsLayoutFromLayoutObject();
                    }
                    break;
                case "Align":
                    if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                        value = AlignEnum.Right;
                    else
                        value = AlignEnum.Left;

                    break;
                default:
                    // The exception names both the property and this node's path, so a missing
                    // resolver case can be traced to the node that requested it.
                    throw new 
                        WebPanelDesignerException(
                        string.Format(Messages.PELRETECNoDefaultResolverImplemented,
                        propertyName, this.Path));
            }

            // Returning false tells the caller no default was computed. For ResponsiveSizes this
            // happens when the helper returns null.
            return value != null;
        }

        #endregion

        #region Designer default values

        private string GetDescriptionsLayoutFromLayoutObject()
        {
            // Requires an enclosing LayoutContentNode, because GetParent's result is used without
            // a null check. The slot is matched by InternalName against LayoutSlotName, and the
            // first match wins.
            LayoutDefinitionAttributesNode layoutDef = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().
                GetChildrenByType<LayoutDefinitionAttributesNode>().
                FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
            if (layoutDef != null)
                return layoutDef.DefaultDescriptionsLayout;

            // A slot name with no matching definition falls back to the Top layout.
            return "Top";
        }

        #endregion

        #region IGetRowsCells Members

        public string[][] GetRowsCells()
        {
			// The row and cell structure is computed entirely by the shared helper from this
			// node's children.
			return WebFormHelper.GetRowsCells(this);
          }

        #endregion

		#region IWebFormGenerator Members

        public string GetWebForm(WebFormPart webFormPart)
        {
		  StringBuilder sb = new StringBuilder();
          Dictionary<string, object> alignAttr = new Dictionary<string, object>();
          // For example, Align Right produces a table opened with align="right". Left adds no
          // entry, so the dictionary is passed empty.
          if (Align == AlignEnum.Center)
          {
              alignAttr.Add("align", "center");
          }
          else if (Align == AlignEnum.Right)
          {
              alignAttr.Add("align", "right");
          }
          // The output must stay well-formed XML with a single root, because
          // ApplyTransformationToHtmlForm parses it with XmlDocument.LoadXml.
          sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, alignAttr));

           // The title row is emitted only for a non-empty Title. Its text block uses the
           // TitleTextblock control name and the TextBlock_Subtitle class.
           if (!string.IsNullOrEmpty(this.Title))
			{
				sb.Append("<TR><TD>");
				string title = WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title);
				sb.Append(title);
				sb.Append("</TD></TR>");
			}

            // All child attributes go into one cell of a second row, so the table always has one
            // or two rows.
            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());

		  return sb.ToString();
	    }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // The card helper writes the opening and closing markup around the responsive
            // container produced for this section.
            Jalnora.SELDAZO.ObjectDesigner.Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
            GetAttributesComponentContentWebForm(webFormPart, sb);
            Jalnora.SELDAZO.ObjectDesigner.Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
            return sb.ToString();            
        }

        // The container table is registered as non-deletable on the root form each time this runs,
        // so repeated generation adds the same name again. An empty SectionClass leaves only the
        // base class. Otherwise it is appended after a space, for example
        // "LanviRaTable_TabularContentContainer MyClass".
        private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
        {
            string nameTable = this.GetControlNameFromId("AttributesContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(nameTable);
            string styleContainer = string.IsNullOrEmpty(SectionClass.ToString()) ?
                "LanviRaTable_TabularContentContainer" :
                "LanviRaTable_TabularContentContainer " + SectionClass.ToString();
            WebFormHelper.GenerateResponsiveAttributesInFormSection(nameTable, styleContainer, ResponsiveSizes, this, ref sb, webFormPart);
        }

		#endregion

        #region Controls and Html Structure

        public string ControlResponsiveTable_ContainerNode()
        {
            return GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        #endregion

        #region IDynamicLayoutContent Members

        public void ApplyTransformation(System.Xml.XmlNode xml, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
        {
            // The cast and the dereference below expect the layout to contain a
            // LayoutDefinitionAttributesNode whose InternalName equals LayoutSlotName. The first
            // such child is used.
            LayoutDefinitionAttributesNode layoutSlot = (LayoutDefinitionAttributesNode) layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName);
            string generatedCode;
            StringBuilder sb = new StringBuilder();
            // The responsive table wrapper gives the generated XML a single root element, which
            // LoadXml requires.
            sb.Append(Region.BeginResponsiveTable(null,ControlResponsiveTable_ContainerNode(),null));
            sb.Append(WebLayout.BeginTableRow());
            sb.Append(WebLayout.BeginTableCell());
            this.GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), sb);
            sb.Append(WebLayout.EndTableCell());
            sb.Append(WebLayout.EndTableRow());
            sb.Append(WebLayout.EndTable());
            System.Xml.XmlDocument xmlContent = new System.Xml.XmlDocument();
            // Calling this also runs GetAttributesComponentContentWebForm, which registers the
            // container table as non-deletable again.
            xmlContent.LoadXml(sb.ToString());
            generatedCode = xmlContent.DocumentElement.InnerXml;

            // Taking InnerXml discards the wrapper table element. Every node matched by the slot's
            // XPath receives the inner row markup and is renamed to this section's container
            // control.
            foreach (XmlNode node in xml.SelectNodes(layoutSlot.AttributesTableXpathSearchExpression))
            {
                Region.SetProperty(node, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                node.InnerXml = generatedCode;
            }
        }

        public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionAttributesNode layoutSlot = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName);
            string generatedCode;
            System.Xml.XmlDocument xmlContent = new System.Xml.XmlDocument();
            // Reuses the plain table from GetWebForm rather than the responsive container. Only
            // the table's contents, its rows, are copied into each matched HTML node.
            xmlContent.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            generatedCode = xmlContent.DocumentElement.InnerXml;

            // Here the matched nodes get an id attribute rather than controlName, because this
            // targets the HTML form rather than the layout XML.
            foreach (XmlNode node in htmlForm.SelectNodes(layoutSlot.AttributesTableHTMLXpathSearchExpression))
            {
                Region.SetProperty(node, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                node.InnerXml = generatedCode;
            }
        }

        #endregion

        #region IDynamicLayoutController Members

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, 
            Dictionary<string, string> controlNameMap, 
            Dictionary<string, string> variableNameMap, 
            Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode layoutSlot = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName);
            // The slot's Action control name is remapped to this section's container. The indexer
            // overwrites any earlier entry for the same key instead of throwing on duplicates.
            controlNameMap[layoutSlot.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        #endregion

        #region IVariablesGenerator Members

        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            // At most one variable is produced, and only for SDT-bound sections. Its id,
            // SDTVariable, ties it to the VariableDef attribute and to BasedOnSDTVariableName.
            if (this.BasedOnSDT != null)
            {
                Variable variable = new Variable(varsPart);
                Jalnora.Genexus.Common.Objects.SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model)
                    as Jalnora.Genexus.Common.Objects.SDT;
                // The variable's type is set to the SDT itself through its custom-type property,
                // so the variable is typed as that SDT.
                variable.SetPropertyValue("ATTCUSTOMTYPE",
                    Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(sdt, Jalnora.Genexus.Common.eDBType.GX_SDT));

                // The variable is returned lazily, so the SDT lookup runs only when the caller
                // enumerates the result.
                yield return new FormVariable(variable, "SDTVariable");
            }
        }

        #endregion

		#region IMethodsGenerator Members

		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			// The stub is produced only when this section is bound to the SDT root. A section
			// bound to a level, or one with no SDT, returns null.
			if (this.BasedOnSDT == null || !string.IsNullOrEmpty(this.BasedOnSDTLevel))
				return null;

            // For a section named Customer, this produces a comment line naming the variable built
            // from Customer_SDT.
            return string.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// A null result passes no parameters for the generated methods, and false means
			// parameters the user edited are not kept.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

        public void AppendInitializationCode(StringBuilder sb)
        {
            // Initialization code is delegated to the card helper, which receives both this node
            // and its form part.
            Helpers1.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }
		#endregion

		#region Public methods
		internal string BasedOnSDTVariableName()
		{
			// Resolves the variable name for the SDTVariable id, so it changes along with
			// InternalName and any suffix change.
			return (string)this.GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Gets the level of SDT from which the SDT is called.
		/// Depends on 'BasedOnLevel'.
		/// </summary>
		/// <returns>The level of SDT if Parent Grid is 'BasedOnSDT',
		/// <code>Grid.SDTvariableName.Level</code> otherwise.</returns>
		/// <exception cref="WebPanelDesignerException">When parent is an incorrect node.</exception>
		internal string GetLevelSDT()
		{
			// Only a root-bound SDT section answers directly with its own variable. A section
			// bound to a level falls through and asks its SDT-bound ancestor.
			if (this.BasedOnSDT != null)
			{
                if (string.IsNullOrEmpty(this.BasedOnSDTLevel))
                    return this.BasedOnSDTVariableName();
			}

            // For example, a level-bound section inside a grid returns that grid's main SDT.
            // Inside another SDT-bound attributes section, the lookup recurses until it reaches a
            // root binding or a grid.
            BaseDesignerNode parent = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
			if (parent is BaseGridNode)
                return ((BaseGridNode)parent).GetMainSDT();

			// The recursion stops at the first ancestor that is root-bound or a grid, or else it
			// ends in the exception below.
			if (parent is AttributesNode)
				return ((AttributesNode)parent).GetLevelSDT();
			
            // The message names this section and the SDT element it is bound to, built from
            // BasedOnSdtObject and BasedOnSDTLevel.
            throw new
				WebPanelDesignerException(
                string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, 
                this.InternalName, BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
		}

		#endregion

		public override int GetHelpPageId()
		{
			// The help page depends only on whether the direct parent is a grid. Any other parent
			// gets the general section page.
			if (this.Parent is BaseGridNode)
				return 20003; 
			else
				return 19925; 
		}

        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // One child is appended per candidate, in list order, through AddNewChild. Each child
            // copies the candidate's default visibility.
            foreach (AbstractAttribute abstractAttribute in candidateAttributes)
            {
                // Without an SDT, useAttributes chooses between attribute children, which
                // reference the underlying attribute's key, and variable children based on that
                // attribute.
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode attribute = new AttributeNode(this, this.FormDesignerPart);
                        attribute.Attribute = new KBObjectReference(abstractAttribute.BasedOn.ObjKey);
                        attribute.Visible = abstractAttribute.VisibleDefault;
                        this.AddNewChild(attribute);
                    }
                    else
                    {
                        VariableNode variable = new VariableNode(this, this.FormDesignerPart);
                        variable.BasedOn = abstractAttribute.BasedOn;
                        variable.Visible = abstractAttribute.VisibleDefault;
                        this.AddNewChild(variable);
                    }
                }
                else
                {
                    // For an SDT-bound section, each candidate becomes an SDT field child matched
                    // by the candidate's name, and useAttributes is ignored.
                    SDTVariableNode sdtSimple = new SDTVariableNode(this, this.FormDesignerPart);
                    sdtSimple.Field = abstractAttribute.Name;
                    sdtSimple.Visible = abstractAttribute.VisibleDefault;
                    this.AddNewChild(sdtSimple);
                }
            }
        }
    }
}
