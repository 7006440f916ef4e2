/*
 * Models a grid's column collection in a web panel designer. It keeps paging and interactivity
 * settings in the node's property bag, supplies their defaults and visibility through
 * ContentPagePropertiesBasicFunctions, and limits which child node types may be added. It builds
 * child column nodes from candidate attributes, then produces web form markup by joining its
 * children's output in child order. Most grid-related answers come from the parent node, which is
 * expected to be a GridNode or BaseGridNode.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Image = Artech.Genexus.Common.Objects.Image;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   

    /// <summary>
    /// Node shown as "Columns" in the designer tree, with a visible internal name and unordered
    /// children.
    /// </summary>
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, 
                                            IGridElementContent, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty,IGetAvailableConditionalColumnClasses
    {       

        #region IContentPageProperties
     
        /// <summary>
        /// Exposes the inherited FormDesignerPart through the interface so the shared content-page
        /// helpers can reach the model and settings.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart { get { return this.FormDesignerPart; } }

        #endregion

        #region Properties

        #region Paging

        /// <summary>
        /// Rows per page, stored in the property bag under "Page". Its default and visibility come
        /// from GetDefaultValue and IsVisibleProperty, which hand this name to
        /// ContentPagePropertiesBasicFunctions.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [Description("Rows Per Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public int Page
        {
            get { return GetPropertyValue<int>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        /// <summary>
        /// Stored under "PagingMode", and its default and visibility are resolved through the same
        /// shared helper as Page.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            set { SetPropertyValue("PagingMode", value); }
        }

        /// <summary>
        /// Stored under "ScrollBar", and its default and visibility are resolved through the shared
        /// paging helper.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { SetPropertyValue("ScrollBar", value); }
        }

        /// <summary>
        /// Free-text page options stored under "PageOptions", with default and visibility from the
        /// shared paging helper.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set { SetPropertyValue("PageOptions", value); }
        }

        #endregion Paging

        #region Interactivity

        /// <summary>
        /// Its default comes from the model's WebPanelDesignerSettings value, read in
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowRuntimeColumnSelection
        {
            get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        /// <summary>
        /// GetDefaultValue has no case for this property and returns false for it, so it has no
        /// supplied default.
        /// </summary>
        [NodePropertyDefinition]
        public ConditionalThemeClasses ConditionalRowClasses
        {
            get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
            set { SetPropertyValue("ConditionalRowClasses", value); }
        }

        #endregion Interactivity


        /// <summary>
        /// Uses a soft cast and returns null when the parent is not a BaseGridNode. The GridNode
        /// property below uses a hard cast and throws InvalidCastException instead.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return this.Parent as BaseGridNode;
        }



        #endregion Properties

        #region Methods

        #region GetDefaultValue

        /// <summary>
        /// Returns true only when a default was produced. The four paging names return the shared
        /// helper's answer directly. The column-selection setting yields a boxed bool, which is
        /// never null, so that case returns true. Every other name sets null and returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "PageOptions":
                case "Page":
                case "ScrollBar":
                case "PagingMode":
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);

                case "AllowRuntimeColumnSelection":
                    value = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model).AllowRuntimeColumnSelection;
                    break;
                default:
                    value = null;
                    break;
            }
            return (value != null);
        }
        #endregion GetDefaultValue
        #region IsVisibleProperty
        /// <summary>
        /// Only the four paging names are resolved. Any other name throws WebPanelDesignerException
        /// with the property name and this node's Path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Page":
                case "PagingMode":
                case "PageOptions":
                case "ScrollBar":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
            }
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }
        #endregion IsVisibleProperty

        public string[] GetAvailableClasses()
        {
            // Splits the comma-separated setting and trims each entry, so "A, B ,C" gives
            // ["A","B","C"]. An empty setting gives a single empty entry.
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
        }

        #region GetStructureNode

        /// <summary>
        /// Hard cast of the parent, used by every IGridElementContent member below.
        /// </summary>
        private GridNode GridNode
        {
            get
            {
                return (GridNode)this.Parent;
            }
        }

        #endregion

        #region Overriden code

        /// <summary>
        /// Used to obtain the list of node types supported as children of this node
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Under a multiple-selection grid, only actions, combos and variables are allowed.
            if (this.Parent.Parent is MultipleSelectionNode)
            {
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(VariableNode);
            }
            else
            {
                // Otherwise the first allowed type depends on the grid. A grid backed by an SDT
                // takes SDT field nodes, and any other grid takes attribute nodes. Variables,
                // actions and combos are allowed in both cases.
                if ((this.Parent as GridNode).GridSDT != null)
                    yield return typeof(SDTVariableNode);
                else
                    yield return typeof(AttributeNode);
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
            }
        }

        #endregion

        /// <summary>
        /// A null or empty list adds nothing. Otherwise one child may be added per attribute, in
        /// list order.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                foreach (AbstractAttribute attr in candidateAttributes)
                {
                    this.AddAttribute(attr, useAttributes);
                }
            }           
        }
        
        /// <summary>
        /// Picks the child kind from the grid. An SDT-backed grid always gets an SDT field node,
        /// whatever useAttributes says. Otherwise useAttributes chooses between an attribute node
        /// and a variable node.
        /// </summary>
        private  void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            if (((BaseGridNode)this.Parent).GridSDT != null)
            {
                SDTVariableNode var = new SDTVariableNode(this, this.FormDesignerPart);
                var.SDT = ((BaseGridNode)this.Parent).GridSDT;
                // SDT fields take the candidate internal name, while the variable branch below
                // uses att.Name.
                var.CandidateInternalName = att.CandidateInternalName;                
                var.Field = att.Field;
                this.AddNewChild(var);
            }
            else if (useAttributes)
            {
                // Candidates not based on an attribute are skipped here, so they add no child.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode attNode = new AttributeNode(this, this.FormDesignerPart);
                    attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attNode.Visible = att.VisibleDefault;
                    this.AddNewChild(attNode);
                }
            }
            else
            {
                VariableNode nv = new VariableNode(this, this.FormDesignerPart);
                nv.BasedOn = att.BasedOn;
                nv.Visible = att.VisibleDefault;
                nv.CandidateInternalName = att.Name;
                // The load flags are independent. A grid with both a base transaction and a data
                // provider sets both to true.
                if (((BaseGridNode)this.Parent).BaseTrn != null)
                    nv.LoadFromAttribute = true;
                if (((BaseGridNode)this.Parent).DataProvider != null)
                    nv.LoadFromDataProvider = true;
                this.AddNewChild(nv);
            }
        }

        #region IWebGenerator Members

        /// <summary>
        /// Genrate web form
        /// </summary>        
        public string GetWebForm(WebFormPart webFormPart)
        {
           
            StringBuilder sb = new StringBuilder();
            // Children are joined in order with no separator. Each child is expected to implement
            // IWebFormGenerator; one that doesn't gives null here and the call throws
            // NullReferenceException.
            foreach (BaseDesignerNode node in this.Children)
            {
                IWebFormGenerator generator = node as IWebFormGenerator;
                sb.Append(generator.GetWebForm(webFormPart));
            }
            return sb.ToString();
        }

        #endregion

        #region IAbstractWebFormGenerator

        /// <summary>
        /// Generates the control(s) that represents the node in the Abstract Test Specification Form.
        /// </summary>      
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // Same joining rule as GetWebForm, but each child must implement
            // IAbstractWebFormGenerator.
            foreach (BaseDesignerNode node in this.Children)
            {
                IAbstractWebFormGenerator generator = node as IAbstractWebFormGenerator;
                sb.Append(generator.GetAbstractWebForm(webFormPart));
            }
            return sb.ToString();
        }

        #endregion

        #region IHelpable

        /// <summary>
        /// The method defines the Help that will be show when the node is selected in the Webpanel Designer
        /// </summary>
        /// <returns>Help Page ID</returns>
        public override int GetHelpPageId()
        {
            return 20551;
        }

        #endregion

        #region IGridElementContent Members

        /// <summary>
        /// Reports no security for the grid view, and the condition method below returns null.
        /// </summary>
        bool IGridElementContent.HasSecurity()
        {
            return false;
        }

        string IGridElementContent.GetOnActiveViewSecurityCondition()
        {
            return null;
        }

        string IGridElementContent.GetCode()
        {
            // The grid view is identified by the parent grid's internal name, not this node's.
            return GridNode.InternalName;
        }

        Image IGridElementContent.GetButtonImage()
        {
            return GlobalSettings.GridViewImage;
        }

        string IGridElementContent.GetContainerTableName()
        {
            // The container name is derived from the parent grid's internal name.
            return ControlNames.GetMainGridContainer(GridNode.InternalName);
        }

        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
        {
            // Lazy sequence read on enumeration, yielding in order: paging, settings, left
            // actions, right actions. Each item appears only when its grid check passes, so a grid
            // with none of them yields an empty sequence.
            if (GridNode.ShouldGeneratePaging())
            {
                yield return Jalnora.SELDAZO.Common.Grid.PagingControlContainerName(GridNode.InternalName);
            }

            if (GridNode.ShouldGenerateGridSettings())
            {
                yield return Jalnora.SELDAZO.Common.Grid.SettingsControlContainerName(GridNode.InternalName);
            }

            // The actions container is checked for null before it is asked about a position, and
            // the position text must match exactly.
            if (GridNode.IWebFormActionsContainer != null && GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Left)"))
                yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));

            if (GridNode.IWebFormActionsContainer != null && GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Right)"))
                yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));

        }

        /// <summary>
        /// Appends nothing, so this element adds no code when its view becomes active.
        /// </summary>
        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        {
        }

        #endregion
        #endregion
    }
}
