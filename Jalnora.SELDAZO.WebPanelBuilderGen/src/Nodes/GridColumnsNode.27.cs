/*
 * Represents the column set of a grid in the web panel designer and turns it into web form output.
 * It stores paging, scrolling, column-selection, frozen-title and conditional-class properties on
 * the node. It answers default-value and visibility queries for those properties, handing the
 * paging ones to ContentPagePropertiesBasicFunctions. It limits which child node types may be
 * added according to the parent grid and grandparent. It builds child column nodes from candidate
 * attributes and produces form markup by concatenating what each child generates, in child order.
 * Through IGridElementContent it reports the grid's code, image, container and related controls
 * using the parent GridNode.
 */
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Helpers.Reference;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Core.UI.DomainEditor;
using Artech.Core.UI.TypeDescriptor;
using Artech.Core.UI.TypeDescriptor.Design;
using Artech.Core.UI.TypeDescriptor.PropertyEditor;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CoreServices.Types;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Layout;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.ObjectProducts;
using Jalnora.SELDAZO.ObjectDesigner.ObjectProducts.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DesignEditors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DesignEditors.TypeEditors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Expressions;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons),
		ChildrenOrdered = false, InternalNameVisible = true)]
	public class GridColumnsNode :  BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses
	{
		/// <summary>
		/// The value lives in the node's property bag under the key "Page"; that key must match the
		/// string tested in GetDefaultValue and IsVisibleProperty, or neither method will recognise
		/// it.
		/// </summary>
		[NodePropertyDefinition, Description("Rows Per Page"),
						BaseDesignerNodeDefaultValueResolver(""),
						BaseDesignerNodeVisibleResolver("")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		/// <summary>
		/// HasInfiniteScrollInGrid reads this together with ScrollBar.
		/// </summary>
		[NodePropertyDefinition,
						BaseDesignerNodeDefaultValueResolver(""),
						BaseDesignerNodeVisibleResolver("Page")]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

		[NodePropertyDefinition,
						BaseDesignerNodeDefaultValueResolver(""),
						BaseDesignerNodeVisibleResolver("PagingMode")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		[NodePropertyDefinition,
						BaseDesignerNodeDefaultValueResolver(""),
						BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

		[NodePropertyDefinition,
						BaseDesignerNodeDefaultValueResolver(""),
						BaseDesignerNodeVisibleResolver("")]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		/// <summary>
		/// Unlike the bag-backed properties above, this value is read and written through the
		/// FreezeColumnTitlesProperty singleton against the node's Attributes.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(FreezeColumnTitlesProperty))]
		public FreezeColumnTitlesEnum FreezeColumnTitles
		{
			get{ return FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes);}
			set{ FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes,value);}
		}
		[NodePropertyDefinition(Definition = typeof(HorizontalScrollProperty))]
		public HorizontalScrollEnum HorizontalScroll
		{
			get{ return HorizontalScrollProperty.Instance.GetValue(this.Attributes);}
			set{ HorizontalScrollProperty.Instance.SetValue(this.Attributes,value);}
		}
		/// <summary>
		/// Read through the same bag as Page under the key "ConditionalRowClasses";
		/// GetAvailableClasses supplies the class names that can be chosen.
		/// </summary>
		[NodePropertyDefinition]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
			set { SetPropertyValue("ConditionalRowClasses", value); }
		}

		/// <summary>
		/// Returns null when the parent is not a BaseGridNode. The AllowRuntimeColumnSelection
		/// branch of IsVisibleProperty reads GenerateGridSettings from the result, so it needs a
		/// grid parent.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}


		/// <summary>
		/// Returns true only when a default was produced into value. The paging properties Page,
		/// PageOptions, PagingMode and ScrollBar defer to the shared helper, and
		/// AllowRuntimeColumnSelection comes from the model's designer settings. Any other name
		/// ends with value still null, so the method returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if(propertyName=="Page" || propertyName=="PageOptions" )
			{				
				return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName,this,out value);
			}
			if(propertyName=="PagingMode" )
			{				
				return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName,this,out value);
			}
			
			if (propertyName=="AllowRuntimeColumnSelection")
			{
				// The settings are looked up on each call, so the default follows the model's
				// current AllowRuntimeColumnSelection setting rather than a value fixed when the
				// node was created.
				value = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model).AllowRuntimeColumnSelection;
				return true;
			}
			
			if(propertyName=="ScrollBar" )
			{				
				return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName,this,out value);
			}
			


			return value!=null;
		}
		
		/// <summary>
		/// Unlike GetDefaultValue, an unrecognised property name is not answered with false; it
		/// throws a WebPanelDesignerException naming the property and this node's Path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if(propertyName=="Page" || propertyName=="PageOptions" )
			{				
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName,this);
			}
			if(propertyName=="PagingMode" )
			{				
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName,this);
			}
			if(propertyName=="ScrollBar" )
			{				
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName,this);
			}
			
			if (propertyName == "AllowRuntimeColumnSelection")
			{ 
				// Visible whenever the parent grid generates grid settings. Otherwise it is
				// visible only when the root element, cast to WebFormNode, uses the React
				// generator.
				if (GetParentBaseGridNode().GenerateGridSettings)
					return true;  
				return (((WebFormNode)(this.FormDesignerPart.RootElement)).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.React);
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName , Path));
		}
		
		/// <summary>
		/// Returns false when the grid scrolls infinitely inside itself, and otherwise false under
		/// the React generator. For example, PagingMode InfiniteScrolling with ScrollBar Grid gives
		/// false whatever the generator is.
		/// </summary>
		public bool ISEnabledFreezeColumnTitlesProperty()
		{
			if(HasInfiniteScrollInGrid())	
				return false;
			return (((WebFormNode)(this.FormDesignerPart.RootElement)).WebFormGenerator != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.React);
		}

		public bool HasInfiniteScrollInGrid()
		{
			// Both conditions must hold. InfiniteScrolling with any other ScrollBar value returns
			// false.
			return (((this.PagingMode == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PagingMode.InfiniteScrolling) && (this.ScrollBar == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ScrollBar.Grid)));
		}

		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated AvailableConditionalClasses setting and trims each entry,
			// so "a, b ,c" yields ["a","b","c"]. An empty setting yields a single empty string.
			return ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AvailableConditionalClasses.Split(new char[] { ',' }).Select(s => s.Trim()).ToArray();
		}

		private GridNode GridNode
		{
			// A direct cast, so it throws InvalidCastException when the parent is not a GridNode;
			// every IGridElementContent member below goes through this.
			get { return (GridNode)this.Parent; }
		}

		/// <summary>
		/// Under a MultipleSelectionNode grandparent only action, combo and variable children are
		/// allowed. Otherwise the first allowed type is SDTVariableNode when the grid has a GridSDT
		/// and AttributeNode when it does not, followed by variables, actions and combos.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (Parent.Parent != null && Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode); 
				yield return typeof(ComboNode); 
				yield return typeof(VariableNode); 
			}
			else
			{
				if ((Parent as GridNode).GridSDT != null)
					yield return typeof(SDTVariableNode); 
				else
					yield return typeof(AttributeNode); 
				yield return typeof(VariableNode); 
				yield return typeof(ActionNode); 
				yield return typeof(ComboNode); 
			}
		}

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds nothing. Otherwise attributes are handled in list order,
			// each adding at most one child.
			if ((candidateAttributes != null) && (candidateAttributes.Count > 0))
			{
				foreach (AbstractAttribute att in candidateAttributes)
					AddAttribute(att, useAttributes);
			}
		}

		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			// For a grid over an SDT, every attribute becomes an SDTVariableNode bound to that
			// SDT, whatever useAttributes says.
			if (((BaseGridNode)Parent).GridSDT != null)
			{
				SDTVariableNode node = new SDTVariableNode(this, this.FormDesignerPart);
				node.SDT = ((BaseGridNode)Parent).GridSDT;
				node.CandidateInternalName = att.CandidateInternalName;
				node.Field = att.Field;
				this.AddNewChild(node);
			}
			else
			{
				if (useAttributes)
				{
					// When useAttributes is set, only attributes based directly on an attribute
					// produce a column; any other BasedOn kind is skipped silently.
					if ((att.BasedOn.BasedOn == BasedOnType.Attribute))
					{
						AttributeNode node = new AttributeNode(this, this.FormDesignerPart);
						node.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						node.Visible = att.VisibleDefault;
						this.AddNewChild(node);
					}
				}
				else
				{
					VariableNode node = new VariableNode(this, this.FormDesignerPart);
					node.BasedOn = att.BasedOn;
					node.Visible = att.VisibleDefault;
					node.CandidateInternalName = att.Name;
					// Both load flags can end up true when the grid has both a base transaction
					// and a data provider.
					if (((BaseGridNode)Parent).BaseTrn != null)
						node.LoadFromAttribute = true;
					if (((BaseGridNode)Parent).DataProvider != null)
						node.LoadFromDataProvider = true;
					this.AddNewChild(node);
				}
			}
		}

		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The foreach casts each child to IWebFormGenerator, so a child that does not
			// implement it throws InvalidCastException. The output is the children's markup joined
			// in child order with no separator.
			foreach (IWebFormGenerator node in this.Children)
				sb.Append(node.GetWebForm(webFormPart));
			return sb.ToString();
		}

		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Same concatenation as GetWebForm, but each child must implement
			// IAbstractWebFormGenerator.
			foreach (IAbstractWebFormGenerator node in this.Children)
				sb.Append(node.GetAbstractWebForm(webFormPart));
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20551;
		}

		#region IGridElementContent Members

		/// <summary>
		/// The columns view carries no security of its own, so GetOnActiveViewSecurityCondition
		/// also returns null.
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
			// The view's code is the parent grid's internal name, which is also what
			// GetContainerTableName builds the main container name from.
			return GridNode.InternalName;
		}

		Jalnora.Genexus.Common.Objects.Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GridViewImage;
		}

		string IGridElementContent.GetContainerTableName()
		{
			return ControlNames.GetMainGridContainer(GridNode.InternalName);
		}

		/// <summary>
		/// Yields, lazily and in this order, the paging container, the settings container and the
		/// left and right grid-associated action regions. Each name appears only when the parent
		/// grid needs that control.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			if (GridNode.ShouldGeneratePaging())
			{
				yield return Common.Grid.PagingControlContainerName(GridNode.InternalName);
			}
			if (GridNode.ShouldGenerateGridSettings())
			{
				yield return Common.Grid.SettingsControlContainerName(GridNode.InternalName);
			}
			if (GridNode.IWebFormActionsContainer != null)
			{
				// Assumes the grid's actions container is an ActionsNode; any other implementation
				// fails this cast.
				if (((ActionsNode)GridNode.IWebFormActionsContainer).HasActionWithPosition("Grid-Associated (Left)"))
				{
					yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
				}
				if (((ActionsNode)GridNode.IWebFormActionsContainer).HasActionWithPosition("Grid-Associated (Right)"))
				{
					yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)")); 
				}
			}
		}

		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
			// Nothing to add.
		}
		#endregion

		#region IContentPageProperties Members
		/// <summary>
		/// Hands the node's own FormDesignerPart to the shared content-page helpers that
		/// GetDefaultValue and IsVisibleProperty call.
		/// </summary>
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
