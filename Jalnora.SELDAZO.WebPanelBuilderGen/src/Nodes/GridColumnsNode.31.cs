/*
 * Models the column set of a web panel grid in the designer tree, holding paging, scroll and
 * column-selection settings plus child column nodes. The allowed child types depend on the parent:
 * under a MultipleSelectionNode only actions, combos and variables are offered, otherwise SDT
 * variables or attributes, depending on whether the grid has an SDT.
 * InferGridContentFromAttributes builds children automatically from candidate attributes. Defaults
 * and visibility of the paging properties are delegated to ContentPagePropertiesBasicFunctions.
 * Web form output concatenates each child's markup, and the IGridElementContent members derive
 * control names from the parent grid's internal name.
 */
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;
using System;
using System.Linq;

using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Common.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, @"LanviRa.Resources.Icons, Columns",
		typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses
	{
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[Description("Rows Per Page")]
		public int Page
		{
			get { return GetPropertyValue<int>(nameof(Page)); }
			set { SetPropertyValue(nameof(Page), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(Page))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>(nameof(PagingMode)); }
			set { SetPropertyValue(nameof(PagingMode), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(PagingMode))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>(nameof(ScrollBar)); }
			set { SetPropertyValue(nameof(ScrollBar), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(Page) + ":" + nameof(PagingMode))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>(nameof(PageOptions)); }
			set { SetPropertyValue(nameof(PageOptions), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>(nameof(AllowRuntimeColumnSelection)); }
			set { SetPropertyValue(nameof(AllowRuntimeColumnSelection), value); }
		}

		[NodePropertyDefinition]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>(nameof(ConditionalRowClasses)); }
			set { SetPropertyValue(nameof(ConditionalRowClasses), value); }
		}

		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		/// <summary>
		/// Returns true only when a default was produced. The paging-related names go to the shared
		/// helper, and AllowRuntimeColumnSelection comes from the model's WebPanelDesignerSettings.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == nameof(PagingMode))
			{
				return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
			}
			else if (propertyName == nameof(AllowRuntimeColumnSelection))
			{
				value = WebPanelDesignerSettings.Get(FormDesignerPart.Model).AllowRuntimeColumnSelection;
				return true;
			}
			else if (propertyName == nameof(ScrollBar)
				|| propertyName == nameof(Page)
				|| propertyName == nameof(PageOptions))
			{
				return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
			}
			else
			{
				// Unknown property names get no default: value is null, so the method returns
				// false.
				value = null;
				return value != null;
			}
		}

		#region INodeIsVisibleProperty
		/// <summary>
		/// Only the four paging properties are resolved here. Any other name, such as
		/// AllowRuntimeColumnSelection or ConditionalRowClasses, throws WebPanelDesignerException
		/// with the name and this node's path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == nameof(PagingMode)
				|| propertyName == nameof(ScrollBar)
				|| propertyName == nameof(Page)
				|| propertyName == nameof(PageOptions))
			{
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		#endregion
		#region IGetAvailableConditionalColumnClasses
		/// <summary>
		/// Splits the comma-separated settings string and trims each entry, so "a, b" gives "a" and
		/// "b". Empty entries are kept, so "a,,b" yields "a", "" and "b".
		/// </summary>
		public string[] GetAvailableClasses()
		{
			return
				((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses
				.Split(',')
				.Select(s => s.Trim())
				.ToArray()
			;
		}
		#endregion

		/// <summary>
		/// Hard cast: it throws InvalidCastException when the parent is not a GridNode, unlike
		/// GetParentBaseGridNode, which returns null.
		/// </summary>
		private GridNode GridNode
		{
			get { return (GridNode)Parent; }
		}

		/// <summary>
		/// Yield order sets the order of the offered child types; the multiple-selection case never
		/// offers attribute or SDT nodes.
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
				// Assumes the parent is a GridNode; otherwise the 'as' yields null and GridSDT
				// throws NullReferenceException. An SDT-backed grid offers SDTVariableNode in
				// place of AttributeNode.
				if ((Parent as GridNode).GridSDT != null)
					yield return typeof(SDTVariableNode);
				else
					yield return typeof(AttributeNode);

				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
			}
		}

		#region Support Automatic GRID Generation
		/// <summary>
		/// A null or empty list adds nothing; otherwise one child per attribute is added, in list
		/// order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (null != candidateAttributes)
				if (candidateAttributes.Count > 0)
				{
					foreach (AbstractAttribute att in candidateAttributes)
					{
						AddAttribute(att, useAttributes);
					}
				}
		}

		/// <summary>
		/// The SDT branch wins over useAttributes, so SDT grids always get SDTVariableNode
		/// children. With useAttributes, attributes not based on an Attribute are skipped silently.
		/// Otherwise a VariableNode is built.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			if (GetParentBaseGridNode().GridSDT != null)
			{
				SDTVariableNode SDT = new SDTVariableNode(this, (FormDesignerPart)FormDesignerPart);
				SDT.SDT = GetParentBaseGridNode().GridSDT;
				SDT.CandidateInternalName = att.CandidateInternalName;
				SDT.Field = att.Field;

				AddNewChild(SDT);
			}
			else if (useAttributes)
			{
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode newChild = new AttributeNode(this, (FormDesignerPart)FormDesignerPart);
					newChild.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					newChild.Visible = att.VisibleDefault;

					AddNewChild(newChild);
				}
			}
			else
			{
				VariableNode node = new VariableNode(this, (FormDesignerPart)FormDesignerPart);
				node.BasedOn = att.BasedOn;
				node.Visible = att.VisibleDefault;
				node.CandidateInternalName = att.Name;

				// These checks are independent, so a grid with both BaseTrn and DataProvider sets
				// both load flags.
				if (GetParentBaseGridNode().BaseTrn != null)
				{
					node.LoadFromAttribute = true;
				}
				if (GetParentBaseGridNode().DataProvider != null)
				{
					node.LoadFromDataProvider = true;
				}
				AddNewChild(node);
			}
		}
		#endregion

		#region IWebFormGenerator Members

		/// <summary>
		/// Every child must implement IWebFormGenerator, or the foreach cast throws
		/// InvalidCastException. Child markup is joined in Children order with no separator.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			foreach (IWebFormGenerator node in Children)
				sb.Append(node.GetWebForm(webFormPart));

			return sb.ToString();
		}

		#endregion
		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Same pattern as GetWebForm, but it requires IAbstractWebFormGenerator children.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			foreach (IAbstractWebFormGenerator node in Children)
				sb.Append(node.GetAbstractWebForm(webFormPart));

			return sb.ToString();
		}

		#endregion
		#region AbstractBaseDesignerNode

		public override int GetHelpPageId()
		{
			return 20551;
		}

		#endregion


		#region IGridElementContent Members
		/// <summary>
		/// The column set carries no security condition of its own, so HasSecurity is false and the
		/// condition below is null.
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
		/// The grid view is identified by the parent grid's internal name, which also keys the
		/// container name below.
		/// </summary>
		string IGridElementContent.GetCode()
		{
			return GridNode.InternalName;
		}

		Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GridViewImage;
		}

		string IGridElementContent.GetContainerTableName()
		{
			return ControlNames.GetMainGridContainer(GridNode.InternalName);
		}

		/// <summary>
		/// Yields up to four names in a fixed order: paging container, settings container, then the
		/// left and right grid-associated action regions. Each is yielded only when its condition
		/// holds, so the sequence can be empty.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			if (GridNode.ShouldGeneratePaging())
			{
				yield return Jalnora.SELDAZO.Common.Grid.PagingControlContainerName(GridNode.InternalName);
			}
			if (GridNode.ShouldGenerateGridSettings())
			{
				yield return Jalnora.SELDAZO.Common.Grid.SettingsControlContainerName(GridNode.InternalName);
			}

			// The action-region checks run only when the grid has an actions container.
			if (GridNode.IWebFormActionsContainer != null)
			{
				if (GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Left)"))
				{
					yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
				}

				if (GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Right)"))
				{
					yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
				}
			}
		}

		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb) { }
		#endregion

		#region IContentPageProperties Members
		/// <summary>
		/// Explicit implementation that exposes the inherited FormDesignerPart cast to the concrete
		/// type, which the shared paging helpers receive through 'this'.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return (FormDesignerPart)this.FormDesignerPart; }
		}
		#endregion
	}
}
