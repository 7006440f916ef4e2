/*
 * Models the column set of a web panel grid in the designer. Its paging, column-selection and
 * row-class properties are stored in the node's property bag. Default values and visibility are
 * resolved here: the paging keys are handed to ContentPagePropertiesBasicFunctions, which receives
 * this node through IContentPageProperties. InferGridContentFromAttributes turns candidate
 * attributes into child column nodes, choosing SDT field, attribute or variable nodes from the
 * parent grid's state and the caller's flag. Web form markup is built by concatenating what each
 * child generates, in child order. The IGridElementContent members describe the grid view to its
 * container and assume the parent is a GridNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region GridColumnsNode

	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses
	{
		/// <summary>
		/// Stored under the key "Page"; GetDefaultValue and IsVisibleProperty send this key to the
		/// shared paging helper.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Rows Per Page")]
		public int Page
		{
			get
			{ return GetPropertyValue<int>("Page"); }
			set
			{ SetPropertyValue("Page", value); }
		}
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
			get
			{ return GetPropertyValue<PagingMode>("PagingMode"); }
			set
			{ SetPropertyValue("PagingMode", value); }
		}
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get
			{ return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set
			{ SetPropertyValue("ScrollBar", value); }
		}
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get
			{ return GetPropertyValue<string>("PageOptions"); }
			set
			{ SetPropertyValue("PageOptions", value); }
		}
		/// <summary>
		/// Its default comes from the model's WebPanelDesignerSettings, not from the shared paging
		/// helper.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowRuntimeColumnSelection
		{
			get
			{ return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set
			{ SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}
		/// <summary>
		/// GetDefaultValue has no case for this key, so it reports no default and a null value.
		/// </summary>
		[NodePropertyDefinition()]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get
			{ return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
			set
			{ SetPropertyValue("ConditionalRowClasses", value); }
		}

		/// <summary>
		/// Uses a soft cast, so it returns null when the parent is not a BaseGridNode, unlike the
		/// GridNode property below.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}
		/// <summary>
		/// Returns true and fills value when this node supplies the default. Any name it does not
		/// handle gives false and null, so the caller falls back to its own default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "AllowRuntimeColumnSelection":
					value = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model).AllowRuntimeColumnSelection;
                    return true;
				default:
					switch (propertyName)
					{
						case "Page":
						case "PageOptions":
						case "PagingMode":
						case "ScrollBar":
							return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
						default:
							value = null;
							return false;
					}
			}
		}
		/// <summary>
		/// Resolves only the four paging keys. Any other name throws WebPanelDesignerException
		/// naming the property and this node's path, so a property given a visibility resolver must
		/// also be listed here.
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
				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		public string[] GetAvailableClasses()
		{
            // Splits the settings' comma-separated class list and trims each entry; for example
            // "Odd , Even" yields "Odd" and "Even".
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(new char[] { ',' }).Select(s => s.Trim()).ToArray();
		}

		/// <summary>
		/// Hard cast: throws InvalidCastException when the parent is not a GridNode. All
		/// IGridElementContent members go through it.
		/// </summary>
		private GridNode GridNode { get { return (GridNode)this.Parent; } }
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// When the grandparent is a multiple-selection node, only action, combo and variable
			// children are allowed; attribute and SDT field columns are excluded.
			if (this.Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
				yield break;
			}
			// A grid bound to an SDT takes SDT field columns in place of attribute columns;
			// variables, actions and combos are allowed either way.
			if ((this.Parent as GridNode).GridSDT != null)
				yield return typeof(SDTVariableNode);
			else
				yield return typeof(AttributeNode);
			yield return typeof(VariableNode);
			yield return typeof(ActionNode);
			yield return typeof(ComboNode);
		}

		/// <summary>
		/// A null or empty list adds nothing. Otherwise each candidate is passed to AddAttribute in
		/// list order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute att in candidateAttributes)
				{
					this.AddAttribute(att, useAttributes);
				}
			}
		}
		/// <summary>
		/// Precedence: an SDT-bound grid always gets an SDT field node whatever useAttributes says.
		/// Otherwise attribute mode adds an attribute node, and the remaining case adds a variable
		/// node.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			if (((BaseGridNode)this.Parent).GridSDT != null)
			{
				SDTVariableNode sdtVariable;
				sdtVariable = new SDTVariableNode(this, this.FormDesignerPart);
				sdtVariable.SDT = ((BaseGridNode)this.Parent).GridSDT;
				sdtVariable.CandidateInternalName = att.CandidateInternalName;
				sdtVariable.Field = att.Field;
				this.AddNewChild(sdtVariable);
				return;
			}
			if (useAttributes)
			{
				// In attribute mode, a candidate not based on an attribute is dropped and no child
				// is added for it.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode attr;
					attr = new AttributeNode(this, this.FormDesignerPart);
					attr.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attr.Visible = att.VisibleDefault;
					this.AddNewChild(attr);
				}
				return;
			}
			VariableNode variable;
			variable = new VariableNode(this, this.FormDesignerPart);
			variable.BasedOn = att.BasedOn;
			variable.Visible = att.VisibleDefault;
			variable.CandidateInternalName = att.Name;
			// Both load flags are set when the grid has both a base transaction and a data
			// provider.
			if (((BaseGridNode)this.Parent).BaseTrn != null)
				variable.LoadFromAttribute = true;
			if (((BaseGridNode)this.Parent).DataProvider != null)
				variable.LoadFromDataProvider = true;
			this.AddNewChild(variable);
		}
		/// <summary>
		/// Every child must implement IWebFormGenerator, or the cast in the foreach throws. Outputs
		/// are joined with no separator.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			foreach (IWebFormGenerator generator in this.Children)
			{
				builder.Append(generator.GetWebForm(webFormPart));
			}
			return builder.ToString();
		}
		/// <summary>
		/// Same pattern as GetWebForm, but every child must implement IAbstractWebFormGenerator.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			foreach (IAbstractWebFormGenerator generator in this.Children)
			{
				builder.Append(generator.GetAbstractWebForm(webFormPart));
			}
			return builder.ToString();
		}
		#region IHelpSystem Members
		public override int GetHelpPageId()
		{
			return 20551;
		}
		#endregion
		#region IGridElementContext

		/// <summary>
		/// Grid columns add no security: HasSecurity is false and the condition is null.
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
			return Jalnora.SELDAZO.Common.Entities.GlobalSettings.GridViewImage;
		}
		string IGridElementContent.GetContainerTableName()
		{
			return LanviRa.Utils.ControlNames.GetMainGridContainer(this.GridNode.InternalName);
		}

		/// <summary>
		/// Yields the paging container, then the settings container, then the left and right action
		/// regions, in that order. With no actions container it stops after the settings check. A
		/// non-null container is cast to ActionsNode.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			if (this.GridNode.ShouldGeneratePaging())
				yield return Jalnora.SELDAZO.Common.Grid.PagingControlContainerName(this.GridNode.InternalName);
			if (this.GridNode.ShouldGenerateGridSettings())
				yield return Jalnora.SELDAZO.Common.Grid.SettingsControlContainerName(this.GridNode.InternalName);
			if (this.GridNode.IWebFormActionsContainer == null)
				yield break;
			if (((ActionsNode)this.GridNode.IWebFormActionsContainer).HasActionWithPosition("Grid-Associated (Left)"))
				yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
			if (((ActionsNode)this.GridNode.IWebFormActionsContainer).HasActionWithPosition("Grid-Associated (Right)"))
				yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
		}
		/// <summary>
		/// Adds no code when the view becomes active.
		/// </summary>
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb) { }
		#endregion

		#region IContentPageProperties Members

		/// <summary>
		/// Exposes the base FormDesignerPart so the shared paging helpers can read the designer
		/// settings.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return this.FormDesignerPart; }
		}
		#endregion
	}
	#endregion
}
