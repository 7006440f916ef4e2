/*
 * Builds the output for one Smart Devices grid node in a panel designer: the layout markup, the
 * text of the Load and default-action events, the form variables the grid needs, the grid data
 * section and the validation messages. Nearly everything branches on GridType, which is worked out
 * from the GridSDT, DataProvider, grid attribute and grid variable settings. Because of that, the
 * variables that GetVariables declares match the variables that the chosen Load generator writes
 * into its code, such as LoadCount and LoadRow. The Load text counts rows itself and uses the
 * form's start and count variables to load only the requested page.
 */
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.IDE.NodeControlWrapper;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Genexus.Common.Objects;
using System.Diagnostics;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	///   A node representing a Smart Devices Grid.
	/// </summary>
	[ControlDef("Grid", ControlType_Enum.Layout, ControlVisibilityType_Enum.HiddenInProperties, "{InternalName}", false)]
	[ControlDef("GridFilter", ControlType_Enum.Layout, ControlVisibilityType_Enum.HiddenInProperties, "GridFilter_{InternalName}", false)]
	[MethodDef("Load", MethodType_Enum.Main, MethodVisibilityType_Enum.VisibleInEvents, "{InternalName}.Load", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.Support, MethodVisibilityType_Enum.HiddenInMethods, "'U_GridDefaultAction{InternalName}'", false)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.Support, MethodVisibilityType_Enum.HiddenInMethods, "'U_LoadRowVars{InternalName}'", false)]
	[ControlDef("GridSummary", ControlType_Enum.Layout, ControlVisibilityType_Enum.HiddenInProperties, "GridSummary_{InternalName}", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.HiddenInProperties, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.HiddenInProperties, "LoadCount_{InternalName}", true)]
	[MethodDef("DefaultAction", MethodType_Enum.Main, MethodVisibilityType_Enum.VisibleInEvents, "'E_GridDefaultAction{InternalName}'", false)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.HiddenInProperties, "{InternalName}_SDT", true)]

	[VariableDef("LoadRow", VariableVisibilityType_Enum.HiddenInProperties, "LoadRow_{InternalName}", true)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.HiddenInProperties, "ItemSelected_{InternalName}", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty,
		Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands
	{
		public override string InternalCaption
		{
			// Falls back to the base caption when InternalName is null or empty, so a grid that
			// has not been named still shows a caption.
			get { return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The iterator is lazy and yields exactly one command, the grid-layout change.
			yield return new CommandChangeGridLayout();
		}

		#region Properties
		// Every property below is stored in the node's property bag under a string key equal to
		// its own name, so renaming a property also means changing that key.
		[DefaultValue("<default>")]
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		public string Page
		{
			get { return GetPropertyValue<string>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		// Its Data is split on ';' into separate where clauses for inferred For each grids, and is
		// copied verbatim into the conditions property value for base-table grids.
		[DefaultValue("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		// Split on ';' into where clauses only by the inferred For each load generator; it is not
		// included in GenerateGridConditionsPropertyValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		public Code AdvancedConditions
		{
			get { return GetPropertyValue<Code>("AdvancedConditions"); }
			set { SetPropertyValue("AdvancedConditions", value); }
		}

		// When non-empty, it is written as a "defined by" clause after the where clauses of the
		// inferred For each.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public ParseAttributesList DefinedBy
		{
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

		// Setting this while GridSDT is null makes the grid a DataProviderGrid and hides BaseTrn
		// in the property grid.
		[Category("Data Source")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		// Its visibility is decided by IsVisibleProperty. When set, it qualifies the generated For
		// each; otherwise the For each is left without a base transaction.
		[Category("Data Source")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		// Any non-null value makes GridType return SDTGrid, which wins over a DataProvider that is
		// also set.
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[NodePropertyDefinition]
		public KBObjectReference GridSDT
		{
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { SetPropertyValue("GridSDT", value); }
		}

		// Resolves the reference against the part's model. It is null when GridSDT is null or when
		// the resolved object is not an SDT.
		public SDT BasedOnSdtObject
		{
			get 
			{
				var sdt = GridSDT;
				return sdt == null ? null : sdt.GetKBObject(FormDesignerPart.Model) as SDT;
			}
		}

		// Empty means the grid declares its own SDT variable; otherwise the value is appended with
		// '.' to the main SDT path, for example a main variable Grid1_SDT and level Items give
		// "&Grid1_SDT.Items".
		[NodePropertyDefinition]
		[Category("SDT")]
		public string LevelGridSDT
		{
			get { return GetPropertyValue<string>("LevelGridSDT"); }
			set { SetPropertyValue("LevelGridSDT", value); }
		}

		// Top or Bottom decides whether the summary item is loaded before the first row or after
		// the last one; it only has an effect when an AttributesNode child exists.
		[NodePropertyDefinition]
		[Category("Grid Summary")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { SetPropertyValue("SummaryLocation", value); }
		}

		// Passed unchanged as the third argument to SDLayoutHelper.BeginGridData in
		// AppendGridData.
		[NodePropertyDefinition]
		[Category("Refresh timeout")]
		public int Lapse
		{
			get { return GetPropertyValue<int>("Lapse"); }
			set { SetPropertyValue("Lapse", value); }
		}
		#endregion

		#region IIsVisibleProperty
		// SummaryLocation is shown only when an AttributesNode child exists, BaseTrn has its own
		// rule, and every other property stays visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "SummaryLocation")
				return GetChildByType<AttributesNode>() != null;

			if (propertyName == "BaseTrn")
			{
				if (DataProvider == null)
				{
					// BaseTrn is offered only when there is neither a data provider nor any grid
					// attribute to infer the table from.
					return this.GridAttributes.IsEmpty();
				}
				else
				{
					return false;
				}
			}

			return true;
		}
		#endregion

		#region Layout
		// Wraps the filters and the grid in a two-row table named after the GridFilter control,
		// but only when the filters are fixed in position and have children; otherwise it returns
		// the plain grid layout.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{

			FiltersNode node;

			// The assignment inside the condition relies on short-circuit evaluation, so
			// VisualizationMode is read only after the null check has passed.
			if (
				//if the filter is Always Visible:
				((node = GetChildByType<FiltersNode>()) != null) && 
				(node.VisualizationMode == VisualizationModeEnum.FixedPosition) && 
				//And the filter has anything to show
				!node.Children.IsEmpty()
				)
			{
				// Create the layouts.
				//
				var sb = new StringBuilder();
				sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter")));
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(node.GetLayout(s, layoutRoot));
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
			else
			{
				return this.GetGridLayout(s, layoutRoot);
			}

		}

		// Produces a high-priority action-bar item bound to the filters node's ShowFilters control
		// and event. A FiltersNode child must exist, because node is dereferenced without a check.
		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			SDPanelDesignerSettings sd = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			FiltersNode node = GetChildByType<FiltersNode>();
			return
				SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
				SDLayoutHelper.Action(node.GetControlNameFromId("ShowFilters"), node.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true,
					InvisibleModeEnum.CollapseSpace, true, sd.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) +
				SDLayoutHelper.EndActionBarItem();
		}

		#region Grid Layout
		// Starts from the content layout and, when an AttributesNode child exists, merges that
		// node's layout into the grid element.
		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			string layout = this.GetGridContentLayout(s, layoutRoot);

			AttributesNode attribs = GetChildByType<AttributesNode>();
			if (attribs != null)
			{
				XmlDocument doc = new XmlDocument();

				// The content layout must be well-formed XML with a single root, or assigning
				// InnerXml throws an XmlException.
				doc.InnerXml = layout;

				// "//grid" returns the first grid element at any depth; the attribute layout goes
				// into that element.
				var node = doc.SelectSingleNode("//grid");
				var newLayout = attribs.GetLayout(s, layoutRoot);
				// Appending after the existing inner XML keeps the content children in place and
				// adds the attribute layout after them.
				node.InnerXml = node.InnerXml + newLayout;

				layout = doc.InnerXml;
			}

			return layout;
		}
		#endregion
		#endregion

		#region IMethodsGenerator Members

		#region Load

		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			// Returns an empty body, so the generated LoadRowVars subroutine contains no code
			// unless a user adds it.
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			// Chooses the generator from GridType; the default branch asserts in debug builds and
			// returns null.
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
					Debug.Assert(false);
					return null;
			}
		}

		// Writes a loop over the data provider's output that counts rows in LoadCount, lets user
		// code skip a row through LoadRow, and loads only the rows inside the start/count window
		// unless the data provider does its own paging.
		private string GenerateLoadMethodDataProviderGrid()
		{
			AttributesNode attribNode = GetChildByType<AttributesNode>();
			SDForm sdform = this.FormDesignerPart.RootElement as SDForm;
			DataProvider dp = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
			// Null means the reference did not resolve to a DataProvider, so generation stops with
			// a designer exception.
			if (dp == null)
			{
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
			}

			var sb = new StringBuilder();
			sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

			//If there is not an attribute node then the grid summary cannot be loaded
			if (attribNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				// The top summary is loaded only on the first page (start = 0) and uses up one
				// slot: with start 0 and count 10, the summary makes LoadCount 1 and only the rows
				// that reach counts 2 to 10 are loaded, which is nine rows.
				sb.AppendLine(String.Format("If &{0} = 0", sdform.GetVariableNameFromId("start")));
				sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			// The arguments come from GenerateParameterOrdering, which maps each data provider
			// parameter to a form or filter variable.
			sb.AppendLine(String.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dp.Name, this.GenerateParameterOrdering(dp)));

			sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));

			// LoadRow is set to True before the variable initialisation and the user section, so
			// user code can set it to False and exclude the current row.
			sb.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			AppendInitializeInGridItemsCode(sb);
			
			this.AppendSpecificLoadCode(sb);

			var helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			// The user section is written as an empty pair of markers, followed by a call to the
			// grid's LoadRowVars subroutine.
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			// Without paging parameters every row comes back, so the window check is done here.
			// With start 10 and count 10, rows numbered 11 to 20 are loaded, and a count of 0
			// loads them all. Skipped rows are subtracted again so they take no slot.
			if (!ParametersHelper.ContainsPagingParameters(dp))
			{
				sb.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				sb.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("start"), sdform.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				// The data provider already received skip and count, so every row it returns is
				// loaded.
				sb.AppendLine("Load");
			}
			sb.AppendLine("EndFor");

			if (attribNode != null)
			{
				if (SummaryLocation == SummaryLocation_Enum.Bottom)
				{
					// The bottom summary is added when fewer rows than count were counted, which
					// indicates the last page was reached.
					sb.AppendLine(String.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("count")));
					sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
					sb.AppendLine("Load");
					sb.AppendLine("EndIf");
				}
			}

			return sb.ToString();
		}

		// Each grid variable appends its own initialisation text for the current grid type, in
		// GridVariables order.
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum gridType = this.GridType;
			foreach (IGridVariableNode varNode in this.GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(gridType, this));
			}
		}

		/// <summary>
		/// This method obtains a list with the parameters passed to the data provider.
		/// </summary>
		/// <param name="dataprovider"></param>
		/// <returns></returns>
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			SDForm sdform = (SDForm)this.FormDesignerPart.RootElement;
			Signature dpSignature = dataprovider.GetSignatures().FirstOrDefault();
			if (dpSignature != null)
			{
				// The array is sized to ParametersCount minus one for the ReturnValue excluded
				// below; for example (CustomerId, skip, count, ReturnValue) gives three slots.
				string[] sb = new string[dpSignature.ParametersCount - 1];

				int count = 0;
				foreach (var param in dpSignature.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					if (param.Object != null)
					{
						// Lower-casing lets names such as OrderBy or COUNT match the special
						// cases.
						string mappedTo = param.Name.ToLowerInvariant();
						if (mappedTo == "orderby")
						{
							sb[count] = "&" + (this.FormDesignerPart.RootElement as SDForm).GetVariableNameFromId("OrderBy");
						}
						else if (mappedTo == "count")
						{
							sb[count] = "&" + sdform.GetVariableNameFromId("count");
						}
						else if (mappedTo == "skip")
						{
							sb[count] = "&" + sdform.GetVariableNameFromId("start");
						}
						else
						{
							// When there is no FiltersNode the slot stays null, and String.Join
							// writes it as an empty argument between the commas.
							FiltersNode node = GetChildByType<FiltersNode>();
							if (node != null)
							{
								bool found = false;
								// A filter matches either the candidate name derived by
								// ParametersHelper or the raw parameter name.
								var candidateParam = ParametersHelper.CandidateParameterName(param);
								foreach (FilterNode filter in node.GetChildrenByType<FilterNode>())
								{
									if (filter.InternalName.Equals(candidateParam, StringComparison.InvariantCultureIgnoreCase) ||
										filter.InternalName.Equals(param.Name, StringComparison.InvariantCultureIgnoreCase))
									{
										sb[count] = "&" + filter.GetVariableNameForLoadEvent();
										found = true;
										break;
									}
								}

								if (!found)
								{
									throw new SDPanelDesignerException(String.Format(Messages.ParameterValueNotFoundForParameter, param.Name));
								}
							}
						}
						// Only parameters with a non-null Object take a slot, so the array
						// positions follow the signature order of those parameters.
						count++;
					}
				}

				// The arguments are joined with bare commas, for example
				// "&CustFilter,&start,&count".
				return String.Join(",", sb);
			}
			return String.Empty;
		}

		// No loop is generated for an SDT grid: only the type-specific load code and the
		// LoadRowVars user section are written.
		private string GenerateLoadMethodSDTGrid()
		{
			var sb = new StringBuilder();

			this.AppendSpecificLoadCode(sb);

			var helper2 = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper2.GetUserSectionStart());
			sb.AppendLine(helper2.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}

		// No loop is generated for a grid without a base table; the block comment below documents
		// the paging and search variables that user code should read to load rows itself.
		private string GenerateLoadMethodNoBaseTable()
		{
			var sb = new StringBuilder();

			sb.AppendLine("/* Usage tips:");
			sb.AppendLine("&SearchText: Contains the text placed in the search field");
			sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			sb.AppendLine("&start: Contains the index of the first record that should be loaded");
			sb.AppendLine("&count: Contains the amount of records that should be loaded");
			sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			sb.AppendLine("*/");

			var helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}

		/// <summary>
		/// Obtains the conditions used to filter the grid
		/// </summary>
		/// <returns></returns>
		private IEnumerable<string> GetGridConditions()
		{
			FiltersNode node = GetChildByType<FiltersNode>();
			if (node != null && !node.Children.IsEmpty())
				foreach (string s in node.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
					yield return s;

			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
				foreach (string s in (this.Conditions).Data.Split(';'))
					yield return s;

			if (this.AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
				foreach (string s in (this.AdvancedConditions).StrCode.Split(';'))
					yield return s;
		}

		// Writes a For each with one where line per condition and an optional defined-by clause.
		// It counts rows in LoadCount, loads those inside the start/count window and exits the
		// loop once past it, so the remaining records are not read.
		private string GenerateLoadMethodInferredForeach()
		{
			var sdform = this.FormDesignerPart.RootElement as SDForm;
			AttributesNode attribNode = GetChildByType<AttributesNode>();

			var sb = new StringBuilder();
			sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

			if (attribNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(String.Format("If &{0} = 0", sdform.GetVariableNameFromId("start")));
				sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			if (BaseTrn != null)
			{
				// The leading line break puts the For each on a line of its own after the optional
				// summary block.
				sb.AppendLine(String.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
			}
			else
			{
				sb.AppendLine("\r\nFor each");
			}

			foreach (string s in this.GetGridConditions())
			{
				sb.AppendLine(String.Format("where {0}", s));
			}

			// The defined by clause is written on its own line, ended with a line break.
			if (this.DefinedBy != null && !string.IsNullOrEmpty(this.DefinedBy.Data))
				sb.AppendLine(String.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));

			// The counter is incremented before the user section runs, so a row skipped through
			// LoadRow is subtracted again in the Else branch below.
			sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			AppendInitializeInGridItemsCode(sb);
			this.AppendSpecificLoadCode(sb);

			var helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			sb.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
			sb.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("start"), sdform.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			// With start 0 and count 10, the eleventh row makes LoadCount 11 > 10, and Exit leaves
			// the For each.
			sb.AppendLine(String.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("start"), sdform.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			if (attribNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// This compares against start plus count, unlike the data provider version: with
				// start 10, count 10 and 15 records, LoadCount ends at 15 < 20 and the summary is
				// loaded.
				sb.AppendLine(String.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("count"), sdform.GetVariableNameFromId("start")));
				sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		// Only the type-specific load code and the user section are written; for this type the
		// filtering goes into the grid data through GenerateGridConditionsPropertyValue.
		private string GenerateLoadMethodWithBaseTable()
		{
			var sb = new StringBuilder();

			this.AppendSpecificLoadCode(sb);

			var helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}

		#endregion

		#region Default action
		public bool ShouldGenerateDefaultAction()
		{
			// Always true, so GenerateDefaultActionMethod never reaches its null return.
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			// Empty body: the UserDefaultAction subroutine starts with no generated code.
			return String.Empty;
		}

		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			// Writes the user section markers for DefaultAction, followed by a call to the
			// UserDefaultAction subroutine.
			if (ShouldGenerateDefaultAction())
			{
				var sb = new StringBuilder();

				var helper = new UserMethodGeneratorHelper("DefaultAction");
				sb.AppendLine(helper.GetUserSectionStart());
				sb.AppendLine(helper.GetUserSectionEnd());
				sb.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));

				return sb.ToString();
			}
			return null;
		}
		#endregion

		#region Method parameters and user section

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No generated method of this node declares parameters.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// User-edited parameters are never kept for these methods.
			return false;
		}

		#endregion

		#endregion

		
		#region GridType Propertie
		public GridType_Enum GridType
		{
			// The checks run in precedence order: SDT, data provider, attributes, then variables.
			// A grid with both GridSDT and DataProvider set is an SDTGrid, and a grid with no
			// attributes and no variables is WithoutBaseTable.
			get 
			{
				//A SDT grid if the grid has an SDT
				if (this.GridSDT != null)
				{
					return GridType_Enum.SDTGrid;
				}

				//A DP grid if there is a DataProvider
				if (this.DataProvider != null)
				{
					return GridType_Enum.DataProviderGrid;
				}

				if (!this.GridAttributes.IsEmpty())
				{
					return GridType_Enum.WithBaseTable;
				}

				if (!this.GridVariables.IsEmpty())
				{
					// One variable based on an attribute with LoadFromAttribute set is enough to
					// make the grid an inferred For each grid.
					if (this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
					{
						return GridType_Enum.WithoutBaseTableForEachInfered;
					}
					else
					{	
						return GridType_Enum.WithoutBaseTable;
					}
				}

				//if there are no variables:
				return GridType_Enum.WithoutBaseTable;
			}
		}
		#endregion

		#region GenerateGridConditionsPropertyValue
		// Only base-table grids get a value: each non-empty filter condition on its own line with
		// ';' appended, then Conditions verbatim. Every other grid type returns null.
		public string GenerateGridConditionsPropertyValue()
		{
			if (this.GridType == GridType_Enum.WithBaseTable)
			{
				var sb = new StringBuilder();

				FiltersNode node = GetChildByType<FiltersNode>();

				if (node != null && node.GetChildrenByType<FilterNode>().Any())
				{
					foreach (FilterNode current in node.GetChildrenByType<FilterNode>())
					{
						if (!string.IsNullOrEmpty(current.Condition.Data))
						{
							sb.AppendLine(current.Condition.Data + ";");
						}
					}
				}

				if (this.Conditions != null)
				{
					if (!string.IsNullOrEmpty(this.Conditions.Data))
					{
						sb.AppendLine(Conditions.Data);
					}
				}

				return sb.ToString();
			}

			return null;
		}
		#endregion

		#region Variables
		// A lazy iterator that yields only the variables the current grid type needs: the data
		// provider item, LoadCount and LoadRow for the types whose Load code uses them, the grid's
		// own SDT variable, and ItemSelected when a selection variable appears in the layout.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			GridType_Enum gridType = this.GridType;
			Variable varNode;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = this.FormDesignerPart.Model;
				DataProvider dp = (DataProvider)this.DataProvider.GetKBObject(model);
				// OutputSDT is read through the properties object; the as cast gives null if the
				// reference does not resolve to an SDT.
				SDT sdtOut = ((Jalnora.Common.Properties.PropertiesObject)dp).GetPropertyValue<KBObjectReference>("OutputSDT")
					.GetKBObject(model) as SDT;

				bool outputsCollection = ((Jalnora.Common.Properties.PropertiesObject)dp).GetPropertyValue<bool>("OutputCollection");

				varNode = new Variable(varPart);
				// When the provider outputs a collection the item variable is defined on the whole
				// SDT; otherwise it is defined on the level named by the root's
				// CollectionItemName.
				if (outputsCollection)
				{
					VariableDefinitionHelper.DefineVariableOnSDT(varNode, sdtOut);
				}
				else
				{
					VariableDefinitionHelper.DefineVariableOnSDTLevel(varNode, sdtOut, sdtOut.SDTStructure.Root.CollectionItemName);
				}
				yield return new FormVariable(varNode, "DataProviderSdtItem");
			}

			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				varNode = new Variable(varPart);
				// LoadCount is an integer row counter and LoadRow a boolean flag, matching their
				// use in the generated loops.
				varNode.Type = Jalnora.Genexus.Common.eDBType.INT;
				yield return new FormVariable(varNode, "LoadCount");

				varNode = new Variable(varPart);
				varNode.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
				yield return new FormVariable(varNode, "LoadRow");
			}

			// Declared only when the grid is an SDT grid with no LevelGridSDT, that is, when no
			// outer node supplies the SDT.
			if (GridDefinesSDT())
			{
				varNode = new Variable(varPart);
				SDT gridSdt = this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				VariableDefinitionHelper.DefineVariableOnSDT(varNode, gridSdt);

				yield return new FormVariable(varNode, "SDTVariable");
			}

			if (this.ContainsSelectionVariableInLayout())
			{
				varNode = new Variable(varPart);
				varNode.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
				yield return new FormVariable(varNode, "ItemSelected");
			}
		}
		#endregion

		#region IVariablesGenerator

		#region Paging
		public bool RequiresPagingVariables()
		{
			GridType_Enum gridType = this.GridType;
			// SDT grids and base-table grids do not need the paging variables; the three other
			// types do.
			return gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid;
		}
		#endregion

		#region Searching
		public bool RequiresSearchVariables()
		{
			FiltersNode node = GetChildByType<FiltersNode>();
			// Search variables are needed only when the filters are never shown and at least one
			// FilterNode exists.
			return node != null && node.VisualizationMode == VisualizationModeEnum.Never && !node.GetChildrenByType<FilterNode>().IsEmpty();
		}

		public bool RequiresSearchAction()
		{
			FiltersNode node = GetChildByType<FiltersNode>();
			// A search action is needed only when the filters are shown on demand.
			return node != null && node.VisualizationMode == VisualizationModeEnum.OnDemand;
		}
		#endregion

		#endregion

		#region Data
		// Writes the grid data block in a fixed order of balanced Begin/End pairs: orders, then
		// search attributes, then the end of the block. Adding a section means keeping each Begin
		// matched with its End.
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode node = GetChildByType<FiltersNode>();
			OrdersNode orderNode = GetChildByType<OrdersNode>();

			// GenerateGridConditionsPropertyValue returns null for every grid type except
			// WithBaseTable.
			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue(), Lapse));

			sb.Append(SDLayoutHelper.BeginGridDataOrders());

			if (orderNode != null)
			{
				// Each order contributes its description and a list of attribute pairs, written in
				// the order they are returned.
				foreach (var order in orderNode.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(order.Description));

					foreach (var attribute in order.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(attribute.Item1, attribute.Item2));
					}

					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}

			sb.Append(SDLayoutHelper.EndGridDataOrders());

			sb.Append(SDLayoutHelper.BeginGridDataSearch());

			// Only when the filters are never shown does each filter variable become a search
			// attribute, paired with the filter's Name.
			if (node != null && !node.Children.IsEmpty() && node.VisualizationMode == VisualizationModeEnum.Never)
			{
				foreach (FilterNode current in node.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute(String.Format("&{0}", current.GetVariableNameFromId("FilterVariable")), current.Name));
				}
			}

			sb.Append(SDLayoutHelper.EndGridDataSearch());

			sb.Append(SDLayoutHelper.EndGridData());
		}
		#endregion

		#region Data source and SDT support

		internal string GetSDTCollection()
		{
			// The result always starts with '&', and the level path is added only when
			// LevelGridSDT is set.
			string mainSDT = "&" + this.GetMainSDT();

			if (!String.IsNullOrEmpty(LevelGridSDT))
			{
				return mainSDT + "." + LevelGridSDT;
			}
			else
			{
				return mainSDT;
			}
		}

		internal string GetMainSDT()
		{
			// A grid that defines its SDT uses its own variable. Otherwise the definer node found
			// by SDTHandlingHelper provides it, recursing through nested grids or taking an
			// attributes node's level SDT, and any other result throws.
			if (GridDefinesSDT())
			{
				return GridSDTVariableName();
			}

			BaseDesignerNode node = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (node is BaseGridNode)
			{
				return ((BaseGridNode)node).GetMainSDT();
			}
			else if (node is AttributesNode)
			{
				return ((AttributesNode)node).GetLevelSDT();
			}
			else
			{
				throw new SDPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.LevelGridSDT)));
			}
		}

		internal bool GridDefinesSDT()
		{
			// True only for an SDT grid whose LevelGridSDT is empty.
			return (this.GridType == GridType_Enum.SDTGrid) && String.IsNullOrEmpty(LevelGridSDT);
		}

		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		#endregion

		#region Validation

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Data provider grids are checked only against the provider's output and return early,
			// so the orders rule below does not apply to them.
			if (this.GridType == GridType_Enum.DataProviderGrid)
			{
				return this.ValidateDataProviderGrid(output);
			}

			//Only grids with a base table can contain an orders node.
			if (this.GridType != GridType_Enum.WithBaseTable && this.HasChildNodeType(typeof(OrdersNode)))
			{
				output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			// Every variable that loads from the data provider must match a leaf name of the
			// output SDT. All mismatches are reported, not only the first, and the comparison is
			// case-sensitive.
			bool valid = true;
			var validNames = this.GetValidNamesFromDataProvider();
			foreach (var varNode in this.GridVariables)
			{
				if (varNode.LoadFromDataProvider && !validNames.Contains(varNode.InternalName))
				{
					valid = false;
					output.Add(new OutputError(
						string.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, this.DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
				}
			}
			return valid;
		}

		private List<string> GetValidNamesFromDataProvider()
		{
			// Collects the names of the leaf items that the output SDT's root returns from
			// GetItems; duplicates are kept.
			var validNames = new List<string>();
			KBModel model = ((KBObjectPart)this.FormDesignerPart).Model;
			var structureItems = (((PropertiesObject)this.DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT).SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem);
			foreach (SDTItem i in structureItems)
			{
				validNames.Add(i.Name);
			}

			return validNames;
		}
		#endregion

		#region Help support

		// Return the help page id for the grid.
		public override int GetHelpPageId()
		{
			// The same id is returned whatever the grid type or settings.
			return 20912;
		}

		#endregion
	}
}
