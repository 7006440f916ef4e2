/*
 * A layout section node in the web panel designer that holds the child node types listed in its
 * ChildDefinition attributes. It also serves as one content view of an enclosing grid. Paging
 * properties delegate their defaults and visibility to ContentPagePropertiesBasicFunctions. The
 * four responsive column counts default to Columns and are shown only for React-generated forms.
 * InferGridContentFromAttributes builds an AttributesNode from candidate attributes, and that step
 * needs the parent to be a BaseGridNode. The SwitchToGridView method definition on the class is
 * bound by its id to GenerateSwitchGridViewCode, which emits view-toggle code only when alternate
 * content views exist.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Entities;
using Messages = LanviRa.Resources.Messages;
using MethodDefAttribute = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "Layout", InternalNameVisible = false)]
    [MethodDef(EventsInternalId.SwitchToGridView, MethodType_Enum.Other, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [ChildDefinition(typeof(AttributesNode), true, true)]
    [ChildDefinition(typeof(GridNode), true, true)]
    [ChildDefinition(typeof(FreeStyleGridNode), true, true)]
    [ChildDefinition(typeof(LayoutGridNode), true, true)]
    [ChildDefinition(typeof(LayoutContentNode), true, true)]
    [ChildDefinition(typeof(ActionsNode), true, true)]
    [ChildDefinition(typeof(WebComponentNode), true, true)]
    [ChildDefinition(typeof(EmbeddedPageNode), true, true)]
    [ChildDefinition(typeof(ImageNode), true, true)]
    [ChildDefinition(typeof(TextBlockNode), true, true)]
    [ChildDefinition(typeof(GroupNode), true, true)]
    [ChildDefinition(typeof(ColumnsNode), true, true)]
    [ChildDefinition(typeof(TabsNode), true, true)]
    [ChildDefinition(typeof(LineSeparatorNode), true, true)]
    [ChildDefinition(typeof(UserRegionNode), true, true)]
    [ChildDefinition(typeof(QueryViewerNode), true, true)]
    [ChildDefinition(typeof(CollectionViewNode), true, true)]
    public partial class FreeStyleSectionNode : BaseDesignerNode, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty, IGridElementContent, IMethodsGenerator
    {
        /// <summary>
        /// Only passes parent and designer part to the base; all state lives in the base property
        /// bag, read and written through GetPropertyValue and SetPropertyValue.
        /// </summary>
        public FreeStyleSectionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Holds the method id that links the class-level MethodDef attribute to its implementer,
        /// so both must use this same constant.
        /// </summary>
        internal static class EventsInternalId
        {
            public const string SwitchToGridView = "SwitchToGridView";
        }

        #region PROPERTIES

        #region PROPERTIES_GENERATED

        /// <summary>
        /// Paging properties declare empty-named resolvers, and the GetDefaultValue and
        /// IsVisibleProperty switches handle each of them by name.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver(""), Description("Rows Per Page")]
        public int Page
        {
            get { return GetPropertyValue<int>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        /// <summary>
        /// Its visibility resolver names Page; ScrollBar below names PagingMode and PageOptions
        /// names both, joined with a colon.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver("Page")]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            set { SetPropertyValue("PagingMode", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver("PagingMode")]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { SetPropertyValue("ScrollBar", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set { SetPropertyValue("PageOptions", value); }
        }

        /// <summary>
        /// Base column count with a declared default of 1; the four size-specific counts fall back
        /// to its current value.
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinition, DefaultValue(1)]
        public int Columns
        {
            get { return GetPropertyValue<int>("Columns"); }
            set { SetPropertyValue("Columns", value); }
        }

        /// <summary>
        /// For example, with Columns set to 3 and ColumnsExtraSmall never set, the default resolver
        /// yields 3 for ColumnsExtraSmall.
        /// </summary>
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("Columns"), NodePropertyDefinition]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("Columns"), NodePropertyDefinition]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("Columns"), NodePropertyDefinition]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("Columns"), NodePropertyDefinition]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }

        #endregion

        /// <summary>
        /// Uses a soft cast, so it returns null when the parent is not a BaseGridNode.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return Parent as BaseGridNode;
        }

        /// <summary>
        /// Returns true only when a default was produced; value starts as null so unhandled names
        /// report false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            switch (propertyName)
            {
                case "Page":
                case "PageOptions":
                case "PagingMode":
                case "ScrollBar":
                    // Paging defaults are computed by the shared helper, which receives this node
                    // and sets value itself.
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName,  this, out value);
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsLarge":
                case "ColumnsMedium":
                    // The boxed int is never null, so every size-specific column property reports
                    // a default equal to Columns.
                    value = GetPropertyValue<int>("Columns");
                    break;
            }
            // Also covers any property name not listed above, which leaves value null and returns
            // false.
            return value != null;
        }

        /// <summary>
        /// Unlike GetDefaultValue, an unlisted property name does not fall back to false and ends
        /// in an exception.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Page":
                case "PageOptions":
                case "PagingMode":
                case "ScrollBar":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);

                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsLarge":
                case "ColumnsMedium":
                    // Size-specific column counts appear only when the root form's generator is
                    // React.
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.React;
            }
            // Reached for any property name not handled above; the message includes the name and
            // this node's Path.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));

        }
        #endregion

        #region IGridElementContent implementation
        /// <summary>
        /// This content view carries no security, which matches the null condition returned by
        /// GetOnActiveViewSecurityCondition.
        /// </summary>
        bool IGridElementContent.HasSecurity
        {
            get { return false; }
        }

        /// <summary>
        /// The view code is the node's InternalName, which is also the input for the view selector
        /// variable name in GenerateSwitchGridViewCode.
        /// </summary>
        string IGridElementContent.GetCode()
        {
            return this.InternalName;
        }

        Image IGridElementContent.GetButtonImage()
        {
            return GlobalSettings.GetLayoutContentViewImage(this.Model);
        }

        string IGridElementContent.GetOnActiveViewSecurityCondition()
        {
            return null;
        }

        /// <summary>
        /// The container is the parent's control whose name is derived from the fixed id
        /// MainGridResponsiveTable.
        /// </summary>
        string IGridElementContent.GetContainerControlName()
        {
            return this.Parent.GetControlNameFromId("MainGridResponsiveTable");
        }

        /// <summary>
        /// Iterator method, so the parent grid is looked up only when enumeration starts. It yields
        /// at most four names in order: paging container, settings container, left-associated
        /// actions and right-associated actions.
        /// </summary>
        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
        {
            BaseGridNode bgn = GetParent<BaseGridNode>();
            if (bgn.ShouldGeneratePaging())
            {
                yield return IGridExtensions.PagingControlContainerName(bgn.InternalName);
            }

            if (bgn.ShouldGenerateGridSettings())
            {
                yield return IGridExtensions.SettingsControlContainerName(bgn.InternalName);
            }

            // The same position string is used for the check and to build the action-region id, so
            // the yielded name matches the region the grid has.
            if (bgn.HasActionWithPosition("Grid-Associated (Left)"))
            {
                yield return bgn.GetControlNameFromId(ActionsNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
            }

            if (bgn.HasActionWithPosition("Grid-Associated (Right)"))
            {
                yield return bgn.GetControlNameFromId(ActionsNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
            }
        }

        /// <summary>
        /// Activating this view adds no extra code, so the builder is left unchanged.
        /// </summary>
        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Searches ancestors from this node for an IFilterContext.
        /// </summary>
        IFilterContext IGridElementContent.GetFilterContext()
        {
            return GetParentOfType<IFilterContext>(this);
        }

        /// <summary>
        /// Calling this on a free-style section always throws NotSupportedException.
        /// </summary>
        string IGridElementContent.GetAbstractWebForm()
        {
            throw new System.NotSupportedException();
        }

        #endregion

        #region internal methods

        /// <summary>
        /// A null or empty list adds nothing. Otherwise a single AttributesNode is attached first,
        /// and then one child per candidate is added to it in list order.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, GridFieldsType fieldsType)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode attsNode = new AttributesNode(this, base.FormDesignerPart);
                base.AddNewChild(attsNode);
                foreach (AbstractAttribute atr in candidateAttributes)
                {
                    AddAttribute(atr, attsNode, fieldsType);
                }
            }
        }

        /// <summary>
        /// The child node kind depends on fieldsType. StructItem gives an SDT variable, Variable
        /// gives a plain variable, and other types give an attribute node only when the candidate
        /// is based on an attribute. Each successful branch returns early.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, GridFieldsType fieldsType)
        {
            if (fieldsType == GridFieldsType.StructItem)
            {
                SDTVariableNode sdtVar = new SDTVariableNode(atts, atts.FormDesignerPart);
                // The hard cast requires the parent to be a BaseGridNode; otherwise it throws
                // InvalidCastException. The SDT comes from the grid's SdtOrBC.
                sdtVar.SDT = ((BaseGridNode)this.Parent).SdtOrBC;
                sdtVar.CandidateInternalName = att.CandidateInternalName;
                sdtVar.Field = att.Field;
                atts.AddNewChild(sdtVar);
                return;
            }
            else if (fieldsType == GridFieldsType.Variable)
            {
                VariableNode varNode = new VariableNode(atts, atts.FormDesignerPart);
                varNode.CandidateInternalName = att.CandidateInternalName;
                varNode.BasedOn = att.BasedOn;
                varNode.Visible = att.VisibleDefault;
                // Loading flags follow the grid's data source. A base transaction sets
                // LoadFromAttribute and a data provider sets LoadFromDataProvider, and both can be
                // set together.
                if (((BaseGridNode)this.Parent).BaseTrn != null)
                {
                    varNode.LoadFromAttribute = true;
                }
                if (((BaseGridNode)this.Parent).DataProvider != null)
                {
                    varNode.LoadFromDataProvider = true;
                }
                atts.AddNewChild(varNode);
                return;
            }
            else
            {
                // The attribute is referenced by the key of its BasedOn object.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode attNode = new AttributeNode(atts, atts.FormDesignerPart);
                    attNode.CandidateInternalName = att.CandidateInternalName;
                    attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attNode.Visible = att.VisibleDefault;
                    atts.AddNewChild(attNode);
                    return;
                }
            }
            // Reached only when no branch returned, meaning a non-struct, non-variable candidate
            // not based on an attribute. The error is reported and no child is added.
            SELDAZOOutput.InternalError(string.Format("Add unknown fieldtype item to Free Style Section. Item '{0}'.", att.CandidateInternalName));
        }

        #endregion

        #region methodImplementers

        /// <summary>
        /// No parameters are generated and user-supplied ones are not kept, so the generated method
        /// signature is fixed.
        /// </summary>
        string IMethodsGenerator.GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        bool IMethodsGenerator.KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// Bound to the SwitchToGridView method definition on the class, which names the event
        /// ToggleContentView followed by the internal name.
        /// </summary>
        [BaseDesignerNodeMethodImplementer(EventsInternalId.SwitchToGridView)]
        public string GenerateSwitchGridViewCode()
        {
            // The nearest ICollectionView ancestor decides which content views are available.
            ICollectionView view = GetParentOfType<ICollectionView>(this);
            // With no alternate content views there is nothing to switch to, so null is returned
            // instead of code.
            if (!view.HasAlternateContentViews())
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            // The shared extension writes the switch code into sb, using this node, its view
            // selector variable name and the view's available options.
            ICollectionViewExtensions.AddSwitchGridViewCode(this, IGridExtensions.ViewSelectorVariableName(InternalName), view.GetAvailableContentViewOptions(), sb);
            return sb.ToString();
        }
        #endregion

        public override int GetHelpPageId()
        {
            return 20120;
        }

        /// <summary>
        /// Explicit interface member that hands the inherited FormDesignerPart to callers holding
        /// this node as IContentPageProperties.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            get { return FormDesignerPart; }
        }
    }
}
