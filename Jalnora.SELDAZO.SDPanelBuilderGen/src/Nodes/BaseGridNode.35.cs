/*
 * Builds the layout markup and the generated event source for a grid node in a panel designer. The
 * GridType property derives the grid's kind from its properties: an SDT, a data provider, grid
 * attributes, or variables that load from attributes. That kind decides which Load body is
 * emitted, which form variables are declared, whether paging variables are needed and which
 * validation runs. Generated code refers to names resolved from the templates declared in the
 * class's attributes and to the root SDForm's start, count and OrderBy variables. Data-provider
 * and inferred for-each loads count rows in LoadCount and use LoadRow to keep only the rows inside
 * the start/count window, with an optional summary row before or after them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using System.Xml;
using Artech.Common.Collections;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Common.Location;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{

	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Internal, "ItemSelected_{InternalName}", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Internal, "LoadRow_{InternalName}", true)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.Variable, MethodVisibilityType_Enum.Variable, "'U_LoadRowVars{InternalName}'")]
	[MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'")]
	[MethodDef("UserDefaultAction", MethodType_Enum.Variable, MethodVisibilityType_Enum.Variable, "'U_GridDefaultAction{InternalName}'")]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Internal, "{InternalName}_SDT", true)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.Load")]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Internal, "LoadCount_{InternalName}", true)]
	[ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.Internal, "{InternalName}", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Internal, "DP_SDT_ITEM_{InternalName}", true)]
	[ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Internal, "GridFilter_{InternalName}", false)]
	[ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Internal, "GridSummary_{InternalName}", false)]
	public abstract partial class BaseGridNode : BaseDesignerNode,
		IMethodsGenerator,
		IVariablesGenerator,
		ISDLayoutGenerator,
		INodeIsVisibleProperty,
		IGetCommands
	{
		// When InternalName is null or empty, the base caption is used; otherwise the internal
		// name itself is shown as the caption.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(base.InternalName))
					return base.InternalCaption;

				return base.InternalName;
			}
		}

		[DefaultValue("<default>")]
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		public string Page
		{
			get { return GetPropertyValue<string>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[DefaultValue("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[DefaultValue("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public Code AdvancedConditions
		{
			get { return GetPropertyValue<Code>("AdvancedConditions"); }
			set { SetPropertyValue("AdvancedConditions", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public ParseAttributesList DefinedBy
		{
			get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
			set { SetPropertyValue("DefinedBy", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[System.ComponentModel.Category("Data Source")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[System.ComponentModel.Category("Data Source")]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		[System.ComponentModel.Category("SDT")]
		public KBObjectReference GridSDT
		{
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { SetPropertyValue("GridSDT", value); }
		}

		// Resolves GridSDT against the designer's model each time it is read; it is null when
		// GridSDT is unset or when the reference does not resolve to an SDT.
		public SDT BasedOnSdtObject
		{
			get
			{
				return GridSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
			}
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("SDT")]
		public string LevelGridSDT
		{
			get { return GetPropertyValue<string>("LevelGridSDT"); }
			set { SetPropertyValue("LevelGridSDT", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Grid Summary")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public  SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { SetPropertyValue("SummaryLocation", value); }
		}


		// SummaryLocation is shown only when the grid has an AttributesNode child. BaseTrn is
		// hidden when a DataProvider is set or when GridAttributes is empty. Every other property
		// name falls through and is visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "SummaryLocation":
				{
					if (GetChildByType<AttributesNode>() == null)
						return false;

					break;
				}

				case "BaseTrn":
				{
					if (DataProvider != null)
						return false;

					if (Jalnora.Common.Collections.Enumerable.IsEmpty(this.GridAttributes))
						return false;

					break;
				}
			}

			return true;
		}

		#region ISDLayoutGenerator Members

		// Filters are wrapped in a two-row table only when a FiltersNode exists, has children and
		// uses FixedPosition. The first row holds the filters layout and the second holds the
		// grid. In every other case, such as OnDemand filters or an empty filters node, only the
		// grid layout is returned.
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			if (GetChildByType<FiltersNode>() != null)
			{
				FiltersNode filters = GetChildByType<FiltersNode>();

				if (!Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(filters.Children))
				{
					if (filters.VisualizationMode == VisualizationModeEnum.FixedPosition)
					{
						StringBuilder sb = new StringBuilder();
						sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter")));
						sb.Append(SDLayoutHelper.BeginTableRow());
						sb.Append(SDLayoutHelper.BeginTableCell());
						sb.Append(filters.GetLayout(s, layoutRoot));
						sb.Append(SDLayoutHelper.EndTableCell());
						sb.Append(SDLayoutHelper.EndTableRow());
						sb.Append(SDLayoutHelper.BeginTableRow());
						sb.Append(SDLayoutHelper.BeginTableCell());
						sb.Append(this.GetGridLayout(s, layoutRoot));
						sb.Append(SDLayoutHelper.EndTableCell());
						sb.Append(SDLayoutHelper.EndTableRow());
						sb.Append(SDLayoutHelper.EndTable());
						return sb.ToString();
					}
				}
			}

			return this.GetGridLayout(s, layoutRoot);
		}

		// The filters child is dereferenced without a check, so callers must ensure a FiltersNode
		// exists. The result is a high-priority action bar item that fires the filters node's
		// ShowFilters event and takes its image from the designer settings.
		internal string GetSearchButtonLayout(System.Xml.XmlNode layoutRoot, LayoutSize s)
		{
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filters = this.GetChildByType<FiltersNode>();
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
				SDLayoutHelper.Action(
				filters.GetControlNameFromId("ShowFilters"),
				filters.GetEventNameFromId("ShowFilters"),
				0,
				0,
				string.Empty,
				true,
				InvisibleModeEnum.CollapseSpace,
				true,
				settings.ShowFiltersActionImage,
				null,
				ImagePositionEnum.AboveText)+
				SDLayoutHelper.EndActionBarItem();
		}

		// The content layout is parsed as an XML document and the attribute rows are appended
		// inside the first grid element found anywhere in it. This requires the content to be well
		// formed with a grid element, and the rows to be a valid XML fragment. The returned text
		// is the re-serialized document rather than the original string.
		private string GetGridLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			string strLayout = GetGridContentLayout(s, layoutRoot);
			AttributesNode attributes = GetChildByType<AttributesNode>();

			if (attributes != null)
			{
				XmlDocument xml = new XmlDocument();
				xml.InnerXml = strLayout;
				XmlNode grid = xml.SelectSingleNode("//grid");
				string rows = attributes.GetLayout(s, layoutRoot);
				grid.InnerXml = grid.InnerXml + rows;

				return xml.InnerXml;
			}

			return strLayout;
		}
		#endregion

		#region IMethodsGenerator Members

		// The subroutine body is empty. Every Load body except the no-base-table one calls it with
		// "Do" after the user section, and GenerateLoadMethodNoBaseTable emits the same call.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return (string.Empty);
		}

		// GridType is recomputed on each read. Any value not listed in the switch makes the Load
		// body null.
		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			switch (GridType)
			{
				case GridType_Enum.WithBaseTable:
				{
					return GenerateLoadMethodWithBaseTable();
				}

				case GridType_Enum.WithoutBaseTableForEachInfered:
				{
					return GenerateLoadMethodInferredForeach();
				}

				case GridType_Enum.WithoutBaseTable:
				{
					return GenerateLoadMethodNoBaseTable();
				}

				case GridType_Enum.SDTGrid:
				{
					return GenerateLoadMethodSDTGrid();
				}

				case GridType_Enum.DataProviderGrid:
				{
					return GenerateLoadMethodDataProviderGrid();
				}
			}

			return null;			
		}

		// Throws when the DataProvider reference does not resolve to a DataProvider. The body
		// resets LoadCount and may emit a top summary row. It then loops over the provider's Udp
		// results into the DataProviderSdtItem variable, running the per-row hooks and the window
		// check on each item. It ends with an optional bottom summary row.
		private string GenerateLoadMethodDataProviderGrid()
		{
			SDForm sdmainform = FormDesignerPart.RootElement as SDForm;
			DataProvider dataprovider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;

			if (dataprovider == null)
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);

			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			//Reset counter variable
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

			if (this.GetChildByType<AttributesNode>() != null)
			{
				// The top summary row is loaded only on the first page (start = 0). It is counted
				// in LoadCount, so later window checks see it as one row already used.
				if (this.SummaryLocation == SummaryLocation_Enum.Top)
				{
					sb.AppendLine(string.Format("If &{0} = 0", sdmainform.GetVariableNameFromId("start")));
					sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
					sb.AppendLine("Load");
					sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
					sb.AppendLine("EndIf");
				}
			}

			// The argument list comes from GenerateParameterOrdering, so the provider receives
			// paging, order and filter values in its own parameter order.
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dataprovider.Name, GenerateParameterOrdering(dataprovider)));

			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

			this.AppendInitializeInGridItemsCode(sb);

			//LoadRowVars
			this.AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());

			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			// Without paging parameters the provider returns every row, so the generated code does
			// the paging itself. A row is loaded when LoadCount is in (start, start + count], or
			// when count is 0, which loads every row. For example, start 10 and count 5 loads the
			// rows counted 11 to 15. A row whose LoadRow ends up False is uncounted again, so it
			// does not take a slot.
			if (!ParametersHelper.ContainsPagingParameters(dataprovider))
			{
				sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
					GetVariableNameFromId("LoadCount"),
					sdmainform.GetVariableNameFromId("start"),
					sdmainform.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine("Load");
			}

			sb.AppendLine("EndFor");

			if (this.GetChildByType<AttributesNode>() != null)
			{
				if (this.SummaryLocation == SummaryLocation_Enum.Bottom)
				{
					// The bottom summary row is added only when fewer than count rows were loaded,
					// meaning the last page has been reached. Without paging parameters LoadCount
					// includes the rows before start, so it is measured against start + count.
					if (!ParametersHelper.ContainsPagingParameters(dataprovider))
						sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdmainform.GetVariableNameFromId("count"), sdmainform.GetVariableNameFromId("start")));
					else
						sb.AppendLine(string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), sdmainform.GetVariableNameFromId("count")));
					sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
					sb.AppendLine("Load");
					sb.AppendLine("EndIf");
				}
			}

			return sb.ToString();
		}

		// Each grid variable node supplies its own initialization text for the current grid type.
		// Append is used, not AppendLine, so each fragment must carry its own line breaks. The
		// grid type is read once into the local rather than once per variable.
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum GridType = this.GridType;

			foreach (IGridVariableNode varNode in this.GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(GridType, this));
			}
		}

		// Arguments come from the first signature only. Names are compared in lower case: orderby
		// maps to the form's OrderBy, count to count, and skip to start. Any other name must match
		// a filter whose InternalName equals ParametersHelper.CandidateParameterName(p), or an
		// exception is thrown. For example, parameters (Skip, Count, Country) with a matching
		// Country filter give "&<start>,&<count>,&<filter variable>". When there is no signature,
		// the result is an empty string.
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			if (dataprovider.GetSignatures().FirstOrDefault() != null)
			{
				SDForm sdmainform = (SDForm)this.FormDesignerPart.RootElement;

				Signature signature = dataprovider.GetSignatures().FirstOrDefault();

				// The Udp argument list has one slot per non-return parameter, so its length is
				// ParametersCount - 1. Parameters with a null Object are skipped but still advance
				// index, which leaves their slot null; string.Join writes a null slot as an empty
				// argument, so the positions of later arguments are kept.
				string[] orderbyParameters = new string[signature.ParametersCount - 1];

				int index = 0;

				//create the orderby parameter
				//first from the parameters
				foreach (Parameter p in signature.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					if (p.Object != null)
					{
						string variableName = p.Name.ToLowerInvariant();

						if (variableName == "orderby")
						{
							orderbyParameters[index] = "&" + sdmainform.GetVariableNameFromId("OrderBy");
						}
						else if (variableName == "count")
						{
							orderbyParameters[index] = "&" + sdmainform.GetVariableNameFromId("count");
						}
						else if (variableName == "skip")
						{
							orderbyParameters[index] = "&" + sdmainform.GetVariableNameFromId("start");
						}
						else
						{
							// When the grid has no FiltersNode child, the slot stays null and
							// becomes an empty argument instead of raising the not-found error.
							FiltersNode filters = this.GetChildByType<FiltersNode>();

							if (filters != null)
							{
								bool found = false;
								string candidateName = ParametersHelper.CandidateParameterName(p);

								foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
								{
									if (filter.InternalName == candidateName)
									{
										orderbyParameters[index] = "&" + filter.GetVariableNameForLoadEvent();
										found = true;
										break;
									}
								}

								if (!found)
								{
									throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, p.Name));
								}
							}
						}

					}

					index++;
				}

				return string.Join(",", orderbyParameters);
			}

			return string.Empty;
		}

		// SDT grids get no loop, counter or paging code; the body is just the specific load code,
		// the user section and the LoadRowVars call.
		private string GenerateLoadMethodSDTGrid()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			this.AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}

		// The body is a comment block of usage tips for the user, followed by the user section and
		// the LoadRowVars call. No loop is generated, because the user is expected to fill the
		// grid using the start, count and search variables.
		private string GenerateLoadMethodNoBaseTable()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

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

			return sb.ToString();
		}

		// Conditions are yielded lazily in a fixed order: non-empty filter conditions first, then
		// Conditions, then AdvancedConditions. The last two are split on ';', so "A>1;B<2" yields
		// "A>1" and "B<2".
		private IEnumerable<string> GetGridConditions()
		{
			FiltersNode filters = this.GetChildByType<FiltersNode>();
			// Filter conditions are taken only when the FiltersNode has children. Filters whose
			// condition is empty yield no entry here, and so produce no "where" clause.
			if (filters != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(filters.Children))
			{
				foreach (string condition in filters.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data).Where(c => !string.IsNullOrEmpty(c)))
					yield return condition;
			}

			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				foreach (string s in this.Conditions.Data.Split(';'))
					yield return s;
			}

			if (this.AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
			{
				foreach (string s in this.AdvancedConditions.StrCode.Split(';'))
					yield return s;
			}
		}

		/// <summary>
		/// Generates the load method in the case the grid has a base table but does not have an "Inferred" Business Component
		/// </summary>
		private string GenerateLoadMethodInferredForeach()
		{
			SDForm sdmainform = this.FormDesignerPart.RootElement as SDForm;

			AttributesNode attrnode = GetChildByType<AttributesNode>();
			StringBuilder sb = new System.Text.StringBuilder();

			// LoadCount is reset so that each Load run counts rows from zero, and the window
			// checks below compare against start and count.
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

			if (attrnode!=null)
			{
				if (this.SummaryLocation == SummaryLocation_Enum.Top)
				{
					sb.AppendLine(string.Format("If &{0} = 0", sdmainform.GetVariableNameFromId("start")));
					sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
					sb.AppendLine("Load");
					sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
					sb.AppendLine("EndIf");
				}
			}

			// Without a BaseTrn the loop is emitted with no transaction qualifier; otherwise the
			// transaction's fully qualified name follows "For each".
			if (this.BaseTrn == null)
			{
				sb.AppendLine("\r\nFor each");
			}
			else
			{
				sb.AppendLine(string.Format("\r\nFor each {0}", this.BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)));
			}

			// Each condition becomes its own "where" line inside the loop, so filters, Conditions
			// and AdvancedConditions all apply together.
			foreach (string condition in this.GetGridConditions())
			{
				sb.AppendLine(string.Format("where {0}", condition));
			}

			if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
			{
				sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
			}

			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			//LoadRow is used in nested grids. The Parent grid will load all the sdt rows and the nested grids will check that variable in order to know
			//if it should show the information or not for that row. 
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

			//Initialize Sdt array counters 
			this.AppendInitializeInGridItemsCode(sb);

			//LoadRowVars
			this.AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			// A row is loaded when LoadCount is in (start, start + count], or when count is 0.
			// Once LoadCount passes start + count, the loop exits, so rows beyond the page are
			// never read. For start 0 and count 10, rows 1 to 10 load and row 11 triggers Exit.
			// With count 0 the first test always holds, so Exit is never reached.
			sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
			sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
				GetVariableNameFromId("LoadCount"),
				sdmainform.GetVariableNameFromId("start"),
				sdmainform.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdmainform.GetVariableNameFromId("start"), sdmainform.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			// LoadCount below count + start means the loop ended before filling the page. For
			// start 20 and count 10 with 25 rows, LoadCount ends at 25, which is below 30, so the
			// summary row is added. With 40 rows, row 31 raises LoadCount to 31 and exits, so no
			// summary is added.
			if (attrnode != null)
			{
				if (this.SummaryLocation == SummaryLocation_Enum.Bottom)
				{
					sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdmainform.GetVariableNameFromId("count"), sdmainform.GetVariableNameFromId("start")));
					sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
					sb.AppendLine("Load");
					sb.AppendLine("EndIf");
				}
			}

			return sb.ToString();
		}

		// Grids with a base table get no loop, counter or paging code; the body is the specific
		// load code, the user section and the LoadRowVars call.
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder sb = new System.Text.StringBuilder();
			this.AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());

			sb.AppendLine(helper.GetUserSectionEnd());

			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}
		#endregion


		#region IMethodGenerator Members

		// This always returns true, so GenerateDefaultActionMethod never takes its null branch for
		// this class.
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		// The event body holds an empty user section followed by a call to the UserDefaultAction
		// subroutine, whose generated body is empty.
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (ShouldGenerateDefaultAction())
			{
				StringBuilder sb = new StringBuilder();
				UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("DefaultAction");
				sb.AppendLine(helper.GetUserSectionStart());
				sb.AppendLine(helper.GetUserSectionEnd());
				sb.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));
				return sb.ToString();
			}
			else
				return null;
		}

		// No generated method of this node declares parameters, and user-written parameters are
		// not kept (see KeepUserParameters).
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion

		#region Data Provider

		// Precedence is GridSDT, then DataProvider, then non-empty GridAttributes. With no
		// attributes and no variables, the result is WithoutBaseTable. With variables, it is
		// WithoutBaseTableForEachInfered only when some variable is based on an attribute and has
		// LoadFromAttribute set. For example, a grid with only such a variable gets the inferred
		// for-each load.
		public GridType_Enum GridType
		{
			get
			{
				if (GridSDT != null)
					return GridType_Enum.SDTGrid;

				if (DataProvider != null)
					return GridType_Enum.DataProviderGrid;

				if (!Jalnora.Common.Collections.Enumerable.IsEmpty(GridAttributes))
					return GridType_Enum.WithBaseTable;

				if (Jalnora.Common.Collections.Enumerable.IsEmpty(GridVariables))
					return GridType_Enum.WithoutBaseTable;

				if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
					return GridType_Enum.WithoutBaseTableForEachInfered;

				return GridType_Enum.WithoutBaseTable;
			}
		}

		#endregion

		#region COMMANDS

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandChangeGridLayout();
		}

		#endregion

		#region END

		// This returns null unless the grid has a base table. Each non-empty filter condition goes
		// on its own line ending in ';', and then Conditions.Data is added as written. For
		// example, filters "A>1" and "B<2" with Conditions "C=3" give three lines.
		// AdvancedConditions is not included here, unlike GetGridConditions.
		public string GenerateGridConditionsPropertyValue()
		{
			if (GridType != GridType_Enum.WithBaseTable)
				return null;

			StringBuilder sb = new StringBuilder();

			FiltersNode filters = this.GetChildByType<FiltersNode>();

			if (filters != null)
			{
				if (filters.GetChildrenByType<FilterNode>().Count() > 0)
				{
					foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
					{
						if (!string.IsNullOrEmpty(filter.Condition.Data))
						{
							sb.AppendLine(filter.Condition.Data + ";");
						}
					}
				}
			}

			if (Conditions!=null)
			{
				if (!string.IsNullOrEmpty(this.Conditions.Data))
				{
					sb.AppendLine(this.Conditions.Data);
				}
			}

			return sb.ToString();
		}
		#endregion

		#region BaseGrid functionality

		// Form variables are yielded lazily, keyed by the ids declared in the class attributes, so
		// nothing is created until the sequence is enumerated. LoadCount and LoadRow are declared
		// only for the two grid kinds whose Load bodies use them.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			GridType_Enum gridType = this.GridType;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = this.FormDesignerPart.Model;
				// These are direct casts. The DataProvider reference must resolve to a
				// DataProvider with an OutputSDT reference, or the enumeration throws.
				SDT sdt = ((DataProvider)this.DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				bool outputCollection = this.DataProvider.GetKBObject(model).GetPropertyValue<bool>("OutputCollection");

				Variable dpSdtItemVar = new Jalnora.Genexus.Common.Variable(varsPart);

				// When OutputCollection is true, the item variable is typed on the SDT itself.
				// Otherwise it is typed on the root level's collection item.
				if (outputCollection)
					VariableDefinitionHelper.DefineVariableOnSDT(dpSdtItemVar, sdt);
				else
					VariableDefinitionHelper.DefineVariableOnSDTLevel(dpSdtItemVar, sdt, sdt.SDTStructure.Root.CollectionItemName);

				yield return new FormVariable(dpSdtItemVar, "DataProviderSdtItem");
			}

			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				//LoadCount
				Variable loadCountVar = new Jalnora.Genexus.Common.Variable(varsPart);
				loadCountVar.Type = eDBType.NUMERIC;
				yield return new FormVariable(loadCountVar, "LoadCount");

				Variable loadRowVar = new Jalnora.Genexus.Common.Variable(varsPart);
				loadRowVar.Type = eDBType.BOOLEAN;
				yield return new FormVariable(loadRowVar, "LoadRow");
			}

			if (this.GridDefinesSDT())
			{
				Jalnora.Genexus.Common.Variable sdtVar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableDefinitionHelper.DefineVariableOnSDT(sdtVar, this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT);
				yield return new FormVariable(sdtVar, "SDTVariable");
			}

			if (this.ContainsSelectionVariableInLayout())
			{
				Variable itemSelectedVar = new Jalnora.Genexus.Common.Variable(varsPart);
				itemSelectedVar.Type = eDBType.BOOLEAN;
				yield return new FormVariable(itemSelectedVar, "ItemSelected");
			}
		}

		/// <summary>
		/// This determines if we need to include code in the grid's load event to set the pagin variables before iterating the grid
		/// </summary>
		public bool RequiresPagingVariables()
		{
			// This is true exactly for the three grid kinds whose Load text uses start and count:
			// no base table, inferred for-each and data provider. SDT grids and grids with a base
			// table return false.
			GridType_Enum gridType = this.GridType;

			if (gridType == GridType_Enum.WithoutBaseTable)
				return true;

			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered)
				return true;

			return gridType == GridType_Enum.DataProviderGrid;
		}

		// This is true only when the filters node uses the enum's zero-value visualization mode
		// and has at least one FilterNode child.
		public bool RequiresSearchVariables()
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			if (filters != null)
			{
				if (filters.VisualizationMode == default(VisualizationModeEnum))
				{
					if (!Jalnora.Common.Collections.Enumerable.IsEmpty(filters.GetChildrenByType<FilterNode>()))
					{
						return true;
					}
				}
			}

			return false;
		}

		public bool RequiresSearchAction()
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			if (filters != null)
			{
				if (filters.VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					return true;
				}
			}

			return false;
		}

		// Writes the grid-data block: the grid name with its conditions (null unless the grid has
		// a base table), then every order option with its attributes and direction, then the
		// search attributes. Each Begin call must stay paired with its End call, so the orders and
		// search sections are written even when empty. Search attributes come only from filters in
		// the zero-value visualization mode.
		internal void AppendGridData(System.Text.StringBuilder sb)
		{
			FiltersNode filters = this.GetChildByType<FiltersNode>();
			OrdersNode orders = this.GetChildByType<OrdersNode>();

			sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));
			sb.Append(SDLayoutHelper.BeginGridDataOrders());

			if (orders != null)
			{
				foreach (OrderOption order in orders.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(order.Description));
					foreach ((Jalnora.Genexus.Common.Objects.Attribute attribute, bool sortAscending) in order.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(attribute, sortAscending));
					}
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}

			sb.Append(SDLayoutHelper.EndGridDataOrders());
			sb.Append(SDLayoutHelper.BeginGridDataSearch());

			if (filters != null)
			{
				if (!Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(filters.Children))
				{
					if (filters.VisualizationMode == default(VisualizationModeEnum))
					{
						foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
						{
							sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
						}
					}
				}
			}

			sb.Append(SDLayoutHelper.EndGridDataSearch());
			sb.Append(SDLayoutHelper.EndGridData());
		}

		// Starts from the main SDT variable and adds the level when one is set. For example, with
		// InternalName Grid1 and level Items, the template "{InternalName}_SDT" gives
		// "&Grid1_SDT.Items".
		internal string GetSDTCollection()
		{
			string gridSDT = "&" + GetMainSDT();

			if (!string.IsNullOrEmpty(LevelGridSDT))
				return gridSDT + "." + LevelGridSDT;

			return gridSDT;
		}

		// A grid that declares its own SDT returns its own variable. Otherwise the definer node
		// found by SDTHandlingHelper is asked: a definer grid is followed recursively, and an
		// AttributesNode returns its level SDT. Any other definer raises an exception naming this
		// grid and the SDT element.
		internal string GetMainSDT()
		{
			if (this.GridDefinesSDT())
			{
				return this.GridSDTVariableName();
			}

			BaseDesignerNode sdtDefinerNode = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);

			if (sdtDefinerNode is BaseGridNode)
			{
				return ((BaseGridNode)sdtDefinerNode).GetMainSDT();
			}
			else if (sdtDefinerNode is AttributesNode)
			{
				return ((AttributesNode)sdtDefinerNode).GetLevelSDT();
			}

			//We shouldn't get to this line but it serves a safe of caught
			//forget exception
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.LevelGridSDT)));
		}

		#endregion

		#region SDT

		// Only an SDT grid without LevelGridSDT declares its own SDT variable. A grid with a level
		// uses the variable of the definer found by GetMainSDT instead.
		internal bool GridDefinesSDT()
		{
			if (this.GridType == GridType_Enum.SDTGrid)
			{
				if (string.IsNullOrEmpty(LevelGridSDT))
					return true;
			}

			return false;
		}

		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}


		// Data-provider grids are checked only for variable-name matches, so the orders check is
		// skipped for them. Other grids without a base table fail on the first OrdersNode child
		// found.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.GridType == GridType_Enum.DataProviderGrid)
			{
				return ValidateDataProviderGrid(output);
			}

			if (this.GridType != GridType_Enum.WithBaseTable)
			{
				if (this.HasChildNodeType(typeof(OrdersNode)))
				{
					output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD,
						MessageLevel.Error,
						new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));

					return false;
				}
			}

			return true;
		}

		// Only variables marked LoadFromDataProvider are checked. Every mismatch is reported
		// before returning, not just the first. Names are matched exactly and case-sensitively
		// with List.Contains.
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool valid = true;

			List<string> names = GetValidNamesFromDataProvider();

			foreach (IGridVariableNode variable in this.GridVariables)
			{
				if (!variable.LoadFromDataProvider)
					continue;

				if (!names.Contains(variable.InternalName))
				{
					output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, variable.InternalName, this.DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
					valid = false;

				}
			}

			return valid;
		}

		// Collects the names of the leaf items returned by the OutputSDT root level. This requires
		// the DataProvider reference to resolve and its OutputSDT to be an SDT.
		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> names = new List<string>();
			KBModel model = this.FormDesignerPart.Model;
			DataProvider dataprovider = (DataProvider)this.DataProvider.GetKBObject(model);
			SDT sdt = ((DataProvider)dataprovider).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
			SDTLevel root = sdt.SDTStructure.Root;

			foreach (SDTItem item in root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
			{
				names.Add(item.Name);
			}


			return names;
		}


		#endregion

		#region Base

		// Every grid node returns the same fixed help page id.
		public override int GetHelpPageId()
		{
			return 20912;
		}
		#endregion
	}
}
