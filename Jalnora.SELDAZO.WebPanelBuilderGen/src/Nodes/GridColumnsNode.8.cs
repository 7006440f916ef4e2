using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Exceptions;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.UDM.Designers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.LanviRa.Utils.UDM.Gui;
using Jalnora.SELDAZO.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.ObjectGenerators;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, GridColumns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[IconDef("GridColumns", "LanviRa.Resources.Icons, GridColumns", typeof(LanviRa.Resources.Icons))]
	public partial class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator, IStandardGridContent, IGridElementContent
	{
		public GridColumnsNode(BaseDesignerNode parentNode)
			: this(parentNode, (FormDesignerPart)parentNode.FormDesignerPart)
		{
		}

		#region Properties

		/// <summary>
		///   Gets or sets the Page property for this object.
		/// </summary>
		/// <value>The Page property value.</value>
		[NodePropertyDefinition]
		[System.ComponentModel.Description("Rows Per Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		public int Page
		{
			get
			{
				return GetPropertyValue<int>("Page");
			}

			set
			{
				SetPropertyValue("Page", value);
			}
		}

		/// <summary>
		///   Gets or sets the PagingMode property for this object.
		/// </summary>
		/// <value>The PagingMode property value.</value>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
			get
			{
				return GetPropertyValue<PagingMode>("PagingMode");
			}

			set
			{
				SetPropertyValue("PagingMode", value);
			}
		}

		/// <summary>
		///   Gets or sets the ScrollBar property for this object.
		/// </summary>
		/// <value>The ScrollBar property value.</value>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get
			{
				return GetPropertyValue<ScrollBar>("ScrollBar");
			}

			set
			{
				SetPropertyValue("ScrollBar", value);
			}
		}

		/// <summary>
		///   Gets or sets the PageOptions property for this object.
		/// </summary>
		/// <value>The PageOptions property value.</value>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get
			{
				return GetPropertyValue<string>("PageOptions");
			}

			set
			{
				SetPropertyValue("PageOptions", value);
			}
		}

		/// <summary>
		///   Gets or sets the AllowRuntimeColumnSelection property for this object.
		/// </summary>
		/// <value>The AllowRuntimeColumnSelection property value.</value>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowRuntimeColumnSelection
		{
			get
			{
				return this.GetPropertyValue<bool>("AllowRuntimeColumnSelection");
			}
			set
			{
				this.SetPropertyValue("AllowRuntimeColumnSelection", value);
			}
		}

		/// <summary>
		///   Gets or sets the AllowRuntimeColumnReorder property for this object.
		/// </summary>
		/// <value>The AllowRuntimeColumnReorder property value.</value>
		[NodePropertyDefinition(Definition = typeof(AllowRuntimeColumnReorderProperty))]
		public RuntimeColumnReorderValue AllowRuntimeColumnReorder
		{
			get
			{
				return AllowRuntimeColumnReorderProperty.Instance.GetValue(Attributes);
			}
			set
			{
				AllowRuntimeColumnReorderProperty.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		///   Gets or sets the FreezeColumnTitles property for this object.
		/// </summary>
		/// <value>The FreezeColumnTitles property value.</value>
		[NodePropertyDefinition(Definition = typeof(FreezeColumnTitlesProperty))]
		public FreezeColumnTitlesEnum FreezeColumnTitles
		{
			get
			{
				return FreezeColumnTitlesProperty.Instance.GetValue(Attributes);
			}
			set
			{
				FreezeColumnTitlesProperty.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		///   Gets or sets the HorizontalScroll property for this object.
		/// </summary>
		/// <value>The HorizontalScroll property value.</value>
		[NodePropertyDefinition(Definition = typeof(HorizontalScrollProperty))]
		public HorizontalScrollEnum HorizontalScroll
		{
			get
			{
				return HorizontalScrollProperty.Instance.GetValue(Attributes);
			}
			set
			{
				HorizontalScrollProperty.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		///   Gets or sets the ConditionalRowClasses property for this object.
		/// </summary>
		/// <value>The ConditionalRowClasses property value.</value>
		[NodePropertyDefinition]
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
		#endregion
		
		#region Public methods

		/// <summary>
		/// Gets the parent base grid node.
		/// </summary>
		/// <returns>Parent BaseGridNode, null if not.</returns>
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		/// <summary>
		/// Gets the value of default properties.
		/// </summary>
		/// <param name="propertyName">The property name.</param>
		/// <param name="properties">The property bag.</param>
		/// <param name="value">The property value.</param>
		/// <returns>Returns true if the property have a default value, otherwise returns false.</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);

				case "AllowRuntimeColumnSelection":
					// The default comes from the designer settings of the model, not from the
					// node.
					value = WebPanelDesignerSettings.Get(((KBObjectPart)FormDesignerPart).Model).AllowRuntimeColumnSelection;
					break;

				default:
					value = null;
					break;
			}

			// A default exists only when a value was set; a null from the settings also reports no
			// default.
			return value != null;
		}

		/// <summary>
		/// Gets the values of visible properties.
		/// </summary>
		/// <param name="propertyName">The property name.</param>
		/// <param name="propertyBag">The property bag.</param>
		/// <returns>Returns true if the property is visible, otherwise returns false.</returns>
		/// <exception cref="Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException">  Missing implemented property '{0}' in {1}.</exception>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case "AllowRuntimeColumnSelection":
					// Visible whenever the grid generates its settings control; otherwise only for
					// the abstract GeneXus generator.
					if (this.GetParentBaseGridNode().GenerateGridSettings)
					{
						return true;
					}
					else
					{
						return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus_Abstract;
					}

				default:
					// Every property with a visible resolver must be handled here, or rendering
					// its visibility throws.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Checks if the Freeze Columns property is enabled.
		/// </summary>
		/// <returns>Returns true if the result is positive, otherwise returns false.</returns>
		public bool ISEnabledFreezeColumnTitlesProperty()
		{
			// Frozen titles are offered only for the K2BA generator and not when the grid scrolls
			// infinitely inside itself.
			return !HasInfiniteScrollInGrid() && (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus_K2BA;
		}

		/// <summary>
		/// Checks if the Grid has Infinite Scroll.
		/// </summary>
		/// <returns>Returns true if the result is positive, otherwise returns false.</returns>
		public bool HasInfiniteScrollInGrid()
		{
			// Infinite scrolling alone is not enough; the scroll bar must also belong to the grid.
			return this.PagingMode == PagingMode.InfiniteScrolling && this.ScrollBar == ScrollBar.Grid;
		}

		/// <summary>
		/// Gets the image name.
		/// </summary>
		/// <value>The image name.</value>
		public override string ImageName
		{
			get
			{
				return "GridColumns";
			}
		}

		/// <summary>
		/// Gets the available classes from the settings.
		/// </summary>
		/// <returns>List of classes.</returns>
		public string[] GetAvailableClasses()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			// Settings hold a comma-separated list; each item is trimmed, so "a, b" yields "a" and
			// "b". Empty items are kept as empty strings.
			return settings.AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
		}
		
		private GridNode GridNode
		{
			get
			{
				// Throws if the parent is not a GridNode, which every member using this property
				// relies on.
				return (GridNode)this.Parent;
			}
		}


		#endregion

		#region Protected methods

		protected override IEnumerable<System.Type> GetSupportChildsTypes()
		{
			// Under a multiple-selection grid only actions, action groups and variables may be
			// added, so attribute and SDT columns are never offered there.
			if (((BaseDesignerNode)Parent).Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(VariableNode);
				yield break;
			}

			// An SDT-based grid takes SDT fields as columns instead of attributes; the two kinds
			// never appear together in the offered types.
			if ((Parent as GridNode).GridSDT != null)
			{
				yield return typeof(SDTVariableNode);
			}
			else
			{
				yield return typeof(AttributeNode);
			}
			yield return typeof(VariableNode);
			yield return typeof(ActionNode);
			yield return typeof(ActionGroupNode);
		}

		/// <summary>
		/// Infers the grid content from attributes.
		/// </summary>
		/// <param name="candidateAttributes">The candidate attributes.</param>
		/// <param name="useAttributes">if set to <c>true</c> [use attributes].</param>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds no columns.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, useAttributes);
				}
			}
		}

		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			// For an SDT-based grid every candidate becomes an SDT field column, and useAttributes
			// is ignored.
			if ((Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode collectionNode = new SDTVariableNode(this, (FormDesignerPart)FormDesignerPart);
				collectionNode.SDT = (Parent as BaseGridNode).GridSDT;
				collectionNode.CandidateInternalName = att.CandidateInternalName;
				collectionNode.Field = att.Field;
				AddNewChild(collectionNode);
			}
			else
			{
				// Without attributes each candidate becomes a variable based on it, named after
				// the attribute.
				if (!useAttributes)
				{
					VariableNode var = new VariableNode(this, (FormDesignerPart)FormDesignerPart);
					var.BasedOn = att.BasedOn;
					var.Visible = att.VisibleDefault;
					var.CandidateInternalName = att.Name;
					// Both load flags can be set at once when the grid has a base transaction and
					// a data provider.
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
				else
				{
					// Only candidates based on an attribute become attribute columns; any other
					// candidate is skipped with no node added.
					if (att.BasedOn.BasedOn == BasedOnType.Attribute)
					{
						var node = new AttributeNode(this, (FormDesignerPart)FormDesignerPart);
						node.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						node.Visible = att.VisibleDefault;
						AddNewChild(node);
					}
				}
			}

		}
		#endregion

		#region Public web form methods

		/// <summary>
		/// Gets the web form.
		/// </summary>
		/// <param name="webFormPart">The web form part.</param>
		/// <returns>Returns the WebForm code.</returns>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder ret = new StringBuilder();
			foreach (BaseDesignerNode child in Children)
			{
				// Every child must implement IWebFormGenerator, or this cast throws; the allowed
				// child types are expected to keep that true.
				IWebFormGenerator generator = (IWebFormGenerator)child;
				ret.Append(generator.GetWebForm(webFormPart));
			}
			return ret.ToString();
		}

		/// <summary>
		/// Gets the abstract web form.
		/// </summary>
		/// <param name="webFormPart">The web form part.</param>
		/// <returns>Returns the Abstract WebForm code.</returns>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder ret = new StringBuilder();
			// Here children without an abstract generator are skipped instead of cast, so the
			// output holds only those that emit abstract markup.
			foreach (IAbstractWebFormGenerator child in Children.OfType<IAbstractWebFormGenerator>())
			{
				ret.Append(child.GetAbstractWebForm(webFormPart));
			}
			return ret.ToString();
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Gets the help page id.
		/// </summary>
		/// <returns>Returns the help page id.</returns>
		public override int GetHelpPageId()
		{
			return 20551;
		}
		#endregion

		#region IGridElementContent implementation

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
			return (string)GridNode.InternalName;
		}

		Jalnora.Genexus.Common.Objects.Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GetGridViewImage((KBModel)Model);
		}

		string IGridElementContent.GetContainerTableName()
		{
			return ControlNames.GetMainGridContainer((string)GridNode.InternalName);
		}

		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			// The order of yields sets the order of related controls: paging, settings, then left
			// and right action regions.
			if (GridNode.ShouldGeneratePaging()) yield return IGridExtensions.PagingControlContainerName((string)GridNode.InternalName);
			if (GridNode.ShouldGenerateGridSettings()) yield return IGridExtensions.SettingsControlContainerName((string)GridNode.InternalName);
			// Without an actions container no action regions are listed, and HasActionWithPosition
			// is not reached.
			if (GridNode.IWebFormActionsContainer == null) yield break;
			if (this.HasActionWithPosition("Grid-Associated (Left)")) yield return GridNode.GetControlNameFromId((string)GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
			if (this.HasActionWithPosition("Grid-Associated (Right)")) yield return GridNode.GetControlNameFromId((string)GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
		}

		public bool HasActionWithPosition(string region)
		{
			// A region counts as used when it holds an action or an export generator that will be
			// generated at that position.
			if (((ActionsNode)GridNode.IWebFormActionsContainer).HasActionWithPosition(region)) return true;
			return ((ImportExportGenerators)GridNode.ExportGenerators).List.Where(g => g.ShouldBeGenerated).FirstOrDefault(x => x.Position == region) != null;
		}

		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}
		#endregion

		#region IVariablesGenerator implementation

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
				// Every child is assumed to be a standard grid column; a child of another type
				// makes the cast throw during enumeration.
				return Children.Cast<IStandardGridColumn>();
			}
		}

		#endregion

		#region IContentPageProperties Members

		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get
			{
				return (FormDesignerPart)this.FormDesignerPart;
			}
		}

		#endregion
	}
}
