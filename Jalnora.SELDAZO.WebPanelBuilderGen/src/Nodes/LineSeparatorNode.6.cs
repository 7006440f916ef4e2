/*
 * Defines a designer node for a titled line separator that can collapse its children in a
 * generated web panel. Its properties are read from and written to a property bag by name.
 * IsVisibleProperty and GetDefaultValue resolve visibility and defaults per property name; the
 * open and closed classes default to a base class name followed by "Open" or "Close". Markup comes
 * from one of two paths: GetAbstractWebForm when the root form uses the abstract layout generator,
 * and GetWebForm otherwise. GenerateTitleClickEvent and AppendLineSeparatorInitializtionCode emit
 * event code that shows or hides the content control and swaps its classes, and only do so when
 * the node has children or starts collapsed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Common.Controls;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using k = Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using r = LanviRa.Resources;
using i = Jalnora.SELDAZO.Common;
using t = Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Declares the four controls this node owns, each with a name pattern containing
    /// {InternalName}. The ids passed to GetControlNameFromId in this class match the first
    /// argument of these attributes.
    /// </summary>
    [ControlDef("LineSeparatorContent", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "LineSeparatorContent_{InternalName}")]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "LineSeparatorHeader_{InternalName}")]
    [ControlDef("LineSeparatorContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "LineSeparatorContainer_{InternalName}")]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "LineSeparatorTitle_{InternalName}")]
    [MethodDef("TitleClick", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Always, "LineSeparatorTitle_{InternalName}.Click", true)]
    [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(r.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    public class LineSeparatorNode : BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        /// <summary>
        /// The default comes from the "Label" case of GetDefaultValue, which splits the
        /// InternalName at each lower-to-upper case change.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [NodePropertyDefinition()]
        [Description("Title")]
        public String Label
        {
            get { return GetPropertyValue<String>("Label"); }
            set { SetPropertyValue("Label", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this property only when the root form is not using the abstract
        /// layout.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [DefaultValue("Maximize/Minimize")]
        public String Tooltip
        {
            get { return GetPropertyValue<String>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

        /// <summary>
        /// Visible only when the node has children, because collapsing matters only when there is
        /// content to hide.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition()]
        [DefaultValue(false)]
        public Boolean StartCollapsed
        {
            get { return GetPropertyValue<Boolean>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        /// <summary>
        /// The default comes from WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection.
        /// The property is visible only in abstract layout, and GetAbstractWebForm is its only
        /// reader in this class.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Base class for the title textblock. GetWebForm uses it directly only when there are no
        /// children. LabelOpenTheme and LabelCloseTheme default to this name with a suffix.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("")]        
        [BaseClassType(BaseClassTypesEnum.LineSeparator)]
        [NodePropertyDefinition()]
        [Description("Label Class")]
        [DefaultValue("TextBlock_LineSeparator")]
        [Category("Theme")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType LabelTheme
        {
            get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "LabelTheme"); }
            set { SetPropertyValue("LabelTheme", value); }
        }

        /// <summary>
        /// Read-only; its default is built in GetDefaultValue. For example, if LabelTheme formats
        /// as TextBlock_LineSeparator, the default is TextBlock_LineSeparatorClose. GetWebForm uses
        /// it for the title when StartCollapsed is true.
        /// </summary>
        [Description("Label Closed Class")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition()]
        [ReadOnly(true)]
        [Category("Theme")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType LabelCloseTheme
        {
            get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "LabelCloseTheme"); }
        }

        /// <summary>
        /// Defaults to the LabelTheme name plus "Open". GetWebForm uses it for the title when the
        /// node has children and does not start collapsed.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [Description("Label Opoen Class")]
        [NodePropertyDefinition()]
        [Category("Theme")]
        [ReadOnly(true)]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType LabelOpenTheme
        {
            get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "LabelOpenTheme"); }
            set { SetPropertyValue("LabelOpenTheme", value); }
        }

        /// <summary>
        /// Base class for the header section. GetWebForm uses it only when there are no children;
        /// in that case it wraps the title directly.
        /// </summary>
        [BaseClassType(BaseClassTypesEnum.LineSeparatorContent)]
        [Description("Section Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition()]
        [DefaultValue("Section_LineSeparator")]
        [Category("Theme")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionTheme
        {
            get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "SectionTheme"); }
            set { SetPropertyValue("SectionTheme", value); }
        }

        /// <summary>
        /// Defaults to the SectionTheme name plus "Open". GetWebForm places it on the header of an
        /// expanded separator and passes it as the first argument of the onclick call.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition()]
        [Description("Section Open Class")]
        [ReadOnly(true)]
        [Category("Theme")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionOpenTheme
        {
            get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "SectionOpenTheme"); }
            set { SetPropertyValue("SectionOpenTheme", value); }
        }

        /// <summary>
        /// Defaults to the SectionTheme name plus "Close". GetWebForm places it on the header of a
        /// separator that starts collapsed.
        /// </summary>
        [NodePropertyDefinition()]
        [Description("Section Closed Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")]        
        [Category("Theme")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionCloseTheme
        {
            get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "SectionCloseTheme"); }
            set { SetPropertyValue("SectionCloseTheme", value); }
        }

        /// <summary>
        /// Base class for the content section. The Open and Close variants below are derived from
        /// it.
        /// </summary>
        [BaseClassType(BaseClassTypesEnum.LineSeparatorContent)]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition()]
        [DefaultValue("Section_LineSeparatorContent")]
        [Description("Section Content Class")]
        [Category("Theme")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionContentTheme
        {
            get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "SectionContentTheme"); }
            set { SetPropertyValue("SectionContentTheme", value); }
        }

        /// <summary>
        /// Defaults to the SectionContentTheme name plus "Open". GetWebForm uses it for the content
        /// section when the separator starts expanded.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        [Description("Section Content Open Class")]
        [ReadOnly(true)]
        [Category("Theme")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionContentOpenTheme
        {
            get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); }
        }

        /// <summary>
        /// Defaults to the SectionContentTheme name plus "Close". GetWebForm uses it for the
        /// content section when StartCollapsed is true.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        [Description("Section Content Closed Class")]
        [ReadOnly(true)]
        [Category("Theme")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionContentCloseTheme
        {
            get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "SectionContentCloseTheme"); }
            set { SetPropertyValue("SectionContentCloseTheme", value); }
        }

        /// <summary>
        /// Decides per property name whether it appears in the designer. Most answers depend on the
        /// layout generator of the root form and on whether the node has children.
        /// </summary>
        public bool IsVisibleProperty(String propertyName, IPropertyBag propertyBag)
        {
            // Assumes the form's root element is a WebFormNode, since the result of the as-cast is
            // dereferenced directly.
            bool isAbstractLayout = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout;
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    return isAbstractLayout;
                case "StartCollapsed":
                    // Collapsing only takes effect when there is content, so the option is hidden
                    // on an empty separator.
                    return this.Children.Count > 0;
                case "LabelOpenTheme":
                case "LabelCloseTheme":
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                    // The derived open/close classes are used only in GetWebForm's branch for a
                    // node with children. They are therefore hidden when there are no children,
                    // and also in abstract layout, where GetAbstractWebForm uses literal class
                    // names instead.
                    return this.Children.Count > 0 && !isAbstractLayout;
                case "Tooltip":
                case "LabelTheme":
                case "SectionTheme":
                case "SectionContentTheme":
                    return !isAbstractLayout;
                default:
                    // Any name not listed throws. A new property carrying
                    // BaseDesignerNodeVisibleResolver therefore needs a case here.
                    throw new k.WebPanelDesignerException(string.Format(r.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Fills value for the named property and reports whether a non-null default was produced.
        /// Unlisted names throw instead of returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Label":
                    // Inserts a space between a lowercase letter and the uppercase letter after
                    // it. For example, CustomerInfo becomes "Customer Info" and orderIDList
                    // becomes "order IDList"; runs of capitals are not split. Regex.Replace throws
                    // if InternalName is null.
                    value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<String>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "LabelCloseTheme":
                    // The derived class names are built by formatting the base ClassType and
                    // appending a suffix. If the base value is null, string.Format inserts an
                    // empty string, so the result is just "Close".
                    value = new ClassType((Jalnora.Architecture.Common.Objects.KBModel)Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "LabelOpenTheme":
                    value = new ClassType((Jalnora.Architecture.Common.Objects.KBModel)Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionCloseTheme":
                    value = new ClassType((Jalnora.Architecture.Common.Objects.KBModel)Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionOpenTheme":
                    value = new ClassType((Jalnora.Architecture.Common.Objects.KBModel)Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionContentOpenTheme":
                    value = new ClassType((Jalnora.Architecture.Common.Objects.KBModel)Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "SectionContentCloseTheme":
                    value = new ClassType((Jalnora.Architecture.Common.Objects.KBModel)Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "ResponsiveSizes":
                    // Delegates to the shared helper. Its result decides the return value, so a
                    // null here makes the method return false.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    // Same rule as IsVisibleProperty: every property with
                    // BaseDesignerNodeDefaultValueResolver needs a case here.
                    throw new k.WebPanelDesignerException(string.Format(r.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // True only when a value was produced. For the ClassType cases, a new object is always
            // assigned, so those cases return true.
            return (value != null);
        }

        public string[][] GetRowsCells()
        {
            // The row and cell layout is computed by WebFormHelper from this node.
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Fails validation only when the separator is empty and the form uses the abstract layout.
        /// In that case it records a critical error positioned at this node. An empty separator in
        /// the other layout passes.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.Children.Count == 0)
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout)
                {
                    output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(r.Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), Jalnora.Common.Diagnostics.MessageLevel.Critical,
                        new[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
                    return false;
                }

            return true;
        }

        /// <summary>
        /// Yields the allowed child node types lazily, so the parent checks run each time the
        /// sequence is enumerated. The FiltersNode check comes first; when it holds, the
        /// AttributesNode branch and the general list are skipped.
        /// </summary>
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
                // Inside an AttributesNode, the attribute-level types are yielded first and then
                // the general list. The general list still follows, because it is outside this if.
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
                // SDTVariableNode is offered only when CommonHelpers.IsInsideSDT reports that this
                // node is inside an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }
            // These container types, including LineSeparatorNode itself, are allowed in every
            // context, so separators can nest.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }
                
        /// <summary>
        /// Offers the eight add-from-source commands only when IsInsideParentType is false for both
        /// AttributesNode and FiltersNode. Otherwise the sequence is empty.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!IsInsideParentType<AttributesNode>() && !IsInsideParentType<FiltersNode>())
            {
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromTransaction();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromDataProvider();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromSDT();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromDataProvider();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromSDT();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddSDT();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddMultipleSelection();
            }
        }

        public override string InternalCaption
        {
            get
            {
                // An empty or null Label falls back to the base caption, so the node never shows a
                // blank caption while a Label is set.
                if (string.IsNullOrEmpty(this.Label))
                    return base.InternalCaption;
                else
                    return this.Label;
            }
        }

        /// <summary>
        /// Builds the abstract-layout markup as nested sections: an outer container whose first
        /// item holds a header section with the title textblock, and whose second item holds the
        /// content. Class names here are literals for the open state, not the theme properties.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // The content control name is added to the root WebFormNode's NonDeletableTables
            // collection before any markup is built.
            string parentControl = (string)this.GetControlNameFromId("LineSeparatorContent");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(parentControl);

            StringBuilder builder = new StringBuilder();
            // Each Begin call has a matching End below: the container opens here and closes at the
            // final EndSection, and the header section closes before its item does. A change to
            // this sequence must keep the pairs balanced.
            builder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContainer"), null));
            builder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
            builder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));

            builder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
            builder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
            builder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
            builder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
            builder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());

            builder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
            // Children are rendered by the helper under the content control name, using
            // ResponsiveSizes. The builder is passed by ref so the helper appends to the same
            // output.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(parentControl, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref builder, webFormPart);

            builder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
            builder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());

            return builder.ToString();
        }

        /// <summary>
        /// Emits one of two shapes. With children, it emits a clickable header section and a
        /// content section holding the children, with classes chosen by StartCollapsed. Without
        /// children, it emits a plain section containing only the title.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder builder = new StringBuilder();

            if (this.Children.Count > 0)
            {
                // Builds the header's click call from the four derived classes in a fixed order:
                // section open, section close, content open, content close. For example, with
                // classes A, B, C and D it produces ChangeDivClassAndColapseDiv(event, 'A', 'B',
                // 'C', 'D'); a null class becomes ''.
                string onClick = "ChangeDivClassAndColapseDiv(event, '" + (this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty) + "', '" + (this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty) + "', '" + (this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty) + "')";
                Dictionary<string, string> metadata = new Dictionary<string, string>();

                // The two branches differ only in using the Close or the Open variants for the
                // header, the title and the content section. A separator that starts collapsed
                // therefore renders in its closed state from the start.
                if (this.StartCollapsed)
                {
                    metadata.Add("id", (string)this.GetControlNameFromId("LineSeparatorHeader"));
                    metadata.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
                    metadata.Add("title", this.Tooltip);
                    metadata.Add("onclick", onClick);
                    builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(metadata, this.FormDesignerPart.Model));

                    builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, this.Label));
                    builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    // Opens the content section, which is closed after the children are written.
                    // It is only closed after GenerateAttributesInFormSection.
                    builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
                }
                else
                {
                    metadata.Add("onclick", onClick);
                    metadata.Add("id", (string)this.GetControlNameFromId("LineSeparatorHeader"));
                    metadata.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
                    metadata.Add("title", this.Tooltip);
                    builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(metadata, this.FormDesignerPart.Model));

                    builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, this.Label));
                    builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
                }

                // Writes the child nodes inside the content section opened in whichever branch ran
                // above.
                WebFormHelper.GenerateAttributesInFormSection(this, ref builder, webFormPart);

                builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            else
            {
                // With no children, the base themes are used, and there is no header id, click
                // handler or content section.
                builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
                builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme != null ? LabelTheme.ToString() : string.Empty, this.Label));
                builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }

            return builder.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19917;
        }

        /// <summary>
        /// Emits initialization code only when StartCollapsed is true. The code hides the content
        /// control and sets the same literal Close classes that GenerateTitleClickEvent uses, so
        /// the first click toggles correctly from the collapsed state.
        /// </summary>
        internal void AppendLineSeparatorInitializtionCode(System.Text.StringBuilder sb)
        {
            if (this.StartCollapsed)
            {
                sb.AppendLine((string)this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine((string)this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine((string)this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
            }
        }

        /// <summary>
        /// Body for the TitleClick event declared on the class. It returns null for a separator
        /// without children, matching GetWebForm, which adds no click handler in that case.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            if (this.Children.Any())
            {
                StringBuilder builder = new StringBuilder();
                // The generated code branches on the content control's current visibility. If
                // visible, it hides the content and applies the Close classes to content and
                // header; otherwise it shows the content and applies the Open classes.
                builder.AppendLine("If " + this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
                builder.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                builder.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                builder.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
                builder.AppendLine("Else");
                builder.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
                builder.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentOpen");
                builder.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorOpen");
                builder.AppendLine("EndIf");
                return builder.ToString();
            }
            else
                return null;
        }

        /// <summary>
        /// No parameters are supplied for any method definition; the result is null for every
        /// method.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method definition.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
    }
}
