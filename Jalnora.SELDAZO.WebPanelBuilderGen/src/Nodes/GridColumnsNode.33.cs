/*
 * Represents the columns of a web panel grid in the designer tree. It stores paging,
 * column-selection and conditional row-class settings in the node's property bag and passes
 * defaults and visibility for the four paging properties to ContentPagePropertiesBasicFunctions.
 * It also decides which child node kinds the parent grid allows and builds column children from
 * candidate attributes. Web form output joins the children's output in child order, and the
 * grid-view members derive control names from the parent grid's internal name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses
	{

		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition()]
		[Description("Rows Per Page")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set
			{
				SetPropertyValue("Page", value);
			}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set
			{
				SetPropertyValue("PagingMode", value);
			}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set
			{
				SetPropertyValue("ScrollBar", value);
			}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set
			{
				SetPropertyValue("PageOptions", value);
			}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set
			{
				SetPropertyValue("AllowRuntimeColumnSelection", value);
			}
		}

		[NodePropertyDefinition()]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get
			{
				return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses");
			}
			set
			{
				SetPropertyValue("ConditionalRowClasses", value);
			}
		}

        public BaseGridNode GetParentBaseGridNode()      
		{
			return Parent as BaseGridNode;
		}

		/// <summary>
		/// Only AllowRuntimeColumnSelection and the four paging properties get a default here. For
		/// any other name, value stays null, so the final line returns false.
		/// AllowRuntimeColumnSelection is read from the model-wide WebPanelDesignerSettings rather
		/// than from anything on this grid.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				value = WebPanelDesignerSettings.Get(FormDesignerPart.Model).AllowRuntimeColumnSelection;
				return true;
			}
			if(propertyName == "Page" || propertyName == "PageOptions" || propertyName == "PagingMode" ||
				propertyName == "ScrollBar")
				return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
			return value != null;
		}
		/// <summary>
		/// Only the four paging properties have a visibility rule here. Any other name throws
		/// WebPanelDesignerException, whose message includes the property name and this node's
		/// Path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) 
		{

			if(propertyName == "ScrollBar" || propertyName == "PagingMode" || propertyName == "PageOptions" || propertyName == "Page")
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);

			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		public string[] GetAvailableClasses() 
		{
			// Turns the comma-separated AvailableConditionalClasses setting into trimmed entries,
			// so "Odd, Even ,Hot" gives ["Odd","Even","Hot"]. An empty setting gives one empty
			// string, not an empty array.
			return ((WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).AvailableConditionalClasses.Split(new char[] { ',' }).Select((s => s.Trim())).ToArray();
		}

		/// <summary>
		/// Casts without checking, so the IGridElementContent members that use it throw
		/// InvalidCastException if the parent is not a GridNode.
		/// </summary>
		private GridNode GridNode { get { return (GridNode)Parent; } }

		/// <summary>
		/// Child kinds depend on the grid's position. Under a MultipleSelectionNode only actions,
		/// combos and variables are offered. Otherwise the first kind is an SDT variable when the
		/// grid is based on an SDT and an attribute when it is not, followed by variables, actions
		/// and combos.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (Parent.Parent is MultipleSelectionNode)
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

		/// <summary>
		/// A null or empty list adds nothing. Otherwise children are added in list order, so the
		/// column order matches the candidate order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (var item in candidateAttributes)
				{
					AddAttribute(item, useAttributes);
				}
			}
		}

		/// <summary>
		/// Exactly one branch applies, checked in this order. An SDT-based grid always gets an
		/// SDTVariableNode, whatever useAttributes says. Next, useAttributes adds an AttributeNode
		/// only when the candidate is based on an attribute, and adds nothing in any other case.
		/// Otherwise a VariableNode is created.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			VariableNode var = null;
			SDTVariableNode sdtVar = null;
			AttributeNode attNode = null;

			if ((Parent as BaseGridNode).GridSDT != null)
			{
				sdtVar = new SDTVariableNode(this, (FormDesignerPart)FormDesignerPart);
				sdtVar.SDT = (Parent as BaseGridNode).GridSDT;
				sdtVar.CandidateInternalName = att.CandidateInternalName;
				sdtVar.Field = att.Field;
				AddNewChild(sdtVar);
			}
			else if (useAttributes)
			{
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					attNode = new AttributeNode(this, (FormDesignerPart)FormDesignerPart);
					attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attNode.Visible = att.VisibleDefault;
					AddNewChild(attNode);
				}
			}
			else
			{
				var = new VariableNode(this, (FormDesignerPart)FormDesignerPart);
				var.BasedOn = att.BasedOn;
				var.Visible = att.VisibleDefault;
				var.CandidateInternalName = att.Name;
				// Both load flags can end up true when the grid has both a base transaction and a
				// data provider.
				if ((Parent as BaseGridNode).BaseTrn != null)
				{
					var.LoadFromAttribute = true;
				}
				if ((Parent as BaseGridNode).DataProvider != null)
				{
					var.LoadFromDataProvider = true;
				}
				AddNewChild(var);
			}
		}

		#region IWebFormGeneratorMembers

		/// <summary>
		/// Every child must implement IWebFormGenerator, or the cast throws. The result is just the
		/// children's fragments joined in order, with no wrapper markup of its own.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			foreach (BaseDesignerNode child in Children)
			{
				sb.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
			}
			return sb.ToString();
		}

        /// <summary>
        /// Works like GetWebForm, but calls IAbstractWebFormGenerator on each child, and that cast
        /// throws if a child lacks it.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            foreach (BaseDesignerNode child in Children)
            {
                sb.Append(((IAbstractWebFormGenerator)child).GetAbstractWebForm(webFormPart));
            }
            return sb.ToString();
        }
        #endregion

        public override int GetHelpPageId()
		{
			return 20551;
		}

		#region IGridElementContent members
		/// <summary>
		/// The grid columns carry no security check, so GetOnActiveViewSecurityCondition below has
		/// no condition to return.
		/// </summary>
		bool Jalnora.SELDAZO.Common.IGridElementContent.HasSecurity()
		{
			return false;
		}

		string Jalnora.SELDAZO.Common.IGridElementContent.GetOnActiveViewSecurityCondition()
		{
			return null;
		}

		/// <summary>
		/// The view code is the parent grid's internal name, not this node's own name.
		/// </summary>
		string Jalnora.SELDAZO.Common.IGridElementContent.GetCode()
		{
			return this.GridNode.InternalName;
		}

		Jalnora.Genexus.Common.Objects.Image Jalnora.SELDAZO.Common.IGridElementContent.GetButtonImage()
		{
			return Jalnora.SELDAZO.Common.Entities.GlobalSettings.GridViewImage;
		}

		string Jalnora.SELDAZO.Common.IGridElementContent.GetContainerTableName()
		{
			return LanviRa.Utils.ControlNames.GetMainGridContainer(this.GridNode.InternalName);
		}

		/// <summary>
		/// Yields names lazily, in a fixed order: the paging container, then the settings
		/// container, then the left and right grid-associated action regions. Each one is yielded
		/// only when the grid calls for it. The actions container is cast to ActionsNode before its
		/// positions are checked.
		/// </summary>
		IEnumerable<string> Jalnora.SELDAZO.Common.IGridElementContent.GetControlsRelatedToGridView()
		{
            if (this.GridNode.ShouldGeneratePaging())
            {
                yield return Jalnora.SELDAZO.Common.Grid.PagingControlContainerName(this.GridNode.InternalName);
            }

            if (this.GridNode.ShouldGenerateGridSettings())
            {
                yield return Jalnora.SELDAZO.Common.Grid.SettingsControlContainerName(this.GridNode.InternalName);
            }

			if (this.GridNode.IWebFormActionsContainer != null)
			{
				if (((ActionsNode)this.GridNode.IWebFormActionsContainer).HasActionWithPosition("Grid-Associated (Left)"))
				{
					yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
				}
				if (((ActionsNode)this.GridNode.IWebFormActionsContainer).HasActionWithPosition("Grid-Associated (Right)"))
				{
					yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
				}
			}
        }

		/// <summary>
		/// The grid columns add no code when the view becomes active.
		/// </summary>
		void Jalnora.SELDAZO.Common.IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}

		#endregion

		#region IContentPageProperties

		/// <summary>
		/// Gives ContentPagePropertiesBasicFunctions the designer part with its concrete type,
		/// since GetDefaultValue and IsVisibleProperty pass this node to it.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart { get { return (FormDesignerPart)FormDesignerPart; } }

		#endregion

	}
}
