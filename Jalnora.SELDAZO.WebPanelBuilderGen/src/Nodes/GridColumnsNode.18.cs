/*
 * Represents the column list that sits under a grid in the web panel designer, and stores its
 * paging, scrolling, column selection and reorder, frozen-title, horizontal-scroll and conditional
 * row-class settings in the node's property bag. Defaults and visibility for the four paging
 * settings are handed to ContentPagePropertiesBasicFunctions, while runtime column selection is
 * resolved from the designer settings and the root form's generator. Much of the logic reads the
 * parent grid (as GridNode or BaseGridNode) to decide which child node types are allowed, how
 * candidate attributes become columns and which related controls to report. Web form output is the
 * children's output joined in child order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormElements;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator, IStandardGridContent
	{
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver("")]
        [Description("Rows Per Page")]
        public int Page
        {
            // Values go through the base property bag under a string key equal to the property
            // name, and GetDefaultValue and IsVisibleProperty compare against the same strings, so
            // a rename must keep all three in step.
            get { return GetPropertyValue<int>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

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

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver("")]
        public bool AllowRuntimeColumnSelection
        {
            get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        [NodePropertyDefinition(Definition = typeof(WebPanelBuilderGen.PropertyDefinitions.AllowRuntimeColumnReorderProperty))]
        public SELDAZO.Common.PropertyDefinitions.RuntimeColumnReorderValue AllowRuntimeColumnReorder
        {
            // Unlike the properties above, this one is read and written through the singleton
            // property definition over Attributes rather than through GetPropertyValue with a
            // string key.
            get { return WebPanelBuilderGen.PropertyDefinitions.AllowRuntimeColumnReorderProperty.Instance.GetValue(this.Attributes); }
            set { WebPanelBuilderGen.PropertyDefinitions.AllowRuntimeColumnReorderProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(WebPanelBuilderGen.PropertyDefinitions.FreezeColumnTitlesProperty))]        
        public SELDAZO.Common.FreezeColumnTitlesEnum FreezeColumnTitles
        {
            get { return WebPanelBuilderGen.PropertyDefinitions.FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes); }
            set { WebPanelBuilderGen.PropertyDefinitions.FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(SELDAZO.Common.HorizontalScrollProperty))]      
        public SELDAZO.Common.HorizontalScrollEnum HorizontalScroll
        {
            get { return SELDAZO.Common.HorizontalScrollProperty.Instance.GetValue(this.Attributes); }
            set { SELDAZO.Common.HorizontalScrollProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition]
        public SELDAZO.Common.Types.ConditionalThemeClasses ConditionalRowClasses
        {
            get { return GetPropertyValue<SELDAZO.Common.Types.ConditionalThemeClasses>("ConditionalRowClasses"); }
            set { SetPropertyValue("ConditionalRowClasses", value); }
        }

        /// <summary>
        /// Uses "as", so this yields null when the parent is not a BaseGridNode; IsVisibleProperty
        /// and AddAttribute use the result directly, so the node is expected to sit under one.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return this.Parent as BaseGridNode;
        }

        /// <summary>
        /// Returns true only when a default is supplied: runtime column selection comes from the
        /// model's WebPanelDesignerSettings, the four paging names are delegated, and any other
        /// name gets null and false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "AllowRuntimeColumnSelection")
            {
                bool settingValue = ((WebPanelDesignerSettings)WebPanelDesignerSettings.Get(this.FormDesignerPart.Model)).AllowRuntimeColumnSelection;
                value = settingValue;
                return true;
            }
            else if(propertyName == "Page" || propertyName == "PagingMode" || propertyName == "ScrollBar" || propertyName == "PageOptions")
                return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
            else
                value = null;
            // Only reached for names not handled above, where value has just been set to null, so
            // this always returns false.
            return value != null;
        }

        /// <summary>
        /// The four paging names are delegated; runtime column selection is shown when the grid
        /// generates its settings control, or otherwise only when the root form uses the WebPanel
        /// generator.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Page" || propertyName == "PagingMode" || propertyName == "ScrollBar" || propertyName == "PageOptions")
                return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
            else if (propertyName == "AllowRuntimeColumnSelection")
            {
                if (GetParentBaseGridNode().GenerateGridSettings)
                    return true;
                return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel;
            }
            // Any other property name throws, so each property routed here for visibility must
            // have a branch above.
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        public bool ISEnabledFreezeColumnTitlesProperty()
        {
            // Example: a Smartdevices form whose grid uses InfiniteScrolling with ScrollBar Grid
            // returns false; the same form with another paging mode returns true.
            return !HasInfiniteScrollInGrid() && (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Smartdevices;
        }

        public bool HasInfiniteScrollInGrid()
        {
            // Both conditions are needed; InfiniteScrolling with any scroll bar other than Grid
            // gives false.
            return (this.PagingMode == PagingMode.InfiniteScrolling) && (this.ScrollBar == Nodes.ScrollBar.Grid);
        }

        public string[] GetAvailableClasses()
        {
            // Splits the comma-separated setting and trims each entry, e.g. "Odd, Even ,Bold"
            // gives "Odd", "Even" and "Bold"; empty entries are kept, so "A,,B" yields three
            // items.
            return (((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AvailableConditionalClasses).Split(new char[] { ',' }).Select(s => s.Trim()).ToArray();
        }
        
		private GridNode GridNode
		{
			// A direct cast, so an InvalidCastException is thrown when the parent is not a
			// GridNode, unlike GetParentBaseGridNode.
			get { return (GridNode)this.Parent; }
		}

		protected override IEnumerable<global::System.Type> GetSupportChildsTypes()
		{
			// Under a MultipleSelectionNode only actions, action groups and variables are allowed,
			// and yield break stops the general list below from being added.
			if (this.Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(VariableNode);
				yield break;
			}
			// A grid based on an SDT takes SDT field columns instead of attribute columns; the
			// other child types are allowed in either case.
			if (this.GridNode.GridSDT != null)
				yield return typeof(SDTVariableNode);
			else
				yield return typeof(AttributeNode);
			yield return typeof(VariableNode);
			yield return typeof(ActionNode);
			yield return typeof(ActionGroupNode);
		}

        #region members used to infer grid content from the settings properties on the object
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // Null or empty lists add nothing; otherwise each candidate is passed on in list
            // order, so new children follow the order of candidateAttributes.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                foreach (AbstractAttribute att in candidateAttributes)
                    AddAttribute(att, useAttributes);
            }
        }
        /// <summary>
        /// Chooses one kind of child: an SDT grid always gets an SDTVariableNode whatever
        /// useAttributes says, otherwise useAttributes picks an AttributeNode, and the fallback is
        /// a VariableNode based on the candidate.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            SDTVariableNode sdtVariable;
            VariableNode variable;
            AttributeNode attribute;
            BaseGridNode baseGrid = this.GetParentBaseGridNode();
            if (baseGrid.GridSDT != null)
            {
                sdtVariable = new SDTVariableNode(this, this.FormDesignerPart);
                sdtVariable.SDT = baseGrid.GridSDT;
                sdtVariable.CandidateInternalName = att.CandidateInternalName;
                sdtVariable.Field = att.Field;
                AddNewChild(sdtVariable);
                return;
            }
            if (useAttributes)
            {
                // Candidates not based on an attribute are dropped without a column when
                // useAttributes is set.
                if (att.BasedOn.BasedOn != BasedOnType.Attribute)
                    return;
                attribute = new AttributeNode(this, this.FormDesignerPart);
                attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                attribute.Visible = att.VisibleDefault;
                AddNewChild(attribute);
                return;
            }
            variable = new VariableNode(this, this.FormDesignerPart);
            variable.BasedOn = att.BasedOn;
            variable.Visible = att.VisibleDefault;
            variable.CandidateInternalName = att.Name;
            // The two flags are independent, so a grid with both a base transaction and a data
            // provider gets both set.
            if (baseGrid.BaseTrn != null)
                variable.LoadFromAttribute = true;
            if (baseGrid.DataProvider != null)
                variable.LoadFromDataProvider = true;
            AddNewChild(variable);
        }
        #endregion

        #region IWebFormGenerator Members

        public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The foreach casts each child to IWebFormGenerator, so a child that does not
			// implement it throws InvalidCastException.
			foreach (IWebFormGenerator subnode in this.Children)
			{
				sb.Append(subnode.GetWebForm(webFormPart));
			}
			return sb.ToString();
		}
		#endregion
		#region IAbstractWebFormGenerator Members
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Same pattern as GetWebForm, but each child must implement IAbstractWebFormGenerator.
			foreach (IAbstractWebFormGenerator subnode in this.Children)
			{				
				sb.Append(subnode.GetAbstractWebForm(webFormPart));				
			}
			return sb.ToString();
		}
		
		#endregion
		
		#region IHelpableNode Members

		public override int GetHelpPageId()
		{
			return 20551;
		}

		#endregion

        #region IGridElementContent Members

        /// <summary>
        /// The column container carries no security of its own, which is why the security condition
        /// below is null.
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
			// The grid's internal name is the code, and it also feeds the container table name
			// below.
			return this.GridNode.InternalName;
		}

		Image IGridElementContent.GetButtonImage()
		{
			return Jalnora.SELDAZO.Common.Entities.GlobalSettings.GridViewImage;
		}

		string IGridElementContent.GetContainerTableName()
		{
			return ControlNames.GetMainGridContainer(this.GridNode.InternalName);
		}
		
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
            // Names are yielded lazily in a fixed order: paging container, settings container,
            // then left and right action regions. Example: a grid with paging and only a
            // left-region action yields two names.
            if (this.GridNode.ShouldGeneratePaging())
				yield return (string)this.GridNode.GetControlNameFromId(IGridExtensions.PagingControlContainerName(this.GridNode.InternalName));

            if ( this.GridNode.ShouldGenerateGridSettings() )
                yield return (string)this.GridNode.GetControlNameFromId(IGridExtensions.SettingsControlContainerName(this.GridNode.InternalName));

            #region code for action groups
            // The null check guards HasActionWithPosition, which casts and uses this container.
            if (this.GridNode.IWebFormActionsContainer != null)
            {
                if (this.HasActionWithPosition("Grid-Associated (Left)"))
                {
                    yield return (string)this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
                }
                if (this.HasActionWithPosition("Grid-Associated (Right)"))
                {
                    yield return (string)this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
                }
            }
            #endregion
         }
        /// <summary>
        /// True when the actions container holds an action in the region, or any export generator
        /// marked ShouldBeGenerated has that Position; the container must be a non-null ActionsNode
        /// for the cast.
        /// </summary>
        public bool HasActionWithPosition(string region)
        {            
            if (((ActionsNode)this.GridNode.IWebFormActionsContainer).HasActionWithPosition(region))
            {
                return true;
            }
            
            return ((ImportExportGenerators)this.GridNode.ExportGenerators).List.Where(g => g.ShouldBeGenerated).FirstOrDefault(x => x.Position == region) != null;
        }

        /// <summary>
        /// Contributes no active-view code.
        /// </summary>
        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        {
        }

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// The column container itself declares no form variables.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}

		#endregion

		#region IStandardGridContent Members
		//Agregado por la interface IStandardGridContent
		IEnumerable<IStandardGridColumn> IStandardGridContent.Columns
		{
			// Cast is lazy, so a child that is not an IStandardGridColumn throws only when
			// enumeration reaches it.
			get { return Children.Cast<IStandardGridColumn>(); }
		}

		#endregion

        #region IContentPageProperties Members

        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            // Exposes the base FormDesignerPart cast to the concrete FormDesignerPart type that
            // the interface expects.
            get { return (FormDesignerPart)this.FormDesignerPart; }
        }

        #endregion
    }
}
