/*
 * Represents a grid's columns as a designer node. It holds the grid's paging options and
 * conditional row classes in the node's property bag, and its children are the column nodes.
 * Defaults and visibility for the four paging properties are handed to
 * ContentPagePropertiesBasicFunctions. The default for runtime column selection comes from the
 * model's WebPanelDesignerSettings. Which child types are allowed depends on the parent grid and
 * the grandparent, and InferGridContentFromAttributes fills the children from candidate
 * attributes. Web form generation concatenates each child's output in child order, and the
 * IGridElementContent members describe the controls that belong to the grid view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Attributes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.UITypeEditors;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Enumerations;
using LanviRa.Resources;
using Logger = Jalnora.SELDAZO.WebPanelBuilderGen.Utilities.Logger;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition(NodeName = "Columns", IsContainer=false, Image = typeof(LanviRa.Resources.Icons), ImageName = "Columns", InternalNameVisible = true, ChildrenOrdered = false)]
    public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses
    {

        #region UDM Properties
               
        /// <summary>
        /// Each property reads and writes the property bag under a key equal to its own name.
        /// GetDefaultValue and IsVisibleProperty switch on the same strings, so a renamed key must
        /// be changed in all three places.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Rows Per Page")]
        public int Page
        {
            get { return GetPropertyValue<int>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            set { SetPropertyValue("PagingMode", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { SetPropertyValue("ScrollBar", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set { SetPropertyValue("PageOptions", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowRuntimeColumnSelection
        {
            get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        [NodePropertyDefinition]
        public ConditionalThemeClasses ConditionalRowClasses
        {
            get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
            set { SetPropertyValue("ConditionalRowClasses", value); }
        }


        #endregion

        #region UDM Methods
        /// <summary>
        /// Uses 'as', so it returns null when the parent is not a BaseGridNode. The private
        /// GridNode property below casts directly instead.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return this.Parent as BaseGridNode;
        }
        /// <summary>
        /// Returns true only when a default was produced. For the four paging properties, the
        /// delegated call's result is returned as is. Any other name yields a null value and false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "AllowRuntimeColumnSelection":
                    // The model is cast to KBModel before the designer settings are looked up, so
                    // a model of another type throws here.
                    value = WebPanelDesignerSettings.Get((KBModel)this.FormDesignerPart.Model).AllowRuntimeColumnSelection; 
                    break;
                case "PagingMode":
                case "Page":
                case "PageOptions":
                case "ScrollBar":
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);

                default:
                    value = null;
                    break;
            }
#pragma warning disable ES0002 // Avoid empty switch clause
            // For AllowRuntimeColumnSelection the value is a boxed bool, which is never null. So a
            // setting of false still returns true, with false as the default.
            return value != null;
#pragma warning restore ES0002 // Avoid empty switch clause
        }

        /// <summary>
        /// Only Page, PagingMode, PageOptions and ScrollBar have a visibility resolver. Asking
        /// about any other name throws a WebPanelDesignerException that carries the property name
        /// and this node's path.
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
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }

        }
        /// <summary>
        /// Splits the comma-separated setting and trims each entry. For example, "Odd, Even ,Warn"
        /// becomes ["Odd","Even","Warn"], and an empty setting gives a single empty entry.
        /// </summary>
        public string[] GetAvailableClasses()
        {
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            string conditionalClasses = settings.AvailableConditionalClasses;
            return conditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
        }
        #endregion

        #region Private Methods

        #region Properties
        /// <summary>
        /// A direct cast, which throws InvalidCastException when the parent is some other
        /// BaseGridNode or not a grid at all.
        /// </summary>
        private GridNode GridNode
        {
            get
            {
                return (GridNode)(this.Parent);
            }
        }
        #endregion
        #region Virtual methods


        /// <summary>
        /// An iterator, so these checks run when the caller enumerates the types. Under a
        /// MultipleSelectionNode grandparent only actions, combos and variables are allowed.
        /// Otherwise the first type is SDT variables when the grid is SDT-based and attributes when
        /// it is not, followed by variables, actions and combos.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {            
            if (this.Parent.Parent != null && this.Parent.Parent is MultipleSelectionNode)
            {
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(VariableNode);
                yield break;
            }

            if ((this.Parent as GridNode).GridSDT != null)
            {
                yield return typeof(SDTVariableNode);
            }
            else
            {
                yield return typeof(AttributeNode);
            }
            yield return typeof(VariableNode);
            yield return typeof(ActionNode);
            yield return typeof(ComboNode);
        }
        #endregion

        #endregion

        /// <summary>
        /// A null or empty list adds nothing. Otherwise each attribute is added as a child in list
        /// order.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, useAttributes);
                }
            }
        }
        /// <summary>
        /// There are three branches. An SDT-based grid always gets an SDTVariableNode for the
        /// field, whatever useAttributes says. Otherwise useAttributes picks AttributeNode
        /// children, and a false value picks VariableNode children based on the attribute.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            if (((BaseGridNode)Parent).GridSDT != null)
            {
                SDTVariableNode sdtAttNode = new SDTVariableNode(this, this.FormDesignerPart);
                sdtAttNode.SDT = ((BaseGridNode)Parent).GridSDT;
                sdtAttNode.CandidateInternalName = att.CandidateInternalName;
                sdtAttNode.Field = att.Field;
                this.AddNewChild(sdtAttNode);
            }
            else if (useAttributes)
            {
                // Only attributes based on a KB attribute become AttributeNode children. Any other
                // BasedOn kind is skipped without adding a child.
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
                VariableNode varNode = new VariableNode(this, this.FormDesignerPart);
                varNode.BasedOn = att.BasedOn;
                varNode.Visible = att.VisibleDefault;
                varNode.CandidateInternalName = att.Name;
                // The two load flags are set independently, so a grid with both a base transaction
                // and a data provider sets both on the variable.
                if (((BaseGridNode)Parent).BaseTrn != null)
                {
                    varNode.LoadFromAttribute = true;
                }
                if (((BaseGridNode)Parent).DataProvider != null)
                {
                    varNode.LoadFromDataProvider = true;
                }
                this.AddNewChild(varNode);
            }
        }



        /// <summary>
        /// The foreach casts each child to IWebFormGenerator, so a child that does not implement it
        /// throws InvalidCastException. The result is the children's fragments joined in child
        /// order, with no separator.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            foreach (IWebFormGenerator webFormGenerator in this.Children)
            {
                sb.Append(webFormGenerator.GetWebForm(webFormPart));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same pattern as GetWebForm, but through IAbstractWebFormGenerator, with the same cast on
        /// each child.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            foreach (IAbstractWebFormGenerator webFormGenerator in this.Children)
            {
                sb.Append(webFormGenerator.GetAbstractWebForm(webFormPart));
            }
            return sb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 20551;
        }

        #region IGridElementContent Members


        /// <summary>
        /// Columns carry no security of their own. This is why GetOnActiveViewSecurityCondition
        /// returns null.
        /// </summary>
        bool IGridElementContent.HasSecurity()
        {
            return false;
        }

        string IGridElementContent.GetOnActiveViewSecurityCondition()
        {
            return null;
        }

        /// <summary>
        /// The code is the parent grid's internal name, not this node's. Control names built from
        /// it therefore match the grid.
        /// </summary>
        string IGridElementContent.GetCode()
        {
            return GridNode.InternalName;
        }


        Image IGridElementContent.GetButtonImage()
        {
            return GlobalSettings.GridViewImage;
        }

        /// <summary>
        /// The container table name is also derived from the grid's internal name through
        /// ControlNames.
        /// </summary>
        string IGridElementContent.GetContainerTableName()
        {
            return ControlNames.GetMainGridContainer(GridNode.InternalName);
        }


        /// <summary>
        /// Yields control names lazily in a fixed order: the paging container, the settings
        /// container, then the left and right grid-associated action regions. Each name appears
        /// only when its condition holds, so the sequence can be empty.
        /// </summary>
        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
        {

            if (GridNode.ShouldGeneratePaging())
            {
                yield return Jalnora.SELDAZO.Common.Grid.PagingControlContainerName(GridNode.InternalName);
            }

            if(GridNode.ShouldGenerateGridSettings())
            {
                yield return Jalnora.SELDAZO.Common.Grid.SettingsControlContainerName(GridNode.InternalName);
            }

            // Action regions are checked only when the grid has an actions container. Each
            // position is looked up by its exact text.
            if (GridNode.IWebFormActionsContainer != null)
            {
                if (GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Left)"))
                {
                    yield return (string)GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
                }
                if (GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Right)"))
                {
                    yield return (string)GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
                }
            }
        }

        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        {
            // Does nothing for the Columns node
        }
        #endregion

        /// <summary>
        /// An explicit implementation that exposes the inherited FormDesignerPart to the shared
        /// content-page property functions.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            get { return this.FormDesignerPart; }
        }
    }
}
