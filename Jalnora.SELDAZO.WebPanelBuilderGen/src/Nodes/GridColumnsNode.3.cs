using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.GXplorer.Common;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Node declaration
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Columns", false, "GridColumns", InternalNameVisible = true, ChildrenOrdered = false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("GridColumns")]

	// Node implementation
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator, IStandardGridContent, IGridElementContent, IMethodsGenerator
	{
		/// <summary>
		/// The form designer part is taken from the parent, so the new node shares the parent's
		/// designer part.
		/// </summary>
		public GridColumnsNode(BaseDesignerNode parentNode)
			: this(parentNode, (FormDesignerPart)parentNode.FormDesignerPart)
		{
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Rows Per Page")]
		[BaseDesignerNodeVisibleResolver("")]
		public int Page
		{
			get
			{
				return base.GetPropertyValue<int>("Page");
			}
			set
			{
				base.SetPropertyValue("Page", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page")]
		public PagingMode PagingMode
		{
			get { return base.GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		public ScrollBar ScrollBar
		{
			get { return base.GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get { return base.GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowRuntimeColumnSelection
		{
			get { return base.GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		[NodePropertyDefinition(Definition = typeof(AllowRuntimeColumnReorderProperty))]
		public RuntimeColumnReorderValue AllowRuntimeColumnReorder
		{
			get { return AllowRuntimeColumnReorderProperty.Instance.GetValue(this.Attributes); }
			set { AllowRuntimeColumnReorderProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition =typeof(FreezeColumnTitlesProperty))]
		public FreezeColumnTitlesEnum FreezeColumnTitles
		{
			get { return FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes); }
			set { FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(HorizontalScrollProperty))]
		public HorizontalScrollEnum HorizontalScroll
		{
			get { return HorizontalScrollProperty.Instance.GetValue(this.Attributes); }
			set { HorizontalScrollProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition]
		public Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses ConditionalRowClasses
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses>("ConditionalRowClasses"); }
			set { SetPropertyValue("ConditionalRowClasses", value); }
		}

		/// <summary>
		/// Returns the BaseGridNode that contains this column.
		/// Returns null for grids that are not of BaseGridNode type, since grid columns are used from other kind of grids like the GridExportNode from
		/// Work with Plus which has included support for Timeline.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			// This is null when the parent is another grid kind, so callers that need grid
			// settings must handle null.
			return Parent as BaseGridNode;
		}

		/// <summary>
		/// Gets the default value of the properties defined by the implementer, in case the user changes the category of a property.
		/// The property category is specified by specifying in the BaseDesignerNodeDefaultValueResolverAttribute atrribute applied to the property.
		/// </summary>
		/// <param name="propertyName">Property name</param>
		/// <param name="properties">IPropertyBag containing properties related to this object category.</param>
		/// <param name="value">Default value</param>
		/// <returns>True if it has a default value for this property and the category is supported</returns>
		/// <remarks>If this method returns false, the property value remains unchanged.</remarks>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Paging-related defaults come from the shared content-page logic, so these four
			// properties stay consistent with other content pages. The column-selection default
			// comes from the model's designer settings.
			switch (propertyName)
			{
				case "PagingMode":
				case "Page":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);

				case "AllowRuntimeColumnSelection":
					value = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model).AllowRuntimeColumnSelection;
					return true;

				default:
					value = null;
					break;
			}

			// For any unlisted property the value is null, so this returns false and the current
			// property value is left unchanged.
			return value != null;
		}

		/// <summary>
		/// Determines if the property is visible, by default all properties are visible, to change this, the implementer overrides this method and returns the visibility for the property received as parameter.
		/// </summary>
		/// <param name="propertyName">Name of the property</param>
		/// <param name="propertyBag">Property bag containing the properties for this object</param>
		/// <returns>If the property is visible or not</returns>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AllowRuntimeColumnSelection":
				{
					bool gridGeneratesGridSettings = GetParentBaseGridNode()?.GenerateGridSettings == true;
					// The column-selection option is shown whenever the parent grid generates grid
					// settings, or otherwise when the root web form uses the responsive generator.
					// A parent that is not a BaseGridNode counts as not generating grid settings.
					return gridGeneratesGridSettings || (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
				}
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
			}
			// Only the properties listed above have a visibility rule. A new property marked with
			// BaseDesignerNodeVisibleResolver needs a case here, otherwise asking for its
			// visibility throws.
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Indicates whether the FreezeColumnTitles property should be enabled or not.
		/// </summary>
		/// <returns>Returns true if the grid has no infinite scroll and the web form is not responsive, false otherwise.</returns>
		public bool ISEnabledFreezeColumnTitlesProperty()
		{
			// Frozen titles are offered only for a non-responsive form without infinite grid
			// scrolling.
			return !this.HasInfiniteScrollInGrid() && (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
		}

		/// <summary>
		/// Indicates whether the grid has the ScrollBar and from PagingMode properties from the columns set on infinite scroll.
		/// </summary>
		/// <returns>Returns true if the grid has infinite scroll set from columns, false otherwise.</returns>
		public bool HasInfiniteScrollInGrid()
		{
			// Infinite scroll counts only when both settings agree. Infinite paging with any
			// scroll bar other than Grid returns false.
			return PagingMode == PagingMode.InfiniteScrolling && ScrollBar == ScrollBar.Grid;
		}

		public override string ImageName
		{
			get
			{
				return "GridColumns";
			}
		}

		/// <summary>
		/// Gets the available classes from the WebPanel Designer Settings.
		/// </summary>
		public string[] GetAvailableClasses()
		{
			// The setting is a comma-separated list whose entries are trimmed, so "A, B" gives
			// ["A","B"]. An empty segment such as the middle of "A,,B" still yields an empty
			// entry.
			return ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
		}

		public IFilterContext GetFilterContext()
		{
			return Parent as IFilterContext;
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Under a multiple-selection grid only actions and variables may be children. The
			// early yield break keeps attribute and SDT columns out of that list.
			if (Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(VariableNode);
				yield break;
			}

			// A GridNode bound to an SDT or business component offers SDT item columns in place of
			// attribute columns. Variables and actions are allowed in both cases.
			if (Parent is GridNode && ((GridNode)Parent).SdtOrBC != null)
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

		#region Autogenerate columns from attributes

		/// <summary>
		/// Infers the columns of the grid from the attributes in the data providers of the grid
		/// </summary>
		/// <param name="candidateAttributes">Candiates to be columns of the grid.</param>
		/// <param name="fieldsType">Indicates if the fields follows the variable GridContent type or the Item type</param>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, GridFieldsType fieldsType)
		{
			// A null or empty candidate list adds no columns.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (var att in candidateAttributes)
				{
					AddAttribute(att, fieldsType);
				}
			}
		}

		private void AddAttribute(AbstractAttribute att, GridFieldsType fieldsType)
		{
			BaseDesignerNode gridColumn;
			// The fields type decides the kind of column: a variable, an SDT item, or otherwise a
			// column bound directly to an attribute.
			if (fieldsType == GridFieldsType.Variable)
			{
				VariableNode varNode = new VariableNode(this, (FormDesignerPart)FormDesignerPart);
				varNode.BasedOn = att.BasedOn;
				varNode.Visible = att.VisibleDefault;
				varNode.CandidateInternalName = att.Name;
				// The load flags record where the variable's value comes from. A grid can set both
				// when it has a base transaction and a data provider.
				BaseGridNode gridNode = Parent as BaseGridNode;
				if (gridNode.BaseTrn != null)
				{
					varNode.LoadFromAttribute = true;
				}
				if (gridNode.DataProvider != null)
				{
					varNode.LoadFromDataProvider = true;
				}
				gridColumn = varNode;
			}
			else if (fieldsType == GridFieldsType.StructItem)
			{
				SDTVariableNode sdtVarNode = new SDTVariableNode(this, (FormDesignerPart)FormDesignerPart);
				sdtVarNode.Field = att.Name;
				sdtVarNode.Visible = att.VisibleDefault;
				sdtVarNode.CandidateInternalName = att.Name;
				gridColumn = sdtVarNode;
			}
			else
			{
				// In attribute mode only candidates based on an attribute become columns. Any
				// other candidate is silently skipped.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode attNode = new AttributeNode(this, (FormDesignerPart)FormDesignerPart);
					attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attNode.Visible = att.VisibleDefault;
					gridColumn = attNode;
				}
				else 
				{
					// not based on attribute: don't add node for this case
					return;
				}
			}
			// Columns are appended in the order of the candidate list.
			AddNewChild(gridColumn);
		}
		#endregion

		#region IWebFormGenerator

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Markup is concatenated in child order. Children that do not generate web form markup
			// contribute nothing.
			foreach (var child in Children.OfType<IWebFormGenerator>())
			{
				sb.Append(child.GetWebForm(webFormPart));
			}
			return sb.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			foreach (var child in Children.OfType<IAbstractWebFormGenerator>())
			{
				sb.Append(child.GetAbstractWebForm(webFormPart));
			}
			return sb.ToString();
		}

		#endregion

		/// <summary>
		/// Defines the method parameters to be generated.
		/// Warning: It is very important to use the same parametes definition that is used in the methods and triggers that are generated by the node (RegenMethodParameters)
		/// This is necessary so that methods with parameters can recognize when they have to regenerate that code.
		/// </summary>
		/// <param name="method">Method definition that defines the parameters that we have to get.</param>
		/// <returns>Returns the string with the parameters that are used to generate the method specified by the MethodDef attribute.</returns>
		string IMethodsGenerator.GetMethodParameters(MethodDefAttribute method)
		{
			// No parameters are declared for the generated method, which keeps its signature the
			// same on every regeneration.
			return null;
		}

		/// <summary>
		/// Defines if a concrete method defined by the attribute should keep the user code whenever
		/// we regenerate that method.
		/// </summary>
		/// <param name="method">Method definition from which we have to check if the user code has to be kept. It uses its internal name to find the code into the object.</param>
		/// <returns>Returns true if the concrete method should keep the user's code, false if it doesn't have to keep it.</returns>
		bool IMethodsGenerator.KeepUserParameters(MethodDefAttribute method)
		{
			// Returning false means the generated switch-view code is not kept as user code when
			// the method is regenerated.
			return false;
		}

		[BaseDesignerNodeMethodImplementer("SwitchToGridView")]
		public string GenerateSwitchGridViewCode()
		{
			// Without alternate content views there is nothing to toggle, so null is returned and
			// no event code is produced.
			if (!GetParentOfType<ICollectionView>(this).HasAlternateContentViews())
				return null;

			StringBuilder sb = new StringBuilder();

			// The code switches on the view-selector variable derived from this node's internal
			// name, using the options offered by the enclosing collection view.
			this.AddSwitchGridViewCode(this.InternalName.ViewSelectorVariableName(), GetParentOfType<ICollectionView>(this).GetAvailableContentViewOptions(), sb);

			return sb.ToString();
		}

		// ---------------------------------------------------------------------------

		public override int GetHelpPageId()
		{
			return 20551;
		}

		#region IGridElementContent Members

		/// <summary>
		/// Grid view content has no security condition of its own, so it is always available when
		/// its view is active.
		/// </summary>
		bool IGridElementContent.HasSecurity { get { return false; } }

		string IGridElementContent.GetOnActiveViewSecurityCondition()
		{
			return null;
		}

		string IGridElementContent.GetCode()
		{
			return this.InternalName;
		}

		Jalnora.Genexus.Common.Objects.Image IGridElementContent.GetButtonImage()
		{
			return Jalnora.SELDAZO.Common.Entities.GlobalSettings.GetGridViewImage(this.Model);
		}

		string IGridElementContent.GetContainerControlName()
		{
			// The container is the parent's main responsive table control, named through the
			// parent node's ids.
			return ((BaseDesignerNode)this.Parent).GetControlNameFromId("MainGridResponsiveTable");
		}

		/// <summary>
		/// These are the grid controls tied to the grid view, returned in a fixed order: paging,
		/// settings, left-associated actions, then right-associated actions. Each one appears only
		/// if the grid generates it.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();

			if (gridNode.ShouldGeneratePaging())
			{
				yield return gridNode.InternalName.PagingControlContainerName();
			}
			if (gridNode.ShouldGenerateGridSettings())
			{
				yield return gridNode.InternalName.SettingsControlContainerName();
			}
			if (gridNode.HasActionWithPosition("Grid-Associated (Left)"))
			{
				yield return gridNode.GetControlNameFromId(ActionsNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
			}
			if (gridNode.HasActionWithPosition("Grid-Associated (Right)"))
			{
				yield return gridNode.GetControlNameFromId(ActionsNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
			}
		}

		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}

		#endregion

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// This node declares no variables of its own.
			yield break;
		}

		#region IStandardGridContent Members
		IEnumerable<IStandardGridColumn> IStandardGridContent.Columns
		{
			get
			{
				// Cast is unchecked until enumeration. Every child must implement
				// IStandardGridColumn, or enumerating the columns throws InvalidCastException.
				return Children.Cast<IStandardGridColumn>();
			}
		}
		#endregion

		#region IContentPageProperties Members

		FormDesignerPart IContentPageProperties.FormDesignerPart => (FormDesignerPart)FormDesignerPart;

		#endregion
	}
}
