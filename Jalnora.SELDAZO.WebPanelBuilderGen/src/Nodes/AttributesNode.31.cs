/*
 * Describes one section of attributes or variables inside a web panel designer tree. It decides
 * which child nodes it accepts, and it shows and defaults its properties based on the root's
 * generator and on its parent. It renders its children either as a plain HTML table or as a
 * responsive card form, and it can splice that markup into a matching slot of a layout definition.
 * When bound to an SDT, it declares a variable of that SDT type, and it supplies generated code
 * for the load, toggle and click methods declared in its attributes. Most state lives in the
 * node's property bag and in the designer settings reached through FormDesignerPart.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Architecture.Common.Collections;
using Bytes = Jalnora.Common.Helpers.Bytes;
using GenexusCt = Jalnora.Genexus.Common.CustomTypes;

using System.Xml;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System.ComponentModel.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.Drawing.Design;
using Jalnora.Architecture.Common;
using Icons = LanviRa.Resources.Icons;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Lets WebFormHelper lay out rows and cells through this interface, without depending on the
    /// concrete node type.
    /// </summary>
    public interface IDescriptionsLayout
    {
        string DescriptionsLayout { get; set; }
    }

    // Each declared variable, control and method name is a template containing {InternalName}, so
    // two sections with different internal names get different generated names.
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title")]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Hidden, "{InternalName}_SDT", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "TextBlock_Attributes_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "TitleCell_Attributes_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("AttributesContainerTable", ControlType_Enum.TableReference, ControlVisibilityType_Enum.Hidden, "AttributesContainerTable_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.TableReference, ControlVisibilityType_Enum.Hidden, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "Icon_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "CollapsibleImage_{InternalName}", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.Protected, MethodVisibilityType_Enum.Private, "'U_LoadSDT({InternalName})'", true)]
    [MethodDef("TitleClick", MethodType_Enum.Internal, MethodVisibilityType_Enum.Internal, "TextBlock_Attributes_{InternalName}.Click", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Protected, MethodVisibilityType_Enum.Internal, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Internal, MethodVisibilityType_Enum.Internal, "CollapsibleImage_{InternalName}.Click", true)]
    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        // This is a lazy iterator, so the SDT and parent checks at the end run on each enumeration
        // and reflect the property values current at that moment.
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

            // A section bound to an SDT accepts SDT field nodes and nested AttributesNode
            // sections. GetLevelSDT depends on this nesting, because it recurses into a parent
            // AttributesNode.
            if (this.BasedOnSDT != null)
            {
                yield return typeof(SDTVariableNode);
                yield return typeof(AttributesNode);
            }
            else if (this.Parent != null && this.Parent.Parent is FreeStyleGridNode && ((FreeStyleGridNode)this.Parent.Parent).GridSDT != null)
            {
                // Within a free-style grid that is bound to an SDT, found two levels up, SDT
                // fields are allowed but nested sections are not.
                yield return typeof(SDTVariableNode);
            }
        }

        public override string InternalCaption
        {
            get
            {
				// Uses the same parent test as the Align default, so a section inside a grid or a
				// multiple selection is both captioned "Summary" and right-aligned by default.
				if(this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
				{
					return "Summary";
				}
                return base.InternalCaption;
            }
        }

        #region Commands

        // The command list is fixed: the same eight commands are offered whatever the node's
        // state.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new Commands.CommandAddGridFromTransaction();
            yield return new Commands.CommandAddGridFromDataProvider();
            yield return new Commands.CommandAddGridFromSDT();
            yield return new Commands.CommandAddAttributesFromTransaction();
            yield return new Commands.CommandAddAttributesFromDataProvider();
            yield return new Commands.CommandAddAttributesFromSDT();
            yield return new Commands.CommandAddSDT();
            yield return new Commands.CommandAddMultipleSelection();
        }
        #endregion

        #region PropertyDefinitions

        // Whether Title is empty drives the visibility of IconImage, Collapsible and
        // StartCollapsed, and also which default SectionClass is chosen.
        [NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// The resolver names Title, the property that IsVisibleProperty consults for this entry.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		[Description("Icon")]
		[BaseDesignerNodeVisibleResolver("Title")]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

        [DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }
        
        // Both dependencies are listed. IsVisibleProperty shows this only for the Traditional
        // generator, with a non-empty Title and Collapsible set to true.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

		// Read-only name of a slot in the layout definition. When it is empty, the
		// DescriptionsLayout default comes from the designer settings instead of the layout
		// object.
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		// Restricted to Left or Top. Its default is resolved in GetDefaultValue, depending on
		// LayoutSlotName.
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public AlignEnum Align
		{
			get { return GetPropertyValue<AlignEnum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

        // The getter goes through BaseDesignerNode.GetClassType rather than GetPropertyValue. The
        // default switches between two settings classes depending on whether Title is empty.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public ClassType SectionClass
        {
            get
            {
                return BaseDesignerNode.GetClassType(this, "SectionClass");
            }

            set
            {
                this.SetPropertyValue("SectionClass", value);
            }
        }

        [NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		// Resolves the reference against the current model. It is null when there is no reference,
		// or when the resolved object is not an SDT.
		public SDT BasedOnSdtObject
		{
			get
			{
				return (BasedOnSDT != null) ? BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT : null;
			}
		}

		// When this is empty, the node binds the whole SDT through its own variable. When it is
		// set, GenerateLoadSDTHelperCode returns null and GetLevelSDT defers to a parent node.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		public string BasedOnSDTLevel
		{
			get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
			set { SetPropertyValue("BasedOnSDTLevel", value); }
		}

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public GenexusCt.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<GenexusCt.ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // Expects the root element to be a WebFormNode. Align shows only for the WebPanel
        // generator. Collapsible, IconImage, StartCollapsed, SectionClass and ResponsiveSizes show
        // only for the Traditional generator. Any name not listed is visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Align":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel;
                case "StartCollapsed":
                    {
                        if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Traditional || String.IsNullOrEmpty(this.Title))
                            return false;
                        return this.Collapsible;
                    }
                case "Collapsible":
                case "IconImage":
                    {
                        if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Traditional)
                            return false;
                        return !String.IsNullOrEmpty(this.Title);
                    }
                case "SectionClass":
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Traditional;
                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    {
                        // Under a free-style section, the SDT binding is shown only once it is
                        // already set. In every other parent it falls through to the final return
                        // true.
                        if (this.Parent is FreeStyleSectionNode)
                            return this.BasedOnSDT != null;
                    }
                    break;
            }
            return true;
        }

        // Returns true only when a non-null value was produced. Any property name without a case
        // throws WebPanelDesignerException, which carries the node path.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "Align":
                    {
                        // Right inside a grid or a multiple selection, Left everywhere else.
                        if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                            value = AlignEnum.Right;
                        else
                            value = AlignEnum.Left;
                    }
                    break;
                case "DescriptionsLayout":
                    {
                        // A section that is not placed in a layout slot uses the designer-wide
                        // setting. A placed section asks the slot definition in the layout object.
                        if (String.IsNullOrEmpty(this.LayoutSlotName))
                        {
                            value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
                        }
                        else
                        {
                            value = GetDescriptionsLayoutFromLayoutObject();
                        }
                    }
                    break;
                case "SectionClass":
                    {
                        WebPanelDesignerSettings settingsProperties = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                        // For example, an empty Title gives
                        // AttributesSectionWithoutTitleDefaultClass, while a Title of "Customer"
                        // gives AttributesSectionWithTitleDefaultClass. Both are built against the
                        // current model.
                        value = (String.IsNullOrEmpty(this.Title)) ?
                            new ClassType(this.FormDesignerPart.Model, settingsProperties.AttributesSectionWithoutTitleDefaultClass) :
                            new ClassType(this.FormDesignerPart.Model, settingsProperties.AttributesSectionWithTitleDefaultClass);
                    }
                    break;
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            // This is false when a resolver yielded null, for example a null DescriptionsLayout in
            // the designer settings.
            return value != null;
        }

        // Looks in the nearest LayoutContentNode ancestor for the attributes slot whose
        // InternalName equals LayoutSlotName. It is called only when LayoutSlotName is non-empty,
        // and it falls back to "Top" when no slot matches.
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode atts = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().
                FirstOrDefault(slot => slot.InternalName == this.LayoutSlotName);
            if (atts == null)
            {
                return "Top";
            }
            return atts.DefaultDescriptionsLayout;
        }
        #endregion

        #region WebForm

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this as IDescriptionsLayout);
        }

        // Builds a traditional HTML table: an optional align argument, an optional title row, then
        // one row holding the attributes generated by WebFormHelper. For example, Align Right and
        // Title "Data" produce a right-aligned table with two rows. Left adds no align argument.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> args = new Dictionary<string, object>();

            if (this.Align == AlignEnum.Center)
            {
                args.Add("align", "center");
            }
            else if (this.Align == AlignEnum.Right)
            {
                args.Add("align", "right");
            }


            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, String.Empty, null, null, args));
            if (!String.IsNullOrEmpty(Title))
            {
                // The title text block uses the TitleTextblock control name and the
                // TextBlock_Subtitle class.
                string captionHtml = Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title);

                sb.Append("<TR><TD>");
                sb.Append(captionHtml);
                sb.Append("</TD></TR>");
            }

            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this as IDescriptionsLayout, ref sb, webFormPart);
            sb.Append("</TD></TR>");

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

            return sb.ToString();
        }

        // Wraps the responsive attributes layout in the card component's start and end markup.
        // Both helper calls must bracket the content in this order.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

            string controlName = this.GetControlNameFromId("AttributesContainerTable");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);

            WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes,
				this, ref sb, webFormPart);

            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

			return sb.ToString();
        }
        #endregion

        #region Controls
        public string ControlResponsiveTable_ContainerNode()
        {
            return GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        public string ControlTitleCell()
        {
            return GetControlNameFromId("TitleCell");
        }

        public string ControlTitleContainerTable()
        {
            return GetControlNameFromId("TitleContainerTable");
        }

        public string ControlIcon()
        {
            return GetControlNameFromId("Icon");
        }

        public string ControlTitleTextBlock()
        {
            return GetControlNameFromId("TitleTextblock");
        }

        public string ControlCollapsibleImageContainer()
        {
            return GetControlNameFromId("CollapsibleImageContainer");
        }

        public string ControlCollapsibleImage()
        {
            return GetControlNameFromId("CollapsibleImage");
        }

        public string ControlAttributesContainerTable()
        {
            return this.GetControlNameFromId("AttributesContainerTable");
        }

        public string EventToggleSubroutine()
        {
            return this.GetEventNameFromId("ToggleSubroutine");
        }
        public KBObjectReference GetCollapsibleOpenImage()
        {
            return (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage);
        }

        public KBObjectReference GetCollapsibleCollapsedImage()
        {
            return (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage);
        }

        public string GetIconThemeClass()
        {
            return (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass);
        }
        public string GetCollapsedContainerThemeClass()
        {
            return (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass);
        }

        public string GetComponentThemeClass()
        {
            return this.SectionClass.ToString();
        }

        #endregion

        #region Transformation Support
        // Renders the abstract form, parses it as XML and keeps only the inner XML of its root
        // element. It then replaces the content of every node matched by the slot's XPath and
        // renames each one through controlName. Expects well-formed markup and a slot named
        // LayoutSlotName under layoutNode.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            string transformedText = string.Empty;

            XmlDocument xmlTransformedDoc = new XmlDocument();
            xmlTransformedDoc.LoadXml(this.GetAbstractWebForm((WebFormPart)this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            // InnerXml drops the outer wrapper element, so only the section content lands inside
            // the slot's own table.
            transformedText = xmlTransformedDoc.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode attsNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            XmlNodeList attsTables = xml.SelectNodes(attsNode.AttributesTableXpathSearchExpression);


            foreach (XmlNode t in attsTables)
            {
                t.SetProperty("controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                t.InnerXml = transformedText;
            }
        }

        // The HTML counterpart of ApplyTransformation. It uses GetWebForm, the slot's HTML XPath
        // and the id attribute instead of controlName. It has the same expectations about
        // well-formed markup and an existing slot.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            string transformedText = string.Empty;

            XmlDocument xmlTransformedDoc = new XmlDocument();
            xmlTransformedDoc.LoadXml(this.GetWebForm((WebFormPart)this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            transformedText = xmlTransformedDoc.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode attsNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            XmlNodeList attsTables = htmlForm.SelectNodes(attsNode.AttributesTableHTMLXpathSearchExpression);


            foreach (XmlNode t in attsTables)
            {
                t.SetProperty("id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                t.InnerXml = transformedText;
            }
        }

        // Maps the slot's Action control name to this node's responsive container, so references
        // to the slot control are redirected. The variable maps are left untouched.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode,
           Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode attsNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            controlNameMap[attsNode.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }
        #endregion

        #region Static Variables

        // Yields exactly one variable, typed as the bound SDT, when BasedOnSDT is set, and nothing
        // otherwise. The id SDTVariable matches the VariableDef attribute on the class.
        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varsPart)
        {
            if (this.BasedOnSDT != null)
            {
                Jalnora.Genexus.Common.Variable v = new Jalnora.Genexus.Common.Variable(varsPart);
                v.SetPropertyValue("ATTCUSTOMTYPE", GenexusCt.AttCustomType.CreateFromObject(this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT, Jalnora.Genexus.Common.eDBType.NULL));

                yield return new FormVariable(v, "SDTVariable");
            }
        }
        #endregion

        #region Generated code
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            // Only a section bound to the whole SDT, with an empty level, gets the placeholder
            // comment naming its SDT variable. Sections bound at a level return null.
            if (this.BasedOnSDT == null || !String.IsNullOrEmpty(this.BasedOnSDTLevel))
                return null;

            return String.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
        }

        // These generated methods take no parameters, and any parameters the user added are not
        // kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
        }

        public void AppendInitializationCode(StringBuilder sb)
        {
            Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }

        // One implementation serves both the title click and the collapsible image click, so both
        // toggle the section the same way.
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
        }


        #endregion

        internal string BasedOnSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}


		// Resolves the variable expression that holds this node's SDT data. It returns the node's
		// own variable when bound to the whole SDT. Otherwise it climbs to the nearest SDT-bearing
		// parent: a grid supplies its main SDT, and a parent section recurses. For example, a
		// level-bound section under a section bound to the whole SDT returns the parent's variable
		// name. Any other parent throws.
		internal string GetLevelSDT()
		{
			if (this.BasedOnSDT != null && String.IsNullOrEmpty(this.BasedOnSDTLevel))
			{
				return this.BasedOnSDTVariableName();
			}

			var parent = CommonHelpers.GetParentSDTNode(this);
			if (parent is BaseGridNode)
				return ((BaseGridNode)parent).GetMainSDT();
			else if (parent is AttributesNode)
				return ((AttributesNode)parent).GetLevelSDT();

			throw new WebPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
		}

		public override int GetHelpPageId()
		{
			// The help page depends only on whether the parent is a grid.
			if (this.Parent is BaseGridNode)
				return 20003;

			return 19925;
		}

        // Adds one child per candidate, in list order. Without an SDT, useAttributes chooses
        // between AttributeNode, which references the candidate's attribute key, and VariableNode,
        // which is based on the candidate. With an SDT, each candidate becomes an SDTVariableNode
        // whose Field is the candidate's name, and useAttributes is ignored. For example, three
        // candidates with no SDT and useAttributes true produce three AttributeNode children.
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute candidate in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode attributeNode = new AttributeNode(this, this.FormDesignerPart);
                        attributeNode.Attribute = new KBObjectReference(candidate.BasedOn.ObjKey);
                        // The candidate's VisibleDefault is copied onto each new child, whichever
                        // node type is created.
                        attributeNode.Visible = candidate.VisibleDefault;
                        this.AddNewChild(attributeNode);
                    }
                    else
                    {
                        VariableNode variableNode = new VariableNode(this, this.FormDesignerPart);
                        variableNode.BasedOn = candidate.BasedOn;
                        variableNode.Visible = candidate.VisibleDefault;
                        this.AddNewChild(variableNode);
                    }
                }
                else
                {
                    SDTVariableNode sdtVariableNode = new SDTVariableNode(this, this.FormDesignerPart);
                    sdtVariableNode.Field = candidate.Name;
                    sdtVariableNode.Visible = candidate.VisibleDefault;
                    this.AddNewChild(sdtVariableNode);
                }
            }
        }

    }
}
