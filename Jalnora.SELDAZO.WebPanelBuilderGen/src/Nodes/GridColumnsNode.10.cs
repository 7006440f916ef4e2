/*
 * Holds the grid column properties of the web panel designer (paging, scroll bar, page options,
 * runtime column selection and reordering, frozen titles, horizontal scroll, conditional row
 * classes) and resolves their defaults and visibility, partly through
 * ContentPagePropertiesBasicFunctions and the designer settings. It decides which child node types
 * the grid accepts and turns candidate attributes into SDT variable, attribute or variable
 * children. Web form text is built by joining each child's output in child order. Grid element
 * queries are answered from the parent GridNode's internal name, paging, settings and action
 * regions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Presentation;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.PropertiesGenerator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ IconDef( "GridColumns" , "LanviRa.Resources.Icons, GridColumns" , typeof( Icons ) ) ]
	[ NodeDefinition( "Columns" , false , "LanviRa.Resources.Icons, GridColumns" , typeof( Icons ) , ChildrenOrdered = false , InternalNameVisible = true ) ]
	public class GridColumnsNode :BaseDesignerNode , IWebFormGenerator , IAbstractWebFormGenerator , INodeGetDefaultValue,
		IContentPageProperties, INodeIsVisibleProperty , IGetAvailableConditionalColumnClasses , IVariablesGenerator , IStandardGridContent , IGridElementContent
	{
		/// <summary>
		/// Stored in the node's property bag under the key "Page", which must match the names
		/// tested in GetDefaultValue and IsVisibleProperty below; both pass this name to
		/// ContentPagePropertiesBasicFunctions.
		/// </summary>
		[ NodePropertyDefinition ]
		[ BaseDesignerNodeVisibleResolver( "" ) ]
		[ BaseDesignerNodeDefaultValueResolver( "" ) ]
		[Description("Rows Per Page")]
		public int Page
		{
			get { return GetPropertyValue< int >( "Page" ); }
			set { this.SetPropertyValue( "Page" , value ); }
		}
		
		/// <summary>
		/// HasInfiniteScrollInGrid reads this together with ScrollBar, so it also affects
		/// ISEnabledFreezeColumnTitlesProperty.
		/// </summary>
		[ NodePropertyDefinition ]
		[ BaseDesignerNodeDefaultValueResolver( "" ) ]
		[ BaseDesignerNodeVisibleResolver( "Page" ) ]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>( "PagingMode" ); }
			set { this.SetPropertyValue( "PagingMode" , value ); }
		}
		
		[ NodePropertyDefinition ]
		[ BaseDesignerNodeDefaultValueResolver( "" ) ]
		[ BaseDesignerNodeVisibleResolver("PagingMode") ]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>( "ScrollBar" ); }
			set { this.SetPropertyValue( "ScrollBar" , value ); }
		}
		
		[ NodePropertyDefinition ]
		[ BaseDesignerNodeDefaultValueResolver( "" ) ]
		[ BaseDesignerNodeVisibleResolver( "Page:PagingMode" ) ]
		public string PageOptions
		{
			get { return GetPropertyValue< string >( "PageOptions" ); }
			set { this.SetPropertyValue( "PageOptions" , value ); }
		}

		[ NodePropertyDefinition ]
		[ BaseDesignerNodeVisibleResolver( "" )]
		[ BaseDesignerNodeDefaultValueResolver( "" )]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue< bool >( "AllowRuntimeColumnSelection" ); }
			set { this.SetPropertyValue( "AllowRuntimeColumnSelection" , value ); }
		}

		/// <summary>
		/// Unlike the bag-backed properties above, this one is read and written through a property
		/// definition singleton over this node's Attributes, so GetDefaultValue and
		/// IsVisibleProperty have no branch for it.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(PropertyDefinitions.AllowRuntimeColumnReorderProperty))]
		public RuntimeColumnReorderValue AllowRuntimeColumnReorder
		{
			get
			{
				return PropertyDefinitions.AllowRuntimeColumnReorderProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				PropertyDefinitions.AllowRuntimeColumnReorderProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		
		[NodePropertyDefinition(Definition = typeof(PropertyDefinitions.FreezeColumnTitlesProperty))]
		public FreezeColumnTitlesEnum FreezeColumnTitles
		{
			get
			{
				return PropertyDefinitions.FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				PropertyDefinitions.FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		
		[NodePropertyDefinition(Definition = typeof(HorizontalScrollProperty))]
		public HorizontalScrollEnum HorizontalScroll
		{
			get
			{
				return HorizontalScrollProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				HorizontalScrollProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		
		/// <summary>
		/// GetDefaultValue has no branch for this name, so it gets no default from this node.
		/// </summary>
		[NodePropertyDefinition()]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
			set { SetPropertyValue("ConditionalRowClasses", value); }
		}

		/// <summary>
		/// Returns null when the parent is not a BaseGridNode; IsVisibleProperty dereferences the
		/// result without a check.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		#region INodeGetDefaultValue
		/// <summary>
		/// Paging and scroll names are delegated to ContentPagePropertiesBasicFunctions, whose
		/// return value is passed through; AllowRuntimeColumnSelection always returns true, with
		/// the value taken from the model's WebPanelDesignerSettings.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "PagingMode"||
				propertyName == "PageOptions")
			{
				return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
			}
			
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				value = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model).AllowRuntimeColumnSelection;
				return true;
			}

			if (propertyName == "Page" || propertyName == "ScrollBar")
			{
				return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
			}
			
			// Any other name, ConditionalRowClasses included, ends here with value null, so the
			// condition below gives false.
			value = null;
			return (value != null)? true : false;
		}
		#endregion

		#region INodeIsVisibleProperty
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "Page" || propertyName == "ScrollBar")
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);

			if (propertyName == "PagingMode" || propertyName == "PageOptions")
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);

			// Visible whenever the parent grid generates grid settings; otherwise only when the
			// root web form uses the Bootstrap3 generator.
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				if (GetParentBaseGridNode().GenerateGridSettings)
					return true;
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap3;
			}
			
			// Any name not matched above throws a WebPanelDesignerException carrying the name and
			// this node's Path, so a new property sent here needs its own branch.
			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		#endregion
				
		#region FreezeColumnTitlesValues
		/// <summary>
		/// Example: PagingMode InfiniteScrolling with ScrollBar Grid gives false for any generator;
		/// any other combination gives true only under BootstrapResponsive.
		/// </summary>
		public bool ISEnabledFreezeColumnTitlesProperty()
		{
			return !HasInfiniteScrollInGrid() && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BootstrapResponsive;
		}

		public bool HasInfiniteScrollInGrid()
		{
			return this.PagingMode == PagingMode.InfiniteScrolling && this.ScrollBar == ScrollBar.Grid;
		}
		#endregion
		
		public override string ImageName
		{
			get
			{
				return "GridColumns";
			}
		}

		/// <summary>
		/// Splits the comma-separated AvailableConditionalClasses setting and trims each part, so
		/// "a, b ,c" becomes a, b and c.
		/// </summary>
		public string[] GetAvailableClasses()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(",".ToCharArray()).Select(s => s.Trim()).ToArray();
		}

		/// <summary>
		/// Hard cast, so it throws InvalidCastException when the parent is not a GridNode, unlike
		/// GetParentBaseGridNode, which yields null.
		/// </summary>
		private GridNode GridNode
		{
			get 
			{
				return (GridNode)this.Parent;
			}
		}
		
		#region Overrides

		/// <summary>
		/// When the grandparent is a MultipleSelectionNode, only actions, action groups and
		/// variables are allowed. Otherwise the data column type depends on the grid: SDT variables
		/// when it has a GridSDT, attributes when it does not.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(VariableNode);
				yield break;
			}
			if ((this.Parent as GridNode).GridSDT != null)
				yield return typeof(SDTVariableNode);
			else
				yield return typeof(AttributeNode);
			yield return typeof(VariableNode);
			yield return typeof(ActionNode);
			yield return typeof(ActionGroupNode);
		}

		#endregion Overrides
		/// <summary>
		/// A null or empty list adds nothing; otherwise each attribute becomes a child in list
		/// order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute candidateAttribute in candidateAttributes)
				{
					AddAttribute(candidateAttribute, useAttributes);
				}
			}
		}

		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			// A grid SDT takes precedence over useAttributes: every candidate becomes an SDT
			// variable carrying the candidate's internal name and field.
			if (((BaseGridNode)this.Parent).GridSDT != null)
			{
				SDTVariableNode sdtVariableNode = new SDTVariableNode(this, this.FormDesignerPart);
				sdtVariableNode.SDT = ((BaseGridNode)this.Parent).GridSDT;
				sdtVariableNode.CandidateInternalName = att.CandidateInternalName;
				sdtVariableNode.Field = att.Field;
				this.AddNewChild(sdtVariableNode);
			}
			else if (useAttributes)
			{
				// Candidates not based on an attribute add no child in this branch.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode attNode = new AttributeNode(this, this.FormDesignerPart);
					attNode.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference((Jalnora.Udm.Framework.EntityKey)att.BasedOn.ObjKey);
					attNode.Visible = att.VisibleDefault;
					this.AddNewChild(attNode);
				}
			}
			else
			{			    
				// The variable keeps the candidate's BasedOn and default visibility.
				// LoadFromAttribute and LoadFromDataProvider are set independently, so both can be
				// true when the grid has both a BaseTrn and a DataProvider.
				VariableNode variable = new VariableNode(this, this.FormDesignerPart);
				variable.BasedOn = att.BasedOn;
				variable.Visible = att.VisibleDefault;
				variable.CandidateInternalName = att.Name;
				if (((BaseGridNode)this.Parent).BaseTrn != null)
					variable.LoadFromAttribute = true;
				if (((BaseGridNode)this.Parent).DataProvider != null)
					variable.LoadFromDataProvider = true;
				this.AddNewChild(variable);
			}
		}

		#region IWebFormGenerator Members

		/// <summary>
		/// Every child is cast to IWebFormGenerator, so a child that does not implement it throws
		/// InvalidCastException. GetAbstractWebForm below filters with OfType instead and skips
		/// such children.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder str = new StringBuilder();
			foreach (IWebFormGenerator webGenerator in this.Children)
			{
				str.Append(webGenerator.GetWebForm(webFormPart));
			}
			return str.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator members

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder str = new StringBuilder();
			foreach(IAbstractWebFormGenerator webGenerator in this.Children.OfType<IAbstractWebFormGenerator>())
			{
				str.Append(webGenerator.GetAbstractWebForm(webFormPart));
			}
			return str.ToString();
		}
		#endregion

		#region GetHelpPageId
		public override int GetHelpPageId()
		{
			return 20551;
		}
		#endregion
				
		/// <summary>
		/// No security applies to the columns element, and no active-view security condition is
		/// given.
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
			return this.GridNode.InternalName;
		}

		Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GridViewImage;
		}

		string IGridElementContent.GetContainerTableName()
		{
			return LanviRa.Utils.ControlNames.GetMainGridContainer(this.GridNode.InternalName);
		}

		/// <summary>
		/// Yields names in a fixed order: paging container, settings container, then the left and
		/// right action regions, each only when its condition holds. Region controls are looked up
		/// only when the grid has an actions container.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			if (this.GridNode.ShouldGeneratePaging())
				yield return Jalnora.SELDAZO.Common.IGridExtensions.PagingControlContainerName(this.GridNode.InternalName);
			if (this.GridNode.ShouldGenerateGridSettings())
				yield return Jalnora.SELDAZO.Common.IGridExtensions.SettingsControlContainerName(this.GridNode.InternalName);
			if (this.GridNode.IWebFormActionsContainer != null)
			{
				if (this.HasActionWithPosition("Grid-Associated (Left)"))
					yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
				if (this.HasActionWithPosition("Grid-Associated (Right)"))
					yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
			}
		}
		
		/// <summary>
		/// The grid's actions container is cast to ActionsNode; in this class the only caller
		/// checks that it is not null first. Otherwise the result is true if any export generator
		/// that should be generated has a Position exactly equal to region, as in "Grid-Associated
		/// (Left)".
		/// </summary>
		public bool HasActionWithPosition(string region)
		{
			if (((ActionsNode)this.GridNode.IWebFormActionsContainer).HasActionWithPosition(region))
				return true;
			return this.GridNode.ExportGenerators.List.Where(g => g.ShouldBeGenerated).FirstOrDefault(x => x.Position == region) != null;
		}
	
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
			return;
		}

		#region IVariablesGenerator Members

		/// <summary>
		/// The columns node declares no variables of its own.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}
		#endregion

		#region IStandardGridContent Members
		IEnumerable<IStandardGridColumn> IStandardGridContent.Columns
		{
			get
			{
				// Cast is lazy, so a child that is not an IStandardGridColumn throws only when the
				// sequence is enumerated.
				return this.Children.Cast<IStandardGridColumn>();
			}
		}
		#endregion

		#region IContentPageProperties Members

        Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get
			{
				return this.FormDesignerPart;
			}
		}
		#endregion
	}
}
