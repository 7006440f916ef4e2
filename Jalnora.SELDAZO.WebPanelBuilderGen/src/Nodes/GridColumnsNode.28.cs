/*
 * Represents the child nodes of a grid in a web panel designer, storing paging, scroll bar,
 * runtime column selection and conditional row class settings in the node's property bag. Defaults
 * and visibility for the four paging properties are delegated to
 * ContentPagePropertiesBasicFunctions, while the runtime column selection default comes from the
 * model's designer settings. The allowed child node types depend on the grandparent and on whether
 * the parent grid has an SDT, and the same SDT check drives how candidate attributes become child
 * nodes. Web form output is the concatenation of each child's output, and the IGridElementContent
 * members describe the parent grid's container and related controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.ComponentModel;

using Jalnora.Genexus.Common.Parts;
using System.IO;
using LanviRa.Utils.Metadata.Grid;

using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;

using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.Common;

using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.UI.Framework.Selection;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.CommandInterface;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered=false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses
	{

		[NodePropertyDefinition(), Description("Rows Per Page")]
		[BaseDesignerNodeVisibleResolver(""), BaseDesignerNodeDefaultValueResolver("")]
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

		[NodePropertyDefinition()]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
			set { SetPropertyValue("ConditionalRowClasses", value); }
		}

		private GridNode GridNode
		{
			// The direct cast throws InvalidCastException when the parent is not a GridNode,
			// unlike GetParentBaseGridNode, which returns null.
			get { return (GridNode)Parent; }
		}

		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		#region INodeGetDefaultValue Members
		/// <summary>
		/// Returns true only when a default was produced; any property name not listed below leaves
		/// value null and returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "ScrollBar":
				case "PagingMode":
				case "PageOptions":
				case "Page":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);					

				case "AllowRuntimeColumnSelection":
				{
					// Read from the model's settings on every call, so a change to the designer
					// settings shows up in later defaults.
					value = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model).AllowRuntimeColumnSelection;
					return true;
				}
			}
			return value != null;
		}
		#endregion

		#region INodeIsVisibleProperty Members
		/// <summary>
		/// Only the four paging properties can be answered; any other name throws, so a new
		/// property with a visibility resolver must be added to this switch.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);

			}
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}
		#endregion

		public string[] GetAvailableClasses()
		{
			// Turns the comma separated settings string into trimmed class names, for example
			// "Odd, Even ,Hot" gives ["Odd", "Even", "Hot"].
			return ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
		}

		/// <summary>
		/// The order of the yielded types is the order in which candidate child types are offered.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// When the grandparent is a MultipleSelectionNode, only actions, combos and variables
			// are allowed, and neither attribute nor SDT variable columns are offered.
			if (Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
				yield break;
			}

			// An SDT-based grid takes SDT variable columns in place of attribute columns, which
			// mirrors the first branch of AddAttribute.
			if ((Parent as GridNode).GridSDT != null)
				yield return typeof(SDTVariableNode);
			else
				yield return typeof(AttributeNode);

			yield return typeof(VariableNode);
			yield return typeof(ActionNode);
			yield return typeof(ComboNode);
		}

		#region Attribute inference

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds no children.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute attribute in candidateAttributes)
				{
					this.AddAttribute(attribute, useAttributes);
				}
			}
		}


		/// <summary>
		/// Creates at most one child per attribute. An SDT on the parent grid takes priority over
		/// useAttributes. Without an SDT and with useAttributes false, a variable is created. With
		/// useAttributes true, only attributes based on an attribute object become AttributeNodes,
		/// and other attributes are skipped without error.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			SDTVariableNode newSDTVariableNode;
			VariableNode newVariableNode;
			AttributeNode aN;

			if (((Parent as BaseGridNode)).GridSDT != null)
			{
				newSDTVariableNode = new SDTVariableNode(this, (FormDesignerPart)this.FormDesignerPart);
				newSDTVariableNode.SDT = ((Parent as BaseGridNode)).GridSDT;
				// The SDT branch takes its name from CandidateInternalName, while the variable
				// branch uses att.Name.
				newSDTVariableNode.CandidateInternalName = att.CandidateInternalName;
				newSDTVariableNode.Field = att.Field;

				this.AddNewChild(newSDTVariableNode);
			}
			else if (!useAttributes)
			{
				newVariableNode = new VariableNode(this, (FormDesignerPart)this.FormDesignerPart);
				newVariableNode.BasedOn = att.BasedOn;
				newVariableNode.Visible = att.VisibleDefault;
				newVariableNode.CandidateInternalName = att.Name;
				// Both load flags can end up true when the grid has both a base transaction and a
				// data provider.
				if (((Parent as BaseGridNode)).BaseTrn != null)
				{
					newVariableNode.LoadFromAttribute = true;
				}
				if (((Parent as BaseGridNode)).DataProvider != null)
				{
					newVariableNode.LoadFromDataProvider = true;
				}

				this.AddNewChild(newVariableNode);
			}
			else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				aN = new AttributeNode(this, (FormDesignerPart)this.FormDesignerPart);
				aN.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				aN.Visible = att.VisibleDefault;

				this.AddNewChild(aN);
			}
		}

		#endregion

		#region IWebFormGenerator Members

		/// <summary>
		/// Output follows the order of Children; each child is cast to IWebFormGenerator by the
		/// foreach, so a child that does not implement it throws InvalidCastException.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			var webForm = new StringBuilder();

			foreach (IWebFormGenerator child in this.Children)
			{
				webForm.Append(child.GetWebForm(webFormPart));
			}

			return webForm.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator

		/// <summary>
		/// Same concatenation as GetWebForm, using each child's abstract form; every child must
		/// implement IAbstractWebFormGenerator.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var webForm = new StringBuilder();

			foreach (IAbstractWebFormGenerator child in this.Children)
			{
				webForm.Append(child.GetAbstractWebForm(webFormPart));
			}

			return webForm.ToString();
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20551;
		}

		#region IGridElementContent Members

		bool IGridElementContent.HasSecurity()
		{
			return false;
		}

		string IGridElementContent.GetOnActiveViewSecurityCondition()
		{
			return null;
		}

		/// <summary>
		/// The code is the parent grid's internal name, not this node's, so the grid view is
		/// identified by its grid.
		/// </summary>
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
			// Derived from the grid's internal name, so renaming the grid changes the container
			// name.
			return ControlNames.GetMainGridContainer(this.GridNode.InternalName);
		}

		/// <summary>
		/// Yields, in order, the paging container, the settings container, and the left and right
		/// action regions, each only when its condition holds. It yields nothing when none apply,
		/// and the action regions are checked only when the grid has an actions container.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			if (this.GridNode.ShouldGeneratePaging())
				yield return Grid.PagingControlContainerName(this.GridNode.InternalName);

			if (this.GridNode.ShouldGenerateGridSettings())
				yield return Grid.SettingsControlContainerName(this.GridNode.InternalName);

			if (this.GridNode.IWebFormActionsContainer != null)
			{
				if (this.GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Left)"))
					yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));

				if (this.GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Right)"))
				{
					yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
				}
			}
		}

		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
			// No code here.
		}

		#endregion

		#region IContentPageProperties Members

		/// <summary>
		/// Exposes the base FormDesignerPart under its concrete type for the paging helper
		/// functions, which receive this node.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return (FormDesignerPart)this.FormDesignerPart; }
		}		

		#endregion
	}
}
