/*
 * Represents the column list of a grid in the web panel designer. Paging and runtime-column
 * properties are stored through the base property bag. Default values and visibility for the
 * paging properties are delegated to ContentPagePropertiesBasicFunctions, while the runtime-column
 * default comes from the designer settings of the model. Child column nodes are created from
 * candidate attributes, and their kind depends on whether the parent grid is bound to an SDT. Web
 * form output is the concatenated output of the children. The grid-element members take names and
 * control identifiers from the parent GridNode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using System.ComponentModel;
using SELDAZO = Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Properties;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts;
using A = Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The node expects a grid node as its parent. The GridNode property casts Parent directly, and
	/// several members dereference Parent as a grid without a null check.
	/// </summary>
	[NodeDefinition("Columns",
		false,
		"LanviRa.Resources.Icons, Columns",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses
	{
		[NodePropertyDefinition]
		[Description("Rows Per Page")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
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
		public Common.Types.ConditionalThemeClasses ConditionalRowClasses
		{
			get { return GetPropertyValue<Common.Types.ConditionalThemeClasses>("ConditionalRowClasses"); }
			set { SetPropertyValue("ConditionalRowClasses", value); }
		}

		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		/// <summary>
		/// Returns true only when it supplies a default. AllowRuntimeColumnSelection reads the
		/// model's WebPanelDesignerSettings, and the four paging properties get their result from
		/// ContentPagePropertiesBasicFunctions.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				value = WebPanelDesignerSettings.Get(((SELDAZO.FormDesignerPart)this.FormDesignerPart).Model).AllowRuntimeColumnSelection;
				return true;
			}
			else if (propertyName == "Page" || propertyName == "PageOptions" || propertyName == "PagingMode" || propertyName == "ScrollBar")
				return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
			// Nothing above assigns value on this path, so any other property name returns false
			// with a null value.
			return value != null;
		}

		/// <summary>
		/// Unlike GetDefaultValue, a property name without a resolver throws a
		/// WebPanelDesignerException that names the property and this node's path, instead of
		/// answering false.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Page" || propertyName == "PageOptions" || propertyName == "PagingMode" || propertyName == "ScrollBar")
			{
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated setting and trims each entry. For example, " Red, Blue
			// ,Green" yields Red, Blue, Green, while "a,,b" keeps an empty middle entry.
			return ((SELDAZO.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(new char[] { ',' }).Select(s => s.Trim()).ToArray();
		}

		private GridNode GridNode
		{
			get { return (GridNode)this.Parent; }
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// A grid nested inside a MultipleSelectionNode allows only actions, combos and
			// variables. No attribute or SDT-variable columns are offered there.
			if (this.Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
				yield break;
			}
			// The first column type depends on the grid binding: attribute columns for a plain
			// grid, SDT variable columns when GridSDT is set.
			if ((this.Parent as GridNode).GridSDT == null)
				yield return typeof(AttributeNode);
			else
				yield return typeof(SDTVariableNode);
			yield return typeof(VariableNode);
			yield return typeof(ActionNode);
			yield return typeof(ComboNode);
		}
		
		internal void InferGridContentFromAttributes(List<A.AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// The null check avoids iterating a null list. Candidates are added in list order, so
			// the columns appear in that order.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (A.AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, useAttributes);
				}
			}
		}

		/// <summary>
		/// Picks one of three child kinds in a fixed priority. An SDT-bound grid always gets an
		/// SDTVariableNode, whatever useAttributes says. Otherwise useAttributes chooses between an
		/// AttributeNode and a VariableNode.
		/// </summary>
		private void AddAttribute(A.AbstractAttribute att, bool useAttributes)
		{
			SDTVariableNode gridSdtVar;
			VariableNode varNode;
			AttributeNode attNode;

			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				gridSdtVar = new SDTVariableNode(this, (SELDAZO.FormDesignerPart)this.FormDesignerPart);
				gridSdtVar.SDT = (Parent as BaseGridNode).GridSDT;
				gridSdtVar.CandidateInternalName = att.CandidateInternalName;
				gridSdtVar.Field = att.Field;

				AddNewChild(gridSdtVar);
				return;
			}

			if (useAttributes)
			{
				// Candidates not based on an attribute add no child at all when useAttributes is
				// true.
				if (att.BasedOn.BasedOn == A.Types.BasedOnType.Attribute)
				{
					attNode = new AttributeNode(this, (SELDAZO.FormDesignerPart)this.FormDesignerPart);
					// The attribute is referenced by the candidate's object key, not copied by
					// name.
					attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attNode.Visible = att.VisibleDefault;

					AddNewChild(attNode);
				}
				return;
			}

			varNode = new VariableNode(this, (SELDAZO.FormDesignerPart)this.FormDesignerPart);
			varNode.BasedOn = att.BasedOn;
			varNode.Visible = att.VisibleDefault;
			varNode.CandidateInternalName = att.Name;

			// Both load flags are set independently, so a grid with both a base transaction and a
			// data provider marks the variable for both.
			if ((Parent as BaseGridNode).BaseTrn != null)
				varNode.LoadFromAttribute = true;

			if ((Parent as BaseGridNode).DataProvider != null)
				varNode.LoadFromDataProvider = true;

			AddNewChild(varNode);
		}

        public string GetWebForm(WebFormPart webFormPart)
        {
			StringBuilder sb = new StringBuilder();
			
			// The foreach casts each child to IWebFormGenerator, so a child without that interface
			// throws InvalidCastException. The markup follows child order.
			foreach (IWebFormGenerator item in this.Children)
            {
                sb.Append(item.GetWebForm(webFormPart));
            }
			return sb.ToString();
		}

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
			StringBuilder sb = new StringBuilder();

			// The same casting and ordering rule applies here for the abstract form.
			foreach (IAbstractWebFormGenerator item in this.Children)
            {
                sb.Append(item.GetAbstractWebForm(webFormPart));
            }
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20551;
		}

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
            // The content's code is the parent grid's internal name, which the container name
            // below also uses.
            return this.GridNode.InternalName;
        }

        Jalnora.Genexus.Common.Objects.Image IGridElementContent.GetButtonImage()
        {
            return GlobalSettings.GridViewImage;
        }

        string IGridElementContent.GetContainerTableName()
        {
            return ControlNames.GetMainGridContainer(this.GridNode.InternalName);
        }

        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
        {
            // Names are yielded in a fixed order: paging container, settings container, then the
            // left and right grid-associated action regions. Each is yielded only when applicable,
            // so the sequence can be empty.
            if (this.GridNode.ShouldGeneratePaging())
                yield return Jalnora.SELDAZO.Common.Grid.PagingControlContainerName(GridNode.InternalName);
            if (this.GridNode.ShouldGenerateGridSettings())
                yield return Jalnora.SELDAZO.Common.Grid.SettingsControlContainerName(GridNode.InternalName);

            if (GridNode.IWebFormActionsContainer != null)
            {
                // The control name comes from the internal name of the action region, resolved
                // through the parent grid.
                if (GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Left)"))
                    yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));

                if (GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Right)"))
                    yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
            }
        }

        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Exposes the base FormDesignerPart as the designer-specific type. The cast throws if the
        /// part is of another type.
        /// </summary>
        SELDAZO.FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            get { return (SELDAZO.FormDesignerPart)this.FormDesignerPart;  }
        }
    }
}
