/*
 * Defines the designer node for a titled section that can be expanded and collapsed on a web panel
 * form. The class attributes declare the generated controls (container, header, title, content)
 * and a TitleClick event bound to the title's click. The node's properties hold the title,
 * tooltip, start state, responsive sizes and theme classes; GetDefaultValue derives each
 * Open/Close class by appending "Open" or "Close" to its base class, and IsVisibleProperty shows
 * or hides properties based on the root form's generator and on whether the node has children.
 * GetWebForm produces markup for the classic form and GetAbstractWebForm for the abstract layout,
 * while the initialization and TitleClick code emit statements that toggle the content's
 * visibility and classes at runtime.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;

	using System.ComponentModel;

	using LanviRa.Resources;

	using Artech.Udm.Framework;
	using Artechm=Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Artechmg=Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Artechmi=Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Artechmt=Jalnora.SELDAZO.ObjectDesigner.Types;
	using Artechmto=Jalnora.SELDAZO.ObjectDesigner.Types.Options;
	using Artechmu=Jalnora.SELDAZO.ObjectDesigner.UDM;

	using Artech.Genexus.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;

	using GenexusCommonHelpers = Artech.Genexus.Common.Helpers;
	using Artech.Genexus.Common.CustomTypes;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Artech.Common.Diagnostics;
    using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
    using Jalnora.SELDAZO.ObjectDesigner.Types;

	/// <summary>
	/// The first argument of each ControlDef is the id later passed to GetControlNameFromId, and
	/// the last is the name pattern built from InternalName. The TitleClick event's pattern
	/// "LineSeparatorTitle_{InternalName}.Click" uses the same pattern as
	/// LineSeparatorTitleTextblock, so the event fires on a click of the title text block.
	/// </summary>
	[Artechmg.ControlDef("LineSeparatorContainer", Artechmg.ControlType_Enum.Div, 
		Artechmg.ControlVisibilityType_Enum.VisibleWithChildren, "LineSeparatorContainer_{InternalName}")]
	[Artechmg.ControlDef("LineSeparatorHeader", Artechmg.ControlType_Enum.Div, 
		Artechmg.ControlVisibilityType_Enum.VisibleWithChildren, "LineSeparatorHeader_{InternalName}")]
	[Artechmg.ControlDef("LineSeparatorTitleTextblock", Artechmg.ControlType_Enum.Div,
		Artechmg.ControlVisibilityType_Enum.VisibleWithChildren, "LineSeparatorTitle_{InternalName}")]
	[MethodDef("TitleClick", MethodType_Enum.Event, 
		MethodVisibilityType_Enum.VisibleWithChildren, "LineSeparatorTitle_{InternalName}.Click", true)]
	[Artechmg.ControlDef("LineSeparatorContent", Artechmg.ControlType_Enum.Div, 
		Artechmg.ControlVisibilityType_Enum.VisibleWithChildren, "LineSeparatorContent_{InternalName}")]

	[Artechm.Interop.NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    public class LineSeparatorNode : Artechmu.BaseDesignerNode, Artechmi.IWebFormGenerator, Artechmi.INodeGetDefaultValue,
                                                                        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetRowsCells
    {

		#region Public properties
        // Default text comes from the "Label" case of GetDefaultValue, which splits the camel-case
        // InternalName into words; a non-empty Label also replaces the base caption in
        // InternalCaption.
        [Artechm.Interop.NodePropertyDefinition()]
        [Artechmi.BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public string Label
		{
			get { return this.GetPropertyValue<string>("Label"); }
			set { this.SetPropertyValue("Label", value); }
		}

		// Visible only when the root form does not use the AbstractLayout generator; GetWebForm
		// writes it as the "title" attribute of the header section in both the collapsed and the
		// expanded case.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [System.ComponentModel.DefaultValue("Maximize/Minimize")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip
		{
			get { return this.GetPropertyValue<string>("Tooltip"); }
			set { this.SetPropertyValue("Tooltip", value); }
		}

        // Visible only while the node has children. In GetWebForm it picks the Close classes over
        // the Open ones, and in AppendLineSeparatorInitializtionCode it causes the hide-content
        // statements to be emitted.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [System.ComponentModel.DefaultValue(false)]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        public bool StartCollapsed
        {
            get { return this.GetPropertyValue<bool>("StartCollapsed"); }
            set { this.SetPropertyValue("StartCollapsed", value); }
        }

        // Visible only under the AbstractLayout generator, where GetAbstractWebForm passes it to
        // the responsive section helper; its default is computed for this node by WebFormHelper in
        // GetDefaultValue.
        [Artechm.Interop.NodePropertyDefinition()]
        [Artechmi.BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [Artechmi.BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

		// Class of the title text block when the node has no children; it also seeds the defaults
		// of LabelOpenTheme and LabelCloseTheme.
		[Artechm.Interop.NodePropertyDefinition()]
		[DefaultValue("TextBlock_LineSeparator")]
        [Artechmto.BaseClassType(Artechmto.BaseClassTypesEnum.TextBlock)]
        [Artechmi.BaseDesignerNodeVisibleResolver("")]
        [Category("Theme")]
		[Description("Label Class")]
		public ClassType LabelTheme
		{
			get { return GetClassType(this, "LabelTheme"); }
			set { SetPropertyValue("LabelTheme", value); }
		}

		// Has only a getter, so its value comes from the default resolver: LabelTheme formatted
		// with "Close" appended. For example, if LabelTheme formats as "TextBlock_LineSeparator",
		// this is "TextBlock_LineSeparatorClose".
		[Artechm.Interop.NodePropertyDefinition()]
        [Artechmi.BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [Artechmi.BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		[ReadOnly(true)]
		[Description("Label Closed Class")]
		public ClassType LabelCloseTheme
		{
			get { return GetClassType(this, "LabelCloseTheme"); }
		}

		// Derived like LabelCloseTheme but with "Open" appended; it is read-only in the property
		// grid, although a setter exists. GetWebForm uses it for the title when the section starts
		// expanded.
		[Artechm.Interop.NodePropertyDefinition()]
		[Artechmi.BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [Artechmi.BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		[ReadOnly(true)]
		[Description("Label Opoen Class")]
		public ClassType LabelOpenTheme
		{
			get { return GetClassType(this, "LabelOpenTheme"); }
			set { SetPropertyValue("LabelOpenTheme", value); }
		}

		// Class of the single outer section emitted when the node has no children; it also seeds
		// SectionOpenTheme and SectionCloseTheme.
		[Artechm.Interop.NodePropertyDefinition()]
		[Artechmi.BaseDesignerNodeVisibleResolver("")]
        [Artechmto.BaseClassType(Artechmto.BaseClassTypesEnum.Section)]
		[DefaultValue("Section_LineSeparator")]
		[Category("Theme")]
		[Description("Section Class")]
		public ClassType SectionTheme
		{
			get { return GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue("SectionTheme", value); }
		}

		// Header class when expanded, and the first class argument of the generated
		// ChangeDivClassAndColapseDiv onclick call.
		[Artechm.Interop.NodePropertyDefinition()]
        [Artechmi.BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [Artechmi.BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		[ReadOnly(true)]
		[Description("Section Open Class")]
		public ClassType SectionOpenTheme
		{
			get { return GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue("SectionOpenTheme", value); }
		}

		// Header class when collapsed, and the second class argument of the onclick call; with
		// StartCollapsed it is the header's initial class.
		[Artechm.Interop.NodePropertyDefinition()]
        [Artechmi.BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [Artechmi.BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		[ReadOnly(true)]
		[Description("Section Closed Class")]
		public ClassType SectionCloseTheme
		{
			get { return GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue("SectionCloseTheme", value); }
		}

		// Base class for the content section; only its Open and Close variants reach the classic
		// markup, because the childless case emits no content section.
		[Artechm.Interop.NodePropertyDefinition()]
        [Artechmi.BaseDesignerNodeVisibleResolver("")]
        [Artechmto.BaseClassType(Artechmto.BaseClassTypesEnum.Section)]
		[DefaultValue("Section_LineSeparatorContent")]
		[Category("Theme")]
		[Description("Section Content Class")]
		public ClassType SectionContentTheme
		{
			get { return GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue("SectionContentTheme", value); }
		}

		// Content section class when it starts expanded, and the third class argument of the
		// onclick call.
		[Artechm.Interop.NodePropertyDefinition()]
		[Artechmi.BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [Artechmi.BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		[ReadOnly(true)]
		[Description("Section Content Open Class")]
		public ClassType SectionContentOpenTheme
		{
			get { return GetClassType(this, "SectionContentOpenTheme"); }
			set { SetPropertyValue("SectionContentOpenTheme", value); }
		}

		// Content section class when it starts collapsed, and the fourth class argument of the
		// onclick call.
		[Artechm.Interop.NodePropertyDefinition()]
		[Artechmi.BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [Artechmi.BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		[ReadOnly(true)]
		[Description("Section Content Closed Class")]
		public ClassType SectionContentCloseTheme
		{
			get { return GetClassType(this, "SectionContentCloseTheme"); }
			set { SetPropertyValue("SectionContentCloseTheme", value); }
		}
		#endregion
		#region Implementation

        // Decides property visibility from two inputs: whether the root WebFormNode uses the
        // AbstractLayout generator and whether this node has children. Any property name not
        // listed here throws, so a new property carrying a visible resolver needs a case added
        // here.
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            WebFormNode parent = this.FormDesignerPart.RootElement as WebFormNode;
            bool isAbstractLayout = parent.WebFormGenerator == Artechmi.WebFormGenerators_Enum.AbstractLayout;
            switch (propertyName)
            {
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "LabelOpenTheme":
                case "LabelCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                    // The Open/Close classes matter only when there is content to toggle, so they
                    // are hidden for a childless node and under the abstract layout; this equals
                    // Children.Count > 0 && !isAbstractLayout.
                    return this.Children.Count <= 0 ? false : !isAbstractLayout;
                case "LabelTheme":
                case "SectionTheme":
                case "SectionContentTheme":
                case "Tooltip":
                    return !isAbstractLayout;
                case "ResponsiveSizes":
                    return isAbstractLayout;
                // Depends only on children, not on the layout, because both generators can start
                // collapsed.
                case "StartCollapsed":
                    return this.Children.Count > 0;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        // Computes defaults for properties that declare a default resolver. It returns true when a
        // value was produced, and false only if a case yields null (for instance if the responsive
        // helper returns null). Unknown names throw.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Label":
                    // Inserts a space between each lowercase letter and the uppercase letter that
                    // follows it: "OrderLineData" becomes "Order Line Data", while "HTMLView"
                    // stays unchanged because it has no lowercase-uppercase pair.
                    value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "LabelOpenTheme":
                    // string.Format turns the base ClassType into text; a null LabelTheme formats
                    // as empty, so the default becomes just "Open". The five cases below follow
                    // the same pattern.
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "LabelCloseTheme":
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionCloseTheme":
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionContentOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "SectionContentCloseTheme":
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    value = null;
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return (value != null);
        }


        // Row and cell layout is computed entirely by the shared helper from this node.
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        // Only a childless separator under the AbstractLayout generator fails validation. The
        // error points the designer at this node and names its InternalName and Label. A childless
        // node on the classic form passes and renders as a title only.
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            if (this.Children.Count == 0)
            {
                WebFormNode parent = this.FormDesignerPart.RootElement as WebFormNode;
                if (parent.WebFormGenerator == Artechmi.WebFormGenerators_Enum.AbstractLayout)
                {
                    output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label),
                        Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
                    return false;
                }
            }

            return true;
        }

        // Under a FiltersNode only input-type controls and the four container types are allowed.
        // Elsewhere, an AttributesNode ancestor adds field-level types, then the general content
        // types follow, with SDTVariableNode added only inside an SDT. The four container types
        // yielded last are allowed in every case, so separators can nest.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (this.IsInsideParentType<Nodes.FiltersNode>())
            {
                yield return typeof(Nodes.VariableNode);
                yield return typeof(Nodes.ActionNode);
                yield return typeof(Nodes.ComboNode);
                yield return typeof(Nodes.TextBlockNode);
            }
            else
            {
                if (this.IsInsideParentType<Nodes.AttributesNode>())
                {
                    yield return typeof(Nodes.VariableNode);
                    yield return typeof(Nodes.AttributeNode);
                    yield return typeof(Nodes.ActionNode);
                    yield return typeof(Nodes.ComboNode);
                    yield return typeof(Nodes.TextBlockNode);
                }

                yield return typeof(Nodes.ActionsNode);
                yield return typeof(Nodes.AttributesNode);
                yield return typeof(Nodes.WebComponentNode);
                yield return typeof(Nodes.EmbeddedPageNode);
                yield return typeof(Nodes.ImageNode);
                yield return typeof(Nodes.TextBlockNode);
                yield return typeof(Nodes.GridNode);
                yield return typeof(Nodes.LayoutGridNode);
                yield return typeof(Nodes.LayoutContentNode);
                yield return typeof(Nodes.FreeStyleGridNode);
                yield return typeof(Nodes.MultipleSelectionNode);
                yield return typeof(Nodes.UserRegionNode);
                yield return typeof(Nodes.QueryViewerNode);
                yield return typeof(Nodes.WizardMainNode);

                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(Nodes.SDTVariableNode);
            }

            yield return typeof(Nodes.GroupNode);
            yield return typeof(Nodes.ColumnsNode);
            yield return typeof(Nodes.TabsNode);
            yield return typeof(Nodes.LineSeparatorNode);
        }

        // Offers no commands inside an attributes or filters container; everywhere else it offers
        // the eight grid, attribute, SDT and multiple-selection commands in a fixed order.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.IsInsideParentType<Nodes.AttributesNode>() || this.IsInsideParentType<Nodes.FiltersNode>())
                yield break;

            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }


        // Shows the Label in the designer tree when it is set, and falls back to the base caption
        // for null or empty text.
        public override string InternalCaption
        {
            get
            {
				if (!string.IsNullOrEmpty(this.Label))
				{
					return this.Label;
				}

                return base.InternalCaption; 
            }
        }


        // Builds the abstract-layout markup as nested sections. The outer container section holds
        // two items: the first contains the header section with the title text block, and the
        // second contains the content section produced by the responsive helper. Each Begin call
        // is matched by an End call in reverse order. The classes written here are the fixed
        // "Open" names, with no StartCollapsed branch.
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {            
            WebFormNode parentNode = this.FormDesignerPart.RootElement as WebFormNode;
            string sectionName = GetControlNameFromId("LineSeparatorContent");
            // Records the content section's name in the root form's NonDeletableTables before any
            // markup is built.
            parentNode.NonDeletableTables.Add(sectionName);
            StringBuilder sb = new StringBuilder();

            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
            sb.Append(WebLayoutHelper.BeginSectionItem());

            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", this.Label));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());

            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());

            // The helper appends the children's markup for the content section directly to sb
            // through the ref parameter, so it must run between the second BeginSectionItem and
            // its EndSectionItem.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(sectionName, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref sb, webFormPart);

            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());

            return sb.ToString();
        }

        // Produces one of three shapes. A node with children and StartCollapsed gets a header and
        // content built with the Close classes. A node with children that starts expanded gets the
        // Open classes. A childless node gets only one section with SectionTheme and the title
        // with LabelTheme, with no id, tooltip, onclick or content section. Any null theme is
        // written as an empty string.
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, string> attributes = null;
            Dictionary<string, string> attributesRelated = null;

            if (this.Children.Count > 0)
            {
                if (StartCollapsed)
                {
                    // The onclick call passes the four classes in the order section open, section
                    // close, content open, content close; with classes A, B, C and D it reads
                    // ChangeDivClassAndColapseDiv(event, 'A', 'B', 'C', 'D').
                    attributes = new Dictionary<string, string>()
                    {
                        {"id", GetControlNameFromId("LineSeparatorHeader")},
                        {"class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty},
                        {"title", Tooltip},
                        {"onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')"}
                    };
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributes, this.FormDesignerPart.Model));
                    sb.Append(GenexusCommonHelpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, this.Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
                    // Children are rendered into the content section through sb by ref, between
                    // its Begin and End calls.
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
                else
                {
                    // Holds the same four keys as the collapsed case, with the header starting in
                    // SectionOpenTheme and the title in LabelOpenTheme.
                    attributesRelated = new Dictionary<string, string>()
                    {
                        {"onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')"},
                        {"id", GetControlNameFromId("LineSeparatorHeader")},
                        {"class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty},
                        {"title", Tooltip}
                    };
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributesRelated, this.FormDesignerPart.Model));
                    sb.Append(GenexusCommonHelpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, this.Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
            }
            else
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
                sb.Append(GenexusCommonHelpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme != null ? LabelTheme.ToString() : string.Empty, this.Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }

            return sb.ToString();
        }


        public override int GetHelpPageId()
        {
            return 19917;
        }


        #endregion

        #region Code Generation

        // Emits three statements only when StartCollapsed is set: hide the content, then set the
        // content and header to the close classes. It emits nothing otherwise and does not check
        // for children. The class names are the fixed strings, not the current values of the theme
        // properties.
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (StartCollapsed)
            {
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
                sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
            }
        }

        #region Methods - TitleClick

        // Generates the body of the TitleClick event. If the content is visible, it hides it and
        // switches the content and header to the Close classes; otherwise it shows it and switches
        // them to the Open classes. The same fixed class names as the initialization code are
        // used, so both stay consistent.
        [Artechmi.BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
			if (this.Children.Any())
			{
				StringBuilder methodGenown = new StringBuilder();

				methodGenown.AppendLine("If " + GetControlNameFromId("LineSeparatorContent") + ".Visible");
				methodGenown.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				methodGenown.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				methodGenown.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
				methodGenown.AppendLine("Else");
				methodGenown.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
				methodGenown.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentOpen");
				methodGenown.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorOpen");
				methodGenown.AppendLine("EndIf");

				return methodGenown.ToString();
			}
			else
			{
				// Empty implementation.
				return null;
			}
        }
        #endregion
        #endregion
		
        #region Method parameters
		// Returns null for every method definition, so this node supplies no parameter list for
		// TitleClick.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returns false for every method definition, so user-edited parameters are not kept.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion

    }
}
