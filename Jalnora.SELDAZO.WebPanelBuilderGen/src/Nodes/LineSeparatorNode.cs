/*
 * Defines a form-designer node for a titled line separator. It stores the title, tooltip, collapse
 * flag, responsive sizes and theme classes in the node's property bag, and resolves their defaults
 * and designer visibility. It checks that the node has children when the WebForm generator is
 * selected, and produces form markup in two shapes: a clickable header plus a content section when
 * it has children, or a single titled section when it has none. GenerateTitleClickEvent,
 * AppendLineSeparatorInitializtionCode and AppendUserControlLoadCode emit code that toggles or
 * registers the content section. They address it through control names built from ControlsId, so
 * these methods and the markup must agree on the same ids.
 */
#region Imports
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Diagnostics;
using Constants = Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.ObjectDesigner;
using Messages = LanviRa.Resources.Messages;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ChildDefinition list declares the node types this separator may hold, and
	// GetSupportChildsTypes narrows that list by context. Each ControlDef names a panel whose
	// generated name embeds {InternalName}. The MethodDef binds TitleClick to the title
	// textblock's Click event, whose body comes from GenerateTitleClickEvent.
	[ChildDefinition(typeof(VariableNode),true,true)]
	[ChildDefinition(typeof(AttributeNode),true,true)]
	[ChildDefinition(typeof(GroupNode),true,true)]
	[ChildDefinition(typeof(ColumnsNode),true,true)]
    [ChildDefinition(typeof(TabsNode), true, true)]
    [ChildDefinition(typeof(LineSeparatorNode), true, true)]
    [ChildDefinition(typeof(ActionNode), true, true)]
	[ChildDefinition(typeof(ActionGroupNode),true,true)]
	[ChildDefinition(typeof(SDTVariableNode),true,true)]
	[ChildDefinition(typeof(ActionsNode),true,true)]
	[ChildDefinition(typeof(AttributesNode),true,true)]
	[ChildDefinition(typeof(WebComponentNode),true,true)]
	[ChildDefinition(typeof(EmbeddedPageNode),true,true)]
	[ChildDefinition(typeof(ImageNode),true,true)]
	[ChildDefinition(typeof(TextBlockNode),true,true)]
	[ChildDefinition(typeof(GridNode),true,true)]
	[ChildDefinition(typeof(FreeStyleGridNode),true,true)]
	[ChildDefinition(typeof(LayoutGridNode),true,true)]
	[ChildDefinition(typeof(LayoutContentNode),true,true)]
	[ChildDefinition(typeof(MultipleSelectionNode),true,true)]
	[ChildDefinition(typeof(UserRegionNode),true,true)]
	[ChildDefinition(typeof(QueryViewerNode),true,true)]
	[ChildDefinition(typeof(WizardMainNode),false,true)]
	[ChildDefinition(typeof(CollectionViewNode),true,true)]
	[ControlDef("LineSeparatorContainer", ControlType_Enum.Panel, ControlVisibilityType_Enum.Internal, "LineSeparatorContainer_{InternalName}")]
	[ControlDef("LineSeparatorContent", ControlType_Enum.Panel, ControlVisibilityType_Enum.Internal, "LineSeparatorContent_{InternalName}")]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.Panel, ControlVisibilityType_Enum.Internal, "LineSeparatorHeader_{InternalName}")]
	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Panel, ControlVisibilityType_Enum.Internal, "LineSeparatorTitle_{InternalName}")]
	[MethodDef("TitleClick", MethodType_Enum.TypeEvent, MethodVisibilityType_Enum.Public, "LineSeparatorTitle_{InternalName}.Click", true)]
	[NodeDefinition("LineSeparator", false, "LineSeparator", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
	public partial class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IAbstractWebFormGenerator, IGetRowsCells
	{
		public LineSeparatorNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart) { }

		#region Properties
		// Title shown in the header. GetDefaultValue derives its default from InternalName by
		// splitting camel case, and InternalCaption shows it in the designer when it is non-empty.
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
        [NodePropertyDefinition()]
        [Description("Title")]
        public string Label
		{
            get { return GetPropertyValue<string>("Label"); }
            set { SetPropertyValue("Label", value); }
		}

		// Rendered as the header's title attribute by GetWebForm. IsVisibleProperty hides it when
		// the WebForm generator is selected.
		[DefaultValue("Maximize/Minimize")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
        public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		// Only meaningful with children. GetWebForm uses it to choose the Close or Open classes,
		// and AppendLineSeparatorInitializtionCode uses it to hide the content at start.
		[DefaultValue(false)]
		[NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public bool StartCollapsed
		{
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
		}

        // Used only by GetAbstractWebForm to size the content section. It is shown only when the
        // WebForm generator is selected, and its default comes from the attributes-section helper.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition()]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // Class of the title textblock when the separator has no children. LabelOpenTheme and
        // LabelCloseTheme derive their defaults from this name.
        [DefaultValue("TextBlock_LineSeparator")]
        [NodePropertyDefinition()]
        [Category("Theme")]
        [Description("Label Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseClassType(BaseClassTypesEnum.TextBlockCustom)]
        public ClassType LabelTheme
        {
            get { return GetClassType(this, "LabelTheme"); }
            set { SetPropertyValue("LabelTheme", value); }
        }

        // Read-only; its default is the LabelTheme name plus "Close", e.g.
        // "TextBlock_LineSeparator" becomes "TextBlock_LineSeparatorClose". GetWebForm uses it for
        // the title when StartCollapsed is true.
        [NodePropertyDefinition()]
        [Category("Theme")]
        [ReadOnly(true)]
        [Description("Label Closed Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        public ClassType LabelCloseTheme
        {
            get { return GetClassType(this, "LabelCloseTheme"); }
        }

        // Read-only; its default is the LabelTheme name plus "Open". GetWebForm uses it for the
        // title when the separator starts expanded.
        [NodePropertyDefinition()]
        [Category("Theme")]
        [ReadOnly(true)]
        [Description("Label Opoen Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        public ClassType LabelOpenTheme
        {
            get { return GetClassType(this, "LabelOpenTheme"); }
            set { SetPropertyValue("LabelOpenTheme", value); }
        }

		// Class of the single section rendered when there are no children, and the base name for
		// SectionOpenTheme and SectionCloseTheme.
		[DefaultValue("Section_LineSeparator")]
		[NodePropertyDefinition()]
		[Category("Theme")]
		[Description("Section Class")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		public ClassType SectionTheme
		{
			get { return GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue("SectionTheme", value); }
		}

		// Header class when expanded, defaulting to SectionTheme plus "Open", e.g.
		// "Section_LineSeparatorOpen". It is also the first argument of the client-side toggle
		// call.
		[NodePropertyDefinition()]
		[ReadOnly(true)]
		[Description("Section Open Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		public ClassType SectionOpenTheme
		{
			get { return GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue("SectionOpenTheme", value); }
		}

		// Header class when collapsed, defaulting to SectionTheme plus "Close". It is the second
		// argument of the toggle call.
		[NodePropertyDefinition()]
		[ReadOnly(true)]
		[Description("Section Closed Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		public ClassType SectionCloseTheme
		{
			get { return GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue("SectionCloseTheme", value); }
		}

		// Base name for the content section's open and closed classes. With children, GetWebForm
		// never uses it directly.
		[DefaultValue("Section_LineSeparatorContent")]
		[NodePropertyDefinition()]
		[Category("Theme")]
		[Description("Section Content Class")]
        [BaseClassType(BaseClassTypesEnum.Section)]
        [BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionContentTheme
		{
			get { return GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue("SectionContentTheme", value); }
		}

        // Content class when expanded, defaulting to SectionContentTheme plus "Open", e.g.
        // "Section_LineSeparatorContentOpen".
        [NodePropertyDefinition()]
        [Category("Theme")]
        [ReadOnly(true)]
        [Description("Section Content Open Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        public ClassType SectionContentOpenTheme
        {
            get { return GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); }
        }

        // Content class when collapsed, defaulting to SectionContentTheme plus "Close". It is the
        // last argument of the toggle call.
        [NodePropertyDefinition()]
        [Category("Theme")]
        [ReadOnly(true)]
        [Description("Section Content Closed Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        public ClassType SectionContentCloseTheme
        {
            get { return GetClassType(this, "SectionContentCloseTheme"); }
            set { SetPropertyValue("SectionContentCloseTheme", value); }
        }
		#endregion
		
        #region Internal Names
        // Keys matching the ControlDef names. They are passed to GetControlNameFromId to get this
        // instance's control name, so renaming one without its ControlDef breaks the lookup.
        internal static class ControlsId
        {
            public const string LineSeparatorHeader = "LineSeparatorHeader";
            public const string LineSeparatorContent = "LineSeparatorContent";
            public const string LineSeparatorTitleTextblock = "LineSeparatorTitleTextblock";
            public const string LineSeparatorContainer = "LineSeparatorContainer";
        }

        // Must equal the MethodDef name so the method-implementer attribute on
        // GenerateTitleClickEvent binds to the TitleClick event.
        internal static class EventsInternalId
        {
            public const string TitleClick = "TitleClick";
        }
        #endregion

		#region IPropertiesVisibilityVisitor Members
        // Decides which properties the designer shows, based on whether the root WebFormNode uses
        // the WebForm generator. The root element is expected to be a WebFormNode. ResponsiveSizes
        // is shown only for that generator, the theme and tooltip properties only for the other
        // generators, and the derived Open/Close themes only when there are children to collapse.
        public bool IsVisibleProperty(string propertyName, Artech.Common.Properties.IPropertyBag propertyBag)
        {
            bool webForm = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebForm;

		    switch(propertyName)
			{
                case "ResponsiveSizes": return webForm;
                // Collapsing is only possible when there is content, so the flag is hidden on an
                // empty separator.
                case "StartCollapsed":  return Children.Count > 0;
                case "SectionCloseTheme":
                case "SectionOpenTheme":
                case "SectionContentCloseTheme":
                case "SectionContentOpenTheme":
                case "LabelCloseTheme":
                case "LabelOpenTheme":  return Children.Count > 0 && !webForm;

                case "Tooltip":
                case "SectionContentTheme":
                case "SectionTheme": 
                case "LabelTheme": return !webForm;
                // Every property that names this resolver needs a case here; an unlisted name
                // throws with the property and node path.
                default: throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}		
        }
		#endregion
		
		#region INodeGetDefaultValue Members
		// Supplies computed defaults for properties whose resolver points here. The Open/Close
		// themes are built by appending a suffix to the current base theme's name, so changing a
		// base theme changes every derived default that has not been set explicitly. With the
		// defaults, SectionTheme "Section_LineSeparator" yields "Section_LineSeparatorOpen" and
		// "Section_LineSeparatorClose", the same literals that the generated event and
		// initialization code assign.
		public bool GetDefaultValue(string propertyName, Artech.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			switch(propertyName) 
			{
				case "ResponsiveSizes": value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this); break;
				// Inserts a space between a lowercase letter and a following uppercase one, e.g.
				// "CustomerDataSection" becomes "Customer Data Section". Runs of capitals are not
				// split.
				case "Label": value = Regex.Replace((properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2"); break;
                case "LabelCloseTheme": value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme"))); break;
                case "LabelOpenTheme": value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme"))); break;
                case "SectionContentCloseTheme": value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme"))); break;
                case "SectionContentOpenTheme": value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme"))); break;
                case "SectionCloseTheme": value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme"))); break;
                case "SectionOpenTheme": value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme"))); break;
			    default: throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
            // Reports whether a default was produced. The ClassType cases always construct a
            // value.
            return value != null;
		}
		#endregion

		#region IGetRowsCells Members
        // Delegates to the shared helper, which computes the rows and cells from this node.
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
		#endregion

		#region Validation

		// When the WebForm generator is selected, an empty separator is reported as an error at
		// this node's position and validation fails. For other generators an empty separator is
		// valid and GetWebForm renders it as a plain titled section.
		protected override bool InternalValidateData(OutputMessages output)
		{
            if (Children.Count == 0 && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebForm) {
                output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, InternalName, Label)
                    ,MessageLevel.Error, new FormDesignerPosition(this)));
                
                return false;
            }
			return true;
		}
		#endregion

		#region Allowed childs
		// Child types depend on where the separator sits. Inside a FiltersNode only variables,
		// actions, action groups and text blocks are allowed. Elsewhere the general content types
		// are allowed, plus field-level types when inside an AttributesNode and SDT variables when
		// inside an SDT. Group, columns, tabs and nested line separators are yielded in every
		// case.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// This adds to the general list below rather than replacing it, so a separator
				// inside an AttributesNode gets both sets.
				if (IsInsideParentType<AttributesNode>())
				{
					yield return typeof(VariableNode);
					yield return typeof(AttributeNode);
					yield return typeof(ActionNode);
					yield return typeof(ActionGroupNode);
				}

				yield return typeof(ActionsNode);
				yield return typeof(AttributesNode);
				yield return typeof(WebComponentNode);
				yield return typeof(EmbeddedPageNode);
				yield return typeof(ImageNode);
				yield return typeof(TextBlockNode);
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(LayoutContentNode);
				yield return typeof(FreeStyleGridNode);
				yield return typeof(MultipleSelectionNode);
				yield return typeof(UserRegionNode);
				yield return typeof(QueryViewerNode);
				yield return typeof(WizardMainNode);
				// SDT variables are offered only when the node lies within an SDT context.
				if (SDTHandlingHelper.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			
			//This objects are allow in workwith and form
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
		}		
		#endregion		

		//Consider the section header caption as the line separator title
		#region BaseDesignerNode Members

		public override string InternalCaption
		{
			// Falls back to the base caption when Label is null or empty, so the designer never
			// shows a blank caption.
			get
			{
                if (string.IsNullOrEmpty(Label))
				{
					return base.InternalCaption;
				}
                return Label;
			}
		}

	    #endregion

        #region IAbstractWebFormGenerator Members

        // Builds the responsive-layout form markup. It first adds the content control's name to
        // the root's NonDeletableTables, then nests a container section holding two items: a
        // header section with the title textblock, and a content section filled by the responsive
        // helper. The header and content use the literal Open class names whatever StartCollapsed
        // is; the collapsed state is set by the code from AppendLineSeparatorInitializtionCode.
        public string GetAbstractWebForm(Artech.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
            string controlNameContent = GetControlNameFromId(ControlsId.LineSeparatorContent);
            webFormNode.NonDeletableTables.Add(controlNameContent);
            
            StringBuilder result = new StringBuilder();

            // Each Begin call is closed by its matching End call in reverse order: container,
            // item, header section, item, textblock. Reordering these calls produces unbalanced
            // markup.
            result.Append(WebLayoutHelper.BeginSection(GetControlNameFromId(ControlsId.LineSeparatorContainer)));

            result.Append(WebLayoutHelper.BeginSectionItem());
            result.Append(WebLayoutHelper.BeginSection(GetControlNameFromId(ControlsId.LineSeparatorHeader), "Section_LineSeparatorOpen"));
            
            result.Append(WebLayoutHelper.BeginSectionItem());
            result.Append(WebLayoutHelper.TextBlock(GetControlNameFromId(ControlsId.LineSeparatorTitleTextblock), "TextBlock_LineSeparatorOpen", this.Label));
            result.Append(WebLayoutHelper.EndSectionItem());

            result.Append(WebLayoutHelper.EndSection());
            result.Append(WebLayoutHelper.EndSectionItem());

            result.Append(WebLayoutHelper.BeginSectionItem());
            // The helper appends the child layout straight into the same builder via ref, using
            // ResponsiveSizes for column widths.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(controlNameContent, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref result, webFormPart);
            result.Append(WebLayoutHelper.EndSectionItem());

            result.Append(WebLayoutHelper.EndSection());

            return result.ToString();
        }

        #endregion
        
        #region IWebFormGenerator Members

        // Builds the classic form markup. With children, it writes a header section (id, class,
        // tooltip and a click handler) containing the title, then a content section named from
        // LineSeparatorContent that holds the generated children. StartCollapsed chooses the Close
        // classes; otherwise the Open classes are used. Without children, it writes a single
        // unnamed section with SectionTheme and LabelTheme and no click handler. A null theme is
        // written as an empty class.
        public string GetWebForm(Artech.Genexus.Common.Parts.WebFormPart webFormPart)
		{			
			StringBuilder result = new StringBuilder();
			if (Children.Count > 0)
			{
				if (StartCollapsed) 
				{
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("id", GetControlNameFromId(ControlsId.LineSeparatorHeader));
                    parameters.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
                    parameters.Add("title", this.Tooltip);
					// The toggle receives four classes in a fixed order: header open, header
					// close, content open, content close. With the defaults this is
					// 'Section_LineSeparatorOpen', 'Section_LineSeparatorClose',
					// 'Section_LineSeparatorContentOpen', 'Section_LineSeparatorContentClose'.
					parameters.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" 
						+ (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '"
						+ (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" 
						+ (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
					result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(parameters, FormDesignerPart.Model));
                    result.Append(Artech.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId(ControlsId.LineSeparatorTitleTextblock), LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, Label));
					result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());


					// The content section takes the LineSeparatorContent control name so the
					// generated click and initialization code can address it.
					result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId(ControlsId.LineSeparatorContent), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
					WebFormHelper.GenerateAttributesInFormSection(this, result, webFormPart);
					result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
				else 
				{
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
					// The expanded branch builds the same onclick string as the collapsed one;
					// only the header, title and content classes differ.
					parameters.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" 
						+ (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '"
						+ (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" 
						+ (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
                    parameters.Add("id", GetControlNameFromId(ControlsId.LineSeparatorHeader));
                    parameters.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
                    parameters.Add("title", this.Tooltip);
                    result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(parameters, FormDesignerPart.Model));
                    result.Append(Artech.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId(ControlsId.LineSeparatorTitleTextblock), LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, Label));
                    result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());


					result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId(ControlsId.LineSeparatorContent), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
					WebFormHelper.GenerateAttributesInFormSection(this, result, webFormPart);
				    result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
			}
			else
			{
				// With nothing to collapse, no id, tooltip or onclick is emitted.
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
                result.Append(Artech.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId(ControlsId.LineSeparatorTitleTextblock), LabelTheme != null ? LabelTheme.ToString() : string.Empty, Label));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			return result.ToString();
		}

		#endregion

        #region Help

        public override int GetHelpPageId()
        {
            return 19917;
        }
        #endregion

        // Emits start-up code only when StartCollapsed is set. That code hides the content and
        // assigns the closed content and header classes, matching the collapse branch of
        // GenerateTitleClickEvent, so the first title click opens the section. Nothing is appended
        // when the separator starts expanded.
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (StartCollapsed)
            {
                sb.AppendLine(GetControlNameFromId(ControlsId.LineSeparatorContent) + ".Visible = False");

                sb.AppendLine(GetControlNameFromId(ControlsId.LineSeparatorContent) + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine(GetControlNameFromId(ControlsId.LineSeparatorHeader) + ".Class = StyleClass:Section_LineSeparatorClose");
            }
        }

        #region Methods Generator
        // Produces the TitleClick event body: if the content is visible it is hidden and both
        // panels get the Close classes, otherwise it is shown and they get the Open classes. The
        // class names are literals, not the theme properties. Returns null when there are no
        // children, so no body is generated for an empty separator.
        [BaseDesignerNodeMethodImplementer(LineSeparatorNode.EventsInternalId.TitleClick)]
        public string GenerateTitleClickEvent()
        {
            if (Children.Any())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Format("If {0}.Visible", GetControlNameFromId(ControlsId.LineSeparatorContent)));

                sb.AppendLine(GetControlNameFromId(ControlsId.LineSeparatorContent) + ".Visible = False");

                sb.AppendLine(GetControlNameFromId(ControlsId.LineSeparatorContent) + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine(GetControlNameFromId(ControlsId.LineSeparatorHeader) + ".Class = StyleClass:Section_LineSeparatorClose");
                sb.AppendLine("Else");
                sb.AppendLine(GetControlNameFromId(ControlsId.LineSeparatorContent) + ".Visible = True");

                sb.AppendLine(GetControlNameFromId(ControlsId.LineSeparatorContent) + ".Class = StyleClass:Section_LineSeparatorContentOpen");
                sb.AppendLine(GetControlNameFromId(ControlsId.LineSeparatorHeader) + ".Class = StyleClass:Section_LineSeparatorOpen");
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            return null;
        }

        // Returning null keeps the event's standard parameter list.
        public string GetMethodParameters(MethodDefAttribute method)
		{
			//Events have normal parameters
			return null;
		}

		// Parameters the user may have edited are not preserved when the method is regenerated.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		// The start code that registers this separator in the form's LineSeparatorControlsList
		// for the user control.
		internal void AppendUserControlLoadCode(StringBuilder sb)
		{
			// Emits four statements in order: create the item with new(), set its fields, then add
			// it to the list. Setting fields before new() or adding before they are set would
			// register an incomplete item. AttachedControl refers to the content panel's
			// InternalName, the same control the toggle code hides and shows.
			WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
			string completeVariableName = webForm.GetVariableNameFromId("LineSeparatorControlsListItem");
			sb.AppendLine(string.Format("&{0} = new()", completeVariableName));
			sb.AppendLine(string.Format("&{0}.AttachedControl = {1}.InternalName", completeVariableName, GetControlNameFromId("LineSeparatorContent")));
			// The bool is formatted with its .NET text, so this writes "True" or "False".
			sb.AppendLine(string.Format("&{0}.StartCollapsed = {1}", completeVariableName, this.StartCollapsed));
			// The label is passed through DelimitText before being written as the Title value.
			sb.AppendLine(string.Format("&{0}.Title = {1}", completeVariableName, LanviRa.Utils.Helpers.Strings.DelimitText(this.Label)));
			sb.AppendLine(string.Format("&{1}.Add(&{0})", completeVariableName, webForm.GetVariableNameFromId("LineSeparatorControlsList")));
		}
	}
}
