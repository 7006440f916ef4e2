/*
 * Models a grid node of a panel designer and turns its settings into three kinds of output: layout
 * markup, generated event source code, and the variable definitions that code needs. Every
 * property is read and written by name through the base node's property bag. The derived GridType
 * (SDT, data provider, base table, inferred for-each or no base table) selects which Load
 * generator runs, which variables GetVariables yields and which validation applies. Layout wraps
 * the grid content with the layouts of child FiltersNode and AttributesNode nodes, and
 * AppendGridData adds the conditions, orders and search attributes. Generated names come from
 * GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId, called with the ids declared
 * in the attributes on the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.ComponentModel;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Collections;
using Artech.Genexus.Common.Layout;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Control, "ItemSelected_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Control, "{InternalName}_SDT", true)]
	[ControlDef("GridSummary", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Control, "GridSummary_{InternalName}")]
	[MethodDef("SubLoadRowVars", MethodType_Enum.Load, MethodVisibilityType_Enum.User, "'U_LoadRowVars{InternalName}'")]
	[MethodDef("UserDefaultAction", MethodType_Enum.Load, MethodVisibilityType_Enum.User, "'U_GridDefaultAction{InternalName}'")]
	[MethodDef("Load", MethodType_Enum.Ajax, MethodVisibilityType_Enum.Control, "{InternalName}.Load")]
	[ControlDef("GridFilter", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Control, "GridFilter_{InternalName}")]
	[ControlDef("Grid", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Control, "{InternalName}")]
	[MethodDef("DefaultAction", MethodType_Enum.Ajax, MethodVisibilityType_Enum.Control, "'E_GridDefaultAction{InternalName}'")]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Control, "LoadRow_{InternalName}", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Control, "LoadCount_{InternalName}", true)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Control, "DP_SDT_ITEM_{InternalName}", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode
		, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		public override string InternalCaption
		{
			// Falls back to the base caption only when InternalName is null or empty, so a named
			// grid shows its own name.
			get { return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The iterator builds a new command instance each time the sequence is enumerated.
			yield return new CommandChangeGridLayout();
		}

		#region Publicly accesible Properties 

		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		[DefaultValue("<default>")]
		public string Page
		{
			get { return GetPropertyValue<string>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		public ConditionType Conditions
		{
			// The Data text is split on ';' by GetGridConditions for the inferred for-each Load
			// code, and is copied into the grid conditions property for base-table grids.
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		public Code AdvancedConditions
		{
			// StrCode is read only by GetGridConditions, so advanced conditions reach only the
			// inferred for-each Load code and never the base-table conditions property.
			get { return GetPropertyValue<Code>("AdvancedConditions"); }
			set { SetPropertyValue("AdvancedConditions", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public ParseAttributesList DefinedBy
		{
			// Emitted as a defined by clause only by the inferred for-each Load generator, and
			// only when Data is non-empty.
			get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
			set { SetPropertyValue("DefinedBy", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("100%")]
		public string ScrollHeight
		{
			get { return GetPropertyValue<string>("ScrollHeight"); }
			set { SetPropertyValue("ScrollHeight", value); }
		}
		#region Data Source

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(global::Jalnora.Genexus.Common.Objects.DataProvider))]
		[Category("Data Source")]
		public KBObjectReference DataProvider
		{
			// Any non-null reference makes GridType DataProviderGrid unless GridSDT is also set,
			// and it hides BaseTrn in the property grid.
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[Category("Data Source")]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public KBObjectReference BaseTrn
		{
			// Read only by the inferred for-each generator, which writes its qualified name after
			// For each; when null, the For each is emitted with no name.
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}
		#endregion
		#region SDT

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(global::Jalnora.Genexus.Common.Objects.SDT))]
		[Category("SDT")]
		public KBObjectReference GridSDT
		{
			// Checked first by GridType, so a non-null value makes the grid an SDT grid even if a
			// data provider or attributes are also present.
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { SetPropertyValue("GridSDT", value); }
		}

		public Jalnora.Genexus.Common.Objects.SDT BasedOnSdtObject
		{
			get {
				KBObjectReference sdtRef = this.GridSDT;
				// Returns null both when no SDT is referenced and when the resolved object is not
				// an SDT, because of the as cast.
				return sdtRef == null ? null : sdtRef.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			}
		}

		[NodePropertyDefinition]
		[Category("SDT")]
		public string LevelGridSDT
		{
			// When empty, the grid owns its SDT variable (GridDefinesSDT); otherwise it is
			// appended as a member path after the main SDT in GetSDTCollection.
			get { return GetPropertyValue<string>("LevelGridSDT"); }
			set { SetPropertyValue("LevelGridSDT", value); }
		}
		#endregion
		#region Grid Summary

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Grid Summary")]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			// Top or Bottom decides where the DP and inferred Load generators add the summary row;
			// it has no effect unless an AttributesNode child exists.
			set { SetPropertyValue("SummaryLocation", value); }
		}
		#endregion
		#region Refresh timeout

		[NodePropertyDefinition]
		[Category("Refresh timeout")]
		public int Lapse
		{
			get { return GetPropertyValue<int>("Lapse"); }
			// Passed unchanged to BeginGridData when the grid data block is written.
			set { SetPropertyValue("Lapse", value); }
		}
		#endregion
		#endregion Publicly accesible properties 
		
		#region Overrides of Node Visibility

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// BaseTrn is shown only when no data provider is set and the grid has attributes; with
			// a data provider it is always hidden.
			if (propertyName == "BaseTrn")
			{
				if (DataProvider == null)
					return !GridAttributes.IsEmpty();
				return false;
			}
			else
				if (propertyName == "SummaryLocation")
					return this.GetChildByType<AttributesNode>() != null;

			// Every other property is always visible.
			return true;
		}
		#endregion

		#region ISDLayoutGenerator interface

		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			// The wrapping table is used only for fixed-position filters with at least one child;
			// other modes add no filter layout here.
			if(filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				StringBuilder sb = new StringBuilder();
				// The table, named from the GridFilter control id, holds two single-cell rows:
				// first the filters layout, then the grid layout, so the filters sit above the
				// grid.
				sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter")));
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(filtersNode.GetLayout(s, layoutRoot));
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());
				
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(GetGridLayout(s, layoutRoot));
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());
				sb.Append(SDLayoutHelper.EndTable());	
				return sb.ToString();
			}
			else 
			{
				// Without fixed-position filters the grid layout is returned on its own.
				return GetGridLayout(s, layoutRoot);
			}
		}

		internal string GetSearchButtonLayout(XmlNode layoutRoot, Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s)
		{
			// The settings supply the image used by the show-filters action.
			Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings.SDPanelDesignerSettings settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings.SDPanelDesignerSettings>();
			// This node is dereferenced without a null check, so callers must only use this method
			// on grids that have a FiltersNode child.
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();

			// A single high-priority action bar item whose control and event names are taken from
			// the filters node's ShowFilters id.
			string searchButton = SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
			  SDLayoutHelper.Action(filtersNode.GetControlNameFromId("ShowFilters"), 
			  filtersNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, 
				Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage,
				null, ImagePositionEnum.AboveText, null) +
				SDLayoutHelper.EndActionBarItem();
			return searchButton;
		}
		private string GetGridLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			string gridDesignerContent = GetGridContentLayout(s, layoutRoot);
			AttributesNode definedBy = this.GetChildByType<AttributesNode>();
			// Without an AttributesNode child the content is returned as it is, with no XML
			// parsing.
			if(definedBy == null)
				return gridDesignerContent;

			XmlDocument doc = new XmlDocument();
			// A null resolver stops the parser from fetching any external resource while it loads
			// the markup.
			doc.XmlResolver = null;
			doc.InnerXml = gridDesignerContent;

			// The first grid element anywhere in the document gets the AttributesNode layout
			// appended after its existing children, and the whole document is then reserialized.
			XmlNode gridtable = doc.SelectSingleNode("//grid");
			string definedByLayout = definedBy.GetLayout(s, layoutRoot);
			gridtable.InnerXml = gridtable.InnerXml + definedByLayout;
			return doc.InnerXml;
		}
		#endregion

		#region IMethodsGenerator interface

		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			// The subroutine body is emitted empty; each Load generator adds the Do call that
			// invokes it.
			return string.Empty;
		}

		/// <summary>
		/// The code that will be generated for the Load method depends on the Variables that are 
		/// defined as reference to a Transaction attribute or GridSDT inside the GridLevels.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			// GridType is recomputed from the current properties on every call; an unhandled type
			// yields null instead of code.
			switch (this.GridType)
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
		/// Builds the Load code for a data-provider grid: reset a row counter, optionally add a top
		/// summary row, loop over the provider's output items applying a start/count window, then
		/// optionally add a bottom summary row.
		/// </summary>
		private string GenerateLoadMethodDataProviderGrid()
		{
			SDForm sdObject = null;
			StringBuilder sb;

			AttributesNode definedBy = this.GetChildByType<AttributesNode>();
			sdObject = this.FormDesignerPart.RootElement as SDForm;

			Jalnora.Genexus.Common.Objects.DataProvider dataProv = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
			// Throws when the reference does not resolve to a data provider, so no partial code is
			// returned.
			if (dataProv == null)
				throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(LanviRa.Resources.Messages.SDDataProviderMustBeSpecified);

			sb = new StringBuilder();
			// The counter is reset before any row, so counting starts at 1 for the first row of
			// each load.
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			if (definedBy != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				// Only on the first page (start = 0) the summary row is loaded first with
				// ItemLayout set to the summary layout and counted; with count = 10 it takes
				// LoadCount 1 and data rows 2 to 10 pass the window.
				sb.AppendLine(string.Format("If &{0} = 0", sdObject.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			// Iterates the data provider's Udp result into the item variable, passing the argument
			// list built by GenerateParameterOrdering.
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})",
					this.GetVariableNameFromId("DataProviderSdtItem"),
					dataProv.Name,
					GenerateParameterOrdering(dataProv)));
			// Each row is counted and marked loadable before the variable initializers and the
			// user section run, so code placed in the LoadRowVars section can set LoadRow to False
			// to skip the row.
			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

			AppendInitializeInGridItemsCode(sb);
			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			// When the helper reports that the provider takes paging parameters, every returned
			// row is loaded; otherwise the window is applied here.
			if (!ParametersHelper.ContainsPagingParameters(dataProv))
			{
				sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				// Example: start = 20 and count = 10 load the rows whose LoadCount is 21 to 30;
				// count = 0 loads every row.
				sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdObject.GetVariableNameFromId("start"), sdObject.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				// A skipped row is taken back out of the count, so the window is measured in
				// accepted rows only.
				sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine("Load");
			}
			sb.AppendLine("EndFor");
			if (definedBy != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// The bottom summary is added only when fewer rows than count were counted, for
				// example 7 rows with count = 10.
				sb.AppendLine(string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), sdObject.GetVariableNameFromId("count")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}


			return sb.ToString();
		}

		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum gridType = this.GridType;
			// Each grid variable appends its own initializer for the current grid type, in the
			// order GridVariables yields them.
			foreach (IGridVariableNode varNode in this.GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(gridType, this));
			}
		}

		private string GenerateParameterOrdering(Jalnora.Genexus.Common.Objects.DataProvider dataprovider)
		{
			SDForm sdObject;
			sdObject = (SDForm)this.FormDesignerPart.RootElement;
			// The parameters are sorted to send it as an ordered list to the UDP
			Jalnora.Genexus.Common.Objects.Signature signature = dataprovider.GetSignatures().FirstOrDefault();
			if (signature != null)
			{
				// One slot per parameter other than ReturnValue; paramPosition advances for every
				// such parameter, even one with a null Object, so slots stay aligned with
				// signature order.
				string[] orderedArgument = new string[signature.ParametersCount - 1];
				int paramPosition = 0;
				foreach (Parameter param in signature.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					// When Object is null the slot stays null, and String.Join writes it as empty
					// text between commas.
					if (param.Object != null)
					{
						string parameterName = param.Name.ToLowerInvariant();
						// Names are lowercased so orderby, count and skip match in any case and
						// map to the form's OrderBy, count and start variables.
						if (parameterName == "orderby")
						{
							orderedArgument[paramPosition] = "&" + ((this.FormDesignerPart.RootElement as SDForm).GetVariableNameFromId("OrderBy"));
						}
						else if (parameterName == "count")
						{
							orderedArgument[paramPosition] = "&" + sdObject.GetVariableNameFromId("count");
						}
						else if (parameterName == "skip")
						{
							orderedArgument[paramPosition] = "&" + sdObject.GetVariableNameFromId("start");
						}
						else
						{
							FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
							if (filtersNode != null)
							{
								bool paramFound = false;

								// A filter matches when its InternalName equals either the
								// candidate name or the lowercased parameter name, ignoring case;
								// the first match wins.
								string paramName = param.CandidateParameterName();
								IEnumerable<FilterNode> filters = filtersNode.GetChildrenByType<FilterNode>();
								foreach (FilterNode filter in filters)
								{
									if (filter.InternalName.Equals(paramName, StringComparison.InvariantCultureIgnoreCase) ||
									filter.InternalName.Equals(parameterName, StringComparison.InvariantCultureIgnoreCase))
									{
										paramFound = true;
										orderedArgument[paramPosition] = "&" + filter.GetVariableNameForLoadEvent();
										break;
									}
								}
								// With a filters node but no matching filter an exception naming
								// the parameter is thrown; with no filters node at all the slot
								// stays null and no error is raised.
								if (!paramFound)
								{
									throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ParameterValueNotFoundForParameter, param.Name));
								}
							}
						}
					}
					paramPosition++;
				}
				// Example: parameters (CustomerId, skip, count) plus ReturnValue give three slots
				// joined as the matched filter variable, then the start variable, then the count
				// variable.
				return String.Join(",", orderedArgument);
			}
			return string.Empty;

		}


		/// <summary>
		/// An SDT grid gets only the type-specific code and the LoadRowVars hook: no counter,
		/// window or summary row.
		/// </summary>
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb;
			sb = new StringBuilder();
			this.AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper helper;
			helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();

		}

		private string GenerateLoadMethodNoBaseTable()
		{
			StringBuilder sb = new StringBuilder();
			// No data access is generated for this type; a comment block lists the variables the
			// user code can use, and rows come from the user section.
			sb.AppendLine("/* Usage tips:");
			sb.AppendLine("&SearchText: Contains the text placed in the search field");
			sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			sb.AppendLine("&start: Contains the index of the first record that should be loaded");
			sb.AppendLine("&count: Contains the amount of records that should be loaded");
			sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			sb.AppendLine("*/");
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString(); ;
		}

		/// <summary>
		/// Yields filter conditions first, then the Conditions pieces, then the AdvancedConditions
		/// pieces; the sequence is lazy and is re-read each time it is enumerated.
		/// </summary>
		private IEnumerable<string> GetGridConditions()
		{
			FiltersNode filters = this.GetChildByType<FiltersNode>();
			if (filters != null && !filters.Children.IsEmpty())
			{
				foreach (FilterNode f in filters.GetChildrenByType<FilterNode>())
				{
					// A filter's condition is yielded whole, without splitting on ';'.
					if (!string.IsNullOrEmpty(f.Condition.Data))
						yield return f.Condition.Data;
				}
			}

			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				// Example: Data "A > 1;B = 2" yields "A > 1" and "B = 2", each becoming its own
				// where line.
				foreach (string con in this.Conditions.Data.Split(';'))
				{
					yield return con;
				}
			}

			if (AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
			{
				foreach (string con in this.AdvancedConditions.StrCode.Split(';'))
				{
					yield return con;
				}
			}
		}
		

		/// <summary>
		/// Builds the Load code for a grid inferred from SDT-element variables: an optional top
		/// summary row, a For each with where and defined by clauses, per-row counting and
		/// windowing, then an optional bottom summary row.
		/// </summary>
		private string GenerateLoadMethodInferredForeach()
		{
			SDForm sdObject;
			sdObject = this.FormDesignerPart.RootElement as SDForm;
			AttributesNode definedBy = this.GetChildByType<AttributesNode>();
			StringBuilder sb;
			sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			if (definedBy != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", sdObject.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			if (BaseTrn != null)
			{
				// The base transaction's fully qualified name follows For each on a new line,
				// giving the loop its base.
				sb.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
			}
			else
			{
				sb.AppendLine("\r\nFor each");
			}
			// Each condition becomes a separate where line, in the order GetGridConditions yields
			// them.
			foreach (string con in GetGridConditions())
			{
				sb.AppendLine(string.Format("where {0}", con));
			}
			// The defined by clause is appended on its own line.
			if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
			{
				sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
			}
			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

			AppendInitializeInGridItemsCode(sb);
			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			// Rows inside the window load; rows before start are passed over but stay counted; the
			// first row past start + count exits the loop. Example: start = 10 and count = 5 skip
			// rows 1 to 10, load 11 to 15 and exit at 16.
			sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
			// With count = 0 this condition is always true, so the Exit branch is never reached
			// and every row loads.
			sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdObject.GetVariableNameFromId("start"), sdObject.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdObject.GetVariableNameFromId("start"), sdObject.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			// A row the user section rejected is taken back out of the count, as in the
			// data-provider generator.
			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");

			sb.AppendLine("EndFor");


			if (definedBy != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// Here the limit is count + start: with start = 0, count = 10 and 6 rows loaded,
				// the summary row is added.
				sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdObject.GetVariableNameFromId("count"), sdObject.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}
			return sb.ToString();
		}

		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder sb;
			sb = new StringBuilder();
			// Emits only the type-specific code and the LoadRowVars hook; no counting or summary
			// code is generated for this type.
			this.AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper helper;
			helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}
		#endregion

		#region IDefaultActionGenerator interface

		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{         
			// The user method body is emitted empty; GenerateDefaultActionMethod emits the Do call
			// that invokes it.
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (ShouldGenerateDefaultAction())
			{
				StringBuilder sb;
				sb = new StringBuilder();
				UserMethodGeneratorHelper helper;
				helper = new UserMethodGeneratorHelper("DefaultAction");
				// User section markers come first, followed by the call to the user default-action
				// subroutine named from the UserDefaultAction id.
				sb.AppendLine(helper.GetUserSectionStart());
				sb.AppendLine(helper.GetUserSectionEnd());
				sb.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));

				return sb.ToString();
			}

			return null;
		}
		#endregion

		#region IMethodDefinitionProvider

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion
		
		#region Grid type reading Helpers


		/// <summary>
		/// Devuelve el tipo de grid que se esta utilizando, se utiliza cuando se genera al carga de la grilla
		/// y es utilizado por todos los grids
		/// </summary>
		public GridType_Enum GridType
		{
			// Precedence is GridSDT, then DataProvider, then attributes, then variables; for
			// example, with both GridSDT and DataProvider set the grid is an SDT grid.
			get
			{
				if (this.GridSDT != null)
				{
					return GridType_Enum.SDTGrid;
				}
				if (this.DataProvider != null)
				{
					return GridType_Enum.DataProviderGrid;
				}
				if (!this.GridAttributes.IsEmpty())
				{
					return GridType_Enum.WithBaseTable;
				}
				if (this.GridVariables.IsEmpty())
				{
					return GridType_Enum.WithoutBaseTable;
				}
				else 
				{
					// Any variable based on an SDT element that also loads from an attribute makes
					// the grid an inferred for-each; otherwise it has no base table.
					if (this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.SDTElement && varNode.LoadFromAttribute))
						return GridType_Enum.WithoutBaseTableForEachInfered;
					else					
						return GridType_Enum.WithoutBaseTable;
				}
			}

		}

		public string GenerateGridConditionsPropertyValue()
		{
			// Only base-table grids get a conditions value; every other type returns null, which
			// AppendGridData passes on.
			if (this.GridType != GridType_Enum.WithBaseTable)
				return null;

			StringBuilder sb = new StringBuilder();
			FiltersNode filters = this.GetChildByType<FiltersNode>();
			if (filters != null && filters.GetChildrenByType<FilterNode>().Any())
			{
				foreach (FilterNode f in filters.GetChildrenByType<FilterNode>())
				{
					if (!string.IsNullOrEmpty(f.Condition.Data))
					{
						// Example: filters "A>1" and "B<2" with Conditions "C=3" give
						// "A>1;B<2;C=3" followed by a line terminator.
						sb.Append(f.Condition.Data + ";");
					}
				}
			}
			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				sb.AppendLine(this.Conditions.Data);
			}

			return sb.ToString();
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Yields lazily, each Variable paired with an id used in the VariableDef attributes on the
		/// class, so every pass builds new Variable objects.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			BaseGridNode gridNode = this;
			GridType_Enum gridType = gridNode.GridType;
			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = gridNode.FormDesignerPart.Model;
				Jalnora.Genexus.Common.Objects.DataProvider dataProv = (Jalnora.Genexus.Common.Objects.DataProvider)gridNode.DataProvider.GetKBObject(model);
				Jalnora.Genexus.Common.Objects.SDT outputSdt = dataProv.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
				// When the provider outputs a collection, the item variable is defined on the
				// whole output SDT; otherwise it is defined on the SDT level named by the root's
				// CollectionItemName.
				bool outputCollection = dataProv.GetPropertyValue<bool>("OutputCollection");
				Variable varSdtItem = new Variable(varPart);
				if (outputCollection)
				{
					Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(varSdtItem, outputSdt);
				}
				else
				{
					string structureName = outputSdt.SDTStructure.Root.CollectionItemName;
					Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDTLevel(varSdtItem, outputSdt, structureName);
				}
				yield return new FormVariable(varSdtItem, "DataProviderSdtItem");
			}
			// The counter and row flag are defined for exactly the two grid types whose Load
			// generators emit LoadCount and LoadRow code.
			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				Variable varLoadCount = new Variable(varPart);
				varLoadCount.Type = eDBType.NUMERIC;
				yield return new FormVariable(varLoadCount, "LoadCount");

				Variable varLoadRow = new Variable(varPart);
				varLoadRow.Type = eDBType.BOOLEAN;
				yield return new FormVariable(varLoadRow, "LoadRow");
			}
			// The grid's own SDT variable exists only when the grid is an SDT grid with no level,
			// matching GetMainSDT, which then uses that variable.
			if (gridNode.GridDefinesSDT())
			{
				Jalnora.Genexus.Common.Objects.SDT sdtOnGrid;
				Jalnora.Architecture.Common.Objects.KBModel model = gridNode.FormDesignerPart.Model;
				sdtOnGrid = gridNode.GridSDT.GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;

				Variable varSDTVariable = new Variable(varPart);
				Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(varSDTVariable, sdtOnGrid);
				yield return new FormVariable(varSDTVariable, "SDTVariable");
			}
			// The selection flag is defined only when ContainsSelectionVariableInLayout reports
			// true.
			if (gridNode.ContainsSelectionVariableInLayout())
			{
				Variable varItemSelected = new Variable(varPart);
				varItemSelected.Type = eDBType.BOOLEAN;
				yield return new FormVariable(varItemSelected, "ItemSelected");
			}
		}

		public bool RequiresPagingVariables()
		{
			GridType_Enum gridType = this.GridType;
			// True for the three types whose generated Load code or usage tips refer to the start
			// and count variables.
			return gridType == GridType_Enum.WithoutBaseTable
				|| gridType == GridType_Enum.WithoutBaseTableForEachInfered
				|| gridType == GridType_Enum.DataProviderGrid;
		}

		public bool RequiresSearchVariables()
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			// Search variables apply only when the filters use the enum's default visualization
			// mode and at least one filter exists.
			if (filtersNode == null || filtersNode.VisualizationMode != default(VisualizationModeEnum))
				return false;
			return !filtersNode.GetChildrenByType<FilterNode>().IsEmpty();
		}

		public bool RequiresSearchAction()
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand;
		}

		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			OrdersNode ordersNode = this.GetChildByType<OrdersNode>();
			// The conditions value is null for every grid type except base-table grids, and Lapse
			// is written as given.
			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue(), this.Lapse));
			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (ordersNode != null)
			{
				// Each order option becomes an order element holding its attribute and flag pairs
				// in option order.
				foreach (OrderOption option in ordersNode.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(option.Description));
					foreach (System.ValueTuple<Jalnora.Genexus.Common.Objects.Attribute, bool> orderAttribute in option.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(orderAttribute.Item1, orderAttribute.Item2));
					}
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());
			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			// Search attributes are written only in the default visualization mode, one per
			// filter, using that filter's FilterVariable.
			if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == default(VisualizationModeEnum))
			{
				foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());
			sb.Append(SDLayoutHelper.EndGridData());
		}
		#endregion

		#region Implementation helper methods

		internal string GetSDTCollection()
		{
			// Example: main SDT variable Grid1_SDT with LevelGridSDT "Items" gives
			// "&Grid1_SDT.Items"; with no level it gives "&Grid1_SDT".
			string sdtHandlingSDT = "&" + GetMainSDT();
			
			if(!string.IsNullOrEmpty(this.LevelGridSDT) ) 
				return sdtHandlingSDT + "." + this.LevelGridSDT;
			
			return sdtHandlingSDT;

		}

		internal string GetMainSDT()
		{
			// A grid that owns its SDT answers with its own variable; otherwise the name is taken
			// from the node SDTHandlingHelper reports as the SDT definer.
			if (GridDefinesSDT())
				return this.GridSDTVariableName();

			Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent = (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
			if(parent is BaseGridNode)
			{
				// A nested grid delegates to the defining grid, which can itself recurse until a
				// grid owning its SDT is reached.
				return (parent as BaseGridNode).GetMainSDT();
			}
			else if(parent is AttributesNode)
			{
				return (parent as AttributesNode).GetLevelSDT();
			}

			// Thrown when the definer is neither a grid nor an AttributesNode; the message carries
			// the grid name and the SDT element it is based on.
			throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT,
				this.InternalName, Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.LevelGridSDT)));
		}

		internal bool GridDefinesSDT()
		{
			// True only for an SDT grid with an empty LevelGridSDT; an SDT grid with a level uses
			// a collection from another node.
			if(this.GridType != GridType_Enum.SDTGrid)
				return false;

			if(string.IsNullOrEmpty(this.LevelGridSDT))
				return true;

			return false;
		}

		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}
		#endregion
		#region IValidationNode interface

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Data-provider grids return here, so the orders check below is never applied to them.
			if (this.GridType == GridType_Enum.DataProviderGrid)
			{
				return ValidateDataProviderGrid(output);
			}
			// An OrdersNode child is an error on any grid that is not a base-table grid.
			if(GridType != GridType_Enum.WithBaseTable && this.HasChildNodeType(typeof(OrdersNode)))
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool result = true;
			// Names are compared with List.Contains, which is case-sensitive.
			List<string> validNames = this.GetValidNamesFromDataProvider();
			foreach (IGridVariableNode varNode in this.GridVariables)
			{
				// Only variables that load from the data provider are checked, and every mismatch
				// is reported rather than stopping at the first.
				if (!varNode.LoadFromDataProvider)
					continue;
				if (!validNames.Contains(varNode.InternalName))
				{
					output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableDoesNotMatchSDTMember,
						varNode.InternalName, DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
					result = false;
				}
			}
			return result;
		}

		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> validNames = new List<string>();
			KBModel model = this.FormDesignerPart.Model;
			// Valid names are the leaf items of the provider's output SDT structure; group items
			// are left out.
			Jalnora.Genexus.Common.Objects.SDT sdt = this.DataProvider.GetKBObject(model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
			foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem leaf in sdt.SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>().Where(i => i.IsLeafItem))
			{
				validNames.Add(leaf.Name);
			}
			return validNames;
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 20912;
		}
	}
}
