/*
 * Turns a grid node's properties and child nodes (filters, orders, an attributes node, grid
 * variables) into four kinds of output: generated event source, form variables, layout XML and
 * grid-data markup. GridType is derived from whichever of GridSDT, DataProvider, grid attributes
 * or grid variables is set, checked in that order, and most generators branch on it. Five
 * generators build the Load event text, and each ends with an empty user section and a Do of the
 * LoadRowVars subroutine. The paging code reads the root form's start and count variables.
 * GetVariables declares the LoadCount, LoadRow and item variables that the Load text refers to, so
 * the two must change together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/*
		Generated methods
	*/
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.Load")]
	[MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'")]

	/*
		Default variables for the form
	*/
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.ThisFormOnly, "ItemSelected_{InternalName}")]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.ThisFormOnly, "{InternalName}_SDT")]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.ThisFormOnly, "LoadRow_{InternalName}")]

	/*
		Default controls for the form
	*/
	[ControlDef("Grid", ControlType_Enum.ControlNameOnly, ControlVisibilityType_Enum.ThisFormOnly, "{InternalName}")]
	[ControlDef("GridFilter", ControlType_Enum.ControlNameOnly, ControlVisibilityType_Enum.ThisFormOnly, "GridFilter_{InternalName}")]
	[ControlDef("GridSummary", ControlType_Enum.ControlNameOnly, ControlVisibilityType_Enum.ThisFormOnly, "GridSummary_{InternalName}")]

	[MethodDef("SubLoadRowVars", MethodType_Enum.Sub, MethodVisibilityType_Enum.User, "'U_LoadRowVars{InternalName}'")]
	[MethodDef("UserDefaultAction", MethodType_Enum.Sub, MethodVisibilityType_Enum.User, "'U_GridDefaultAction{InternalName}'")]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.ThisFormOnly, "DP_SDT_ITEM_{InternalName}")]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.ThisFormOnly, "LoadCount_{InternalName}")]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		/* Caption is the InternalName, duh. */
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption while InternalName is null or empty, so an
				// unnamed node still shows a caption.
				return (String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName);
			}
		}

		#region IGetCommands Members

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// A lazy iterator with one entry, so the layout-change command is the only command
			// this node offers.
			yield return new CommandChangeGridLayout();
		}

		#endregion

		#region Grid Properties

		// The property definition allows <default>, <unlimited> or any other text (the * entry).
		[DefaultValue("<default>")]
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		public string Page
		{
			get
			{
				return GetPropertyValue<string>("Page");
			}
			set
			{
				SetPropertyValue("Page", value);
			}
		}

		// GetGridConditions splits this on ';' into separate where clauses of the inferred For
		// each. For base-table grids, GenerateGridConditionsPropertyValue writes it unsplit.
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("")]
		public ConditionType Conditions
		{
			get
			{
				return GetPropertyValue<ConditionType>("Conditions");
			}
			set
			{
				SetPropertyValue("Conditions", value);
			}
		}

		// Its StrCode is split on ';' after Conditions, and each piece becomes one more where
		// clause of the inferred For each. GenerateGridConditionsPropertyValue does not read it.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition()]
		[DefaultValue("")]
		public Code AdvancedConditions
		{
			get
			{
				return GetPropertyValue<Code>("AdvancedConditions");
			}
			set
			{
				SetPropertyValue("AdvancedConditions", value);
			}
		}

		// When its Data is non-empty, it becomes a 'defined by' clause written after all where
		// clauses of the inferred For each.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public ParseAttributesList DefinedBy
		{
			get
			{
				return GetPropertyValue<ParseAttributesList>("DefinedBy");
			}
			set
			{
				SetPropertyValue("DefinedBy", value);
			}
		}

		[DefaultValue("100%")]
		[NodePropertyDefinition]
		public string ScrollHeight
		{
			get
			{
				return GetPropertyValue<string>("ScrollHeight");
			}
			set
			{
				SetPropertyValue("ScrollHeight", value);
			}
		}

		// When set and GridSDT is not, it makes the grid a DataProviderGrid, and IsVisibleProperty
		// then hides BaseTrn.
		[Category("Data Source")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DataProvider");
			}
			set
			{
				SetPropertyValue("DataProvider", value);
			}
		}

		// When set, it names the table of the inferred For each; without it a bare For each is
		// written.
		[NodePropertyDefinition]
		[Category("Data Source")]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("BaseTrn");
			}
			set
			{
				SetPropertyValue("BaseTrn", value);
			}
		}

		// GridType checks this first, so any non-null reference makes the grid an SDTGrid whatever
		// else is set.
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[NodePropertyDefinition]
		public KBObjectReference GridSDT
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("GridSDT");
			}
			set
			{
				SetPropertyValue("GridSDT", value);
			}
		}

		public SDT BasedOnSdtObject
		{
			get
			{
				// The ?. and the as cast make this null when GridSDT is null or when the reference
				// does not resolve to an SDT.
				return GridSDT?.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			}
		}

		// When empty, an SDT grid owns its own SDT variable (GridDefinesSDT). Otherwise
		// GetSDTCollection appends the level after a dot.
		[Category("SDT")]
		[NodePropertyDefinition]
		public string LevelGridSDT
		{
			get
			{
				return GetPropertyValue<string>("LevelGridSDT");
			}
			set
			{
				SetPropertyValue("LevelGridSDT", value);
			}
		}

		// The Load generators test only Top and Bottom. Top emits a summary row before the data
		// rows on the first page; Bottom emits one after them when the page was not filled.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Grid Summary")]
		public SummaryLocation_Enum SummaryLocation
		{
			get
			{
				return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation");
			}
			set
			{
				SetPropertyValue("SummaryLocation", value);
			}
		}

		#endregion

		#region IVisibleProperty Members

		// Controls visibility in the property grid by name; every property other than these two is
		// visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "SummaryLocation")
			{
				// A summary row is emitted only together with an attributes child, so the location
				// is hidden without one.
				return GetChildByType<AttributesNode>() != null;
			}
			else if (propertyName == "BaseTrn")
			{
				// Same as DataProvider == null && grid attributes exist.
				return DataProvider == null ? !GridAttributes.IsEmpty() : false;
			}

			return true;
		}

		#endregion

		#region ISDLayoutGenerator Members

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// With a fixed-position filters child that has children, filters and grid are wrapped
			// in a one-column, two-row table named after the GridFilter control, with the filters
			// row first. In every other case the bare grid layout is returned.
			FiltersNode filters = GetChildByType<FiltersNode>();

			if (filters != null && !filters.Children.IsEmpty() && filters.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter")))
				  .Append(SDLayoutHelper.BeginTableRow())
				  .Append(SDLayoutHelper.BeginTableCell())
				  .Append(filters.GetLayout(s, layoutRoot))
				  .Append(SDLayoutHelper.EndTableCell())
				  .Append(SDLayoutHelper.EndTableRow())
				  .Append(SDLayoutHelper.BeginTableRow())
				  .Append(SDLayoutHelper.BeginTableCell())
				  .Append(GetGridLayout(s, layoutRoot))
				  .Append(SDLayoutHelper.EndTableCell())
				  .Append(SDLayoutHelper.EndTableRow())
				  .Append(SDLayoutHelper.EndTable());

				return sb.ToString();
			}
			else
				return GetGridLayout(s, layoutRoot);
		}

		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			// Reads the control and event names from the filters child, so callers must use this
			// only when that child exists. The action image comes from the panel designer
			// settings.
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filters = GetChildByType<FiltersNode>();

			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
					SDLayoutHelper.Action(filters.GetControlNameFromId("ShowFilters"), filters.GetEventNameFromId("ShowFilters"),
					0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true,
					settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText) +
				SDLayoutHelper.EndActionBarItem();
		}

		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Parses the content layout as XML and appends the attributes child's layout inside
			// the grid element. The content layout must therefore be well-formed and contain a
			// grid element.
			string layout = GetGridContentLayout(s, layoutRoot);
			AttributesNode attributesNode = GetChildByType<AttributesNode>();
			if (attributesNode != null)
			{
				XmlDocument xmlLayout = new XmlDocument();
				xmlLayout.InnerXml = layout;

				// //grid selects the first grid element anywhere in the document.
				XmlNode gridNode = xmlLayout.SelectSingleNode("//grid");
				string childGrid = attributesNode.GetLayout(s, layoutRoot);
				// The child layout is appended after the existing inner XML, so the content
				// layout's own children come first.
				gridNode.InnerXml = gridNode.InnerXml + childGrid;
				return xmlLayout.InnerXml;
			}
			else
			{
				return layout;
			}
		}

		#endregion

		#region IMethodsGenerator Members

		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			// Returns an empty body for the subroutine that every Load text calls with Do.
			return String.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			// Dispatches on GridType. Null is returned only for an enum value not listed here.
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
			}

			return null;
		}

		// Iterates the data provider's output with For...in and counts rows in LoadCount. If the
		// provider has no paging parameters, paging is emulated: only rows with start < LoadCount
		// <= start + count are loaded, or all rows when count is 0. For example, start 10 and
		// count 5 load rows 11 to 15. With paging parameters, start and count are passed to the
		// provider through GenerateParameterOrdering, and every row is loaded.
		private string GenerateLoadMethodDataProviderGrid()
		{
			SDForm sdForm = this.FormDesignerPart.RootElement as SDForm;
			// GridType is DataProviderGrid only when DataProvider is set; the throw covers a
			// reference that does not resolve to a data provider.
			DataProvider dataprovider = DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;

			if (dataprovider == null)
			{
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
			}

			StringBuilder sb = new StringBuilder();

			// LoadCount is reset at the start of each Load, because it drives both the paging
			// window and the bottom summary check.
			sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} = 0");

			AttributesNode attributeNode = GetChildByType<AttributesNode>();

			// The top summary is loaded only when start is 0, and it counts as a row. With
			// emulated paging, start 0 and count 10 therefore give the summary plus 9 data rows.
			if (attributeNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine($"If &{sdForm.GetVariableNameFromId("start")} = 0");
				sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
				sb.AppendLine("Load");
				sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
				sb.AppendLine("EndIf");
			}

			sb.AppendLine($"For &{GetVariableNameFromId("DataProviderSdtItem")} in {dataprovider.Name}.Udp({GenerateParameterOrdering(dataprovider)})");
			sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
			// LoadRow is set True for each row before the user section and the Do. If code there
			// sets it False, the row is not loaded and LoadCount is decremented, so skipped rows
			// do not use up page slots.
			sb.AppendLine($"&{GetVariableNameFromId("LoadRow")} = True");

			// Grid variables are initialized before the specific load code and the user section,
			// so the code after them sees initialized values.
			AppendInitializeInGridItemsCode(sb);

			AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper uhelper = new UserMethodGeneratorHelper("LoadRowVars");

			sb.AppendLine(uhelper.GetUserSectionStart());
			sb.AppendLine(uhelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			if (!ParametersHelper.ContainsPagingParameters(dataprovider))
			{
				sb.AppendLine($"If &{GetVariableNameFromId("LoadRow")} = True");
				sb.AppendLine($"If (&{GetVariableNameFromId("LoadCount")} > &{sdForm.GetVariableNameFromId("start")} and &{GetVariableNameFromId("LoadCount")} <= &{sdForm.GetVariableNameFromId("start")} + &{sdForm.GetVariableNameFromId("count")}) or &{sdForm.GetVariableNameFromId("count")} = 0");
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} -= 1");
				sb.AppendLine("EndIf");
			}
			else
				sb.AppendLine("Load");

			sb.AppendLine("EndFor");

			// The bottom summary is loaded only when the page was not filled. Under emulated
			// paging LoadCount counts from the first row, so start is added. Example: start 20,
			// count 10 and 25 rows give LoadCount 25 < 30, so the summary is loaded.
			if (attributeNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				sb.AppendLine($"If &{GetVariableNameFromId("LoadCount")} < &{sdForm.GetVariableNameFromId("count")}" + (ParametersHelper.ContainsPagingParameters(dataprovider) ? "" : $" + &{sdForm.GetVariableNameFromId("start")}"));
				sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			// GridType is recomputed from the properties on every read, so it is read once here.
			GridType_Enum gridType = this.GridType;

			foreach (IGridVariableNode varNode in this.GridVariables)
				sb.Append(varNode.InitializeGridVariable(gridType, this));
		}

		// Builds the argument list for the data provider call from its first signature, keeping
		// the parameter order. Orderby, count and skip (compared lowercased) map to the form's
		// OrderBy, count and start variables. Any other parameter maps to the load-event variable
		// of the filter whose InternalName matches it. Returns empty text when there is no
		// signature.
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			SDForm sdForm = this.FormDesignerPart.RootElement as SDForm;
			var sig = dataprovider.GetSignatures().FirstOrDefault();

			if (sig != null)
			{
				// One slot fewer than ParametersCount, because the Where below drops ReturnValue.
				string[] parametersOrdering = new string[sig.ParametersCount - 1];
				int val = 0;

				foreach (Parameter udpParameter in sig.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					// A parameter without an Object is skipped and does not advance val.
					if (udpParameter.Object != null)
					{
						string value = udpParameter.Name.ToLowerInvariant();

						if (value == "orderby")
						{
							parametersOrdering[val] = "&" + sdForm.GetVariableNameFromId("OrderBy");
						}
						else if (value == "count")
						{
							parametersOrdering[val] = "&" + sdForm.GetVariableNameFromId("count");
						}
						else if (value == "skip")
						{
							parametersOrdering[val] = "&" + sdForm.GetVariableNameFromId("start");
						}
						else
						{
							FiltersNode filters = GetChildByType<FiltersNode>();

							if (filters != null)
							{
								bool found = false;
								// A filter matches on either the helper's candidate name or the
								// raw parameter name, both compared ignoring case, and the first
								// match wins.
								string candidateName = ParametersHelper.CandidateParameterName(udpParameter);

								foreach (FilterNode filterNode in filters.GetChildrenByType<FilterNode>())
								{
									if (filterNode.InternalName.Equals(candidateName, StringComparison.InvariantCultureIgnoreCase) || filterNode.InternalName.Equals(udpParameter.Name, StringComparison.InvariantCultureIgnoreCase))
									{
										parametersOrdering[val] = "&" + filterNode.GetVariableNameForLoadEvent();
										found = true;
										break;
									}
								}

								// A parameter that no filter matches stops generation with an
								// error naming that parameter.
								if (!found)
								{
									throw new SDPanelDesignerException(String.Format(Messages.ParameterValueNotFoundForParameter, udpParameter.Name));
								}
							}
						}

						val++;
					}
				}

				// Example: parameters (Count, Skip, CustomerName, ReturnValue) with a filter named
				// CustomerName give the count variable, the start variable and that filter's
				// variable, comma-separated in that order.
				return String.Join(",", parametersOrdering);
			}

			return string.Empty;
		}


		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb = new StringBuilder();

			// SDT grids get no loop and no paging: only the node-specific load code and the user
			// section.
			AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper uhelper = new UserMethodGeneratorHelper("LoadRowVars");

			sb.AppendLine(uhelper.GetUserSectionStart());
			sb.AppendLine(uhelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}

		private string GenerateLoadMethodNoBaseTable()
		{
			StringBuilder sb = new StringBuilder();

			// Writes only a comment block of usage tips and the user section; no loop is generated
			// for this grid type.
			sb.AppendLine("/* Usage tips:");
			sb.AppendLine("&SearchText: Contains the text placed in the search field");
			sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			sb.AppendLine("&start: Contains the index of the first record that should be loaded");
			sb.AppendLine("&count: Contains the amount of records that should be loaded");
			sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			sb.AppendLine("*/");

			UserMethodGeneratorHelper uhelper = new UserMethodGeneratorHelper("LoadRowVars");

			sb.AppendLine(uhelper.GetUserSectionStart());
			sb.AppendLine(uhelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}

		#region GenerateLoadMethodInferredForeach

		// Yields, in order: each filter's Condition.Data, each ';'-separated piece of
		// Conditions.Data, then each piece of AdvancedConditions.StrCode. Pieces can be empty; for
		// example 'A>1;' yields 'A>1' and an empty string.
		private IEnumerable<String> GetGridConditions()
		{
			var filters = this.GetChildByType<FiltersNode>();
			if (filters != null && !filters.Children.IsEmpty())
			{
				foreach (string condition in
					from f in filters.GetChildrenByType<FilterNode>()
					select f.Condition.Data)
				{
					yield return condition;
				}
			}

			if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data))
			{
				string[] conditions = Conditions.Data.Split(';');
				for (int i = 0; i < conditions.Length; i++)
				{
					yield return conditions[i];
				}
			}

			if (AdvancedConditions != null && !String.IsNullOrEmpty(AdvancedConditions.StrCode))
			{
				string[] conditions = AdvancedConditions.StrCode.Split(';');
				for (int i = 0; i < conditions.Length; i++)
				{
					yield return conditions[i];
				}
			}
		}

		private string GenerateLoadMethodInferredForeach()
		{
			// Writes a For each over BaseTrn's table, or an unnamed For each, with where and
			// defined by clauses. Paging is emulated on LoadCount as in the data-provider loop.
			// Unlike that loop, once LoadCount passes start + count it Exits, so later records are
			// not read.
			SDForm sdForm = this.FormDesignerPart.RootElement as SDForm;
			AttributesNode attributeNode = this.GetChildByType<AttributesNode>();

			StringBuilder sbEvt = new StringBuilder();

			sbEvt.AppendLine($"&{GetVariableNameFromId("LoadCount")} = 0");

			if (attributeNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				sbEvt.AppendLine($"If &{sdForm.GetVariableNameFromId("start")} = 0");
				sbEvt.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
				sbEvt.AppendLine("Load");
				sbEvt.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
				sbEvt.AppendLine("EndIf");
			}

			if (BaseTrn != null)
			{
				// The leading line break keeps the For each apart from the optional top summary
				// block.
				sbEvt.AppendLine($"\r\nFor each {BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)}");
			}
			else
			{
				sbEvt.AppendLine("\r\nFor each");
			}

			// Each filter condition, each ";"-separated piece of Conditions and of
			// AdvancedConditions becomes its own where clause, in that order. Empty conditions
			// are skipped here.
			foreach (string condition in GetGridConditions())
			{
				if (!String.IsNullOrWhiteSpace(condition))
					sbEvt.AppendLine($"where {condition}");
			}

			// The defined by clause is written only after all where clauses.
			if (DefinedBy != null && !String.IsNullOrEmpty(DefinedBy.Data))
			{
				sbEvt.AppendFormat("\r\n\t\tdefined by {0}", DefinedBy.Data);
				sbEvt.AppendLine();
			}

			sbEvt.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
			sbEvt.AppendLine($"&{GetVariableNameFromId("LoadRow")} = True");

			this.AppendInitializeInGridItemsCode(sbEvt);

			this.AppendSpecificLoadCode(sbEvt);

			UserMethodGeneratorHelper uhelper = new UserMethodGeneratorHelper("LoadRowVars");

			sbEvt.AppendLine(uhelper.GetUserSectionStart());
			sbEvt.AppendLine(uhelper.GetUserSectionEnd());
			sbEvt.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			sbEvt.AppendLine("If &" + GetVariableNameFromId("LoadRow") + " = True");
			// Example: start 0 and count 10 load records 1 to 10. Record 11 fails the window, and
			// 11 > 10 triggers Exit.
			sbEvt.AppendLine("If (&" + GetVariableNameFromId("LoadCount") + " > &" + sdForm.GetVariableNameFromId("start") + " and &" + GetVariableNameFromId("LoadCount") + " <= &" + sdForm.GetVariableNameFromId("start") + " + &" + sdForm.GetVariableNameFromId("count") + ") or &" + sdForm.GetVariableNameFromId("count") + " = 0");
			sbEvt.AppendLine("Load");
			sbEvt.AppendLine("Else");
			sbEvt.AppendLine($"If  &{GetVariableNameFromId("LoadCount")} > &{sdForm.GetVariableNameFromId("start")} + &{sdForm.GetVariableNameFromId("count")}");
			sbEvt.AppendLine("Exit");
			sbEvt.AppendLine("EndIf");
			sbEvt.AppendLine("EndIf");
			sbEvt.AppendLine("Else");
			sbEvt.AppendLine("&" + GetVariableNameFromId("LoadCount") + " -= 1");
			sbEvt.AppendLine("EndIf");

			sbEvt.AppendLine("EndFor");

			if (attributeNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// Example: start 0, count 10 and only 7 records end with LoadCount 7 < 10, so the
				// summary is loaded. A full page ends at LoadCount 11 after the Exit, so no
				// summary is loaded.
				sbEvt.AppendLine($"If &{GetVariableNameFromId("LoadCount")} < &{sdForm.GetVariableNameFromId("count")} + &{sdForm.GetVariableNameFromId("start")}");
				sbEvt.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
				sbEvt.AppendLine("Load");
				sbEvt.AppendLine("EndIf");
			}

			return sbEvt.ToString();
		}

		#endregion

		private string GenerateLoadMethodWithBaseTable()
		{
			// Emits no For each and no paging. For this grid type, filter conditions and
			// Conditions go into the grid-data conditions that AppendGridData writes.
			StringBuilder sb = new StringBuilder();

			AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper uhelper = new UserMethodGeneratorHelper("LoadRowVars");

			sb.AppendLine(uhelper.GetUserSectionStart());
			sb.AppendLine(uhelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}

		// Returns true, so GenerateDefaultActionMethod returns the event body.
		public bool ShouldGenerateDefaultAction() { return true; }

		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return String.Empty;
		}

		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			// The event body is the DefaultAction user section followed by a Do of the
			// UserDefaultAction sub, whose generated body is empty.
			if (ShouldGenerateDefaultAction())
			{
				StringBuilder sbEvt = new StringBuilder();

				UserMethodGeneratorHelper uhelper = new UserMethodGeneratorHelper("DefaultAction");

				sbEvt.AppendLine(uhelper.GetUserSectionStart());
				sbEvt.AppendLine(uhelper.GetUserSectionEnd());

				sbEvt.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));
				return sbEvt.ToString();
			}
			else
			{
				return null;
			}
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Null parameter text for every generated method, and KeepUserParameters below returns
			// false.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion

		#region GridType

		public GridType_Enum GridType
		{
			get
			{
				// Priority order: GridSDT, DataProvider, grid attributes, grid variables. For
				// example, a grid with both a data provider and attributes is a DataProviderGrid.
				if (GridSDT != null)
					return GridType_Enum.SDTGrid;

				if (this.DataProvider != null)
					return GridType_Enum.DataProviderGrid;

				if (!this.GridAttributes.IsEmpty())
					return GridType_Enum.WithBaseTable;

				// A grid with only variables becomes the inferred For each type if any variable is
				// based on LoadSumFromAttribute and has LoadFromAttribute set. Otherwise it is
				// WithoutBaseTable, as is a grid with no source at all.
				if (!this.GridVariables.IsEmpty())
				{
					/*
					 * If the grid defines at least one load sum from attribute, then it is a based on attributes grid
					 */
					if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.LoadSumFromAttribute && varNode.LoadFromAttribute))
					{
						return GridType_Enum.WithoutBaseTableForEachInfered;
					}

					/*
					 * If no load sum from attribute is defined, then it is WithoutBaseTable
					 */
					return GridType_Enum.WithoutBaseTable;
				}

				return GridType_Enum.WithoutBaseTable;
			}
		}

		#endregion

		#region Properties Generation

		/// <summary>
		///  Get the value of the "Conditions" property that should be generated for the grid data
		/// </summary>
		/// <returns>The condition value to be writen on the UI property file</returns>
		public string GenerateGridConditionsPropertyValue()
		{
			// Non-null only for WithBaseTable. Each non-empty filter condition gets a ';'
			// terminator on its own line, and Conditions.Data is appended unchanged. Example:
			// filters 'A>1' and 'B<2' with Conditions 'C=3' give the lines 'A>1;', 'B<2;' and
			// 'C=3'.
			if (GridType == GridType_Enum.WithBaseTable)
			{
				StringBuilder sbEvt = new StringBuilder();

				if (GetChildByType<FiltersNode>() is FiltersNode filters && filters.GetChildrenByType<FilterNode>().Count() > 0)
				{
					foreach (FilterNode filterNode in filters.GetChildrenByType<FilterNode>())
					{
						if (!String.IsNullOrEmpty(filterNode.Condition.Data))
							sbEvt.AppendLine($"{filterNode.Condition.Data};");
					}
				}

				if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data))
					sbEvt.AppendLine(Conditions.Data);

				return sbEvt.ToString();
			}

			return null;
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			Variable variable;
			GridType_Enum gridType = this.GridType;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = FormDesignerPart.Model;
				DataProvider dataprovider = DataProvider.GetKBObject(model) as DataProvider;
				SDT outputSDT = dataprovider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				// If OutputCollection is true the item variable takes the whole output SDT;
				// otherwise it takes the SDT's collection item level.
				bool collection = dataprovider.GetPropertyValue<bool>("OutputCollection");

				variable = new Variable(varsPart);

				if (collection)
				{
					VariableDefinitionHelper.DefineVariableOnSDT(variable, outputSDT);
				}
				else
				{
					string collectionTypeName = outputSDT.SDTStructure.Root.CollectionItemName;

					VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, outputSDT, collectionTypeName);
				}

				yield return new FormVariable(variable, "DataProviderSdtItem");
			}

			// LoadCount and LoadRow are declared only for the two grid types whose Load text uses
			// them.
			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.NUMERIC;

				yield return new FormVariable(variable, "LoadCount");

				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "LoadRow");
			}

			// Only an SDT grid with an empty LevelGridSDT declares the SDT variable. Level grids
			// reach their definer's variable through GetMainSDT.
			if (this.GridDefinesSDT())
			{
				/*
					If this grid is also the one defining the result structure, then we define an SDT for that purpouse
				*/
				variable = new Variable(varsPart);
				Jalnora.Genexus.Common.Objects.SDT sdtObj = (this.GridSDT.GetKBObject(this.FormDesignerPart.Model)) as Jalnora.Genexus.Common.Objects.SDT;

				VariableDefinitionHelper.DefineVariableOnSDT(variable, sdtObj);

				yield return new FormVariable(variable, "SDTVariable");
			}

			// ItemSelected is declared only when the layout contains a selection variable.
			if (this.ContainsSelectionVariableInLayout())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "ItemSelected");
			}
		}

		#endregion

		public bool RequiresPagingVariables()
		{
			// True for the inferred, no-base-table and data-provider types, whose Load text or
			// usage tips refer to start and count.
			GridType_Enum gridType = this.GridType;
			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
			{
				return true;
			}

			return false;
		}

		public bool RequiresSearchVariables()
		{
			// True only when a filters child with the None visualization mode has at least one
			// filter. AppendGridData writes those filters as search attributes.
			FiltersNode filters = this.GetChildByType<FiltersNode>();

			if (filters != null)
			{
				if (filters.VisualizationMode == VisualizationModeEnum.None)
				{
					if (!filters.GetChildrenByType<FilterNode>().IsEmpty())
					{
						return true;
					}
				}
			}

			return false;
		}

		public bool RequiresSearchAction()
		{
			FiltersNode filters = this.GetChildByType<FiltersNode>();

			// True when a filters child exists and is shown on demand.
			return filters != null && filters.VisualizationMode == VisualizationModeEnum.OnDemand;
		}

		// Writes the grid-data block in this order: conditions (non-null only for base-table
		// grids), each order option with its attributes and directions, then the search attributes
		// from filters in None mode. The orders and search wrappers are written even when they are
		// empty.
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filters = this.GetChildByType<FiltersNode>();
			OrdersNode orders = GetChildByType<OrdersNode>();

			sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));

			sb.Append(SDLayoutHelper.BeginGridDataOrders());

			if (orders != null)
			{
				foreach (OrderOption orderOption in orders.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(orderOption.Description));

					foreach (var (attr, ascending) in orderOption.Attributes)
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(attr, ascending));

					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}

			sb.Append(SDLayoutHelper.EndGridDataOrders());

			sb.Append(SDLayoutHelper.BeginGridDataSearch());

			if (filters != null && !filters.Children.IsEmpty() && filters.VisualizationMode == VisualizationModeEnum.None)
			{
				foreach (FilterNode filterNode in filters.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute("&" + filterNode.GetVariableNameFromId("FilterVariable"), filterNode.Name));
				}
			}

			sb.Append(SDLayoutHelper.EndGridDataSearch());

			sb.Append(SDLayoutHelper.EndGridData());
		}

		internal string GetSDTCollection()
		{
			// Example: main SDT variable X with LevelGridSDT 'Items' gives '&X.Items'; an empty
			// level gives '&X'.
			string result = "&" + GetMainSDT();

			return String.IsNullOrEmpty(this.LevelGridSDT) ? result : (result + "." + this.LevelGridSDT);
		}

		internal string GetMainSDT()
		{
			// Walks to the node that defines the SDT: this grid, another grid (resolved
			// recursively) or an attributes node's level SDT. Any other definer raises an error
			// naming this grid and the SDT element.
			if (this.GridDefinesSDT()) { return GridSDTVariableName(); }

			BaseDesignerNode definerNode = SDTHandlingHelper.GetSDTDefinerNode(this);

			BaseGridNode theGrid = definerNode as BaseGridNode;

			if (theGrid != null) { return theGrid.GetMainSDT(); }

			var theAttributes = definerNode as AttributesNode;
			if (theAttributes != null) { return theAttributes.GetLevelSDT(); }

			throw new SDPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
		}

		internal bool GridDefinesSDT()
		{
			return this.GridType == GridType_Enum.SDTGrid && String.IsNullOrEmpty(this.LevelGridSDT);
		}

		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Data-provider grids get the member check, and base-table grids pass. Every other
			// type fails, with an error positioned at this node, if it has an orders child.
			if (this.GridType == GridType_Enum.DataProviderGrid)
			{
				return this.ValidateDataProviderGrid(output);
			}
			else if (this.GridType == GridType_Enum.WithBaseTable)
			{
				return true;
			}

			if (this.HasChildNodeType(typeof(OrdersNode)))
			{
				output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			// Reports an error for every grid variable loaded from the data provider whose
			// InternalName is not a leaf name of the output SDT, without stopping at the first.
			// List.Contains compares the names case-sensitively.
			bool validGrid = true;

			List<string> names = this.GetValidNamesFromDataProvider();

			foreach (IGridVariableNode varNode in this.GridVariables)
			{
				if (varNode.LoadFromDataProvider == false)
					continue;

				if (!names.Contains(varNode.InternalName))
				{
					output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
					validGrid = false;
					continue;
				}
			}

			return validGrid;
		}

		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> names = new List<string>();

			KBModel model = ((KBObjectPart)this.FormDesignerPart).Model;

			DataProvider dataProvider = DataProvider.GetKBObject(model) as DataProvider;
			SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;

			// IsLeafItem keeps only leaf items, so group items never count as valid member names.
			foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem node in sdt.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
			{
				names.Add(node.Name);
			}

			return names;
		}

		public override int GetHelpPageId()
		{
			// Fixed help page identifier for this node type.
			return 20912;
		}
	}
}
