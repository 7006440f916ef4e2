/*
 * Exposes this element's grid settings and columns through the CommonAttributes overrides. Most
 * overrides return a local setting unchanged. The rest cast Parent to a grid interface and read
 * actions, orders, filter, data selector, refresh, context conditions or uniqueness from it, so
 * they work only once the element sits under a suitable grid. The fields here are filled by
 * OnLoadedFrom in the other part of the class.
 */
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using System.Collections;
using System.Collections.Generic;

namespace GarmeLin.GarroTix
{
	public partial class AttributesElement : CommonAttributes, IGridElementContent
	{
		/// <summary>
		/// Read by OnLoadedFrom from the "conditionalRowClasses" property and returned as is by
		/// GetConditionalRowClasses.
		/// </summary>
		private Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses m_ConditionalRowClasses;
        /// <summary>
        /// These are public fields rather than properties; OnLoadedFrom assigns them and
        /// GetHorizontalScroll and GetFreezeColumnTitles return them.
        /// </summary>
        public Jalnora.SELDAZO.Common.HorizontalScrollEnum HorizontalScroll;
        public Jalnora.SELDAZO.Common.FreezeColumnTitlesEnum FreezeColumnTitles;

        /// <summary>
        /// Passes the model to the base, then resets all local settings and the child collection to
        /// their defaults.
        /// </summary>
        public AttributesElement(KBModel model) : base(model)
        {
            Initialize();
        }

		protected override GarmeLin.SELDAZO.Common.CommonElements.IGridObjectElement GetGridObjectElement()
		{
			// The as cast yields null, instead of throwing, when the parent is not a grid object
			// element.
			return Parent as GarmeLin.SELDAZO.Common.CommonElements.IGridObjectElement;
		}
		public override Artech.Common.Collections.IBaseCollection<GarmeLin.SELDAZO.Common.CommonElements.CommonVariable> GetVariables()
        {
            // Builds a new collection, typed as the base variable class, on every call, so adding
            // to it leaves m_Items unchanged.
            return new BaseCollection<GarmeLin.SELDAZO.Common.CommonElements.CommonVariable>(Variables.ConvertEnumerable<GarmeLin.SELDAZO.Common.CommonElements.CommonVariable>());
        }

        public override Artech.Common.Collections.IBaseCollection<GarmeLin.SELDAZO.Common.CommonElements.CommonAttribute> GetAttributes()
        {
            return new BaseCollection<GarmeLin.SELDAZO.Common.CommonElements.CommonAttribute>(Attributes.ConvertEnumerable<GarmeLin.SELDAZO.Common.CommonElements.CommonAttribute>());
        }
        
        public override string GetScroll()
        {
            return Scroll;
        }

        public override string GetHeight()
        {
            return Height;
        }

        public override string GetWidth()
        {
            return Width;
        }

        public override string GetPageOptions()
        {
            return PageOptions;
        }

        public override string GetPagingMode()
        {
            // A paging mode applies only when a page size is set. With Page 0 and PagingMode
            // "InfiniteScrolling", this still returns "OnePageAtATime".
            if(this.GetPageSize()>0)
              return this.PagingMode;
            return AttributesElement.PagingModeValue.OnePageAtATime;
        }

        public override string GetScrollBar()
        {
            return this.ScrollBar;
        }

        public override FreezeColumnTitlesEnum GetFreezeColumnTitles()
        {
            return FreezeColumnTitles;
        }

        public override HorizontalScrollEnum GetHorizontalScroll()
        {
            return HorizontalScroll;
        }

        public override bool GetAllowRuntimeColumnSelection()
        {
            return this.AllowRuntimeColumnSelection;
        }

        public override bool GetShouldGenerateNoResultsLabel()
        {
            return true;
        }
        
        public override string GetCode()
        {
            return this.Code;
        }

        public override bool GetValueAutomaticRefresh()
        {
            // Parent must implement IGridElement. With any other parent, the as cast gives null
            // and the member access throws NullReferenceException; the same holds for the other
            // grid lookups below.
            return (Parent as IGridElement).ValueAutomaticRefresh;
        }

        public override bool GetGenerateGridSettings()
        {
            return (Parent as IGridElement).GenerateGridSettings;
        }

        #region

        public override IBaseCollection<IK2BInstanceElement> IItems
        {
            get
            {
                // Returns a new collection on every read; adding to it leaves Items unchanged.
                return new BaseCollection<IK2BInstanceElement>(this.Items.ConvertEnumerable<IK2BInstanceElement>());
            }
        }

        public override GarmeLin.SELDAZO.Common.CommonElements.CommonActions GetRelatedActionsNode()
        {
            return (Parent as IGridElement).Actions;   
        }

        public override int GetPageSize()
        {
            return this.Page;
        }

        public override CommonOrders GetRelatedOrders()
        {
            return (Parent as IGridElement).Orders;
        }

        public override CommonFilter GetRelatedFilter()
        {
            // A direct cast, so an unsuitable parent throws InvalidCastException here instead.
            return ((IGridElement)this.Parent).Filter;
        }

        public override bool ShouldGenerateOrderByUserControl()
        {
            return (Parent as IGridElement).ShouldGenerateOrderByUserControl();
        }

        public override Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses GetConditionalRowClasses()
        {
            return m_ConditionalRowClasses;
        }
        
        protected override string FormOrdersCondition
        {
            // Returns an empty string, never null, when the grid has no orders or its orders have
            // no condition.
            get { return (Parent as IGridElement).Orders?.Condition ?? string.Empty; }
        }

        public override string BaseTrn
        {
            // Returns null when the grid has no related transaction.
            get { return (Parent as IGridElement).RelatedTransaction?.QualifiedName.ToString(); }
        }
        
        public override Artech.Genexus.Common.Objects.DataSelector FormDataSelector
        {
            // The grid's own data selector wins. Otherwise the universal default from the general
            // settings is used, but only if it resolves to a DataSelector and the grid opts in; in
            // every other case the result is null.
            get {
                var grid = Parent as IGridElement;
                //Return data selector in grid if there is one
                if (grid.DataSelector != null)
                    return grid.DataSelector.DataSelectorObject;

                //Otherwhise return Entity Dataselector Settings default dataselector if there is one and this grid has UseDefaultDataselectorIfAvailable == true
                // => IboState using this as implemenation was not using UI in any way, soi this is inside the grids logic obtained directly from the K2B Settings 
                var model = Instance.Model;
				
                // The settings are looked up through the instance's model, so this step needs the
                // parent chain to reach an instance.
                var patternSettings = SELDAZOGeneralSettings.Get(model);
                var defaultDataselector = patternSettings.GetPropertyValue<KBObjectReference>("UniversalDefaultDataSelector");

                KBObject ds = null;

                if (defaultDataselector != null)
                    ds = defaultDataselector.GetKBObject(model);

                // A reference that resolves to nothing, or to an object that is not a
                // DataSelector, gives null just as opting out does.
                if (ds != null && ds is Artech.Genexus.Common.Objects.DataSelector)
                {
                    if (grid.UseDefaultDataselectorIfAvailable)
                        return ds as Artech.Genexus.Common.Objects.DataSelector;
                }

                return null;
            }
        }
        
        public override string[] DataSelectorParameterValues
        {
            get { return ((IGridElement) Parent).GetDataSelectorParameters(); }
        }
        
        protected override string FormCustomRender
        {
            get { return CustomRender; }
        }

        #endregion

        /// <summary>
        /// Property that indicates if conditions should be generated in the Conditions part of the pattern
        /// since they are generated by the pattern itself.
        /// </summary>
        /// <returns></returns>
        public override bool GenerateConditionsInConditionsPart()
        {
            return false;
        }

        public override System.Collections.Generic.IEnumerable<string> GetAllContextConditions()
        {
            // Parent must also implement IFilterContext, or the cast throws InvalidCastException.
            return ((IFilterContext)this.Parent).AllContextConditions;
        }

        public override Artech.Genexus.Common.CustomTypes.UniqueType GetUnique()
        {
            // Parent must also implement IGrid, or the cast throws InvalidCastException.
            return ((IGrid)this.Parent).Unique;
        }
    }
}
