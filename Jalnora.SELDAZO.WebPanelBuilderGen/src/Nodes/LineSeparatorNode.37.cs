/*
 * Defines a designer node for a titled separator section on a web panel whose content can be
 * collapsed. Its properties hold the title, tooltip, initial collapsed state and theme classes. It
 * then emits either classic form markup or an abstract responsive layout, depending on the root
 * WebFormNode's generator. The open and closed theme classes are not set directly: GetDefaultValue
 * builds them from a base theme name plus an "Open" or "Close" suffix. When the node has children,
 * GenerateTitleClickEvent and AppendLineSeparatorInitializtionCode produce event code that
 * switches the content section's Visible and Class between the two states.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Resources_SELDAZO = LanviRa.Resources;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The four ControlDef entries declare the div controls used by the form generators, named by
	/// pattern from InternalName. The TitleClick MethodDef is bound to the title's Click event and
	/// implemented by GenerateTitleClickEvent through its BaseDesignerNodeMethodImplementer
	/// attribute.
	/// </summary>
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Resources_SELDAZO.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
	[ControlDef("LineSeparatorContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Div, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Visible, "LineSeparatorContainer_{InternalName}", false)]
	[ControlDef("LineSeparatorHeader", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Div, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Visible, "LineSeparatorHeader_{InternalName}", false)]
	[ControlDef("LineSeparatorTitleTextblock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Div, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Visible, "LineSeparatorTitle_{InternalName}", false)]
	[ControlDef("LineSeparatorContent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Div, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Visible, "LineSeparatorContent_{InternalName}", false)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "LineSeparatorTitle_{InternalName}.Click", true)]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		/// <summary>
		/// The default comes from the "Label" case of GetDefaultValue, which splits the camel-cased
		/// InternalName into words. InternalCaption falls back to the base caption when this is
		/// empty.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Label
		{
			get { return GetPropertyValue<string>("Label"); }
			set { SetPropertyValue("Label", value); }
		}

		/// <summary>
		/// Shown only outside the AbstractWeb generator, per IsVisibleProperty. GetWebForm writes
		/// it as the header's title attribute.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Maximize/Minimize")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Shown only when the node has children, since there is nothing to collapse otherwise. It
		/// selects the collapsed branch of GetWebForm and enables the hide code in
		/// AppendLineSeparatorInitializtionCode.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		/// <summary>
		/// Shown only for the AbstractWeb generator. It is passed to
		/// GenerateResponsiveAttributesInFormSection when the content section is laid out.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		
		/// <summary>
		/// Base class for the title text block. GetWebForm uses it as is only for a childless node;
		/// otherwise the Open or Close variant derived from it is used.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("TextBlock_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Label Class")]
		public ClassType LabelTheme
		{
			get { return GetClassType(this, "LabelTheme"); }
			set { SetPropertyValue("LabelTheme", value); }
		}

		/// <summary>
		/// Read-only and derived in GetDefaultValue: with the default LabelTheme
		/// "TextBlock_LineSeparator" this becomes "TextBlock_LineSeparatorOpen".
		/// </summary>
		[NodePropertyDefinition]
		[Description("Label Opoen Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[ReadOnly(true)]
		public ClassType LabelOpenTheme
		{
			get { return GetClassType(this, "LabelOpenTheme"); }
			set { SetPropertyValue("LabelOpenTheme", value); }
		}

		/// <summary>
		/// Derived as LabelTheme plus "Close", e.g. "TextBlock_LineSeparatorClose". It has only a
		/// getter; GetWebForm reads it for the title of a section that starts collapsed.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Label Closed Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[ReadOnly(true)]
		public ClassType LabelCloseTheme
		{
			get { return GetClassType(this, "LabelCloseTheme"); }
		}
		
		/// <summary>
		/// Class of the whole section when the node has no children, and the base name from which
		/// SectionOpenTheme and SectionCloseTheme are derived.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Section_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Class")]
		public ClassType SectionTheme
		{
			get { return GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue("SectionTheme", value); }
		}
		
		/// <summary>
		/// Header class when the section starts open. It is also the first class name passed to the
		/// header's onclick call in GetWebForm.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Section Open Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[ReadOnly(true)]
		public ClassType SectionOpenTheme
		{
			get { return GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue("SectionOpenTheme", value); }
		}

		/// <summary>
		/// Header class when the section starts collapsed. It is also the second class name passed
		/// to the header's onclick call.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Section Closed Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[ReadOnly(true)]
		public ClassType SectionCloseTheme
		{
			get { return GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue("SectionCloseTheme", value); }
		}

		/// <summary>
		/// Base name for the content section's open and closed classes. Only its derived variants
		/// are written into classic markup.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Section_LineSeparatorContent")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Content Class")]
		public ClassType SectionContentTheme
		{
			get { return GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue("SectionContentTheme", value); }
		}

		/// <summary>
		/// Content section class when it starts open, and the third onclick argument. With the
		/// default base it becomes "Section_LineSeparatorContentOpen".
		/// </summary>
		[NodePropertyDefinition]
		[Description("Section Content Open Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[ReadOnly(true)]
		public ClassType SectionContentOpenTheme
		{
			get { return GetClassType(this, "SectionContentOpenTheme"); }
			set { SetPropertyValue("SectionContentOpenTheme", value); }
		}

		/// <summary>
		/// Content section class when it starts collapsed, and the fourth onclick argument.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Section Content Closed Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[ReadOnly(true)]
		public ClassType SectionContentCloseTheme
		{
			get { return GetClassType(this, "SectionContentCloseTheme"); }
			set { SetPropertyValue("SectionContentCloseTheme", value); }
		}

		#region INodeIsVisibleProperty Members
		/// <summary>
		/// Any property name not listed here throws instead of defaulting to visible. A new
		/// property with a visible resolver therefore needs its own case.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The cast assumes the form's root element is a WebFormNode. The flag is true only
			// when that root uses the AbstractWeb generator.
			bool inWebApplicationProcedure = ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.AbstractWeb;

			switch (propertyName)
			{
				case "StartCollapsed":
					return (this.Children.Count > 0);
				case "LabelOpenTheme":
				case "LabelCloseTheme":
				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
					// The open and closed variants only matter for classic markup and when there
					// is content to toggle. With no children, GetWebForm uses only the base
					// themes.
					return (this.Children.Count > 0) && !inWebApplicationProcedure;
				case "SectionTheme":
				case "LabelTheme":
				case "Tooltip":
				case "SectionContentTheme":
					return !inWebApplicationProcedure;
				case "ResponsiveSizes":
					// Responsive sizes are consumed only by GetAbstractWebForm, so this is the
					// exact inverse of the classic theme cases.
					return inWebApplicationProcedure;
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion

		#region INodeGetDefaultValue Members
		/// <summary>
		/// Reads the base values from the supplied property bag rather than from this node, so
		/// derived defaults follow the bag's current values. The result is true only when a
		/// non-null value was produced; unknown names throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "LabelOpenTheme":
					// ClassType is formatted through its ToString. For example, a LabelTheme of
					// "TextBlock_LineSeparator" yields "TextBlock_LineSeparatorOpen".
					value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "LabelCloseTheme":
					value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "SectionOpenTheme":
					value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionCloseTheme":
					value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionContentOpenTheme":
					value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				case "SectionContentCloseTheme":
					value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				case "Label":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one.
					// "CustomerData" becomes "Customer Data", while "XMLData" stays unchanged
					// because no lowercase letter precedes an uppercase one.
					value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<String>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					value = null;
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			// A null result from a resolver, such as the responsive sizes helper, reports that no
			// default exists rather than throwing.
			return value != null;
		}
		#endregion

		#region IGetRowsCells Members
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion

		#region InternalValidateData

		/// <summary>
		/// The check applies only under the AbstractWeb generator. A childless separator there
		/// produces a warning-level message with InternalName and Label, and validation returns
		/// false.
		/// </summary>
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			//La línea separator debe tener algo dentro
			if (this.Children.Count == 0 && ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.AbstractWeb)
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Resources_SELDAZO.Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), Jalnora.Common.Diagnostics.MessageLevel.Warning, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			return true;
		}
		#endregion //InternalValidateData

		#region InternalCaption
		/// <summary>
		/// Prefers the user-facing Label, falling back to the base caption when Label is null or
		/// empty.
		/// </summary>
		public override string InternalCaption
		{
			get 
			{
				if (String.IsNullOrEmpty(this.Label))
				{
					return base.InternalCaption;
				}
				return this.Label;
			}
		}
		#endregion //InternalCaption

		#region Methods

		/// <summary>
		/// An enclosing FiltersNode takes precedence over an enclosing AttributesNode. Inside
		/// filters only four field types are allowed, plus the container types at the end. Inside
		/// attributes, field types are added to the full list, so TextBlockNode is yielded twice
		/// there.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if (this.IsInsideParentType<AttributesNode>())
				{
					yield return typeof(VariableNode);
					yield return typeof(AttributeNode);
					yield return typeof(ActionNode);
					yield return typeof(ComboNode);
					yield return typeof(TextBlockNode);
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

				// SDTVariableNode is offered only when CommonHelpers.IsInsideSDT reports this node
				// as inside one.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}

			// These container types are allowed in every context, so separators can nest inside
			// each other.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		#endregion Methods

		#region IGetCommands Members

		/// <summary>
		/// Grid, attribute, SDT and multiple-selection commands are offered only outside
		/// AttributesNode and FiltersNode. Inside either, the sequence is empty.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!this.IsInsideParentType<AttributesNode>() && !this.IsInsideParentType<FiltersNode>())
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
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Builds a container section with two items: a header section holding the title text
		/// block, and the content section laid out responsively. Begin and End calls must stay
		/// paired in this order. Fixed Open class names are used here, and StartCollapsed is not
		/// consulted.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
            ((WebFormNode)this.FormDesignerPart.RootElement).NonDeletableTables.Add(this.GetControlNameFromId("LineSeparatorContent"));
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContainer"), null));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", this.Label));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("LineSeparatorContent"), "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());

			return sb.ToString();
		}

		#endregion //IAbstractWebFormGenerator Members

		/// <summary>
		/// Produces one of three shapes. With children, it builds a header section carrying a click
		/// handler and then a content section wrapping the children, using either the open or the
		/// closed classes. With no children, it builds a single plain section holding just the
		/// title.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
            Dictionary<string, string> dicHeader;

            if (this.Children.Count > 0)
            {
                if (StartCollapsed)
                {
                    dicHeader = new Dictionary<string, string>();
                    dicHeader.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                    // Null themes become empty strings throughout this method, so attributes and
                    // onclick arguments are never the text "null".
                    dicHeader.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : String.Empty);
                    dicHeader.Add("title", this.Tooltip);
                    // Passes the header open, header closed, content open and content closed class
                    // names, in that order, as single-quoted arguments.
                    dicHeader.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : String.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : String.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : String.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : String.Empty) + "')");

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(dicHeader, this.FormDesignerPart.Model));
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), (LabelCloseTheme != null ? LabelCloseTheme.ToString() : String.Empty), this.Label));
                    // The header section is closed before the content section opens, so the header
                    // and content are siblings rather than nested.
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : String.Empty)));
                }
                else
                {
                    dicHeader = new Dictionary<string, string>();
                    dicHeader.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : String.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : String.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : String.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : String.Empty) + "')");
                    dicHeader.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                    dicHeader.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : String.Empty);
                    dicHeader.Add("title", this.Tooltip);

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(dicHeader, this.FormDesignerPart.Model));
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), (LabelOpenTheme != null ? LabelOpenTheme.ToString() : String.Empty), this.Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : String.Empty)));
                }

                // Child nodes are rendered into the content section opened just above; the
                // EndSection below closes it.
                WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            else
            {
                // The childless branch has no header id, tooltip or click handler, and applies the
                // base SectionTheme and LabelTheme classes.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((SectionTheme != null ? SectionTheme.ToString() : String.Empty)));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), (LabelTheme != null ? LabelTheme.ToString() : String.Empty), this.Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }

            return sb.ToString();

        }

        public override int GetHelpPageId() 
        { 
            return 19917; 
        }

        /// <summary>
        /// Appends code only when StartCollapsed is set; otherwise nothing is written. The lines
        /// hide the content and apply the fixed Close theme classes, matching the fixed Open
        /// classes used by GetAbstractWebForm.
        /// </summary>
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (this.StartCollapsed)
            {
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
            }
        }

        /// <summary>
        /// Emits an If/Else on the content control's Visible value. It hides the content and
        /// applies the Close classes, or shows it and applies the Open classes, so each click flips
        /// the state.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            if (this.Children.Any())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("If " + this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
                sb.AppendLine("Else");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentOpen");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorOpen");
                sb.AppendLine("EndIf");

                return sb.ToString();
            }
			// With no children there is nothing to toggle, so no event body is produced.
			return null;
		}

		/// <summary>
		/// Returns null for every method definition.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false for every method definition.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
	}
}
