/*
 * Generates the layout XML and the event code for a grid node in a panel designer, and picks the
 * kind of Load event from the grid's data source. GridType is the central decision. It is derived
 * from GridSDT, DataProvider and the attribute and variable children, in that priority, and the
 * Load generators, GetVariables, the paging checks, the conditions value and validation all branch
 * on it. The class-level attributes declare the controls, variables and events whose generated
 * names the code fetches through GetControlNameFromId, GetVariableNameFromId and
 * GetEventNameFromId, using the ids given there. Layout is built as strings: fixed filters are
 * wrapped in a table above the grid, and the attribute layout is injected into the grid element.
 * The Load code for inferred For each grids and data provider grids counts rows in LoadCount and
 * loads only those inside the form's start/count window, optionally adding a summary row at the
 * top or bottom.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Collections;
	using Artech.Common.Diagnostics;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Interop;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
	using Artech.Udm.Framework;
	using Artech.Udm.Framework.References;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Text;
	using System.Xml;
	using LanviRa.Resources;

	[VariableDef("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", true)]
	[ControlDef("GridSummary", ControlType_Enum.Layout, ControlVisibilityType_Enum.Private, "GridSummary_{InternalName}", false)]
	[ControlDef("GridFilter", ControlType_Enum.Layout, ControlVisibilityType_Enum.Private, "GridFilter_{InternalName}", false)]
	[ControlDef("Grid", ControlType_Enum.Layout, ControlVisibilityType_Enum.Private, "{InternalName}", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", true)]
	[MethodDef("DefaultAction", MethodType_Enum.Evento, MethodVisibilityType_Enum.PrivateOverride, "'E_GridDefaultAction{InternalName}'", false)]
	[MethodDef("Load", MethodType_Enum.Evento, MethodVisibilityType_Enum.PrivateOverride, "{InternalName}.Load", false)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", true)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'", false)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		#region Overrides

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when InternalName is null or empty, so an unnamed
				// grid still shows a caption.
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// This is an iterator, so each enumeration creates a new command instance; the layout
			// change command is the only one offered.
			yield return new CommandChangeGridLayout();
		}


		#endregion

		#region Properties

		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		[DefaultValue("<default>")]
		public string Page
		{
			get	{ return GetPropertyValue<string>("Page"); }
			set	{ SetPropertyValue("Page", value); }
		}

		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition()]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		public Code AdvancedConditions
		{
			get { return GetPropertyValue<Code>("AdvancedConditions"); }
			set { SetPropertyValue("AdvancedConditions", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		public ParseAttributesList DefinedBy
		{
			get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
			set { SetPropertyValue("DefinedBy", value); }
		}

		[NodePropertyDefinition()]
		[Category("Data Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition()]
		[Category("Data Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Transaction))]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}


		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(SDT))]
		[Category("SDT")]
		public KBObjectReference GridSDT
		{
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { SetPropertyValue("GridSDT", value); }
		}

		[NodePropertyDefinition()]
		[Category("SDT")]
		public string LevelGridSDT
		{
			get { return GetPropertyValue<string>("LevelGridSDT"); }
			set { SetPropertyValue("LevelGridSDT", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Grid Summary")]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { SetPropertyValue("SummaryLocation", value); }
		}



		// BaseTrn is shown only while no DataProvider is set and the grid has attributes.
		// SummaryLocation is shown only when an AttributesNode child exists, because the summary
		// row is emitted only in that case. Every other property is visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "BaseTrn")
			{
				if (DataProvider != null)
					return false;

				return !GridAttributes.IsEmpty();
			}

			if (propertyName == "SummaryLocation")
				return GetChildByType<AttributesNode>() != null;

			return true;
		}

		#endregion

		#region Private Methods

		// Fixed-position filters with at least one child produce a two-row table named after the
		// GridFilter control: the filters go in the first row and the grid in the second. In every
		// other case only the grid layout is returned; on-demand filters are reflected through
		// AppendGridData and the search button instead.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{

			FiltersNode filterNode = GetChildByType<FiltersNode>();
			if (filterNode != null && !filterNode.Children.IsEmpty() && filterNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridFilter"), null, null));
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(filterNode.GetLayout(s, layoutRoot));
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

			return GetGridLayout(s, layoutRoot);
		}

		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			// Requires a FiltersNode child, because filterNode is used directly to name the
			// ShowFilters control and event that the action bar item fires.
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			FiltersNode filterNode = GetChildByType<FiltersNode>();
			
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
				SDLayoutHelper.Action(filterNode.GetControlNameFromId("ShowFilters"), filterNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null)
				+ SDLayoutHelper.EndActionBarItem();
		}


		/// <summary>
		/// Gets the layout string that should be used for this grid.
		/// </summary>
		/// <param name="s">Size of the layout.</param>
		/// <param name="layoutRoot">Layout resource.</param>
		/// <returns>String containing the layout.</returns>
		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The content layout must parse as a single well-formed XML document that contains a
			// grid element, because the attribute layout is inserted into it.
			string contentLayout = GetGridContentLayout(s, layoutRoot);
			AttributesNode attributeNode = GetChildByType<AttributesNode>();
			if (attributeNode == null)
			{
				return contentLayout;
			}

			System.Xml.XmlDocument layoutDoc = new XmlDocument();
			layoutDoc.InnerXml = contentLayout;
			// The XPath picks the first grid element at any depth.
			XmlNode layoutNode = layoutDoc.SelectSingleNode("//grid");
			string attributeLayout = attributeNode.GetLayout(s, layoutRoot);
			// The attribute controls are appended after the grid's existing children, so they
			// become the grid's item content.
			layoutNode.InnerXml = layoutNode.InnerXml + attributeLayout;							

			return layoutDoc.InnerXml;
		}

		// Returns an empty body. Every Load variant emits a Do of this subroutine, so the
		// subroutine must exist even when the user adds no code to it.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			// Returns null if GridType matches none of these cases.
			switch (GridType)
			{
				case GridType_Enum.WithBaseTableWithVariables:
				case GridType_Enum.WithBaseTableOnlyAttributes:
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

		private string GenerateLoadMethodDataProviderGrid()
		{
			AttributesNode attributesNode = GetChildByType<AttributesNode>();
			SDForm form = FormDesignerPart.RootElement as SDForm;
			// The cast yields null when the reference does not resolve to a data provider, and
			// that case is turned into the exception below.
			Jalnora.Genexus.Common.Objects.DataProvider dataProvider = this.DataProvider.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
			
			if (dataProvider == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDDataProviderMustBeSpecified);

			StringBuilder sb = new StringBuilder();
			// LoadCount is reset at the start of each Load so the window test counts rows from 1.
			sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));

			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				// The top summary is added only on the first page (start = 0). The grid's
				// ItemLayout is switched to the summary control for that one Load, and the summary
				// increments LoadCount, so it takes a slot in the page window.
				sb.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			// The For iterates over the item variable, using the arguments that
			// GenerateParameterOrdering builds from the data provider's signature.
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", this.GetVariableNameFromId("DataProviderSdtItem"), dataProvider.Name, GenerateParameterOrdering(dataProvider)));
			sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
			// Grid variable initialization runs before the type-specific load code and the user
			// section, so user code sees the initialized values for the row.
			this.AppendInitializeInGridItemsCode(sb);

			this.AppendSpecificLoadCode(sb);

			// The user section markers enclose an empty region, followed by a call to the
			// LoadRowVars subroutine, so user code runs for every row before the load decision.
			UserMethodGeneratorHelper loadRowVarHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(loadRowVarHelper.GetUserSectionStart());
			sb.AppendLine(loadRowVarHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			// Without paging parameters the data provider returns every row, so paging is done
			// here. Example: start=10, count=10 loads rows whose LoadCount is 11 to 20; count=0
			// loads all rows. A row whose LoadRow was set false by user code decrements LoadCount
			// so it does not use a window position.
			if (!ParametersHelper.ContainsPagingParameters(dataProvider))
			{
				sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
				sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				// With paging parameters the data provider already receives start and count, so
				// every returned row is loaded.
				sb.AppendLine("Load");
			}
			
			sb.AppendLine("EndFor");

			// A data provider with paging parameters compares LoadCount with count; otherwise it is
			// compared with start + count, as the inferred For each does.
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// Example without paging, start=0 and count=10: with 7 rows, LoadCount ends at 7,
				// 7 < 10, and the summary is appended; with more rows LoadCount reaches at least
				// 10 and no summary is added.
				sb.AppendLine(string.Format(ParametersHelper.ContainsPagingParameters(dataProvider) ? "If &{0} < &{1}" : "If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			// GridType is evaluated once and passed to each variable node, which emits its own
			// initialization code.
			GridType_Enum gridType = GridType;

			foreach (IGridVariableNode varNode in GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(gridType, this));
			}
		}

		// Builds the comma-separated argument list in the order of the first signature's
		// parameters, leaving out ReturnValue, which is why the array has ParametersCount - 1
		// slots. The parameters orderby, count and skip map to the form's OrderBy, count and start
		// variables. Any other parameter is matched to the filter whose InternalName equals its
		// candidate name. Example: a signature (skip, count, country filter, ReturnValue) gives
		// the start variable, then count, then that filter's load-event variable.
		private string GenerateParameterOrdering(Jalnora.Genexus.Common.Objects.DataProvider dataprovider)
		{
			SDForm form = (SDForm)FormDesignerPart.RootElement;

			Signature sign = dataprovider.GetSignatures().FirstOrDefault();
			// Without any signature the data provider is called with no arguments.
			if (sign != null)
			{
				string[] parms = new string[sign.ParametersCount - 1];
				int i = 0;

				foreach (Parameter parm in sign.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					// Parameters with a null Object are skipped and do not advance i.
					if (parm.Object != null)
					{
						string internalName = parm.Name;
						if (internalName == "orderby")
						{
							parms[i] = "&" + (this.FormDesignerPart.RootElement as SDForm).GetVariableNameFromId("OrderBy");
						}
						else if (internalName == "count")
						{
							parms[i] = "&" + form.GetVariableNameFromId("count");
						}
						else if (internalName == "skip")
						{
							parms[i] = "&" + form.GetVariableNameFromId("start");
						}
						else
						{
							FiltersNode filters = GetChildByType<FiltersNode>();
							if (filters != null)
							{
								bool found = false;
								string parmName = ParametersHelper.CandidateParameterName(parm);

								foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
								{
									if (filter.InternalName == parmName)
									{
										parms[i] = "&" + filter.GetVariableNameForLoadEvent();
										found = true;
										break;
									}
								}

								// Every non-paging parameter needs a matching filter when a
								// FiltersNode exists; otherwise generation stops with this error
								// naming the parameter.
								if (!found)
									throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ParameterValueNotFoundForParameter, parm.Name));
							}
						}

						i++;
					}
				}

				return string.Join(",", parms);
			}

			return string.Empty;
		}

		// SDT grids get no loop and no paging code, only the type-specific load code and the
		// per-row user section.
		private string GenerateLoadMethodSDTGrid()
		{
			var sb = new StringBuilder();

			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper loadRowVarHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(loadRowVarHelper.GetUserSectionStart());
			sb.AppendLine(loadRowVarHelper.GetUserSectionEnd());

			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}

		// Emits a comment block describing the search and paging variables for the user. The
		// generated code itself does not read them; only the user section and the subroutine call
		// follow.
		private string GenerateLoadMethodNoBaseTable()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("/* Usage tips:");
			sb.AppendLine("&SearchText: Contains the text placed in the search field");
			sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			sb.AppendLine("&start: Contains the index of the first record that should be loaded");
			sb.AppendLine("&count: Contains the amount of records that should be loaded");
			sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			sb.AppendLine("*/");

			UserMethodGeneratorHelper loadRowVarHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(loadRowVarHelper.GetUserSectionStart());
			sb.AppendLine(loadRowVarHelper.GetUserSectionEnd());

			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}

		// A lazy sequence in a fixed order: filter conditions (only when the filters node has
		// children, empty ones included), then the Conditions pieces, then the AdvancedConditions
		// pieces.
		private IEnumerable<string> GetGridConditions()
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			if (filters != null && !filters.Children.IsEmpty())
			{
				foreach (var c in filters.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
					yield return c;
			}

			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				// Conditions and AdvancedConditions hold several conditions separated by ';'. Each
				// piece is yielded separately, including empty pieces after a trailing ';', which
				// the caller skips.
				var conditions = this.Conditions.Data.Split(';');
				foreach (string condition in conditions)
					yield return condition;
			}

			if (this.AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
			{
				var separator = this.AdvancedConditions.StrCode.Split(';');
				foreach (string adv in separator)
					yield return adv;
			}
		}

		private string GenerateLoadMethodInferredForeach()
		{
			SDForm form = this.FormDesignerPart.RootElement as SDForm;

			AttributesNode attributesNode = GetChildByType<AttributesNode>();

			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));

			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			if (this.BaseTrn == null)
			{
				// Without BaseTrn the For each names no transaction.
				sb.AppendLine("\r\nFor each");
			}
			else
			{
				// Names the base transaction by its fully qualified name in the model.
				sb.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName((this.FormDesignerPart as FormDesignerPart).Model)));
			}

			// Each non-empty condition becomes its own where clause. Filter conditions come first, then the
			// Conditions pieces, then the AdvancedConditions pieces.
			foreach (string condition in this.GetGridConditions().Where(c => !string.IsNullOrWhiteSpace(c)))
			{
				sb.AppendLine(string.Format("where {0}", condition));
			}

			// The defined by clause is added only when DefinedBy has non-empty text.
			if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
			{
				sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
			}

			sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
			this.AppendInitializeInGridItemsCode(sb);

			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper loadRowVarHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(loadRowVarHelper.GetUserSectionStart());
			sb.AppendLine(loadRowVarHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			// Window logic in the emitted code. Example: start=20, count=10. Rows counted 1 to 20
			// are skipped, 21 to 30 are loaded, and the row counted 31 makes the loop Exit early,
			// since no later row can fall in the page. With count=0 every row loads and the loop
			// never exits. Rows that user code marks with LoadRow false are uncounted.
			sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
			sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			// With a top summary on the first page (start=0, count=10), the summary takes
			// LoadCount 1, so data rows 2 to 10 load: nine data rows plus the summary.
			if (attributesNode != null && SummaryLocation == BaseGridNode.SummaryLocation_Enum.Bottom)
			{
				// The arguments are count then start, so the test is LoadCount < count + start,
				// which holds only when the loop ran out of rows before filling the page.
				sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		// Base-table grids get no loop here; their conditions go into the grid-data element
		// through GenerateGridConditionsPropertyValue, called from AppendGridData.
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder sb = new StringBuilder();

			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper loadRowVarHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(loadRowVarHelper.GetUserSectionStart());
			sb.AppendLine(loadRowVarHelper.GetUserSectionEnd());

			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}
		#endregion

		#region IDefaultActionImpl Members

		public bool ShouldGenerateDefaultAction()
		{
			// Always true, so the DefaultAction event body is generated for every grid.
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{					
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			// The body is an empty user section followed by a call to the UserDefaultAction
			// subroutine, which is generated empty.
			if (this.ShouldGenerateDefaultAction())
			{
				var sb = new System.Text.StringBuilder();

				UserMethodGeneratorHelper methodHelper = new UserMethodGeneratorHelper("DefaultAction");
				sb.AppendLine(methodHelper.GetUserSectionStart());
				sb.AppendLine(methodHelper.GetUserSectionEnd());

				sb.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));

				return sb.ToString();
			}

			return null;
		}

		#endregion
		
		#region IMethodsGenerator Members

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion
		
		#region Properties



		public GridType_Enum GridType
		{
			// Checked in priority order. Example: a node with both GridSDT and DataProvider set is
			// an SDTGrid. A node with attributes and variables is WithBaseTableWithVariables. A
			// node with no attributes is an inferred For each only when some variable is based on
			// an attribute and has LoadFromAttribute set; otherwise it is WithoutBaseTable.
			get
			{
				if (GridSDT != null)
					return GridType_Enum.SDTGrid;

				if (DataProvider != null)
					return GridType_Enum.DataProviderGrid;

				if (!GridAttributes.IsEmpty())
				{
					if (!GridVariables.IsEmpty())
						return GridType_Enum.WithBaseTableWithVariables;

					return GridType_Enum.WithBaseTableOnlyAttributes;
				}

				if (GridVariables.IsEmpty())
				{
					return GridType_Enum.WithoutBaseTable;
				}

				if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
					return GridType_Enum.WithoutBaseTableForEachInfered;

				return GridType_Enum.WithoutBaseTable;
			}
		}

		public string GenerateGridConditionsPropertyValue()
		{
			StringBuilder sb;

			// Only base-table grids carry conditions in the grid data; every other type returns
			// null.
			if (this.GridType == GridType_Enum.WithBaseTableOnlyAttributes || this.GridType == GridType_Enum.WithBaseTableWithVariables)
				sb = new StringBuilder();
			else
				return null;

			FiltersNode filters = this.GetChildByType<FiltersNode>();
			if (filters != null && filters.GetChildrenByType<FilterNode>().Count() > 0)
			{
				// Each non-empty filter condition is written on its own line with a trailing ';'.
				// Conditions follows verbatim, and AdvancedConditions is not included here, unlike
				// in GetGridConditions. Example: filter "A>1" and Conditions "B=2" give "A>1;"
				// then "B=2", each on its own line.
				foreach (FilterNode f in filters.GetChildrenByType<FilterNode>())
				{
					if (!string.IsNullOrEmpty(f.Condition.Data))
					{
						sb.AppendLine(f.Condition.Data + ";");
					}
				}
			}

			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				sb.AppendLine(this.Conditions.Data);
			}

			return sb.ToString();
		}

		// Lazily declares the variables behind the class-level VariableDef ids, and only those the
		// current grid type uses.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			GridType_Enum gridType = GridType;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = this.FormDesignerPart.Model;
				SDT sdt = (this.DataProvider.GetKBObject(model) as Jalnora.Genexus.Common.Objects.DataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				// An output collection means each item variable is typed on the SDT itself;
				// otherwise it is typed on the SDT's collection item level.
				bool outputCollection = this.DataProvider.GetKBObject(model).GetPropertyValue<bool>("OutputCollection");

				Variable sdtItemVariable = new Variable(varsPart);
				if (outputCollection)
					VariableDefinitionHelper.DefineVariableOnSDT(sdtItemVariable, sdt);
				else
					VariableDefinitionHelper.DefineVariableOnSDTLevel(sdtItemVariable, sdt, sdt.SDTStructure.Root.CollectionItemName);
				yield return new FormVariable(sdtItemVariable, "DataProviderSdtItem");
			}

			// These are the two grid types whose generated Load code reads and writes LoadCount
			// and LoadRow.
			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				Variable countVariable = new Variable(varsPart);
				countVariable.Type = eDBType.NUMERIC;
				yield return new FormVariable(countVariable, "LoadCount");

				Variable loadRowVariable = new Variable(varsPart);
				loadRowVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(loadRowVariable, "LoadRow");
			}

			// The SDT variable is declared only when this grid owns its SDT, not when it uses a
			// level of another node's SDT.
			if (GridDefinesSDT())
			{
				Variable sdtVariable = new Variable(varsPart);
				SDT gridSdt = GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				VariableDefinitionHelper.DefineVariableOnSDT(sdtVariable, gridSdt);
				yield return new FormVariable(sdtVariable, "SDTVariable");
			}

			if (ContainsSelectionVariableInLayout())
			{
				Variable itemSelectedVariable = new Variable(varsPart);
				itemSelectedVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(itemSelectedVariable, "ItemSelected");
			}
		}

		#endregion

		#region GridPaging interface

		public bool RequiresPagingVariables()
		{
			GridType_Enum gridType = GridType;

			// These are the grid types whose generated Load code or usage tips rely on the form's
			// start and count variables.
			return gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid;
		}

		public bool RequiresSearchVariables()
		{
			FiltersNode fn = base.GetChildByType<FiltersNode>();

			// Search variables are needed only for on-demand filters that have at least one filter
			// child, while the search action is needed for any on-demand filters node.
			if (fn != null && fn.VisualizationMode == VisualizationModeEnum.OnDemand)
				return !fn.GetChildrenByType<FilterNode>().IsEmpty();

			return false;
		}

		public bool RequiresSearchAction()
		{
			FiltersNode fn = base.GetChildByType<FiltersNode>();

			return (fn != null && fn.VisualizationMode == VisualizationModeEnum.OnDemand);
		}

		internal void AppendGridData(System.Text.StringBuilder sb)
		{
			FiltersNode fn = GetChildByType<FiltersNode>();

			// The conditions value is null for grids without a base table.
			sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), this.GenerateGridConditionsPropertyValue()));
			sb.Append(SDLayoutHelper.BeginGridDataSearch());

			// The search section lists each filter's FilterVariable only for on-demand filters
			// with children; otherwise it is emitted empty.
			if (fn != null && !fn.Children.IsEmpty() && fn.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				IEnumerable<FilterNode> nodes = fn.GetChildrenByType<FilterNode>();

				foreach (FilterNode node in nodes)
				{
					sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", node.GetVariableNameFromId("FilterVariable")), node.Name));
				}
			}

			sb.Append(SDLayoutHelper.EndGridDataSearch());
			sb.Append(SDLayoutHelper.EndGridData());
		}

		internal string GetSDTCollection()
		{
			// Example: main SDT variable "X" and LevelGridSDT "Items" give "&X.Items"; an empty
			// level gives "&X".
			string mainSDT = "&" + GetMainSDT();

			if (string.IsNullOrEmpty(this.LevelGridSDT))
				return mainSDT;

			return mainSDT + "." + this.LevelGridSDT;
		}

		internal string GetMainSDT()
		{
			// Resolves recursively: a grid that does not define its own SDT asks SDTHandlingHelper
			// for the defining node and uses a grid's main SDT or an attributes node's level SDT.
			// Any other result throws an error naming this grid.
			if (!GridDefinesSDT())
			{
				BaseDesignerNode node = SDTHandlingHelper.GetSDTDefinerNode(this);

				if (node is BaseGridNode)
					return (node as BaseGridNode).GetMainSDT();

				if (node is AttributesNode)
					return (node as AttributesNode).GetLevelSDT();

				throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));
			}
			else
			{
				return this.GridSDTVariableName();
			}
		}

		internal bool GridDefinesSDT()
		{
			// A grid defines its own SDT only when it is an SDT grid with no level; with a level,
			// its variable is resolved through GetMainSDT from the defining node.
			if (GridType != GridType_Enum.SDTGrid)
				return false;

			return string.IsNullOrEmpty(this.LevelGridSDT);
		}

		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}
		#endregion

		#region Validations
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Only data provider grids are validated; every other type always passes.
			if (this.GridType == GridType_Enum.DataProviderGrid)
			{
				return ValidateDataProviderGrid(output);
			}

			return true;
		}

		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool result = true;

			List<string> validNames = GetValidNamesFromDataProvider();

			// Every variable loaded from the data provider must match a leaf member of the output
			// SDT. Every mismatch is reported, not just the first, before the method returns
			// false.
			foreach (IGridVariableNode varNode in GridVariables)
			{
				if (varNode.LoadFromDataProvider && !validNames.Contains(varNode.InternalName))
				{
					result = false;
					output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, this.DataProvider.GetFullQualifiedName((this.FormDesignerPart as FormDesignerPart).Model))));
				}
			}

			return result;
		}

		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> validNames = new List<string>();

			Jalnora.Architecture.Common.Objects.KBModel model = (this.FormDesignerPart as Jalnora.Architecture.Common.Objects.KBObjectPart).Model;
			SDT outputSdt = DataProvider.GetKBObject(model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
			// Only leaf items are collected, so group and collection members are not valid names.
			// List.Contains compares names exactly, including case.
			foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem item in outputSdt.SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>().Where(i => i.IsLeafItem))
				validNames.Add(item.Name);
			
			return validNames;
		}

		#endregion


		#region IHelpConfiguration Members

		public override int GetHelpPageId()
		{
			return 20912;
		}

		#endregion

	}
}
