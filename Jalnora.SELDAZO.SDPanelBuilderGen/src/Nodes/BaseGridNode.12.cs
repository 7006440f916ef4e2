/*
 * Generates, for one grid node of a panel designer, the grid's layout markup, the text of its Load
 * and default-action events and the variables that this text uses. The GridType property sorts the
 * grid by checking GridSDT, DataProvider, GridAttributes and GridVariables in that order, and most
 * generators branch on its result. For data provider and inferred For each grids, the generated
 * Load counts rows in LoadCount and compares it with the form's start and count variables, so that
 * only the requested page is loaded and an optional summary row can go at the top or bottom.
 * GetVariables yields the LoadCount, LoadRow, data provider item, SDT and ItemSelected variables
 * under the same ids that the VariableDef attributes name. Validation checks that a data provider
 * grid's variables match the output SDT's leaf members, and that only base-table grids hold
 * orders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Common.Helpers.Structure;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	[ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "GridSummary_{InternalName}", false)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'", false)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "{InternalName}.Load", false)]
	[ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "GridFilter_{InternalName}", false)]
	[ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "{InternalName}", false)]
	[MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'E_GridDefaultAction{InternalName}'", false)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", true)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		#region Node Properties

		// Falls back to the base caption when InternalName is null or empty, so an unnamed grid
		// still shows a caption.
		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		// Lazy iterator that yields exactly one command, the grid layout change.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandChangeGridLayout();
		}

		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		[DefaultValue("<default>")]
		public string Page
		{
			get { return GetPropertyValue<string>("Page"); }
			set { this.SetPropertyValue("Page", value); }
		}

		// GetGridConditions splits this text on ';' for the inferred For each.
		// GenerateGridConditionsPropertyValue copies it as it stands for base-table grids.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { this.SetPropertyValue("Conditions", value); }
		}

		// Only GetGridConditions reads this, splitting StrCode on ';'. It never reaches the
		// conditions property that GenerateGridConditionsPropertyValue builds.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public Code AdvancedConditions
		{
			get { return GetPropertyValue<Code>("AdvancedConditions"); }
			set { this.SetPropertyValue("AdvancedConditions", value); }
		}

		// Used only by the inferred For each Load, where non-empty text becomes a "defined by"
		// clause.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public ParseAttributesList DefinedBy
		{
			get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
			set { this.SetPropertyValue("DefinedBy", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("100%")]
		public string ScrollHeight
		{
			get { return GetPropertyValue<string>("ScrollHeight"); }
			set { this.SetPropertyValue("ScrollHeight", value); }
		}

		// A non-null reference makes GridType DataProviderGrid unless GridSDT is also set. It also
		// hides BaseTrn in IsVisibleProperty.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Data Source")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue("DataProvider", value); }
		}

		// Gives the transaction name after "For each" in the inferred Load. It is shown only when
		// no data provider is set and the grid has attributes.
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[Category("Data Source")]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { this.SetPropertyValue("BaseTrn", value); }
		}


		// Any non-null reference makes GridType SDTGrid, which outranks every other data source.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		[Category("SDT")]
		public KBObjectReference GridSDT
		{
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { this.SetPropertyValue("GridSDT", value); }
		}

		// Null when GridSDT is null or when the reference does not resolve to an SDT, because of
		// the "as" cast.
		public SDT BasedOnSdtObject
		{
			get { return (GridSDT?.GetKBObject(FormDesignerPart.Model)) as SDT; }
		}

		// Empty means the grid defines its own SDT variable (see GridDefinesSDT). Otherwise it is
		// appended after a dot in GetSDTCollection.
		[NodePropertyDefinition]
		[Category("SDT")]
		public string LevelGridSDT
		{
			get { return GetPropertyValue<string>("LevelGridSDT"); }
			set { this.SetPropertyValue("LevelGridSDT", value); }
		}

		// Top emits the summary row before the data rows and Bottom emits it after them. Only the
		// data provider and inferred For each Loads act on it, and only when an AttributesNode
		// child exists.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Grid Summary")]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { this.SetPropertyValue("SummaryLocation", value); }
		}

		// Passed to BeginGridData in AppendGridData as the grid's refresh lapse.
		[NodePropertyDefinition]
		[Category("Refresh timeout")]
		public int Lapse
		{
			get { return GetPropertyValue<int>("Lapse"); }
			set { SetPropertyValue("Lapse", value); }
		}

		#endregion

		#region INodeIsVisibleProperty implementation

		// BaseTrn is visible only when DataProvider is null and GridAttributes is non-empty.
		// SummaryLocation is visible only with an AttributesNode child. Every other property is
		// always visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "BaseTrn")
			{
				if (DataProvider == null)
				{
					return !GridAttributes.IsEmpty();
				}
				return false;
			}
			if (propertyName == "SummaryLocation")
			{
				return GetChildByType<AttributesNode>() != null;
			}
			return true;
		}
		#endregion

		#region ISDLayoutGenerator Members
		/// <summary>
		/// Builds the control layout
		/// </summary>
		/// <returns>String with the layout</returns>
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// A FiltersNode with no children counts as absent, so the wrapping table is built only
			// for a fixed-position filter set that holds at least one filter.
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode != null && filtersNode.Children.IsEmpty()) filtersNode = null;

			// Wraps the layout in a table named after the GridFilter control, with the filter
			// layout in the first row and the grid layout in the second. Any other mode returns
			// the grid layout alone.
			if (filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				StringBuilder sb = new StringBuilder();

				sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter")));
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(filtersNode.GetLayout(s, layoutRoot));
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

			return GetGridLayout(s, layoutRoot);
		}

		// Builds a high-priority action bar item that fires the filters node's ShowFilters event,
		// using the image from the panel settings. The control and event names are read from the
		// FiltersNode child, which must therefore exist.
		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			Settings.SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<Settings.SDPanelDesignerSettings>();
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			return (string)(SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High)
							 + SDLayoutHelper.Action(filtersNode.GetControlNameFromId("ShowFilters"),
							 filtersNode.GetEventNameFromId("ShowFilters"),
							 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true,
							 settings.ShowFiltersActionImage,
							 null, ImagePositionEnum.AboveText)
							+ SDLayoutHelper.EndActionBarItem());
		}

		// Without an AttributesNode child, the content layout is returned without being parsed.
		// Otherwise it is parsed as XML and the attributes layout is appended inside the first
		// grid element found anywhere in it.
		private string GetGridLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			string roughtLayout = this.GetGridContentLayout(s, layoutRoot);
			AttributesNode attributesNode = this.GetChildByType<AttributesNode>();
			if (attributesNode == null)
			{
				return roughtLayout;
			}

			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.InnerXml = roughtLayout;
			XmlNode groupNode = xmlDocument.SelectSingleNode("//grid");
			string footer = attributesNode.GetLayout(s, layoutRoot);
			// Setting InnerXml re-parses the old content plus the footer, so the attributes layout
			// must be a well-formed XML fragment.
			groupNode.InnerXml = groupNode.InnerXml + footer;
			return xmlDocument.InnerXml;
		}
		#endregion

		#region IMethodsGenerator Members

		// The generated LoadRowVars subroutine gets an empty body. Row logic goes into the user
		// section that the Load generators emit before calling it.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return String.Empty;
		}

		// Picks a generator by GridType. It returns null for any value that has no case.
		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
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

		// GridType guarantees DataProvider is non-null here. The reference must still resolve to a
		// DataProvider object, or generation stops with an exception.
		private string GenerateLoadMethodDataProviderGrid()
		{
			AttributesNode attributeNode = GetChildByType<AttributesNode>();
			SDForm form = FormDesignerPart.RootElement as SDForm;
			DataProvider dataprovider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
			if (dataprovider == null)
			{
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
			}
			StringBuilder sb = new StringBuilder();

			// Worked example with a Top summary, start = 0 and count = 5. The summary row raises
			// LoadCount to 1, so the data rows that load are those counted 2 to 5. The first page
			// then shows the summary plus four data rows, five items in all.
			sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			if (attributeNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(String.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
				sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			// Loops over the items that the data provider returns, passing the argument list from
			// GenerateParameterOrdering, and counts every item before any filtering.
			sb.AppendLine(String.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dataprovider.Name, GenerateParameterOrdering(dataprovider)));
			sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

			// Grid variables are initialised first, so the type-specific code and the user section
			// see fresh values for each row.
			this.AppendInitializeInGridItemsCode(sb);

			this.AppendSpecificLoadCode(sb);

			// LoadRow is set True before the user section and the LoadRowVars call and is tested
			// after them. Code placed there can clear it to skip the row.
			UserMethodGeneratorHelper userLoad = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userLoad.GetUserSectionStart());
			sb.AppendLine(userLoad.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			// Without paging parameters, paging happens here. With start = 10 and count = 5, only
			// the rows counted 11 to 15 are loaded, and count = 0 loads every row. A skipped row
			// decrements LoadCount so that it does not take a place in the window. A provider with
			// paging parameters already returns one page, so every row it returns is loaded.
			if (!ParametersHelper.ContainsPagingParameters(dataprovider))
			{
				sb.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				sb.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine("Load");
			}
			sb.AppendLine("EndFor");

			if (attributeNode != null)
			{
				if (this.SummaryLocation == SummaryLocation_Enum.Bottom)
				{
					// A data provider that pages by itself returns only this page, so LoadCount is
					// compared with count alone. Otherwise it is compared with start + count, as in
					// the inferred For each version.
					if (ParametersHelper.ContainsPagingParameters(dataprovider))
					{
						sb.AppendLine(String.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count")));
					}
					else
					{
						sb.AppendLine(String.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
					}
					sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
					sb.AppendLine("Load");
					sb.AppendLine("EndIf");
				}
			}
			return sb.ToString();
		}

		// Appends each grid variable's initialisation text for the current grid type, in
		// GridVariables order.
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			foreach (IGridVariableNode varNode in GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(GridType, this));
			}
		}

		// Builds the argument list for the data provider call from its first signature only. It
		// returns an empty string when the provider has no signature.
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			Signature signature = dataprovider.GetSignatures().FirstOrDefault();
			if (signature != null)
			{
				// ParametersCount - 1 leaves one slot per parameter other than ReturnValue, which
				// the Where clause filters out.
				string[] parametersOrder = new string[signature.ParametersCount - 1];
				int count = 0;
				SDForm form = (SDForm)FormDesignerPart.RootElement;
				// A parameter with a null Object does not advance count, so the slots follow the
				// order of the parameters that do have one.
				foreach (Parameter parameter in signature.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					if (parameter.Object != null)
					{
						string paramValue = parameter.Name.ToLowerInvariant();
						// Matching ignores case. OrderBy, Count and Skip map to the form's
						// OrderBy, count and start variables. For example, parameters Skip and
						// Count become "&" plus the start variable, then "&" plus the count
						// variable.
						if (paramValue == "orderby")
						{
							parametersOrder[count] = "&" + form.GetVariableNameFromId("OrderBy");
						}
						else if (paramValue == "count")
						{
							parametersOrder[count] = "&" + form.GetVariableNameFromId("count");
						}
						else if (paramValue == "skip")
						{
							parametersOrder[count] = "&" + form.GetVariableNameFromId("start");
						}
						else
						{
							// Any other parameter is bound to the filter whose InternalName
							// matches the helper's candidate name or the parameter name, ignoring
							// case. The first match wins.
							FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
							if (filtersNode != null)
							{
								bool found = false;
								string candidateName = ParametersHelper.CandidateParameterName(parameter);
								foreach (FilterNode filterNode in filtersNode.GetChildrenByType<FilterNode>())
								{
									if (filterNode.InternalName.Equals(candidateName, StringComparison.InvariantCultureIgnoreCase)
										|| filterNode.InternalName.Equals(parameter.Name, StringComparison.InvariantCultureIgnoreCase))
									{
										parametersOrder[count] = "&" + filterNode.GetVariableNameForLoadEvent();
										found = true;
										break;
									}
								}
								// When the grid has filters but none of them matches the
								// parameter, generation stops with an error that names the
								// parameter.
								if (!found)
								{
									throw new SDPanelDesignerException(String.Format(Messages.ParameterValueNotFoundForParameter, parameter.Name));
								}
							}
						}
						count++;
					}
				}
				return String.Join(",", parametersOrder);
			}
			return string.Empty;
		}

		// SDT grids get no loop and no paging, only the type-specific code, the user section and
		// the LoadRowVars call.
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb;
			sb = new StringBuilder();
			AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper userLoad = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userLoad.GetUserSectionStart());
			sb.AppendLine(userLoad.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}

		// Without a base table, all loading is left to the user section. The generated text starts
		// with a comment block that explains the search and paging variables.
		private string GenerateLoadMethodNoBaseTable()
		{
			StringBuilder sb;
			sb = new StringBuilder();
			sb.AppendLine("/* Usage tips:");
			sb.AppendLine("&SearchText: Contains the text placed in the search field");
			sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			sb.AppendLine("&start: Contains the index of the first record that should be loaded");
			sb.AppendLine("&count: Contains the amount of records that should be loaded");
			sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			sb.AppendLine("*/");

			UserMethodGeneratorHelper userLoad = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userLoad.GetUserSectionStart());
			sb.AppendLine(userLoad.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}

		// Lazy sequence that yields filter conditions first (only when the FiltersNode has
		// children), then the pieces of Conditions and then the pieces of AdvancedConditions. A
		// trailing ';' produces a blank piece: "A>1;B<2;" yields "A>1", "B<2" and "". The caller
		// drops blank pieces.
		private IEnumerable<string> GetGridConditions()
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode != null)
			{
				if (!filtersNode.Children.IsEmpty())
				{
					foreach (string condition in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
					{
						yield return condition;
					}
				}
			}

			// Conditions and AdvancedConditions are split on ';' only, so a ';' inside a condition
			// would also split it.
			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				foreach (string condition in this.Conditions.Data.Split(';'))
				{
					yield return condition;
				}
			}

			if (this.AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
			{
				foreach (string condition in this.AdvancedConditions.StrCode.Split(';'))
				{
					yield return condition;
				}
			}
		}

		// Same counting scheme as the data provider Load, but built as a For each with where and
		// defined by clauses, and with an early Exit once the page is full.
		private string GenerateLoadMethodInferredForeach()
		{
			SDForm form = FormDesignerPart.RootElement as SDForm;
			AttributesNode attributeNode = GetChildByType<AttributesNode>();

			StringBuilder sb;
			sb = new StringBuilder();

			sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			if (attributeNode != null)
			{
				if (this.SummaryLocation == SummaryLocation_Enum.Top)
				{
					sb.AppendLine(String.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
					sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
					sb.AppendLine("Load");
					sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
					sb.AppendLine("EndIf");
				}
			}

			// With a BaseTrn the For each names that transaction's fully qualified name. Without
			// one, "For each" is emitted with no name.
			if (this.BaseTrn != null)
			{
				sb.AppendLine(String.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)));
			}
			else
			{
				sb.AppendLine("\r\nFor each");
			}
			// Each non-blank condition becomes its own "where" line.
			foreach (string condition in GetGridConditions().Where(c => !string.IsNullOrWhiteSpace(c)))
			{
				sb.AppendLine(String.Format("where {0}", condition));
			}
			if (this.DefinedBy != null && !string.IsNullOrEmpty(this.DefinedBy.Data))
			{
				sb.AppendLine(String.Format("\r\n\t\tdefined by {0}", this.DefinedBy.Data));
			}

			sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

			AppendInitializeInGridItemsCode(sb);

			AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper userLoad = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userLoad.GetUserSectionStart());
			sb.AppendLine(userLoad.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			// Inside the window the row is loaded. Outside it, LoadCount greater than start +
			// count exits the loop. With start = 0 and count = 10, the eleventh counted row exits.
			// With count = 0 every row is inside the window, so Exit is never reached.
			sb.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
			sb.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"),
				form.GetVariableNameFromId("start"),
				form.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			sb.AppendLine(String.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			if (attributeNode != null)
			{
				if (this.SummaryLocation == SummaryLocation_Enum.Bottom)
				{
					// The bottom summary is loaded only when fewer rows were counted than start +
					// count, meaning the records ran out on this page. With start = 0, count = 10
					// and 7 rows, 7 < 10 holds and the summary is added.
					sb.AppendLine(String.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
					sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
					sb.AppendLine("Load");
					sb.AppendLine("EndIf");
				}
			}

			return sb.ToString();
		}

		// Base-table grids get no loop here, only the type-specific code, the user section and the
		// LoadRowVars call.
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder sb;
			sb = new StringBuilder();
			AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper userLoad = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userLoad.GetUserSectionStart());
			sb.AppendLine(userLoad.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		// Always true, so GenerateDefaultActionMethod never takes its null branch.
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		// Emits the user section markers for DefaultAction, then calls the UserDefaultAction
		// subroutine, whose generated body is empty.
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			//Call the user's default action 
			if (ShouldGenerateDefaultAction())
			{
				StringBuilder sb = new StringBuilder();
				UserMethodGeneratorHelper userDefaultAction = new UserMethodGeneratorHelper("DefaultAction");
				sb.AppendLine(userDefaultAction.GetUserSectionStart());
				sb.AppendLine(userDefaultAction.GetUserSectionEnd());
				sb.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));
				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		// No parameters are generated for any method, and user-written parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		#region Other Helper methods

		// The order of checks sets precedence: GridSDT outranks DataProvider, which outranks
		// attributes, which outrank variables. A grid with both GridSDT and DataProvider is an
		// SDTGrid.
		public GridType_Enum GridType
		{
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
				// Variables alone make the grid WithoutBaseTableForEachInfered only when at least
				// one of them is based on an SDT and loads from an attribute. Otherwise the grid
				// is WithoutBaseTable.
				if(!this.GridVariables.IsEmpty())
				{
					if(this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.SDT && varNode.LoadFromAttribute))
					{
						return GridType_Enum.WithoutBaseTableForEachInfered;
					}
				}
				return GridType_Enum.WithoutBaseTable;
			}
		}
		
		// Returns null for every type but WithBaseTable. Otherwise it returns each non-empty
		// filter condition on its own line ending in ';', then Conditions as it stands. The result
		// is an empty string when neither exists. AdvancedConditions is not included.
		public string GenerateGridConditionsPropertyValue()
		{
			if (this.GridType != GridType_Enum.WithBaseTable)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Any())
			{
				foreach (FilterNode filterNode in filtersNode.GetChildrenByType<FilterNode>())
				{
					if (!string.IsNullOrEmpty(filterNode.Condition.Data))
					{
						sb.AppendLine(filterNode.Condition.Data + ";");
					}
				}
			}
			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				sb.AppendLine(this.Conditions.Data);
			}
			return sb.ToString();
		}

		// Lazy sequence. Each FormVariable id matches a VariableDef on the class, which is how the
		// generated text's GetVariableNameFromId lookups find these variables.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			GridType_Enum gridType = GridType;
			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = FormDesignerPart.Model;
				DataProvider dataprovider = (DataProvider)DataProvider.GetKBObject(model);
				SDT dataProviderStructure = dataprovider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				bool outputCollection = dataprovider.GetPropertyValue<bool>("OutputCollection");
				Variable itemVariable = new Variable(varPart);
				// When the provider outputs a collection, the item variable is defined on the
				// output SDT. Otherwise it is defined on the level named by the root's
				// CollectionItemName.
				if (outputCollection)
				{
					VariableDefinitionHelper.DefineVariableOnSDT(itemVariable, dataProviderStructure);
				}
				else
				{
					VariableDefinitionHelper.DefineVariableOnSDTLevel(itemVariable, dataProviderStructure, dataProviderStructure.SDTStructure.Root.CollectionItemName);
				}
				yield return new FormVariable(itemVariable, "DataProviderSdtItem");
			}
			// LoadCount and LoadRow are yielded only for the two grid types whose generated Load
			// uses them.
			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				Variable loadCountVariable = new Variable(varPart);
				loadCountVariable.Type = eDBType.INT;
				yield return new FormVariable(loadCountVariable, "LoadCount");

				Variable loadRowVariable = new Variable(varPart);
				loadRowVariable.Type = eDBType.Boolean;
				yield return new FormVariable(loadRowVariable, "LoadRow");
			}
			// The SDT variable exists only for an SDT grid with no LevelGridSDT. Grids with a
			// level reach an SDT through GetMainSDT instead.
			if (this.GridDefinesSDT())
			{
				Variable sdtVariable = new Variable(varPart);
				VariableDefinitionHelper.DefineVariableOnSDT(sdtVariable, this.GridSDT.GetKBObject(FormDesignerPart.Model) as SDT);
				yield return new FormVariable(sdtVariable, "SDTVariable");
			}
			if (this.ContainsSelectionVariableInLayout())
			{
				Variable itemSelectedVariable = new Variable(varPart);
				itemSelectedVariable.Type = eDBType.Boolean;
				yield return new FormVariable(itemSelectedVariable, "ItemSelected");
			}
		}

		// True for WithoutBaseTable, WithoutBaseTableForEachInfered and DataProviderGrid. False
		// for WithBaseTable and SDTGrid.
		public bool RequiresPagingVariables()
		{
			GridType_Enum gridType = GridType;
			if (gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered)
			{
				return true;
			}
			return gridType == GridType_Enum.DataProviderGrid;
		}

		// Search variables are needed only in the Default visualization mode, and only when at
		// least one FilterNode child exists.
		public bool RequiresSearchVariables()
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode == null || filtersNode.VisualizationMode != VisualizationModeEnum.Default)
			{
				return false;
			}
			return !filtersNode.GetChildrenByType<FilterNode>().IsEmpty();
		}

		// Depends only on the OnDemand mode, whether or not any filter children exist.
		public bool RequiresSearchAction()
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand;
		}

		// The grid data block carries the conditions property (null unless the grid has a base
		// table) and Lapse. The orders and search sections are always emitted, and stay empty when
		// there is nothing to list.
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			OrdersNode ordersNode = this.GetChildByType<OrdersNode>();

			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue(), this.Lapse));

			// Each option from the orders node becomes one order entry, listing its attributes
			// with their ascending flags in order.
			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (ordersNode != null)
			{
				foreach (OrderOption option in ordersNode.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(option.Description));
					foreach (var (attribute, ascending) in option.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(attribute, ascending));
					}
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());

			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			// In Default mode each filter becomes a search entry that pairs its filter variable,
			// prefixed with '&', with the filter's Name.
			if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.Default)
			{
				foreach (FilterNode filterNode in filtersNode.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute(String.Format("&{0}", filterNode.GetVariableNameFromId("FilterVariable")), filterNode.Name));
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());

			sb.Append(SDLayoutHelper.EndGridData());
		}

		// Prefixes the main SDT name with '&' and appends ".Level" when LevelGridSDT is set. A
		// main SDT named X with level Items gives "&X.Items".
		internal string GetSDTCollection()
		{
			string prefix = "&" + this.GetMainSDT();
			return string.IsNullOrEmpty(this.LevelGridSDT) ? prefix : prefix + "." + this.LevelGridSDT;
		}

		// A grid that defines its own SDT returns its variable name. Otherwise the name comes from
		// the node found by SDTHandlingHelper: another grid, through recursion, or an attributes
		// node through its level SDT. Any other result raises an error that names this grid and
		// its SDT element.
		internal string GetMainSDT()
		{
			if (this.GridDefinesSDT())
			{
				return this.GridSDTVariableName();
			}
			BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtDefinerNode is BaseGridNode)
			{
				return ((BaseGridNode)sdtDefinerNode).GetMainSDT();
			}
			else if (sdtDefinerNode is AttributesNode)
			{
				return ((AttributesNode)sdtDefinerNode).GetLevelSDT();
			}
			else
			{
				throw new SDPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, LevelGridSDT)));
			}
		}

		// True only for an SDT grid with an empty LevelGridSDT.
		internal bool GridDefinesSDT()
		{
			if (this.GridType != GridType_Enum.SDTGrid)
			{
				return false;
			}
			return string.IsNullOrEmpty(this.LevelGridSDT);
		}

		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		#endregion

		// Data provider grids return the result of the member check alone, and skip the orders
		// rule below.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.GridType == GridType_Enum.DataProviderGrid)
			{
				return ValidateDataProviderGrid(output);
			}
			// Orders are allowed only in grids with a base table. Any other grid type that has an
			// OrdersNode child fails with a positioned error.
			if (this.GridType != GridType_Enum.WithBaseTable && HasChildNodeType(typeof(OrdersNode)))
			{
				output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		// Every mismatched variable is reported, because the loop does not stop at the first
		// error. Only variables that load from the data provider are checked.
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool result = true;
			List<string> validVarNames = GetValidNamesFromDataProvider();

			foreach(IGridVariableNode varNode in GridVariables)
			{
				// List.Contains compares exactly, so a variable name that differs from its SDT
				// member only in case counts as a mismatch.
				if (varNode.LoadFromDataProvider && !validVarNames.Contains(varNode.InternalName))
				{
					result = false;
					output.Add(new OutputError(String.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
				}
			}

			return result;
		}

		// Collects the names of the leaf items that the output SDT's root returns from GetItems.
		// Items that are not leaves are not valid targets.
		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> validNames = new List<string>();
			KBModel model = FormDesignerPart.Model;
			SDT DataProviderSDT = ((DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
			foreach (SDTItem item in DataProviderSDT.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
			{
				validNames.Add(((LeafItem<SDTItemEntity>)item).Name);
			}
			return validNames;
		}

		public override int GetHelpPageId()
		{
			return 20912;
		}
	}
}
