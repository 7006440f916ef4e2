using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Designer.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Providers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using System.ComponentModel;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Static, "ColumnContainerTable_{InternalName}", true)]  
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column",
        typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
        InternalNameDescription = "ControlName",
        CaptionProperties = "InternalName")]
    
    public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
		
		/// <summary>
        /// Gets the internal caption for the properties editor.
        /// If InternalName is empty, the base internal caption is returned instead.
        /// </summary>
        public override string InternalCaption
        {
            // Falls back to the base caption when no internal name is set, so the properties
            // editor never shows an empty caption.
            get
            {
                if (string.IsNullOrEmpty(this.InternalName))
                {
                    return (string)base.InternalCaption;
                }

                return (string)this.InternalName;
            }
        }
        
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            // ResponsiveSizes gets its default from GetDefaultValue and its visibility from
            // IsVisibleProperty, as named by the resolver attributes.
            get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Align_Enum Align
        {
            get { return base.GetPropertyValue<Align_Enum>("Align"); }
            set { SetPropertyValue("Align", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public VerticalAlign_Enum VerticalAlign
        {
            get { return base.GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
            set { SetPropertyValue("VerticalAlign", value); }
        }

        [NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("")]
        [Category("Size")]
        public string Height
        {
            get { return base.GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("")]
        [Category("Size")]
        public string Width
        {
            get { return base.GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only properties that carry a BaseDesignerNodeVisibleResolver are asked about here;
            // any other name throws so that a resolver attribute added without a matching case is
            // reported instead of silently hiding or showing the property.
            switch (propertyName)
            {
                case "Align":
                case "VerticalAlign":
                case "Height":
                case "Width":            
                    // Align, VerticalAlign, Height and Width only apply to the table-cell markup,
                    // so they are shown for every generator except NativeResponsive, where
                    // ResponsiveSizes takes their place.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.NativeResponsive;
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.NativeResponsive;
                default:
                    // The message is built from the property name and this node's path, so the
                    // failing node can be located in the designer.
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }


        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    // Only ResponsiveSizes has a BaseDesignerNodeDefaultValueResolver; other names
                    // throw for the same reason as in IsVisibleProperty.
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            // A null default from the helper returns false, so the property bag gets no default
            // value from this resolver.
            return (value != null);
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Produces the classic table-cell form: cell opening with alignment and size, the child
        /// content, then the cell closing, in that order.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            
                // Enum.GetName turns the enum values into their member names for the cell
                // attributes; Width and Height go through as entered and may be empty.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));
            
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
            
            return sb.ToString();
        }

        /// <summary>
        /// Produces the responsive layout instead of a table cell; ResponsiveSizes replaces Align,
        /// VerticalAlign, Height and Width here.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb;
            sb = new StringBuilder();
            // The name comes from the ControlDef on this class,
            // "ColumnContainerTable_{InternalName}", so each column gets its own container table.
            string tableName = GetControlNameFromId("ColumnContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableName);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, this.ResponsiveSizes, this, ref sb, webFormPart);            
            
            return sb.ToString();
        }
       
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Inside a filters section a column only accepts input-style children and text blocks;
            // the shared containers at the end are added in every case.
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes section the column also accepts the attribute-level
                // children, and still offers the full set of page elements that follow.
                if (IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(VariableNode);
                    yield return typeof(AttributeNode);
                    yield return typeof(ActionNode);
                    yield return typeof(ComboNode);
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
                // SDT variables are only offered when the column sits within an SDT.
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

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{

            // The grid, attribute, SDT and multiple-selection commands are not offered inside a
            // filters section, so a column there has no commands.
            if (!(IsInsideParentType<FiltersNode>()))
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
        #region IHelp Members

        public override int GetHelpPageId()
        {
            return 19990;
        }

        #endregion
    }
}
