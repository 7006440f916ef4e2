/*
 * Generates a grid node's part of a mobile panel: its layout XML, the text of its Load and
 * default-action events, the form variables it needs, and its validation. The GridType getter
 * sorts the grid into one kind from the properties that are set, in this order: GridSDT,
 * DataProvider, grid attributes, then grid variables. That kind decides which Load generator runs,
 * which variables GetVariables yields, whether paging variables are needed, and which validation
 * applies. Control, variable and event names come from GetControlNameFromId, GetVariableNameFromId
 * and GetEventNameFromId, using the ids in the class's ControlDef, VariableDef and MethodDef
 * attributes. In the generated loops, the LoadCount and LoadRow variables page the rows themselves
 * by counting them against the form's start and count variables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Text;
using System.Diagnostics.CodeAnalysis;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.MSVS;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UserAssemblyExtension;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using Jalnora.SELDAZO.SDPanelBuilderGen.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Controls;
using Jalnora.SELDAZO.SDPanelBuilderGen.Controls.Designer;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Base abstract builder node for all the Grid types.
	/// </summary>
	/// 
	[ControlDef("Grid", ControlType_Enum.DataGrid, ControlVisibilityType_Enum.FormLevel, "{InternalName}", false)]
	[ControlDef("GridFilter", ControlType_Enum.DataGrid, ControlVisibilityType_Enum.FormLevel, "GridFilter_{InternalName}", false)]
	[MethodDef("Load", MethodType_Enum.Load, MethodVisibilityType_Enum.Private, "{InternalName}.Load", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.OnClickMethod, MethodVisibilityType_Enum.FormLevel, "'U_GridDefaultAction{InternalName}'", false)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.OnClickMethod, MethodVisibilityType_Enum.FormLevel, "'U_LoadRowVars{InternalName}'", false)]
	[ControlDef("GridSummary", ControlType_Enum.DataGrid, ControlVisibilityType_Enum.FormLevel, "GridSummary_{InternalName}", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.FormLevel, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.FormLevel, "LoadCount_{InternalName}", true)]
	[MethodDef("DefaultAction", MethodType_Enum.Load, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'", false)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.FormLevel, "{InternalName}_SDT", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.FormLevel, "LoadRow_{InternalName}", true)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.FormLevel, "ItemSelected_{InternalName}", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		#region Overrides 

		/// <summary>
		/// <see cref="BaseDesignerNode.InternalCaption"/>
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption while InternalName is null or empty, so a node
				// without a name still shows some caption.
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;

				return InternalName;
			}
		}
		#endregion Overrides

		#region Commands

		/// <summary>
		/// Returns gridType variety commands
		/// </summary>
		/// <returns>The commands</returns>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Lazy iterator: each enumeration creates a new command instance, so callers never
			// share one.
			yield return new CommandChangeGridLayout();
		}

		#endregion Commands
		#region NodeProperties

		/// <summary>
		/// Gets or sets the the page of the grid.
		/// </summary>
		[DefaultValue("<default>")]
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		public string Page
		{
			get { return GetPropertyValue<string>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		/// <summary>
		/// Gets  the the name of the condition used to filter the
		/// rows shown by the grid.
		/// </summary>
		[DefaultValue(BaseGridNodeConstants.DefaultConditions)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(BaseGridNodeConstants.BaseGridConditionsNode)]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		/// <summary>
		/// Gets or sets the WHERE clause of the select in SD
		/// </summary>
		[DefaultValue(BaseGridNodeConstants.DefaultAdvancedConditions)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(BaseGridNodeConstants.BaseGridConditionsNode)]
		public Code AdvancedConditions
		{
			get { return GetPropertyValue<Code>("AdvancedConditions"); }
			set { SetPropertyValue("AdvancedConditions", value); }
		}

		/// <summary>
		/// Gets or sets the attributes the grid is defined by.
		/// </summary>
		[BaseDesignerNodeVisibleResolver(BaseGridNodeConstants.BaseGridDefinedByNode)]
		[NodePropertyDefinition]
		public ParseAttributesList DefinedBy
		{
			get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
			set { SetPropertyValue("DefinedBy", value); }
		}

		/// <summary>
		/// Gets the height of grid in scrolling state
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("100%")]
		public string ScrollHeight
		{
			get { return GetPropertyValue<string>("ScrollHeight"); }
			set { SetPropertyValue("ScrollHeight", value); }
		}
		
		/// <summary>
		/// Gets  the the data provider associted with the grid.
		/// </summary>
		[Category("Data Source")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			// When this is set and GridSDT is not, GridType becomes DataProviderGrid. It also
			// hides BaseTrn in the editor and makes the generated Load iterate over this provider.
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// Gets  the the base transaction used to infer the variables beeing loaded.
		/// </summary>
		[Category("Data Source")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn
		{
			// Used only by the inferred-foreach Load, where it names the For each base. It is
			// shown in the editor only when no DataProvider is set and the grid has attributes.
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		/// <summary>
		/// Gets the structure that the grid will output to
		/// SD
		/// </summary>
		[Category("SDT")]        
		[KBObjectReferenceSettings(typeof(SDT))]
		[NodePropertyDefinition]
		public KBObjectReference GridSDT
		{
			// Takes precedence over every other data source: any non-null value makes GridType
			// SDTGrid.
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { SetPropertyValue("GridSDT", value); }
		}

		/// <summary>
		/// Gets the structure that the grid will output to
		/// </summary>
		public SDT BasedOnSdtObject
		{
			get
			{
				// Null when no reference is set or when the referenced object does not resolve to
				// an SDT in the form's model.
				return GridSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
			}
		}


		/// <summary>
		/// Gets or sets the Subitem in the GridSDT that the Grid
		/// should refer to.
		/// </summary>
		[NodePropertyDefinition]
		[Category("SDT")]
		public string LevelGridSDT
		{
			// An empty value means the grid declares its own SDT variable (GridDefinesSDT). A
			// non-empty value is appended as a member path by GetSDTCollection.
			get { return GetPropertyValue<string>("LevelGridSDT"); }
			set { SetPropertyValue("LevelGridSDT", value); }
		}

		/// <summary>
		/// Gets or sets the location where the Summary will be displayed
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Grid Summary")]
		public SummaryLocation_Enum SummaryLocation
		{
			// Only takes effect in the generated Load code when an AttributesNode child exists,
			// which is also when IsVisibleProperty shows it.
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { SetPropertyValue("SummaryLocation", value); }
		}

		/// <summary>
		/// Gets or sets the lapse of time for the Grid refresh
		/// </summary>
		[NodePropertyDefinition]
		[Category("Refresh timeout")]
		public int Lapse
		{
			// Passed as the refresh lapse argument of the grid data header written by
			// AppendGridData.
			get { return GetPropertyValue<int>("Lapse"); }
			set { SetPropertyValue("Lapse", value); }
		}

		#endregion NodeProperties

		#region IsVisibleProperty
		/// <summary>
		/// Use this method to implement specific logic to resolve "IsVisible" on <see cref="BaseDesignerNodeVisibleResolverAttribute"/>
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="propertyBag"></param>
		/// <returns></returns>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// BaseTrn is offered only for a grid with no data provider whose GridAttributes is not
			// empty, the case where the For each base can be chosen.
			if (propertyName == "BaseTrn")
			{
				if (DataProvider == null)
					return !GridAttributes.IsEmpty();

				return false;
			}

			// Mirrors the generation code, which emits summary rows only when an AttributesNode
			// child is present.
			if (propertyName == "SummaryLocation")
			{
				return GetChildByType<AttributesNode>() != null;				
			}
			
			// Any property without its own rule here stays visible.
			return true;
		}
		#endregion IsVisibleProperty

		#region ILayoutGenerator 

		// Filters get their own table only when a FiltersNode child has children and uses
		// FixedPosition mode. The table is named after the GridFilter control and has one cell per
		// row: the filters layout first, then the grid layout below it. In every other case only
		// the grid layout is returned, and on-demand filters go into the grid data search section
		// instead.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode filterNode = GetChildByType<FiltersNode>();

			if (filterNode != null && !filterNode.Children.IsEmpty() && filterNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				var str = new StringBuilder();

				str.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridFilter")));
				str.Append(SDLayoutHelper.BeginTableRow());
				str.Append(SDLayoutHelper.BeginTableCell());
				str.Append(filterNode.GetLayout(s, layoutRoot));
				str.Append(SDLayoutHelper.EndTableCell());
				str.Append(SDLayoutHelper.EndTableRow());
				str.Append(SDLayoutHelper.BeginTableRow());
				str.Append(SDLayoutHelper.BeginTableCell());

				str.Append(GetGridLayout(s, layoutRoot));

				str.Append(SDLayoutHelper.EndTableCell());
				str.Append(SDLayoutHelper.EndTableRow());
				str.Append(SDLayoutHelper.EndTable());

				return str.ToString();
			}

			return GetGridLayout(s, layoutRoot);
		}

		// Note the parameter order (layoutRoot, s), which is the reverse of GetLayout. The
		// FiltersNode child is used without a null check, so callers must only call this when one
		// exists. It produces a single high-priority action bar item bound to the filters node's
		// ShowFilters control and event, with the image from the SDPanel designer settings.
		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			SDPanelDesignerSettings designerSettings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filtersNode = GetChildByType<FiltersNode>();

			ToolbarActionPriority priority = ToolbarActionPriority.High;

			return SDLayoutHelper.BeginActionBarItem(priority) +
				SDLayoutHelper.Action(
					filtersNode.GetControlNameFromId("ShowFilters"),
					filtersNode.GetEventNameFromId("ShowFilters"),
					0,
					0,
					string.Empty,
					true,
					InvisibleModeEnum.CollapseSpace,
					true,
					designerSettings.ShowFiltersActionImage,
					null,
					ImagePositionEnum.AboveText,
					null) +
				SDLayoutHelper.EndActionBarItem();
		}

		/// <summary>
		/// Gets the layout using a grid attribute node.
		/// If it's not null then use it to build the layout. If it is
		/// null it means that just a grid without a template is present,
		/// in that case the grid content layout is returned as it is
		/// </summary>
		/// <param name="s"></param>
		/// <param name="layoutRoot"></param>
		/// <returns></returns>
		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The content layout must parse as an XML document that contains a grid element.
			// Otherwise the InnerXml assignment throws or SelectSingleNode returns null.
			var gridLayou = GetGridContentLayout(s, layoutRoot);
			AttributesNode attributes = GetChildByType<AttributesNode>();

			// With no AttributesNode there is no item template to inject, so the content layout is
			// returned as it is.
			if (attributes == null)
				return gridLayou;

			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.InnerXml = gridLayou;
			// The "//grid" query takes the first grid element in document order, at any depth.
			XmlNode grid = xmlDocument.SelectSingleNode("//grid");
			string attributesLayout = attributes.GetLayout(s, layoutRoot) ;
			// Appending to InnerXml puts the attributes' layout after the grid's existing
			// children. Returning xmlDocument.InnerXml re-serializes the whole document, not the
			// original string.
			grid.InnerXml = grid.InnerXml + attributesLayout;

			return xmlDocument.InnerXml;
		}

		#endregion ILayoutGenerator 
		#region IMethodsGenerator

		// Empty body for the SubLoadRowVars subroutine. Every Load variant below ends its user
		// section with a Do call to it.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			// GridType is computed on each read, so reading it once here keeps the dispatch
			// consistent. Any enum value not listed yields null instead of code.
			switch (GridType)
			{
				case GridType_Enum.WithBaseTable:
					return GenerateLoadMethodWithBaseTable();
				case GridType_Enum.WithoutBaseTableForEachInfered:
					return GenerateLoadMethodInferredForeach();
				case GridType_Enum.WithoutBaseTable:
					return GenerateLoadMethodNoBaseTable();
				case GridType_Enum.SDTGrid:
					return GenerateLoadMethodSDTGrid();
				case GridType_Enum.DataProviderGrid:
					return GenerateLoadMethodDataProviderGrid();
				default:
					return null;
			}
		}

		/// <summary>
		/// Code that gets generated in any grid, Load method and Infered Grid
		/// </summary>
		/// <returns></returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		internal void AppendGridData(StringBuilder sb)
		{
			// Writes one grid data block: a header with the Grid control name, the conditions
			// value (null unless WithBaseTable) and Lapse, then an orders section and a search
			// section. Both sections are always opened and closed, so they appear empty when there
			// are no orders or no on-demand filters.
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			OrdersNode ordersNode = GetChildByType<OrdersNode>();

			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue(), Lapse));
			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (ordersNode != null)
			{
				// Each option from GecyviLorptions becomes one order entry, with its attribute and
				// direction pairs in the option's own order.
				foreach (OrderOption item in ordersNode.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(item.Description));
					foreach ((Jalnora.Genexus.Common.Objects.Attribute attribute, bool ascending) in item.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(attribute, ascending));
					}
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());

			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			// Only on-demand filters, with at least one child, add search fields. Each field pairs
			// the filter's variable, prefixed with "&" (for example "&Flt1" if the FilterVariable
			// id resolves to Flt1), with the filter's name.
			if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());
			sb.Append(SDLayoutHelper.EndGridData());
		}
		
		/// <summary>
		/// Appends the initialize in items
		/// </summary>
		/// <param name="sb">The sb.</param>
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			// Reads GridType once and hands it, with this node, to every grid variable. Their
			// initialization snippets are concatenated in GridVariables order.
			var type = GridType;

			foreach (IGridVariableNode var in GridVariables)
			{
				sb.Append(var.InitializeGridVariable(type, this));
			}
		}
		#endregion IMethodsGenerator

		#region GenerationHelpers

		#region DataProvider Grid

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			// Builds the argument list for the provider call from its first signature only. The
			// array has one slot fewer than ParametersCount because the ReturnValue parameter is
			// filtered out. The index advances only for parameters that have an Object, so each
			// such parameter gets the next slot.
			SDForm sdform = (SDForm)FormDesignerPart.RootElement;
			Signature sign = dataprovider.GetSignatures().FirstOrDefault();

			if (sign != null)
			{
				string[] orderingArray = new string[sign.ParametersCount - 1];

				int i = 0;
				foreach (Parameter parameter in sign.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					if (parameter.Object != null)
					{
						string parameterName = parameter.Name.ToLowerInvariant();

						// Names are compared after lowercasing. orderby, count and skip map to the
						// form's OrderBy, count and start variables, which are the paging inputs
						// of the generated Load.
						if (parameterName == "orderby")
						{
							orderingArray[i] = "&" + (FormDesignerPart.RootElement as SDForm).GetVariableNameFromId("OrderBy");
						}
						else if (parameterName == "count")
						{
							orderingArray[i] = "&" + sdform.GetVariableNameFromId("count");
						}
						else if (parameterName == "skip")
						{
							orderingArray[i] = "&" + sdform.GetVariableNameFromId("start");
						}
						else
						{
							// Any other parameter must match a filter, case-insensitively, by its
							// candidate name or its raw name. The first filter that matches wins.
							// When a FiltersNode exists and nothing matches, generation stops with
							// an exception. When no FiltersNode exists, the slot is left unset.
							FiltersNode filters = GetChildByType<FiltersNode>();
							if (filters != null)
							{
								bool found = false;
								var parameterCandidateName = ParametersHelper.CandidateParameterName(parameter);
								foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
								{
									if (filter.InternalName.Equals(parameterCandidateName, StringComparison.InvariantCultureIgnoreCase))
									{
										orderingArray[i] = "&" + filter.GetVariableNameForLoadEvent();
										found = true;
										break;
									}
									else if (filter.InternalName.Equals(parameter.Name, StringComparison.InvariantCultureIgnoreCase))
									{
										orderingArray[i] = "&" + filter.GetVariableNameForLoadEvent();
										found = true;
										break;
									}
								}

								if (!found)
									throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, parameter.Name));
							}

						}
						i++;
					}
				}

				// For a signature (OrderBy, Skip, Count, ReturnValue), with ids resolving to
				// OrderBy, start and count, the result is "&OrderBy,&start,&count".
				return string.Join(",", orderingArray);
			}

			// A provider without signatures gives an empty argument list, so the call is emitted
			// as Udp().
			return string.Empty;
		}

		private string GenerateLoadMethodDataProviderGrid()
		{
			AttributesNode attributes = GetChildByType<AttributesNode>();
			SDForm sdform = FormDesignerPart.RootElement as SDForm;
			// DataProvider must be non-null here, which GridType guarantees for this grid kind. A
			// reference that does not resolve to a DataProvider is rejected just below.
			DataProvider dataprov = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;

			if (dataprov == null)
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);

			System.Text.StringBuilder sbCode = new System.Text.StringBuilder();

			// LoadCount counts the rows passed over in this Load, including a top summary row. The
			// paging window below is measured against it.
			sbCode.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));

			// On the first page only (start = 0), one summary row is loaded with the GridSummary
			// item layout and counted. With start 0 and count 5, data rows then fill counter
			// values 2 to 5, so four data rows are shown.
			if (attributes != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				sbCode.AppendLine(string.Format("If &{0} = 0", sdform.GetVariableNameFromId("start")));
				sbCode.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sbCode.AppendLine("Load");
				sbCode.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
				sbCode.AppendLine("EndIf");
			}

			// Iterates the provider's Udp result into the DataProviderSdtItem variable, passing
			// the arguments built by GenerateParameterOrdering.
			sbCode.AppendLine(string.Format("For &{0} in {1}.Udp({2})", this.GetVariableNameFromId("DataProviderSdtItem"), dataprov.Name, this.GenerateParameterOrdering(dataprov)));
			sbCode.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));

			// LoadRow starts True for each item. User code in LoadRowVars can set it False, and
			// then the row is not loaded and LoadCount is decremented so skipped rows do not take
			// page slots.
			sbCode.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
			this.AppendInitializeInGridItemsCode(sbCode);

			this.AppendSpecificLoadCode(sbCode);

			// Emits empty user-section markers for LoadRowVars, followed by the call to the
			// SubLoadRowVars event.
			UserMethodGeneratorHelper methodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sbCode.AppendLine(methodHelper.GetUserSectionStart());
			sbCode.AppendLine(methodHelper.GetUserSectionEnd());
			sbCode.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			// When the provider takes no paging parameters, every item comes back and the window
			// check loads only counter values in (start, start + count]. With start 10 and count 5
			// that is rows 11 to 15. A count of 0 loads everything. When the provider pages
			// itself, every item returned is loaded.
			if (!ParametersHelper.ContainsPagingParameters(dataprov))
			{
				sbCode.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
				sbCode.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("start"), sdform.GetVariableNameFromId("count")));
				sbCode.AppendLine("Load");
				sbCode.AppendLine("EndIf");
				sbCode.AppendLine("Else");
				sbCode.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
				sbCode.AppendLine("EndIf");
			}
			else
				sbCode.AppendLine("Load");

			sbCode.AppendLine("EndFor");

			// The bottom summary is added only when the page was not filled. Without paging
			// parameters, a loop ending at LoadCount 13 with start 10 and count 5 gives 13 < 15,
			// so the summary loads. With paging parameters LoadCount covers only this page, so it
			// is compared with count alone.
			if (attributes != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				if (!ParametersHelper.ContainsPagingParameters(dataprov))
					sbCode.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("count"), sdform.GetVariableNameFromId("start")));
				else
					sbCode.AppendLine(string.Format("If &{0} < &{1}", this.GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("count")));
				sbCode.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sbCode.AppendLine("Load");
				sbCode.AppendLine("EndIf");
			}

			return sbCode.ToString();
		}

		#endregion DataProvider Grid

		#region SDT Grid
		// An SDT grid gets only the node-specific load code and the LoadRowVars hook: no loop,
		// counters or paging code.
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb = new StringBuilder();
			AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper methodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(methodHelper.GetUserSectionStart());
			sb.AppendLine(methodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}
		#endregion SDT Grid

		#region without baseTrn

		// A grid with no base table gets no data access. Only a commented list of the paging and
		// search variables is emitted, followed by the user hook, so loading rows is left to user
		// code.
		private string GenerateLoadMethodNoBaseTable()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(@"/* Usage tips:");
			sb.AppendLine(@"&SearchText: Contains the text placed in the search field");
			sb.AppendLine(@"&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			sb.AppendLine(@"&start: Contains the index of the first record that should be loaded");
			sb.AppendLine(@"&count: Contains the amount of records that should be loaded");
			sb.AppendLine(@"&OrderedBy: Contains the order in which the records should be loaded");
			sb.AppendLine(@"*/");

			UserMethodGeneratorHelper methodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(methodHelper.GetUserSectionStart());
			sb.AppendLine(methodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}
		#endregion without baseTrn

		#region get grid attribute conditions

		/// <summary>
		/// Gets the grid attribute conditions.
		/// </summary>
		/// <returns></returns>
		private IEnumerable<string> GetGridConditions()
		{
			// Lazy iterator that reads the properties when enumerated. It yields filter conditions
			// first, skipping empty ones, then each ';'-separated piece of Conditions, then each
			// piece of AdvancedConditions. For example, Conditions "A>1;B<2" yields "A>1" and
			// "B<2".
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode != null && !filtersNode.Children.IsEmpty())
			{
				foreach (string filter in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data).Where(c => !string.IsNullOrEmpty(c)))
				{
					yield return filter;
				}
			}

			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
			{
				string[] attributes = Conditions.Data.Split(';');
				for (int i = 0; i < attributes.Length; i++)
				{
					yield return attributes[i];
				}
			}

			if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
			{
				string[] attributes = AdvancedConditions.StrCode.Split(';');
				for (int i = 0; i < attributes.Length; i++)
				{
					yield return attributes[i];
				}
			}
		}

		/// <summary>
		/// Generates the load method of a grid whose for each is inferred.
		/// </summary>
		/// <returns></returns>
		private string GenerateLoadMethodInferredForeach()
		{
			// Same counting scheme as the data provider Load, but the rows come from a generated
			// For each instead of a provider call.
			SDForm sdform = FormDesignerPart.RootElement as SDForm;
			AttributesNode attributes = GetChildByType<AttributesNode>();
			StringBuilder sbCode = new StringBuilder();

			sbCode.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));

			if (attributes != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				sbCode.AppendLine(string.Format("If &{0} = 0", sdform.GetVariableNameFromId("start")));
				sbCode.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sbCode.AppendLine("Load");
				sbCode.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
				sbCode.AppendLine("EndIf");
			}

			// The For each line is preceded by a blank line. It names the base transaction when
			// BaseTrn is set; otherwise it is a bare For each with no base named.
			if (BaseTrn != null)
				sbCode.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)));
			else
				sbCode.AppendLine("\r\nFor each");

			// Every condition from GetGridConditions becomes its own where clause, in the order
			// that method yields them.
			foreach (string condition in GetGridConditions())
			{
				sbCode.AppendLine(string.Format("where {0}", condition));
			}

			if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
				sbCode.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));

			sbCode.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
			sbCode.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
			this.AppendInitializeInGridItemsCode(sbCode);
			this.AppendSpecificLoadCode(sbCode);

			UserMethodGeneratorHelper methodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sbCode.AppendLine(methodHelper.GetUserSectionStart());
			sbCode.AppendLine(methodHelper.GetUserSectionEnd());
			sbCode.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			// Rows inside the (start, start + count] window are loaded. A row past start + count
			// emits Exit, which ends the loop once the page is full. With start 0 and count 10,
			// the eleventh counted row exits. When count is 0, every row is inside the window, so
			// Exit is never reached.
			sbCode.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
			sbCode.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("start"), sdform.GetVariableNameFromId("count")));
			sbCode.AppendLine("Load");
			sbCode.AppendLine("Else");
			sbCode.AppendLine(string.Format("If  &{0} > &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("start"), sdform.GetVariableNameFromId("count")));
			sbCode.AppendLine("Exit");
			sbCode.AppendLine("EndIf");
			sbCode.AppendLine("EndIf");
			sbCode.AppendLine("Else");
			sbCode.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
			sbCode.AppendLine("EndIf");
			sbCode.AppendLine("EndFor");

			// The loop pages itself here, so the bottom summary is always compared with count +
			// start.
			if (attributes != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				sbCode.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("count"), sdform.GetVariableNameFromId("start")));
				sbCode.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sbCode.AppendLine("Load");
				sbCode.AppendLine("EndIf");
			}

			return sbCode.ToString();
		}

		/// <summary>
		/// Generates the load method with base table.
		/// </summary>
		/// <returns></returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		private string GenerateLoadMethodWithBaseTable()
		{
			// A grid with a base table gets only the node-specific load code and the LoadRowVars
			// hook. No loop is needed, since the rows come from the grid data block written by
			// AppendGridData.
			StringBuilder sb = new StringBuilder();

			AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper methodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(methodHelper.GetUserSectionStart());
			sb.AppendLine(methodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}
		#endregion GetGridConditions

		#region ShouldGenerateDefaultAction

		public bool ShouldGenerateDefaultAction()
		{
			// Always true, so GenerateDefaultActionMethod always emits a body and its null branch
			// is not reached.
			return true;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			// Empty body for the UserDefaultAction method. The DefaultAction body calls it with
			// Do.
			return ""; 
		}
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (ShouldGenerateDefaultAction())
			{
				StringBuilder sbCode = new StringBuilder();

				// Emits empty user-section markers for DefaultAction, followed by a Do call to the
				// UserDefaultAction event.
				UserMethodGeneratorHelper methodHelper = new UserMethodGeneratorHelper("DefaultAction");
				sbCode.AppendLine(methodHelper.GetUserSectionStart());
				sbCode.AppendLine(methodHelper.GetUserSectionEnd());
				sbCode.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));

				return sbCode.ToString();
			}

			return null;
		}
		#endregion ShouldGenerateDefaultAction

		#endregion GenerationHelpers

		#region IMethodsGenerator members
		
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Returns null for every method in MethodDef, so none of them is given parameters
			// here.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// Returns false for every method, whatever parameters were entered by hand.
			return false;
		}

		#endregion

		#region IGeneratorNode members
	
		// Computed on every read, in this precedence: GridSDT set, then DataProvider set, then
		// non-empty GridAttributes, then no variables (WithoutBaseTable). A grid with both
		// DataProvider and attributes is therefore a DataProviderGrid.
		public GridType_Enum GridType
		{
			get
			{
				if (GridSDT != null)
					return GridType_Enum.SDTGrid;

				if (DataProvider != null)
					return GridType_Enum.DataProviderGrid;

				if (!GridAttributes.IsEmpty())
					return GridType_Enum.WithBaseTable;

				if (GridVariables.IsEmpty())
					return GridType_Enum.WithoutBaseTable;

				// Inferred only if some variable is based on a Structure and loads from an
				// attribute. Variables that do neither fall through to WithoutBaseTable.
				if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Structure && varNode.LoadFromAttribute))
					return GridType_Enum.WithoutBaseTableForEachInfered;

				return GridType_Enum.WithoutBaseTable;
			}
		}

		#endregion 
		#region IVariablesGenerator Members
		/// <summary>
		/// Generates code to be used as the value of the conditions property of grids with a base table,
		/// combining the conditions from the child filters with the value of the Conditions property.
		/// </summary>
		/// <returns>The combined conditions</returns>
		public string GenerateGridConditionsPropertyValue()
		{
			// Only WithBaseTable grids get a conditions value; for every other kind the grid data
			// header receives null. Unlike GetGridConditions, AdvancedConditions is not included
			// here.
			if (GridType != GridType_Enum.WithBaseTable)
				return null;

			StringBuilder stb = new StringBuilder();
			FiltersNode filtersNode = base.GetChildByType<FiltersNode>();

			if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Any())
			{
				// Each non-empty filter condition gets a ';' and a newline, and Conditions.Data is
				// added as it is. Filters "A>1" and "" with Conditions "B=2" give "A>1;", "B=2",
				// each on its own line.
				foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
				{
					if (!string.IsNullOrEmpty(filter.Condition.Data))
						stb.AppendLine(filter.Condition.Data + ";");
				}
			}

			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
				stb.AppendLine(Conditions.Data);

			return stb.ToString();
		}
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Gets the variables that the node will generate
		/// into the var tab of the layout.
		/// </summary>
		/// <value>The variables.</value>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Lazy iterator that yields one FormVariable per VariableDef id the grid needs, each
			// wrapping a freshly created Variable.
			GridType_Enum gridType = GridType;
			Variable variable;
			
			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = FormDesignerPart.Model;
				// The reference must resolve to a DataProvider that has an OutputSDT, because both
				// are dereferenced without checks.
				DataProvider dataprovider = (DataProvider)DataProvider.GetKBObject(model);
				Jalnora.Genexus.Common.Objects.SDT outputSDT = dataprovider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;

				bool isCollection = dataprovider.GetPropertyValue<bool>("OutputCollection");

				variable = new Variable(varPart);
				// When the provider outputs a collection, the item variable is typed on the whole
				// output SDT. Otherwise it is typed on the level named by the root's
				// CollectionItemName.
				if (isCollection)
				{
					VariableDefinitionHelper.DefineVariableOnSDT(variable, outputSDT);
				}
				else
				{
					VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, outputSDT, outputSDT.SDTStructure.Root.CollectionItemName);
				}

				yield return new FormVariable(variable, "DataProviderSdtItem");
			}

			// Only the two kinds whose generated Load uses the LoadCount and LoadRow counters
			// declare them, as an integer and a boolean.
			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				variable = new Variable(varPart);
				variable.Type = eDBType.INT;
				yield return new FormVariable(variable, "LoadCount");
				variable = new Variable(varPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "LoadRow");
			}

			// The SDT variable is declared only when the grid owns its SDT, that is, an SDT grid
			// with an empty LevelGridSDT.
			if (GridDefinesSDT())
			{
				variable = new Variable(varPart);
				VariableDefinitionHelper.DefineVariableOnSDT(variable, GridSDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT);
				yield return new FormVariable(variable, "SDTVariable");
			}

			if (ContainsSelectionVariableInLayout())
			{
				variable = new Variable(varPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "ItemSelected");
			}
		}

		#endregion

		#region Variables / Paging conditions

		/// <summary>
		/// Determines whether this instance requires paging variables.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance requires paging variables; otherwise, <c>false</c>.
		/// </returns>
		public bool RequiresPagingVariables()
		{
			GridType_Enum gridType = GridType;

			// These three kinds page rows in generated or user code against start and count.
			// WithBaseTable and SDTGrid grids do not.
			return gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered ||
					    gridType == GridType_Enum.DataProviderGrid;
		}

		#endregion Variables / Paging conditions

		#region Variables / Search conditions

		/// <summary>
		/// Determines whether this instance [requires search variables].
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance [requires search variables]; otherwise, <c>false</c>.
		/// </returns>
		public bool RequiresSearchVariables()
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();

			// Search variables need on-demand filters with at least one FilterNode.
			// RequiresSearchAction below needs only on-demand mode, even when there are no
			// filters.
			if (filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand
				&& !filtersNode.GetChildrenByType<FilterNode>().IsEmpty())
				return true;
			return false;
		}

		/// <summary>
		/// Determines whether this instance requires the search action.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance requires search action; otherwise, <c>false</c>.
		/// </returns>
		public bool RequiresSearchAction()
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand;
		}
		#endregion Variables / Search conditions

		#region Getting SDT Information

		/// <summary>
		/// Gets the SDT name used for mapping.
		/// </summary>
		/// <returns></returns>
		internal string GetMainSDT()
		{
			// Returns a variable name without the "&" prefix. If the grid does not own its SDT,
			// the defining node found by SDTHandlingHelper decides: a parent grid is asked
			// recursively, and an attributes node gives its level SDT. Any other result throws,
			// naming this grid and the SDT element it is based on.
			if (GridDefinesSDT())
			{
				return GridSDTVariableName();
			}

			BaseDesignerNode b = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
			if (b is BaseGridNode)
				return ((BaseGridNode)b).GetMainSDT();
			if (b is AttributesNode)
				return ((AttributesNode)b).GetLevelSDT();

			throw new SDPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, LevelGridSDT)));
		}

		/// <summary>
		/// Detects if the grid definest the SDT instead of mapping it.
		/// </summary>
		/// <returns></returns>
		internal bool GridDefinesSDT()
		{
			// True only for an SDT grid with an empty LevelGridSDT. A grid that has a level maps
			// onto an SDT declared elsewhere.
			if (GridType != GridType_Enum.SDTGrid)
			{
				return false;
			}

			if (string.IsNullOrEmpty(LevelGridSDT))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the variable used to define the SDT structure that the grid uses
		/// </summary>
		/// <returns></returns>
		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Return the SDT string that will be used to map the grid fields.
		/// </summary>
		/// <returns></returns>
		internal string GetSDTCollection()
		{
			// If the main SDT resolves to Grid1_SDT and LevelGridSDT is "Items", the result is
			// "&Grid1_SDT.Items". With no level, it is "&Grid1_SDT".
			string mainSdt = "&" + GetMainSDT();

			if (string.IsNullOrEmpty(LevelGridSDT))
				return mainSdt;
			else
				return mainSdt + "." + LevelGridSDT;
		}
		#endregion Getting SDT Information
		#region Validations


		protected override bool InternalValidateData(OutputMessages output)
		{
			// Data provider grids get only their own validation and skip the orders check below.
			if (this.GridType == GridType_Enum.DataProviderGrid)
			{
				return ValidateDataProviderGrid(output);
			}

			// An OrdersNode child is an error on any grid that is not WithBaseTable. The error is
			// reported at this node's position.
			if (this.GridType != GridType_Enum.WithBaseTable && this.HasChildNodeType(typeof(OrdersNode)))
			{
				output.Add(new OutputError(
					Messages.OnlyGridsWithBaseTableCanContainOrdersInSD,
					MessageLevel.Error,
					new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Validates the data provider grid.
		/// </summary>
		/// <param name="output">The output.</param>
		/// <returns></returns>
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool validationResult = true;

			// Returns early when the reference does not resolve, so GetValidNamesFromDataProvider
			// never runs against a missing provider.
			if (this.DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider == null)
			{
				output.Add(new OutputError(
					Messages.SDDataProviderMustBeSpecified,
					MessageLevel.Error,
					new FormDesignerPosition(this)));
				return false;
			}

			List<string> validNames = GetValidNamesFromDataProvider();

			// Every variable that loads from the provider must match an output member name
			// exactly, using the list's default case-sensitive comparison. Every mismatch is
			// reported, not just the first one.
			foreach (IGridVariableNode gridVar in GridVariables)
			{
				if (gridVar.LoadFromDataProvider)
				{
					if (!validNames.Contains(gridVar.InternalName))
					{
						validationResult = false;
						output.Add(
							new OutputError(
								string.Format(
									Messages.VariableDoesNotMatchSDTMember,
									gridVar.InternalName, this.DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
					}
				}
			}

			return validationResult;
		}

		/// <summary>
		/// Gets the valid names from an existent DataProvider
		/// </summary>
		/// <returns></returns>
		private List<string> GetValidNamesFromDataProvider()
		{
			// Collects the names of the leaf items returned by the output SDT root's GetItems.
			// Items that are not leaves cannot be matched by a grid variable.
			var retValue = new List<string>();
			var dp = this.DataProvider.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as DataProvider;

			var sdtObject = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.SDT;

			var sdt = sdtObject.SDTStructure.Root;
			foreach (SDTItem i in sdt.GetItems<SDTItem>().Where(i => i.IsLeafItem))
			{
				retValue.Add(i.Name);
			}

			return retValue;
		}

		#endregion Validations

		public override int GetHelpPageId()
		{
			// Fixed help page id for grid nodes.
			return 20912;
		}
	}
}
