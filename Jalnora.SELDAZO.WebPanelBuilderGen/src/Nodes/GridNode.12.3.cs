/*
 * Acts as the designer node for a grid control: it wires part and attribute change events, builds
 * the property descriptors its child controls show, adjusts column nodes as they are added, and
 * declares the grid's methods. Attribute changes and five part events all end in
 * VariablesAndEvents_Changed, so the generated variables and events are rebuilt whenever grid
 * settings move. The grid's variable nodes are gathered in one filtered list, and the variable,
 * selected-variable and definition queries all walk that list. For .NET targets it also emits one
 * entity type per column plus a grid metadata type whose field properties are numbered up to a
 * fixed length.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;

using LanviRa.Resources;

using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Framework.Storage;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.Common.Framework;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.SearchAndSelect;
using Jalnora.SELDAZO.ObjectDesigner.SearchAndSelect.Engines;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.GXplorer.Common.Nodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Utils;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.Genexus.Common.Types;
using Jalnora.Common.Beautifier;
using Jalnora.SELDAZO.Widgets.Grid;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Widgets;
using SELDAZO.Packages.Editors.UI.Services;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Common;
using Jalnora.Common.Controls;
using Jalnora.Common.Controls.OptionDialog;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using static Jalnora.SELDAZO.ObjectDesigner.Generator.GenerationContext;
using static Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelBuilderGenerationPackage;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Node del Grid.
	/// </summary>
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name",
	CaptionProperties = "InternalName"
	, ManagesChildrenSet = true)]

	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PublicAndPrivate, "SELDAZOSelectColumns{InternalName}")]
	[ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PublicAndPrivate, "ExtendedGridUC_{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PublicAndPrivate, "ExportToCsv_{InternalName}")]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PublicAndPrivate, "ImportFromCsvControl_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PublicAndPrivate, "ExtendedGridUC_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PublicAndPrivate, "Export_{InternalName}")]

	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicAndPrivate, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicAndPrivate, "'Export_{InternalName}'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicAndPrivate, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicAndPrivate, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicAndPrivate, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicAndPrivate, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicAndPrivate, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicAndPrivate, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicAndPrivate, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicAndPrivate, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]

	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PublicAndPrivate, "ColumnFilterSections_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PublicAndPrivate, "FreezeColumnTitlesContainer_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]

	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Subscribes to attribute changes and forces the Visible custom property to true before
		// the base load runs. The five part subscriptions happen only when Part is non-null and
		// reports IsLoaded; otherwise those part changes will not trigger a variable and event
		// refresh.
		public override void BeginLoad()
		{
			base.AttributeChange += new EventHandler<BaseNodeAttribveChangeEventArgs>(GridNode_AttributeChange);
			// Overwrites any Visible value already stored in the custom properties on every load.
			m_customProperties[ControlPropertyKeys.VisibleKEY.ToString()] = true;

			base.BeginLoad();
			FormatColumnControlValues();
			// The null-conditional yields null for a missing part, and null == true is false, so a
			// null Part skips the block instead of throwing.
			if(this.Part?.IsLoaded == true)
			{
				this.Part.FreezeColumnTitlesChange += Part_FreezeColumnTitlesChange;
				this.Part.ShowSelectedColumnsChange += Part_ShowSelectedColumnsChange;
				this.Part.AlternateForSecondaryColumnOrderChange += Part_AlternateForSecondaryColumnOrderChange;
				this.Part.ExportableChange += Part_ExportableChange;
				this.Part.ErrorHandlerChange += Part_ErrorHandlerChange;
			}
		}

		// This handler and the four below all do the same thing: any change to error handling,
		// frozen titles, selected columns, secondary column order or exportability regenerates the
		// node's variables and events.
		void Part_ErrorHandlerChange(object sender, EventArgs e)
		{
			VariablesAndEvents_Changed();
		}

		void Part_FreezeColumnTitlesChange(object sender, EventArgs e)
		{
			VariablesAndEvents_Changed();
		}

		void Part_ShowSelectedColumnsChange(object sender, EventArgs e)
		{
			VariablesAndEvents_Changed();
		}

		void Part_AlternateForSecondaryColumnOrderChange(object sender, EventArgs e)
		{
			VariablesAndEvents_Changed();
		}

		void Part_ExportableChange(object sender, EventArgs e)
		{
			VariablesAndEvents_Changed();
		}

		// Only children that implement IColumnsNode and have a non-null child list are walked. The
		// columns node itself is not passed down; each of its children starts its own depth-first
		// recursion.
		private void FormatColumnControlValues()
		{
			foreach(BaseNode child in ChildrenNode)
			{
				if(child is IColumnsNode && child.ChildrenNode != null)
				{
					foreach(BaseNode grandChild in child.ChildrenNode)
					{
						FormatColumnControlValuesRecursive(grandChild);
					}
				}
			}
		}

		// Recursion stops at nodes whose child list is null or empty, so leaves end the walk
		// without further calls.
		private void FormatColumnControlValuesRecursive(BaseNode node)
		{
			if(node.ChildrenNode != null && node.ChildrenNode.Count > 0)
			{
				foreach(BaseNode child in node.ChildrenNode)
				{
					FormatColumnControlValuesRecursive(child);
				}
			}
		}

		// Runs in a fixed order on every attribute change: regenerate variables and events, update
		// command container attributes, tell extended grid, pagination and refresh toolbar
		// descendants that the grid changed, then refresh user control properties. Property
		// descriptors are re-announced only when the changed property is the content max height.
		// The resize check receives the sender, not this node.
		void GridNode_AttributeChange(object sender, BaseNodeAttribveChangeEventArgs e)
		{
			VariablesAndEvents_Changed();
			GridNodeHelpers.SetCommandsContainersAttribute(this);
			NotifyChildChange<ExtendedGridUCNode>();
			NotifyChildChange<PaginationToolbarNode>();
			NotifyChildChange<RefreshToolbarNode>();
			ReFreshUCProperties();
			if(e.PropertyName == Part.Properties.CONTENT_MAXHEIGHT.Name)
			{
				OnPropertyDescriptorsChanged();
			}

			GridNodeHelpers.EnableResizablePropertiesBasedOnAllowMultilineAndGridMaxLines((BaseNode)sender, e);
		}

		// Calls GridChanged on each TNode returned by GetNodes with true; the null-conditional
		// call skips null entries instead of throwing.
		private void NotifyChildChange<TNode>() where TNode : BaseNode
		{
			foreach(TNode childNode in GetNodes<TNode>(true))
			{
				childNode?.GridChanged();
			}
		}

		// Adds a read-only control type property whose value is GridControlKeyStr ahead of the
		// base registration.
		protected override void RegisterProperties()
		{
			Properties.Add(new NodePropertyDescriptor
				(
				Part.Properties.NODE_CONTROL_TYPE,
				typeof(string),
				GridControlKeyStr,
				new ReadOnlyAttribute(true)
				));
			base.RegisterProperties();
		}

		// Rebuilds the child property definitions from scratch after the base registration: clear
		// them, mark the expandable properties, clone the part's attributes, hide two properties,
		// and add section descriptors where available. Nothing is rebuilt when
		// ChildPropDefinitions is null.
		public override void Register(System.ComponentModel.Design.CategoryCollection categories)
		{
			base.Register(categories);
			PropertyDescriptorsDefinition gridDef = base.ChildPropDefinitions;
			if(gridDef != null)
			{
				gridDef.RemoveAll();

				gridDef.MarkExpandableProperty(GridPropertyList.GRIDMETADATA_PROP);
				gridDef.MarkExpandableProperty(GridPropertyList.DECLARATIONS_PROP);
				gridDef.MarkExpandableProperty(GridPropertyList.CURRENT_INDEX_PROPERTY_GRIDCASAT);
				gridDef.MarkExpandableProperty(GridPropertyList.ORDER_BY_PROPERTY);
				gridDef.MarkExpandableProperty(Part.Properties.FOOTER);
				gridDef.MarkExpandableProperty(Part.Properties.COLUMNEXPORT);
				gridDef.MarkExpandableProperty(Part.Properties.COLUMN_TYPE);
				gridDef.MarkExpandableProperty(Part.Properties.COLUMN_DISPLAY_FORMAT);
				gridDef.MarkExpandableProperty(Part.Properties.COLUMNS);

				// The foreach casts each attribute from TypeDescriptor to BasePropertyAttribute,
				// so every attribute on the part must be of that type. Clones are added so the
				// definitions do not share instances with the part.
				foreach(BasePropertyAttribute attribute in TypeDescriptor.GetAttributes(Part))
				{
					gridDef.Add(attribute.Clone() as BasePropertyAttribute);
				}

				gridDef.HideProperty(GridPropertyList.GRIDMETADATA_PROP);
				gridDef.HideProperty(GridPropertyList.ONCLICK_SUBROUTINE_Property);

				// The sections category and its five section descriptors appear only when the KB
				// model supports hybrid configuration.
				if(KBModel.IsHybridConfigurationAvailable(base.KbDocument.Model))
				{
					gridDef.AddCategory(Resources.CategorySections, EnumCategoryVisibility.Developer);
					gridDef.Add(new SectionsNodeDescriptor(GridPropertyList.COLUMNS_SECTIONS));
					gridDef.Add(new SectionsNodeDescriptor(GridPropertyList.HTML_CAPTION_SECTIONS));
					gridDef.Add(new SectionsNodeDescriptor(GridPropertyList.HIDDEN_SECTIONS));
					gridDef.Add(new SectionsNodeDescriptor(GridPropertyList.SEARCH_CANCEL_BUTTON_VISIBLE_SECTIONS));
					gridDef.Add(new SectionsNodeDescriptor(GridPropertyList.FLEXIBLE_COLUMNS_SIZE_SECTIONS));
				}

			}
		}

		// Acts only when the child property descriptors were loaded. Sections are wanted when the
		// parent is a GridNode with the columns sections property, or an ExtendedGridUCNode whose
		// own parent is such a GridNode. The property is added or removed only when its presence
		// differs from that wish. For example, if this node has the property but its parent grid
		// does not, AddRemoveSectionsProperty(false) removes it.
		protected override void OnPropertyDescriptorsLoaded(PropertyDescriptorsLoadedEventArgs e)
		{
			base.OnPropertyDescriptorsLoaded(e);
			if(e.Tag == BaseControlNode.LOAD_CHILD_PROPERTIES_TAG)
			{
				ShowPropertiesAccordingFooters();

				bool sectionsPropertyVisible = false;

				if((ParentNode is GridNode && ParentNode.HasProperty(WebPanelPartProperties.COLUMNSSECTIONS))
					|| (ParentNode is ExtendedGridUCNode && ParentNode.ParentNode is GridNode && ParentNode.ParentNode.HasProperty(WebPanelPartProperties.COLUMNSSECTIONS))
					)
				{
					sectionsPropertyVisible = true;
				}

				bool sectionsPropertyVisibilityChange = HasProperty(WebPanelPartProperties.COLUMNSSECTIONS) != sectionsPropertyVisible;

				if(sectionsPropertyVisibilityChange)
				{
					AddRemoveSectionsProperty(sectionsPropertyVisible);
				}
			}
		}

		// The footer actions prefix is never serialized; every other key falls back to the base
		// decision.
		protected override bool ShouldSerialize(string propertyKey)
		{
			if(propertyKey == Part.Properties.FOOTERACTIONSPREFIX.Name)
			{
				return false;
			}
			else
			{
				return base.ShouldSerialize(propertyKey);
			}
		}

		// Locates the node just added by matching the exact type T and a key that converts to the
		// insert position, so node keys must convert to an int. If nothing matches, node is null,
		// the location call receives null, and the base result is returned because null is not an
		// IColumnsNode.
		public override bool OnPreAdd<T>(BasePropertyAttribute attribute, int pos, bool refreshNode)
		{
			bool result = base.OnPreAdd<T>(attribute, pos, refreshNode);
			BaseNode node = GetNodes<BaseNode>().FirstOrDefault(n => n.GetType() == typeof(T) && Convert.ToInt32(n.Key) == pos);

			SetNodeLocationAccordingToControlLocation(node);

			if(!(node is IColumnsNode))
			{
				return result;
			}

			// For an actions columns node, when the model has the smart devices tag or Errors is
			// non-null, every child control is removed unless its exact type is DynamicMenuNode or
			// ActionLinkControlNode. Subclasses of those types are removed too, since the test
			// compares GetType. ToList snapshots the children so removal does not alter the
			// sequence being iterated.
			if(node is ActionsControlColumnsNode && (base.ModuleProperties.Model.IsModelTagAvailable(KBModelTags.SmartDevices) || this.Errors != null))
			{
				foreach(BaseControlNode child in (node.ChildrenNode?.OfType<BaseControlNode>() ?? Enumerable.Empty<BaseControlNode>()).ToList())
				{
					if(child.GetType() != typeof(DynamicMenuNode) && child.GetType() != typeof(ActionLinkControlNode))
					{
						node.RemoveChild(child);
					}
				}
			}

			// Conditional column groups are filled with default children; the as-cast passes null
			// if the node is not a ContainerControlNode.
			if(node is ConditionalColumnsNode)
			{
				AddDefaultChildren(node as ContainerControlNode);
			}

			return result;
		}

		// Lets the part enable or disable its hide-advanced button property first. Only when the
		// node then has the button's visibility property are the related properties reset. The
		// click property is reset only when events are not designed in development members. The
		// node is then marked changed and refreshed.
		public void EnableHideAdvancedOptions()
		{
			Part.EnableDisableHideAdvancedButtonProperty();
			if(HasProperty(WebPanelPartProperties.HIDEADVANCEDBUTTONVISIBLE))
			{
				List<string> properties = new List<string>();
				properties.Add(WebPanelPartProperties.HIDEADVANCEDBUTTONVISIBLE);
				properties.Add(WebPanelPartProperties.HIDEADVANCEDBUTTONTEXT);
				properties.Add(WebPanelPartProperties.HIDEADVANCED_DEFAULTMODE);
				properties.Add(WebPanelPartProperties.POSTONCHANGE);
				if(!GenexusUtils.ShouldDesignEventsInDevelopmentMembers(Model))
				{
					properties.Add(WebPanelPartProperties.HIDEADVANCEDBUTTONCLICK);
				}
				ResetProperties(properties);

				Changed(false, false);
				RefreshNode(true);
			}
		}

		// Registers the control standard methods before the base ones, then adds two private
		// subroutines. The refresh method's name is concatenated immediately, so for InternalName
		// "Grid1" it becomes a quote, the REFRESH postfix, Grid1 and a closing quote. The
		// load-complete method instead keeps the literal {InternalName} placeholder in its
		// template.
		public override void DefineMethods()
		{
			DefineMethods<StandardMethodsDefinitions.ControlStandardMethodsDefinitions>();
			base.DefineMethods();

			MethodParameter p1 = new MethodParameter(StandardKeys.SOURCE, VariableTypes.Structure);
			MethodDefinition m = new MethodDefinition(StandardKeys.REFRESH_METHOD, MethodType.Subroutine, MethodVisibilityType.Private, "'" + StandardPostfix.REFRESH + InternalName + "'", p1);
			AddMethod(m);

			MethodParameter p2 = new MethodParameter(LOAD_COMPLETE_PARAM1, VariableTypes.Structure);
			MethodParameter p3 = new MethodParameter(LOAD_COMPLETE_PARAM2, VariableTypes.SdtCollection);
			MethodParameter p4 = new MethodParameter(LOAD_COMPLETE_PARAM3, VariableTypes.Integer);
			MethodDefinition mloadComplete = new MethodDefinition(GridNode.Methods.LoadComplete, MethodType.Subroutine, MethodVisibilityType.Private, "'U_LoadComplete({InternalName})'", p2, p3, p4);
			AddMethod(mloadComplete);
		}

		// Footers and the on-line activate event get fresh identifiers before the base paste
		// update, so a pasted grid does not share those ids with its source.
		public override string UpdateForPasteNode(IKBService model, Guid rootKey, Guid parentKey)
		{
			AssignNewIdToFooters();
			AssignNewIdToOnLineActivateEvent();
			return base.UpdateForPasteNode(model, rootKey, parentKey);
		}

		// Gives each footer item a newly generated VarItem guid.
		private void AssignNewIdToFooters()
		{
			foreach(IParameterized<DynamicContainerItem> dynamicContainerItem in Part.Footers)
			{
				dynamicContainerItem.VarItem = EntityKey.NewGuid();
			}
		}

		private void AssignNewIdToOnLineActivateEvent()
		{
			Part.AssignNewIdDynamicContainerItem(Part.OnLineActivateEvent);
		}

		// Packs the load-complete property name and the load method into a two-element array,
		// which CreateFormVariable turns into a variable templated on InternalName.
		public FormVariable GetGridLoadCompleteMethod()
		{
			string[] result = new string[2];
			result[0] = GridPropertyList.LOADCOMPLETE_SUBROUTINE_Property;
			result[1] = GetGridLoadMethod();
			return CreateFormVariable(result, "LoadComplete_{InternalName}", "LoadComplete_{InternalName}", false, true, true);
		}

		// Builds a new list of the eight grid variable nodes in a fixed order on each access and
		// drops the null ones, so unset variable nodes never reach the callers.
		public IEnumerable<IGridVariableNode> AllGridVariables
		{
			get
			{
				List<IGridVariableNode> result = new List<IGridVariableNode>
				{
					GridMetadata_RowContent,
					GridMetadata_GRoup,
					GridMetadata_Column,
					FreezeColumnTitles,
					GridMetadataActionGroup,
					SelectedOrderBy,
					GridOrders,
					GridOrder
				};

				return result.Where(v => v != null);
			}
		}

		// Lazily yields only the variables that report they belong in the selected grid; each
		// enumeration re-reads AllGridVariables and re-checks every node.
		public IEnumerable<IGridVariableNode> AllSelectedGridVariables
		{
			get
			{
				foreach(IGridVariableNode iVariable in AllGridVariables)
				{
					if(iVariable.ShouldShowInSelectedGrid())
					{
						yield return iVariable;
					}
				}
			}
		}

		// Returns the first variable of the GetOrAdd(0) entry whose name matches the hide-advanced
		// default mode, or null when none matches.
		public FormVariable GetHideAdvancedDefaultModeVariable()
		{
			foreach(FormVariable var in GetOrAdd(0).GetVariables())
			{
				if(var.Name == HIDEADVANCED_DEFAULTMODE.Name)
				{
					return var;
				}
			}
			return null;
		}

		#region IVariablesGenerator Members

		// Flattens the variables of every non-null grid variable node, keeping the order of
		// AllGridVariables.
		public IEnumerable<FormVariable> GetVariables()
		{
			foreach(IGridVariableNode iVariable in AllGridVariables)
			{
				foreach(FormVariable variable in iVariable.GetVariables())
				{
					yield return variable;
				}
			}
		}

		// True only when the part has both ShowSelectedColumns and AllowGridSelection set.
		public bool ShouldShowInSelectedGrid()
		{
			return m_Part.ShowSelectedColumns && m_Part.AllowGridSelection;
		}

		#endregion

		// Copying this node is always refused.
		public override bool CanBeCopied()
		{
			return false;
		}

		// Created with the node so BeginLoad can write the Visible key without a null check.
		private IXmlCustomProperties m_customProperties = new XmlCustomProperties();
		public IXmlCustomProperties CustomProperties
		{
			get
			{
				return m_customProperties;
			}
		}


		#region IStandardActionsSecurity Members

		// Returns the part's hidden actions array as-is.
		public int[] HiddenStandardActions
		{
			get { return m_Part.HiddenActions; }
		}
		#endregion

		// Opens the web designer before the base selection handling runs.
		public override void OnSelect()
		{
			OpenWebDesigner();
			base.OnSelect();
		}

		#region IGridControl Members
		// Returns the first ColumnsControlNode yielded by GetChildren, or null when there is none.
		public ColumnsControlNode GetColumnsNode()
		{
			foreach(ColumnsControlNode child in GetChildren<ColumnsControlNode, ColumnsControlNode>())
			{
				return child;
			}
			return null;
		}
		#endregion

		#region IWebGenerateObject Members

		// Counter behind the generated id names; GenerateWebCode resets it to 1 and GetProperties
		// advances it once per column, so three columns get id1, id2 and id3.
		int gridId = 1;
		// Being an iterator, nothing runs until enumeration starts; non-.NET targets then yield no
		// types. Each column yields a type named baseNamespace + ".log_" + its InternalName, so
		// namespace "App" and column "Name" give "App.log_Name". A final log_gridmetadata type
		// with numbered action fields follows.
		public virtual IEnumerable<GeneratorCodeElement> GenerateWebCode(ObjectCodeGenerator objGenerator)
		{
			if(!objGenerator.Target.IsDotNet)
			{
				yield break;
			}

			gridId = 1;
			string baseNamespace = objGenerator.BaseNamespace;

			foreach(BaseColumnNode col in GetColumnsNode().GetAll<BaseColumnNode>())
			{
				string typeFullName = baseNamespace + ".log_" + col.InternalName;
				EntityType type = new EntityType(typeFullName, PropertyVisibility.Public);
				AddProperties(col, type);
				yield return type;
			}
			string sdtGridMetadata = baseNamespace + ".log_gridmetadata";
			EntityType webType = new EntityType(sdtGridMetadata, PropertyVisibility.Public);
			AddFieldProperties(webType, "action", TypeKind.String);
			yield return webType;
		}

		// Adds the numbered id fields first, then one property per expanded composite of the
		// column's data type. Each property is named after its property type's name with
		// ColumnNode.ANONYMOUS removed.
		private void AddProperties(BaseColumnNode col, EntityType type)
		{
			AddFieldProperties(type, "id", TypeKind.String);
			foreach(var sdtProp in GetProperties(col))
			{
				EntityProperty p = new EntityProperty(sdtProp.GetType().Name.Replace(ColumnNode.ANONYMOUS, ""), sdtProp.Detail(), null);
				type.Add(p);
			}
		}

		// Instantiates the column's DataType through a constructor taking one string, passing "id"
		// plus the current counter before advancing it. The as-cast gives null when the created
		// object is not an ISDTProperty.
		private IEnumerable<ISDTProperty> GetProperties(BaseColumnNode col)
		{
			ISDTProperty sdtProp = Activator.CreateInstance(col.DataType, "id" + gridId++) as ISDTProperty;
			return sdtProp.ExpandComposites();
		}

		// For length L it adds prefix1 through prefix(L-1) as scalars and prefixL as a collection;
		// with L = 4 and prefix "id" that is id1, id2 and id3 plus collection id4. When L is 1 or
		// less the loop adds nothing and only prefixL is created.
		private void AddFieldProperties(EntityType type, string prefix, TypeKind typeKind)
		{
			for(int i = 1; i < ColumnsControl.LENGTH_FOR_WEB_GRID; i++)
			{
				EntityProperty p = new EntityProperty(prefix + i, typeKind);
				type.Add(p);
			}
			EntityProperty p2 = new EntityProperty(prefix + ColumnsControl.LENGTH_FOR_WEB_GRID, typeKind);
			p2.IsCollection = true;
			type.Add(p2);
		}

		#endregion

		#region IVariablesDefinitionGenerator Members

		// Only grid variable nodes that also implement IVariablesDefinitionGenerator contribute
		// definitions; the others are skipped silently.
		public IEnumerable<IFormVariableDefinition> GetVariablesDefinitionNeeded()
		{
			foreach(IGridVariableNode iVariable in AllGridVariables)
			{
				IVariablesDefinitionGenerator generator = iVariable as IVariablesDefinitionGenerator;
				if(generator != null)
				{
					foreach(IFormVariableDefinition variable in generator.GetVariablesDefinitionNeeded())
					{
						yield return variable;
					}
				}
			}
		}

		#endregion
	}

}
