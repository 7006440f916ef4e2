/*
 * Represents a free-style section inside a grid in the web panel designer, keeping its paging and
 * column settings in the base node's property bag. GetDefaultValue and IsVisibleProperty resolve
 * those properties by name: the paging ones are passed to ContentPagePropertiesBasicFunctions, and
 * the four size-specific column counts fall back to Columns. As IGridElementContent, the section
 * tells its parent grid which controls belong to the grid view and how to name its container.
 * InferGridContentFromAttributes fills the section with one attributes child built from candidate
 * attributes. GenerateSwitchGridViewCode supplies the body for the SwitchToGridView method
 * declared on the class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Runtime.CompilerServices;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM ;

using Jalnora.Common.Properties;

using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;

using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Types;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    
	[NodeDefinition("FreeStyleSection", false, "Layout", InternalNameVisible = false)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	public partial class FreeStyleSectionNode : BaseDesignerNode, IContentPageProperties, INodeGetDefaultValue, 
        INodeIsVisibleProperty, IGridElementContent, IMethodsGenerator
	{
        #region Properties

        /// <summary>
        /// Like every property here, the value is read and written under a string key equal to the
        /// property name; GetDefaultValue and IsVisibleProperty switch on those same strings, so
        /// renaming one side alone breaks resolution.
        /// </summary>
        [Description("Rows Per Page")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]        
        public int Page
        {
            get { return base.GetPropertyValue<int>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public PagingMode PagingMode
        {
            get { return base.GetPropertyValue<PagingMode>("PagingMode"); }
            set { SetPropertyValue("PagingMode", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PageOptions
        {
            get { return base.GetPropertyValue<string>("PageOptions"); }
            set { SetPropertyValue("PageOptions", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ScrollBar ScrollBar
        {
            get { return base.GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { SetPropertyValue("ScrollBar", value); }
        }

        /// <summary>
        /// Columns carries a plain DefaultValue of 1 and no resolver attributes, so it never
        /// reaches GetDefaultValue; it is the base value that the four size-specific counts below
        /// copy as their default.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(1)]
        [NodePropertyDefinition]
        public int Columns
        {
            get { return base.GetPropertyValue<int>("Columns"); }
            set { SetPropertyValue("Columns", value); }
        }

        /// <summary>
        /// The four size-specific column counts share one rule set: their default is the current
        /// Columns value and their visibility depends on the root form's generator, both decided in
        /// the methods below.
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsExtraSmall
        {
            get { return base.GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsSmall
        {
            get { return base.GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsMedium
        {
            get { return base.GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsLarge
        {
            get { return base.GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }
        
        #endregion Properties

        /// <summary>
        /// Returns null when the parent is not a BaseGridNode rather than throwing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseGridNode GetParentBaseGridNode()
        {
            return Parent as BaseGridNode;
        }

        /// <summary>
        /// Sets value to null first, so a property name not listed leaves it null and the method
        /// returns false instead of throwing. Example: with Columns = 3, asking for "ColumnsSmall"
        /// sets value to a boxed 3 and returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
            value = null;
            switch (propertyName)
            {
                case "Page":
                case "ScrollBar":
                case "PagingMode":
                case "PageOptions":
                    // The result of the shared helper is returned as is, skipping the final null
                    // check.
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                case "ColumnsSmall":
                case "ColumnsLarge":
                case "ColumnsMedium":
                case "ColumnsExtraSmall":
                    // A boxed int is never null, so these four names always report that a default
                    // exists.
                    value = GetPropertyValue<int>("Columns");
                    break;
            }
			return value != null;
		}

		/// <summary>
		/// Unlike GetDefaultValue, this method has no fallback: each property whose visibility is
		/// resolved through it must be listed here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
            switch (propertyName)
            {
                case "Page":
                case "ScrollBar":
                case "PagingMode":
                case "PageOptions":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                case "ColumnsSmall":
                case "ColumnsLarge":
                case "ColumnsMedium":
                case "ColumnsExtraSmall":
                    // The column counts per screen size are shown only when the root form uses the
                    // FloatingColumns generator; the root element is cast to WebFormNode to read
                    // that setting.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FloatingColumns;
                default:
                    // Any other name throws, reporting the property name and this node's Path, so
                    // a newly added resolved property must also get a case here.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        #region IGridElementContent Members
        /// <summary>
        /// The section declares no security, which matches the null returned by
        /// GetOnActiveViewSecurityCondition.
        /// </summary>
        bool IGridElementContent.HasSecurity
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }

        /// <summary>
        /// The code that identifies this content is just its InternalName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string IGridElementContent.GetCode()
        {
            return InternalName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Image IGridElementContent.GetButtonImage()
        {
            return GlobalSettings.GetLayoutContentViewImage(Model);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string IGridElementContent.GetOnActiveViewSecurityCondition()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string IGridElementContent.GetContainerControlName()
        {
            // The container name is built by the parent from the id "MainGridResponsiveTable", so
            // the parent must be a BaseDesignerNode for the cast to succeed.
            return ((BaseDesignerNode)Parent).GetControlNameFromId("MainGridResponsiveTable");
        }

        /// <summary>
        /// Being an iterator, nothing runs until enumeration starts; it then yields up to four
        /// control names in a fixed order: paging container, settings container, left actions
        /// region, right actions region, each only when the grid has it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
        {
            BaseGridNode grid = GetParent<BaseGridNode>();
            if (grid.ShouldGeneratePaging())
            {
                yield return IGridExtensions.PagingControlContainerName(grid.InternalName);
            }
            if (grid.ShouldGenerateGridSettings())
            {
                yield return IGridExtensions.SettingsControlContainerName(grid.InternalName);
            }
            // The position strings must match the action region names exactly, both in the check
            // and in building the internal name.
            if (grid.HasActionWithPosition("Grid-Associated (Left)"))
            {
                yield return grid.GetControlNameFromId(ActionsNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
            }
            if (grid.HasActionWithPosition("Grid-Associated (Right)"))
            {
                yield return grid.GetControlNameFromId(ActionsNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
            }
        }

        /// <summary>
        /// Appends nothing: activating this view needs no extra code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        IFilterContext IGridElementContent.GetFilterContext()
        {
            // The filter context is the nearest ancestor implementing IFilterContext.
            return GetParentOfType<IFilterContext>(this);
        }
        #endregion

        #region Attribute Processing
        /// <summary>
        /// Does nothing for a null or empty list. Otherwise it adds exactly one AttributesNode to
        /// this section before any item, and every candidate becomes a child of that node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, GridFieldsType fieldsType)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode node = new AttributesNode(this, FormDesignerPart);
                base.AddNewChild(node);
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, node, fieldsType);
                }
            }
        }

        /// <summary>
        /// The fields type is checked first; BasedOn matters only when it is neither Variable nor
        /// StructItem. Example: a Variable fields type always yields a VariableNode, even if the
        /// attribute is based on a table.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, GridFieldsType fieldsType)
        {
            VariableNode varResult;
            AttributeNode attResult;

            if (fieldsType == GridFieldsType.Variable)
            {
                varResult = new VariableNode(atts , atts.FormDesignerPart);
                varResult.CandidateInternalName = att.CandidateInternalName;
                varResult.BasedOn = att.BasedOn;
                varResult.Visible = att.VisibleDefault;
                // The two load flags are independent, so a grid with both BaseTrn and DataProvider
                // set marks the variable to load from both.
                if ((Parent as BaseGridNode).BaseTrn != null)
                {
                    varResult.LoadFromAttribute = true;
                }
                if ((Parent as BaseGridNode).DataProvider != null)
                {
                    varResult.LoadFromDataProvider = true;
                }
                atts.AddNewChild(varResult);
            }
            else if (fieldsType == GridFieldsType.StructItem)
            {
                // Struct items take their structure from the grid's SdtOrBC and keep the
                // attribute's Field.
                var structResult = new SDTVariableNode(atts, atts.FormDesignerPart);
                structResult.CandidateInternalName = att.CandidateInternalName;
                structResult.SDT = (Parent as BaseGridNode).SdtOrBC;
                structResult.Field = att.Field;
                atts.AddNewChild(structResult);
            }
            else if (att.BasedOn.BasedOn == BasedOnType.Table)
            {
                attResult = new AttributeNode(atts, atts.FormDesignerPart);
                attResult.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                attResult.CandidateInternalName = att.CandidateInternalName;
                attResult.Visible = att.VisibleDefault;
                atts.AddNewChild(attResult);
            }
            else
            {
                // Any other combination is only reported as an internal error; no child is added
                // and processing of the remaining candidates continues.
                SELDAZOOutput.InternalError("Add unknown fieldtype item to Free Style Section. Item '" + att.CandidateInternalName + "'.", "C:\\ProgramData\\Jenkins\\.jenkins\\workspace\\LanviRa 15.0.2 - Nightbuild\\LanviRa\\Designer\\Jalnora.SELDAZO.WebPanelBuilderGen\\Nodes\\FreeStyleSectionNode.cs", 294);
            }
        }
        #endregion

        /// <summary>
        /// The generated SwitchToGridView method takes no parameters: user parameters are not kept
        /// and no parameter list is supplied.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IMethodsGenerator.KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string IMethodsGenerator.GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Linked by the implementer attribute to the SwitchToGridView method definition. Returns
        /// null when the enclosing collection view has no alternate content views; otherwise the
        /// body switches views using a selector variable named from this section's InternalName and
        /// the view's available options.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("SwitchToGridView")]
        public string GenerateSwitchGridViewCode()
        {
            StringBuilder methodBody;

            if (ICollectionViewExtensions.HasAlternateContentViews(GetParentOfType<ICollectionView>(this)))
            {                
                methodBody = new StringBuilder();
                ICollectionViewExtensions.AddSwitchGridViewCode((IGridElementContent)this, IGridExtensions.ViewSelectorVariableName(this.InternalName), 
                    GetParentOfType<ICollectionView>(this).GetAvailableContentViewOptions(), methodBody);
                return methodBody.ToString();
            }
            return null;
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 20120;
        }

        #region IContentPageProperties Members
        /// <summary>
        /// Exposes the node's own FormDesignerPart through the interface so the shared content-page
        /// helpers can reach it.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return FormDesignerPart; }
        }
        #endregion
	}
}
