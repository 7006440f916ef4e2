/*
 * Defines the designer node for a line separator: a titled section in a web panel that can hold
 * child controls and fold them open or shut at runtime. Its theme properties supply CSS class
 * names, and GetDefaultValue derives each Open/Close variant by appending "Open" or "Close" to the
 * matching base class. IsVisibleProperty hides or shows those properties depending on whether the
 * form uses the responsive generator and whether the node has children. GetWebForm writes the
 * classic markup, and GetAbstractWebForm writes the responsive layout. GenerateTitleClickEvent and
 * AppendLineSeparatorInitializtionCode emit the event code that toggles the content control's
 * visibility and classes, using the control names from the ControlDef attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;

using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.UI.Framework.Selectors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Location;
using Artech.Architecture.UI.Framework.References;
using Artech.Architecture.Common.References;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.Properties;
using Artech.Common.Properties;
using Artech.Common.Diagnostics.Navigation;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.FormLintOperators;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommandHandlers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.FormLintOperators;
using Jalnora.SELDAZO.WebPanelBuilderGen.HelpKeywords;
using Jalnora.SELDAZO.Common.Helpers;
using System.IO;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The four ControlDef ids are the same keys later passed to GetControlNameFromId, so renaming
    /// one here means renaming it in every generator below. The TitleClick event target
    /// "LineSeparatorTitle_{InternalName}.Click" uses the same pattern as the
    /// LineSeparatorTitleTextblock control, which ties the click handler to the title text block.
    /// </summary>
    [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    [MethodDef("TitleClick", MethodType_Enum.Anonymous, MethodVisibilityType_Enum.Normal, "LineSeparatorTitle_{InternalName}.Click", true)]
    [ControlDef("LineSeparatorContent", ControlType_Enum.Div, ControlVisibilityType_Enum.Normal, "LineSeparatorContent_{InternalName}", false)]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.Div, ControlVisibilityType_Enum.Normal, "LineSeparatorHeader_{InternalName}", false)]
    [ControlDef("LineSeparatorContainer", ControlType_Enum.Div, ControlVisibilityType_Enum.Normal, "LineSeparatorContainer_{InternalName}", false)]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Div, ControlVisibilityType_Enum.Normal, "LineSeparatorTitle_{InternalName}", false)]

    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        /// <summary>
        /// The default comes from GetDefaultValue, which reads the InternalName property named in
        /// the resolver attribute. The value is also used as the title text in both web form
        /// generators and as InternalCaption when it is not empty.
        /// </summary>
        [NodePropertyDefinition()]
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
        /// Written as the HTML title attribute of the header section in GetWebForm.
        /// IsVisibleProperty shows it only on non-responsive forms.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue("Maximize/Minimize")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Tooltip
        {
            get
            {
                return GetPropertyValue<string>("Tooltip");
            }
            set
            {
                SetPropertyValue("Tooltip", value);
            }
        }

        /// <summary>
        /// Visible only when the node has children. When true, GetWebForm starts with the Close
        /// classes and AppendLineSeparatorInitializtionCode emits code that hides the content at
        /// start.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        public bool StartCollapsed
        {
            get
            {
                return GetPropertyValue<bool>("StartCollapsed");
            }
            set
            {
                SetPropertyValue("StartCollapsed", value);
            }
        }

        /// <summary>
        /// The default comes from WebFormHelper in GetDefaultValue. The value is passed to the
        /// responsive generator in GetAbstractWebForm, and the property is shown only on responsive
        /// forms.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return (ResponsiveSizes)GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }
        #region Layout

        /// <summary>
        /// Base class for the title text block. LabelOpenTheme and LabelCloseTheme are derived from
        /// it by adding "Open" or "Close" to its text.
        /// </summary>
        [NodePropertyDefinition()]
        [Description("Label Class")]
        [DefaultValue("TextBlock_LineSeparator")]
        [BaseClassType(BaseClassTypesEnum.LineSeperator_Label)]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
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
        /// Read-only and derived from LabelTheme in GetDefaultValue. Used for the title when
        /// StartCollapsed is set.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Theme")]
        [Description("Label Closed Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        public ClassType LabelCloseTheme
        {
            get
            {
                return GetClassType(this, "LabelCloseTheme");
            }
        }

        /// <summary>
        /// Read-only and derived from LabelTheme in GetDefaultValue. Used for the title when the
        /// section starts expanded.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [Category("Theme")]
        [Description("Label Opoen Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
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
        /// Base class for the header section. The classic generator uses it directly when the node
        /// has no children, and it is the root of SectionOpenTheme and SectionCloseTheme.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue("Section_LineSeparator")]
        [Category("Theme")]
        [Description("Section Class")]
        [BaseClassType(BaseClassTypesEnum.LineSeperator_Container)]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionTheme
        {
            get
            {
                return GetClassType(this, "SectionTheme");
            }
            set
            {
                SetPropertyValue("SectionTheme",value);
            }
        }

        /// <summary>
        /// Derived from SectionTheme. Applied to the header when expanded and passed as the first
        /// class argument to the client-side toggle call.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Theme")]
        [Description("Section Open Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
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

        /// <summary>
        /// Derived from SectionTheme. Applied to the header when StartCollapsed is set and passed
        /// as the second class argument to the client-side toggle call.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [Category("Theme")]
        [Description("Section Closed Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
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
        /// Base class for the content section that wraps the children. It is the root of the two
        /// content Open/Close variants below.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue("Section_LineSeparatorContent")]
        [Description("Section Content Class")]
        [BaseClassType(BaseClassTypesEnum.LineSeperator_Container)]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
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
        /// <summary>
        /// Derived from SectionContentTheme. Applied to the content section when expanded and
        /// passed as the third toggle argument.
        /// </summary>
        [NodePropertyDefinition()]
        [Description("Section Content Open Class")]
        [ReadOnly(true)]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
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

        /// <summary>
        /// Derived from SectionContentTheme. Applied to the content section when collapsed and
        /// passed as the fourth toggle argument.
        /// </summary>
        [NodePropertyDefinition()]
        [Description("Section Content Closed Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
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

        #region IPropertyGeneratorhGetValue interface

        /// <summary>
        /// Decides property-grid visibility from two facts: whether the root form uses the
        /// responsive generator, and whether this node has any children.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The root element is cast to WebFormNode to read its generator. The same check
            // appears in InternalValidateData.
            bool isResponsive = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.RESPONSIVE;
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    return isResponsive;
                case "StartCollapsed":
                    return this.Children.Count > 0;
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "LabelCloseTheme":
                case "LabelOpenTheme":
                case "SectionContentCloseTheme":
                case "SectionContentOpenTheme":
                    // The Open/Close variants only matter when there is content to fold, so they
                    // show only when there are children and the form is not responsive.
                    return this.Children.Count > 0 ? !isResponsive : false;
                case "SectionTheme":
                case "LabelTheme":
                case "SectionContentTheme":
                case "Tooltip":
                    return !isResponsive;
                default:
                    // Any property that reaches this method without a case here throws, so a new
                    // property that uses a visibility resolver needs a case in this switch.
                    throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }
        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Computes defaults for the properties that use a default-value resolver. It returns true
        /// only when a non-null value was produced, and throws for any other property name.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Label":
                    // The regex inserts a space wherever a lowercase letter is followed by an
                    // uppercase one. For example, InternalName "OrderLineInfo" becomes "Order Line
                    // Info". A run of capitals such as "ABCTest" has no lowercase-to-uppercase
                    // pair and stays unchanged.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])","$1 $2");
                    break;
                case "SectionOpenTheme":
                    // String.Format uses the ClassType's string form. If SectionTheme reads as
                    // "Section_LineSeparator", the result is a class named
                    // "Section_LineSeparatorOpen". The five cases that follow repeat this with
                    // "Close" or "Open" on their own base theme.
                    value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionCloseTheme":
                    value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "LabelCloseTheme":
                    value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "LabelOpenTheme":
                    value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionContentCloseTheme":
                    value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "SectionContentOpenTheme":
                    value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "ResponsiveSizes":
                    // The only default here that can be null, in which case the method returns
                    // false.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            return value != null;
        }
        #endregion

        #region Implementation of IGetRowsCells
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion

        #region Validation
        /// <summary>
        /// Blocks an empty line separator only on responsive forms. On classic forms an empty node
        /// is allowed, and GetWebForm renders it as a plain title.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {

            // The error message includes both InternalName and Label so the node can be found, and
            // the position points the designer at this node.
            if (Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.RESPONSIVE)
            {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, InternalName, this.Label), MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)));
                return false;
            }

            return true;
        }
        #endregion

        #region Overriden members
        /// <summary>
        /// The allowed child types depend on the ancestors. FiltersNode is checked first, so a
        /// separator inside both a filters node and an attributes node gets the filters list.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Inside filters, only these four leaf types are offered, plus the four container
            // types yielded at the end.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(Nodes.VariableNode);
                yield return typeof(Nodes.ActionNode);
                yield return typeof(Nodes.ActionGroupNode);
                yield return typeof(Nodes.TextBlockNode);
            }
            else
            {
                // Inside an attributes section, the field-level types are added in front of the
                // general list rather than replacing it.
                if (this.IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(Nodes.VariableNode);
                    yield return typeof(Nodes.AttributeNode);
                    yield return typeof(Nodes.ActionNode);
                    yield return typeof(Nodes.ActionGroupNode);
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
                // SDT variables are offered only when the node sits inside an SDT context, and
                // never in the filters branch.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(Nodes.SDTVariableNode);
            }
            // These four container types are yielded in every context, which is what allows line
            // separators, groups, columns and tabs to nest inside each other.
            yield return typeof(Nodes.GroupNode);
            yield return typeof(Nodes.ColumnsNode);
            yield return typeof(Nodes.TabsNode);
            yield return typeof(Nodes.LineSeparatorNode);
        }
        #endregion

        #region Commands

        /// <summary>
        /// No commands are offered inside an attributes or filters section. Anywhere else, the
        /// eight grid, attribute, SDT and multiple-selection commands are returned in this order.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.IsInsideParentType<AttributesNode>())
                yield break;

            if (this.IsInsideParentType<FiltersNode>())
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

        #endregion Commands

        #region Overriden members
        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when Label is null or empty, so a cleared title
                // still shows a name in the tree.
                if (string.IsNullOrEmpty(Label))
                    return base.InternalCaption;
                else
                    return Label;
            }
        }
        #endregion

        #region IAbstractWebFormGenerator Members

        /// <summary>
        /// Builds the responsive layout: an outer container section with two items. The first item
        /// holds a header section containing the title. The second holds the content section, which
        /// WebFormHelper fills with the children using ResponsiveSizes.
        /// </summary>
        public string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = null;
            sb = new StringBuilder();

            // Every BeginSection and BeginSectionItem here is matched by an End call below, so the
            // nesting is: container, header item, header section, title, and back out, then
            // content item and back out.
            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            WebFormNode wfNode = this.FormDesignerPart.RootElement as WebFormNode;
            string controlName = GetControlNameFromId("LineSeparatorContent");
            // The content control name is added to the root form's NonDeletableTables before the
            // content section is generated.
            wfNode.NonDeletableTables.Add(controlName);

            // Unlike the classic generator, the header and title use fixed Open class names here
            // rather than the theme properties, which are hidden on responsive forms.
            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.BeginSectionItem());
            WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndSectionItem());

            // Closes the outer container section opened first.
            sb.Append(WebLayoutHelper.EndSection());
            return sb.ToString();
        }
        #endregion

        #region Overriden members
        /// <summary>
        /// Builds the classic markup. With children, it writes a clickable header holding the title
        /// and then a content section wrapping the children. With no children, it writes only a
        /// section holding the title.
        /// </summary>
        public string GetWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = null;
            sb = new StringBuilder();

            // Each theme below that is null is written as an empty string, both in class
            // attributes and in the toggle call's arguments.
            if (this.Children.Count > 0)
            {
                Dictionary<string, string> dictAttr = null;
                Dictionary<string, string> dictAttrClose = null;
                // The two branches differ only in which classes start applied: Close classes for
                // the header, title and content when collapsed, and Open classes otherwise. The
                // toggle call receives the same four classes in the same order in both branches.
                if (StartCollapsed)
                {
                    dictAttrClose = new Dictionary<string, string>();
                    dictAttrClose.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    dictAttrClose.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
                    dictAttrClose.Add("title", Tooltip);
                    // The onclick call receives the section Open, section Close, content Open and
                    // content Close classes in that order. Each is wrapped in single quotes, so a
                    // class name containing a quote would break the script string.
                    dictAttrClose.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(dictAttrClose, (Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model));
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    // This content section stays open until after the children are generated; it
                    // is closed by the EndSection that follows GenerateAttributesInFormSection.
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
                }
                else
                {
                    dictAttr = new Dictionary<string, string>();
                    dictAttr.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
                    dictAttr.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    dictAttr.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
                    dictAttr.Add("title", Tooltip);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(dictAttr, (Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model));
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
                }

                // The children's markup is appended to the same builder, inside the content
                // section.
                WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

                // Closes the content section. The header section was already closed inside each
                // branch.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            else
            {
                // With no children there is nothing to fold, so only the base SectionTheme and
                // LabelTheme are used, and no click handler or content section is written.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme != null ? LabelTheme.ToString() : string.Empty, Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            return sb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19917;
        }
        #endregion Overriden members

        #region Private Methods

        /// <summary>
        /// Emits startup code only when StartCollapsed is set. It hides the content control and
        /// applies the same fixed Close classes that the Visible branch of GenerateTitleClickEvent
        /// applies.
        /// </summary>
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (this.StartCollapsed)
            {
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                // These are fixed style class names, not the theme properties, so custom themes do
                // not reach this generated code.
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
            }
        }
        #endregion Methods

        #region Methods for IMethodsGenerator
        /// <summary>
        /// The attribute binds this method to the TitleClick MethodDef on the class, whose event
        /// targets the title text block control.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            // With no children it returns null. Otherwise it builds an If/Else/EndIf block that
            // flips the content control's Visible flag and switches the content and header between
            // the fixed Close and Open classes. For example, if the content control resolves to
            // LineSeparatorContent_Details, the first line reads "If
            // LineSeparatorContent_Details.Visible".
            if (this.Children.Any())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("If " + GetControlNameFromId("LineSeparatorContent") + ".Visible");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
                sb.AppendLine("Else");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentOpen");
                sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorOpen");
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            else
                return null;
        }

        /// <summary>
        /// Returns null for every method, so no method defined for this node gets parameters.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method of this node.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion Methods for IMethodsGenerator
    }
}
