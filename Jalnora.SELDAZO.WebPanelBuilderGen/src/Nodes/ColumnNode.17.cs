/*
 * Represents one column of a web panel's designer tree and produces its part of the web form in
 * one of two ways, chosen by the root WebFormNode's WebFormGenerator value. When that value is not
 * the enum default, GetWebForm wraps the child markup in a cell built from Align, VerticalAlign,
 * Width and Height. When it is the default, GetAbstractWebForm writes responsive markup from
 * ResponsiveSizes and records the column's container table on the root as non-deletable.
 * IsVisibleProperty shows only the properties that the active path reads. Allowed children and
 * offered commands depend on whether the column sits under a FiltersNode or an AttributesNode.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Interfaces;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Dialogs;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.Object;
using Artech.Common.Helpers;
using Artech.Core.UI.Services.Common;
using Artech.Core.UI.Services.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Custom;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using LanviRa.Utils.Objects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    /// <summary>
    /// ControlDef declares a real HTML control with the id "ColumnContainerTable", whose name
    /// pattern includes {InternalName}; GetAbstractWebForm resolves the actual name through that
    /// id.
    /// </summary>
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        InternalNameDescription = "ControlName",
        CaptionProperties = "InternalName")]
    [ControlDef(
        "ColumnContainerTable",
        ControlType_Enum.HtmlControl,
        ControlVisibilityType_Enum.Real,
        "ColumnContainerTable_{InternalName}",
        true)]
    public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        #region Overrides

        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty, so an unnamed column
        /// still shows a caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;
            }
        }

        #endregion

        #region Properties (Generator)

        /// <summary>
        /// Read only by GetAbstractWebForm, and shown only when the root form's generator is at its
        /// default value (see IsVisibleProperty); GetDefaultValue supplies its default from
        /// WebFormHelper.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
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

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public Align_Enum Align
        {
            get { return GetPropertyValue<Align_Enum>("Align"); }
            set { SetPropertyValue("Align", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public VerticalAlign_Enum VerticalAlign
        {
            get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
            set { SetPropertyValue("VerticalAlign", value); }
        }

        /// <summary>
        /// Height and Width are checked by MeasureValidResolver, default to an empty string, and
        /// are passed to BeginCell exactly as stored.
        /// </summary>
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Size")]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Size")]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        #endregion

        #region INodeIsVisibleProperty

        /// <summary>
        /// Assumes the root element is a WebFormNode. For example, with WebFormGenerator at its
        /// default, Align, VerticalAlign, Height and Width are hidden and ResponsiveSizes is shown;
        /// any other generator value reverses this. Any other property name throws
        /// WebPanelDesignerException, which names the property and this node's path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Align":
                case "VerticalAlign":
                case "Height":
                case "Width":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
                case "ResponsiveSizes":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        #endregion

        #region INodeGetDefaultValue

        /// <summary>
        /// Only ResponsiveSizes has a computed default. The method returns true only when the
        /// helper produced a non-null value, and any other property name throws instead of
        /// returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "ResponsiveSizes":
                        value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);                          
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return value != null;
        }

        /// <summary>
        /// Delegates to WebFormHelper and casts the result to a jagged string array, so an object
        /// of any other type fails with InvalidCastException.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return (string[][])WebFormHelper.GetRowsCells(this);
        }

        #endregion

        #region IWebFormGenerator / IAbstractWebFormGenerator

        /// <summary>
        /// Cell-based path. BeginCell receives the enum member names as text, the helper appends
        /// the column's attribute markup into the same builder through ref, and EndCell closes the
        /// cell, so the child markup always falls between the opening and closing of the cell.
        /// </summary>
        public string GetWebForm(Artech.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder str = new StringBuilder();

            str.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));
            WebFormHelper.GenerateAttributesInFormSection(this, ref str, webFormPart);
            str.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
            return str.ToString();
        }
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder str = new StringBuilder();

            // Resolves the concrete control name declared by ControlDef, then adds it to the
            // root's NonDeletableTables before the markup is generated.
            string tableName = (string)this.GetControlNameFromId("ColumnContainerTable");
            ((this.FormDesignerPart.RootElement as WebFormNode)).NonDeletableTables.Add(tableName);

            // Writes the responsive markup into the builder, keyed by the container table's name
            // and sized by ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, ResponsiveSizes, this, ref str, webFormPart);

            return str.ToString();
        }

        #endregion
               
        /// <summary>
        /// The FiltersNode check comes first, so a column under both a FiltersNode and an
        /// AttributesNode gets only the filter set: variables, actions, action groups and text
        /// blocks. Otherwise the general content types are allowed, along with variables,
        /// attributes, actions and action groups under an AttributesNode, and SDT variables inside
        /// an SDT. The four trailing types are allowed in every case.
        /// </summary>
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
                if (this.IsInsideParentType<AttributesNode>())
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
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        #region IGetCommands Members

        /// <summary>
        /// Inside a FiltersNode the sequence is empty. Elsewhere it yields eight add commands, and
        /// new instances are created each time the sequence is enumerated.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {

            if (!this.IsInsideParentType<FiltersNode>())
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

        #region IGetHelpPageId Members

        /// <summary>
        /// Returns the same help page id no matter what the node's state is.
        /// </summary>
        override public int GetHelpPageId()
        {
            return 19990;
        }

        #endregion
    }
}
