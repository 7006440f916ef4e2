/*
 * Defines a designer node that renders a titled header section above a content section holding its
 * children, which generated event code can collapse and expand. Each stored property is read and
 * written through the base property bag under a key equal to its name. Visibility and defaults are
 * resolved by name here, so a key, its attributes and its switch case must stay in step. Whether
 * the root form's WebFormGenerator is SmartDevices, and whether the node has children, decide
 * which properties show, whether validation fails and which markup branch runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Framework.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Helpers;
using System.Text.RegularExpressions;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The four hidden div controls are named by the ids passed to GetControlNameFromId below.
	/// TitleClick binds the title control's Click event to GenerateTitleClickEvent through the
	/// matching BaseDesignerNodeMethodImplementer name.
	/// </summary>
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
	[MethodDef("TitleClick", MethodType_Enum.EventClick, MethodVisibilityType_Enum.Internal, "LineSeparatorTitle_{InternalName}.Click", true)]
	[ControlDef("LineSeparatorContainer", ControlType_Enum.TagDiv, ControlVisibilityType_Enum.Hidden, "LineSeparatorContainer_{InternalName}")]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.TagDiv, ControlVisibilityType_Enum.Hidden, "LineSeparatorHeader_{InternalName}")]
	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.TagDiv, ControlVisibilityType_Enum.Hidden, "LineSeparatorTitle_{InternalName}")]
	[ControlDef("LineSeparatorContent", ControlType_Enum.TagDiv, ControlVisibilityType_Enum.Hidden, "LineSeparatorContent_{InternalName}")]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator,IGetRowsCells
	{

		#region Properties
		/// <summary>
		/// Has no stored default: GetDefaultValue derives it from InternalName, so a new node gets
		/// a readable title without user input.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
        public string Label
        {
			get
			{
				return GetPropertyValue<string>("Label");
			}
			set
			{
				SetPropertyValue("Label", value);
			}
		}

        /// <summary>
        /// Shown only when the form is not SmartDevices, per IsVisibleProperty. The value becomes
        /// the header div's title attribute in GetWebForm.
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
        /// Shown only once the node has children. GetWebForm ignores it when there are none,
        /// because that branch emits no collapsible markup.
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
        /// Shown only for SmartDevices forms. Its default comes from WebFormHelper, and
        /// GetAbstractWebForm passes it when laying out the content section.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }

        #region Theme

        /// <summary>
        /// Base label class. LabelOpenTheme and LabelCloseTheme are derived from it by appending
        /// Open or Close in GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseClassType(BaseClassTypesEnum.LabelClass)]
        [DefaultValue("TextBlock_LineSeparator")]
        [Description("Label Class")]
        [Category("Theme")]
        public ClassType LabelTheme
        {
            get
            {
                return GetClassType(this, "LabelTheme");
            }
            set
            {
                SetPropertyValue("LabelTheme", value);
            }
        }

        /// <summary>
        /// Read-only in the grid and filled by GetDefaultValue from LabelTheme. GetWebForm uses it
        /// for the title when the node starts expanded.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [Description("Label Opoen Class")]
        [Category("Theme")]
        [ReadOnly(true)]
        public ClassType LabelOpenTheme
        {
            get
            {
                return GetClassType(this, "LabelOpenTheme");
            }
            set
            {
                SetPropertyValue("LabelOpenTheme", value);
            }
        }

        /// <summary>
        /// Getter only: the value always comes from the property bag, normally through
        /// GetDefaultValue's derivation from LabelTheme. GetWebForm uses it for the title when the
        /// node starts collapsed.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [Description("Label Closed Class")]
        [Category("Theme")]
        [ReadOnly(true)]
        public ClassType LabelCloseTheme
        {
            get
            {
                return GetClassType(this, "LabelCloseTheme");
            }
        }

        /// <summary>
        /// Base class for the header div. With no children it styles the plain section. Otherwise
        /// SectionOpenTheme and SectionCloseTheme, derived from it, style the header and are passed
        /// to the client onclick handler.
        /// </summary>
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.SectionClass)]
        [DefaultValue("Section_LineSeparator")]
        [BaseDesignerNodeVisibleResolver("")]
        [Description("Section Class")]
        [Category("Theme")]
        public ClassType SectionTheme
        {
            get
            {
                return GetClassType(this, "SectionTheme");
            }
            set
            {
                SetPropertyValue("SectionTheme", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [Description("Section Open Class")]
        [Category("Theme")]
        [ReadOnly(true)]
        public ClassType SectionOpenTheme
        {
            get
            {
                return GetClassType(this, "SectionOpenTheme");
            }
            set
            {
                SetPropertyValue("SectionOpenTheme", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [Description("Section Closed Class")]
        [Category("Theme")]
        [ReadOnly(true)]
        public ClassType SectionCloseTheme
        {
            get
            {
                return GetClassType(this, "SectionCloseTheme");
            }
            set
            {
                SetPropertyValue("SectionCloseTheme", value);
            }
        }

        /// <summary>
        /// Base class for the content div. Its Open and Close variants are chosen by StartCollapsed
        /// and passed to the client toggle handler.
        /// </summary>
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.SectionClass)]
        [DefaultValue("Section_LineSeparatorContent")]
        [BaseDesignerNodeVisibleResolver("")]
        [Description("Section Content Class")]
        [Category("Theme")]
        public ClassType SectionContentTheme
        {
            get
            {
                return GetClassType(this, "SectionContentTheme");
            }
            set
            {
                SetPropertyValue("SectionContentTheme", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [Description("Section Content Open Class")]
        [Category("Theme")]
        [ReadOnly(true)]
        public ClassType SectionContentOpenTheme
        {
            get
            {
                return GetClassType(this, "SectionContentOpenTheme");
            }
            set
            {
                SetPropertyValue("SectionContentOpenTheme", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [Description("Section Content Closed Class")]
        [Category("Theme")]
        [ReadOnly(true)]
        public ClassType SectionContentCloseTheme
        {
            get
            {
                return GetClassType(this, "SectionContentCloseTheme");
            }
            set
            {
                SetPropertyValue("SectionContentCloseTheme", value);
            }
        }
        #endregion

        /// <summary>
        /// Answers, for each property that carries a BaseDesignerNodeVisibleResolver attribute,
        /// whether the designer shows it. Any name without a case throws, so adding such a property
        /// means adding a case here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
            // A root that is not a WebFormNode yields null, and the form is then treated as not
            // SmartDevices.
            WebFormNode rootNode = FormDesignerPart.RootElement as WebFormNode;
            bool isASmartDevice = rootNode != null ? rootNode.WebFormGenerator == WebFormGenerators_Enum.SmartDevices : false;
            switch (propertyName)
			{
                case "Tooltip":
                case "SectionTheme":
                case "SectionContentTheme":
                case "LabelTheme":
                    return !isASmartDevice;

                // Collapsing only makes sense when there is content to hide.
                case "StartCollapsed":
                    return this.Children.Count > 0;

                case "ResponsiveSizes":
                    return isASmartDevice;

                // The derived open and close classes matter only for collapsible output, so they
                // need children and a non-SmartDevices form.
                case "SectionCloseTheme":
                case "SectionOpenTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                case "LabelCloseTheme":
                case "LabelOpenTheme":
                    return this.Children.Count > 0 && !isASmartDevice;

                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
		}

        /// <summary>
        /// Supplies defaults for properties that carry a BaseDesignerNodeDefaultValueResolver
        /// attribute, reading sibling values from the passed bag instead of this node. Each
        /// ClassType case returns true because a newly built object is not null. Unknown names fall
        /// through to the throw after the switch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
			{
				// Inserts a space between each lower-case letter and the upper-case letter that
				// follows it. For example, "CustomerData" becomes "Customer Data", and
				// "myHTTPName" becomes "my HTTPName" because only the "yH" boundary matches.
				case "Label":
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return value != null;
                
                // The class is named by formatting the base theme and appending a suffix. If
                // LabelTheme formats as its default "TextBlock_LineSeparator", this gives
                // "TextBlock_LineSeparatorClose". The other five theme cases follow the same
                // pattern.
                case "LabelCloseTheme":
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    return value != null;

                case "LabelOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    return value != null;
                
                case "SectionCloseTheme":
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    return value != null;
                
                case "SectionOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    return value != null;
                
                case "SectionContentOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    return value != null;
                case "SectionContentCloseTheme":
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    return value != null;

                // Returns false if the helper gives null, which tells the caller no default was
                // found.
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return value != null;

                // Reaching the throw below means a resolver attribute names a property this switch
                // does not handle.
                default:
					value = null; 
					break;
			}

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }
                
        /// <summary>
        /// Layout rows and cells are computed entirely by WebFormHelper from this node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
		#endregion
     
		#region Validations

        /// <summary>
        /// Only one rule applies: on a SmartDevices form a separator must contain children. Empty
        /// separators are allowed on other forms.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool valid = true;

            // The root is cast with as and then dereferenced, so this expects the root element to
            // be a WebFormNode.
            if (this.Children.Count == 0 && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmartDevices)
            {
                // The message is formatted with both the internal name and the label so the user
                // can find the node. The position points the error at this node in the designer.
                output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, Label), MessageLevel.Error, new FormDesignerPosition(this)));
                valid = false;
            }

            return valid;
        }

		/// <summary>
		/// Lists the node types the designer allows as children, depending on the ancestors. A node
		/// inside a filters section gets only the short first list plus the four container types at
		/// the end. The filters check runs first, so it decides the case for a node that has both
		/// kinds of ancestor.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section, field-level nodes such as AttributeNode come
				// first, and the general list below is added as well.
				if (this.IsInsideParentType<AttributesNode>())
				{
					yield return typeof(VariableNode);
					yield return typeof(AttributeNode);
					yield return typeof(ActionNode);
					yield return typeof(ActionGroupNode);
					yield return typeof(TextBlockNode);
				}
				// General content types are allowed everywhere except inside a filters section.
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
				// SDT variables are offered only when CommonHelpers reports that the node sits
				// inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// Every case ends with these container types, so separators, groups, columns and tabs
			// can always nest inside one another.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
        #endregion

        #region Commands

        /// <summary>
        /// Supplies the designer's context commands for adding grids, attribute sets, an SDT or a
        /// multiple selection under this node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // No commands are offered inside an attributes or filters section, since those
            // sections cannot hold the grids and attribute blocks these commands create.
            if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
            {
                yield break;
            }
            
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

        #region Code Generator
        /// <summary>
        /// Falls back to the base caption when Label is null or empty, so the node always shows
        /// some caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return string.IsNullOrEmpty(Label) ? base.InternalCaption : Label;
            }
        }
        #endregion

        #region WebCode Generator

        /// <summary>
        /// Builds the section-based layout. A container section wraps a header section holding the
        /// title text block and a content section whose children are laid out responsively. The
        /// header and title use fixed Open class names, so this layout always starts expanded and
        /// ignores StartCollapsed and the theme properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder lsb = new StringBuilder();

            // The content table's name is added to the root form's NonDeletableTables before any
            // markup is built. The root is hard-cast, so a root that is not a WebFormNode throws
            // InvalidCastException here.
            string tableWebpanel = this.GetControlNameFromId("LineSeparatorContent");
            ((WebFormNode)FormDesignerPart.RootElement).NonDeletableTables.Add(tableWebpanel);

            // The sections and items opened below must close in reverse order: the Begin and End
            // calls are paired, so moving one breaks the nesting.
            lsb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContainer"), null));
            lsb.Append(WebLayoutHelper.BeginSectionItem());
            lsb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            lsb.Append(WebLayoutHelper.BeginSectionItem());
            lsb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
            lsb.Append(WebLayoutHelper.EndSectionItem());
            lsb.Append(WebLayoutHelper.EndSection());
            lsb.Append(WebLayoutHelper.EndSectionItem());
            lsb.Append(WebLayoutHelper.BeginSectionItem());
            // The helper appends the children's markup straight into lsb, passed by ref, between
            // the surrounding section item calls.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(tableWebpanel, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref lsb, webFormPart);
            lsb.Append(WebLayoutHelper.EndSectionItem());
            lsb.Append(WebLayoutHelper.EndSection());

            return lsb.ToString();
        }

        /// <summary>
        /// Emits the markup in one of three shapes. Without children there is only a plain section
        /// holding the title. With children there is a clickable header plus a content section,
        /// styled with the Close classes when StartCollapsed is true and the Open classes
        /// otherwise. A null theme becomes an empty class string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder lsb = new StringBuilder();
            Dictionary<string, string> sectionContainer;
            Dictionary<string, string> divAttribute;

            // No content means nothing to toggle, so no id, tooltip or onclick is emitted, and
            // StartCollapsed has no effect.
            if (this.Children.Count == 0)
            {
                lsb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
                lsb.Append(WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme != null ? LabelTheme.ToString() : string.Empty, this.Label));
                lsb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            else if (StartCollapsed)
            {
                // The header starts with the Close class, and the title below uses LabelCloseTheme
                // to match.
                divAttribute = new Dictionary<string, string>();
                divAttribute.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                divAttribute.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
                divAttribute.Add("title", this.Tooltip);
                // The client handler gets four class names in a fixed order: header open, header
                // close, content open, content close. Both branches build the same string, so
                // changing the order here means changing it below as well.
                divAttribute.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
                lsb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(divAttribute, FormDesignerPart.Model));
                lsb.Append(WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, this.Label));
                lsb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                // Content starts with the close content class. Its actual hiding at runtime comes
                // from AppendLineSeparatorInitializtionCode.
                lsb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
                WebFormHelper.GenerateAttributesInFormSection(this, ref lsb, webFormPart);
                lsb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            else
            {
                // Expanded start: the same structure as the collapsed branch, but with the Open
                // classes on the header, the title and the content.
                sectionContainer = new Dictionary<string, string>();
                sectionContainer.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
                sectionContainer.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                sectionContainer.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
                sectionContainer.Add("title", this.Tooltip);
                lsb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(sectionContainer, FormDesignerPart.Model));
                lsb.Append(WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, this.Label));
                lsb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                lsb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
                WebFormHelper.GenerateAttributesInFormSection(this, ref lsb, webFormPart);
                lsb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }

            return lsb.ToString();
        }
        #endregion
        
        #region Overrides
		
		[MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 19917;
        }
        #endregion

        /// <summary>
        /// Emits startup event code only when StartCollapsed is true. The code hides the content
        /// and sets the Close classes on the content and header, matching the collapsed markup. The
        /// class names are fixed and equal the derived themes only when the themes keep their
        /// defaults.
        /// </summary>
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (StartCollapsed)
            {
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
            }
        }

        /// <summary>
        /// Implements the TitleClick method declared on the class, producing event code that
        /// toggles the content section. The visible state decides the branch: visible content is
        /// hidden and given the Close classes, hidden content is shown and given the Open classes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            // Without children there is nothing to toggle, so no event body is produced.
            if(this.Children.Any())
            {
                StringBuilder sb = new StringBuilder();
                
                // The generated If, Else and EndIf lines must stay balanced, because the output is
                // placed as a whole event body.
                sb.AppendLine("If " + this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
                sb.AppendLine("Else");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentOpen");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorOpen");
                sb.AppendLine("EndIf");

                return sb.ToString();
            }
            else
            {
                // Null here is the "no body" result for the declared TitleClick method.
                return null;
            }
        }

        /// <summary>
        /// The TitleClick event is generated with no parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returning false means user-edited parameters on the generated method are not preserved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
	}
}
