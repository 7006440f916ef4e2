/*
 * Generates, for one grid node of a panel designer, both the grid's layout markup and the text of
 * its generated methods (Load, DefaultAction and their user subroutines) as strings. The GridType
 * property is derived from GridSDT, DataProvider, GridAttributes and GridVariables. It picks which
 * Load generator runs, which hidden variables GetVariables declares and which paging or search
 * features are required. Generated code names its variables through GetVariableNameFromId and
 * reads the parent form's start, count and OrderBy variables, so the variables declared here must
 * match those referenced in the emitted text. Layout output wraps fixed-position filters above the
 * grid, and appends summary markup inside the grid element when an AttributesNode child exists.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Invisible, "LoadRow_{InternalName}", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Invisible, "LoadCount_{InternalName}", true)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Invisible, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Invisible, "{InternalName}_SDT", true)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Invisible, "ItemSelected_{InternalName}", true)]
	[MethodDef("Load", MethodType_Enum.GeneratedMethod, MethodVisibilityType_Enum.Invisible, "{InternalName}.Load", false)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Editable, "'U_LoadRowVars{InternalName}'", false)]
	[MethodDef("DefaultAction", MethodType_Enum.GeneratedMethod, MethodVisibilityType_Enum.Invisible, "'E_GridDefaultAction{InternalName}'", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Editable, "'U_GridDefaultAction{InternalName}'", false)]
	[ControlDef("Grid", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Invisible, "{InternalName}", false)]
	[ControlDef("GridFilter", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Invisible, "GridFilter_{InternalName}", false)]
	[ControlDef("GridSummary", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Invisible, "GridSummary_{InternalName}", false)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		// Shows the internal name when one is set; the base caption is used only while
		// InternalName is null or empty.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(base.InternalName))
					return base.InternalCaption;

				return base.InternalName;
			}
		}


		// Iterator method: each enumeration yields one newly created layout-change command.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandChangeGridLayout();
		}

		#region Grid Properties

		[DefaultValue("<default>")]
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		public string Page
		{
			get { return GetPropertyValue<string>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		// Read in two ways: GenerateGridConditionsPropertyValue appends Data whole, while
		// GetGridConditions splits it on ';' into separate where clauses.
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		// Used only by GetGridConditions, which splits StrCode on ';', so it reaches inferred For
		// each code but never the grid conditions property value.
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		public Code AdvancedConditions
		{
			get { return GetPropertyValue<Code>("AdvancedConditions"); }
			set { SetPropertyValue("AdvancedConditions", value); }
		}

		// Emitted as a "defined by" clause only in the inferred For each load, and only when Data
		// is non-empty.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public ParseAttributesList DefinedBy
		{
			get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
			set { SetPropertyValue("DefinedBy", value); }
		}

		// When set, and GridSDT is not, GridType becomes DataProviderGrid and BaseTrn is hidden in
		// the property grid.
		[Category("Data Source")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[NodePropertyDefinition]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		// Becomes the qualified name after "For each" in the inferred load; when null a bare "For
		// each" is emitted.
		[Category("Data Source")]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[NodePropertyDefinition]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		// Any non-null value makes GridType return SDTGrid ahead of every other check.
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[NodePropertyDefinition]
		public KBObjectReference GridSDT
		{
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { SetPropertyValue("GridSDT", value); }
		}

		// Empty means the grid defines its own SDT variable (GridDefinesSDT); otherwise it is
		// appended after a dot to the main SDT collection in GetSDTCollection.
		[Category("SDT")]
		[NodePropertyDefinition]
		public string LevelGridSDT
		{
			get { return GetPropertyValue<string>("LevelGridSDT"); }
			set { SetPropertyValue("LevelGridSDT", value); }
		}

		// Top loads a summary row before the data on the first page; Bottom loads one after the
		// loop when the page is not full. Both apply only with an AttributesNode child.
		[Category("Grid Summary")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { SetPropertyValue("SummaryLocation", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// BaseTrn is hidden when a data provider is set, and shown only when the grid has
			// attributes or its load is an inferred For each.
			if (propertyName == "BaseTrn")
			{
				// Checked first, so a data-provider grid hides BaseTrn even when it also has
				// attributes.
				if (DataProvider != null)
					return false;

				return !GridAttributes.IsEmpty() || GridType == GridType_Enum.WithoutBaseTableForEachInfered;
			}
			else if (propertyName == "SummaryLocation")
			{
				// The AttributesNode child is what supplies the summary, so the location is shown
				// only when one exists.
				return GetChildByType<AttributesNode>() != null;
			}

			return true;
		}

		#endregion

		#region Layout generation
		// Only filters that exist, have children and use FixedPosition are drawn inline. They form
		// the first row of a table named by the GridFilter control, with the grid in the second
		// row. In every other case the bare grid layout is returned.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode filter = this.GetChildByType<FiltersNode>();

			if (filter != null)
			{
				if (!filter.Children.IsEmpty() && filter.VisualizationMode == VisualizationModeEnum.FixedPosition)
				{
					StringBuilder sb = new StringBuilder();

					sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter")));
					sb.Append(SDLayoutHelper.BeginTableRow());
					sb.Append(SDLayoutHelper.BeginTableCell());

					sb.Append(filter.GetLayout(s, layoutRoot));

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
			}

			return GetGridLayout(s, layoutRoot);

		}

		// Builds one high-priority action bar item whose control and event names come from the
		// FiltersNode child, which is dereferenced directly and so must exist. The image comes
		// from the panel's designer settings.
		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			SDPanelDesignerSettings sdPanelSettings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filters = GetChildByType<FiltersNode>();

			//Button to show the filters
			string showFilters = SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
								 SDLayoutHelper.Action(filters.GetControlNameFromId("ShowFilters"),
													   filters.GetEventNameFromId("ShowFilters"),
													   visible: true,
													   imagePosition: ImagePositionEnum.AboveText,
													   image: sdPanelSettings.ShowFiltersActionImage) +
								 SDLayoutHelper.EndActionBarItem();

			return showFilters;
		}

		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The content comes from GetGridContentLayout; a summary, if any, is added after it.
			string gridLayout = this.GetGridContentLayout(s, layoutRoot);

			AttributesNode attributes = this.GetChildByType<AttributesNode>();

			if (attributes == null)
				return gridLayout; //that's all that's left to do

			//But if there's a summary, something else must be done:

			XmlDocument xmlDoc = new XmlDocument();
			// The content is parsed as XML so the summary can be inserted inside the grid element;
			// the string must therefore be a well-formed document with one root.
			xmlDoc.InnerXml = gridLayout;

			// "//grid" selects the first grid element at any depth in the document.
			XmlNode gridNode = xmlDoc.SelectSingleNode("//grid");

			string summaryLayout = attributes.GetLayout(s, layoutRoot);
			// Appending after the existing inner markup places the summary as the last content of
			// the grid element.
			gridNode.InnerXml = gridNode.InnerXml + summaryLayout;

			return xmlDoc.InnerXml;
		}

		#endregion


		#region Generate Load Method & Row Variables

		// Returns an empty body; the subroutine exists so that the user can fill it.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			// GridType, as computed below, yields only these six values. Both base-table variants
			// share one generator.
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
				default:
					return null;
			}
		}

		// Emits a For loop over the data provider's output and counts rows in LoadCount. Paging is
		// either left to the provider, when it takes paging parameters, or done by comparing
		// LoadCount with the form's start and count. Throws when the reference does not resolve to
		// a DataProvider.
		private string GenerateLoadMethodDataProviderGrid()
		{
			AttributesNode attributesNode = this.GetChildByType<AttributesNode>();

			SDForm parentForm = this.FormDesignerPart.RootElement as SDForm;
			DataProvider dataprovider = DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
			if (dataprovider == null)
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);

			StringBuilder sb = new StringBuilder();
			// LoadCount restarts at zero on each load, so the window comparisons below count from
			// the first item.
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				//Fill the count with one hole space, as it will be overridden with the summary values
				sb.AppendLine(string.Format("If &{0} = 0", parentForm.GetVariableNameFromId("start")));

				// The summary layout is set on the grid before this extra Load, so this single row
				// is drawn as the summary and takes one place in the count.
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));

				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}


			// Produces, for example, "For &DP_SDT_ITEM_Grid1 in MyDP.Udp(&start,&count)", where
			// the argument list comes from GenerateParameterOrdering.
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})",
				GetVariableNameFromId("DataProviderSdtItem"),
				dataprovider.Name,
				this.GenerateParameterOrdering(dataprovider)));

			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			// LoadRow starts true for each item; the user's LoadRowVars code can set it to False
			// to drop the row.
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			this.AppendInitializeInGridItemsCode(sb);
			this.AppendSpecificLoadCode(sb);

			// The empty user-section markers frame the place where user code is kept, and the
			// SubLoadRowVars subroutine is called after them.
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");

			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			// A provider with paging parameters already returns only the requested page, so each
			// item is loaded; without them the page window is applied here.
			bool hasPagingParameters = Jalnora.SELDAZO.ObjectDesigner.ParametersHelper.ContainsPagingParameters(dataprovider);

			if (!hasPagingParameters)
			{
				sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				// Example with start = 10 and count = 5: items with LoadCount 11 to 15 are loaded.
				// When count is 0 every item is loaded.
				sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
					GetVariableNameFromId("LoadCount"),
					parentForm.GetVariableNameFromId("start"),
					parentForm.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				// Dropped rows are uncounted again, so only kept rows occupy positions in the
				// window.
				sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine("Load");
			}

			sb.AppendLine("EndFor");

			// A summary row is loaded only when the page ended short, meaning the data ran out.
			// For example, with start = 10 and count = 5 and LoadCount ending at 13, 13 < 15 holds
			// and the summary is added. With paging parameters the count alone is the limit,
			// because the provider returns only the requested page.
			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				//Set the layout for the final summary values
				if (hasPagingParameters)
					sb.AppendLine(string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), parentForm.GetVariableNameFromId("count")));
				else
					sb.AppendLine(string.Format("If &{0} < &{1} + &{2}",
						GetVariableNameFromId("LoadCount"),
						parentForm.GetVariableNameFromId("count"),
						parentForm.GetVariableNameFromId("start")));

				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));

				sb.AppendLine("Load");

				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		// GridType is read once because the property recomputes on every access. Each grid
		// variable then emits its own initialization text for that type.
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum gridType = GridType;
			foreach (var gridVariable in GridVariables)
			{
				sb.Append(gridVariable.InitializeGridVariable(gridType, this));
			}
		}

		/// <summary>
		/// Generate a GridParameterOrdering for the dataprovider, using its paging variables or filter values
		/// </summary>
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			// A hard cast, so a root element that is not an SDForm raises InvalidCastException.
			SDForm parentForm = (SDForm)this.FormDesignerPart.RootElement;

			// Only the first signature is used. With no signature the result is empty, which gives
			// "Udp()".
			Signature signature = dataprovider.GetSignatures().FirstOrDefault();

			if (signature != null)
			{
				// One slot per parameter except ReturnValue, which the Where clause below
				// excludes.
				string[] ordering = new string[signature.ParametersCount - 1];
				int counter = 0;
				foreach (Parameter parameter in signature.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					// Parameters whose Object is null are skipped without taking a slot.
					if (parameter.Object != null)
					{
						string parameterName = parameter.Name;
						// The reserved names are matched case-sensitively to the form's paging
						// variables: orderby to OrderBy, count to count, skip to start.
						if (parameterName == "orderby")
						{
							ordering[counter] = "&" + parentForm.GetVariableNameFromId("OrderBy");
						}
						else if (parameterName == "count")
						{
							ordering[counter] = "&" + parentForm.GetVariableNameFromId("count");
						}
						else if (parameterName == "skip")
						{
							ordering[counter] = "&" + parentForm.GetVariableNameFromId("start");
						}
						else
						{
							//Maybe it is a filter
							FiltersNode filters = this.GetChildByType<FiltersNode>();

							// Without a filters node there is nothing to match against, so an
							// error is raised.
							if (filters != null)
							{
								bool found = false;
								// The helper derives a candidate name from the parameter, and the
								// first filter whose InternalName equals it supplies the value.
								string candidateParameter = Jalnora.SELDAZO.ObjectDesigner.ParametersHelper.CandidateParameterName(parameter);
								foreach (var filter in filters.GetChildrenByType<FilterNode>())
								{
									if (filter.InternalName == candidateParameter)
									{
										// The filter decides which of its variables carries its
										// value into the load event.
										ordering[counter] = "&" + filter.GetVariableNameForLoadEvent();
										found = true;
										break;
									}
								}

								// A parameter with no matching filter stops generation here.
								if (!found)
									throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, parameter.Name));
							}
							else
								throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, parameter.Name));
						}
						counter++;
					}
				}
				// Slots are joined in signature order, for example
				// "&start,&count,&FilterVar_Name".
				return string.Join(",", ordering);
			}

			return string.Empty;
		}

		// The SDT grid load has no counting or paging. It holds only the specific load code, the
		// user section and the subroutine call.
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb = new StringBuilder();

			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");

			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());

			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}

		// With no base table nothing is loaded automatically. A comment block lists the variables
		// the user's code can read, followed by the user section and the subroutine call.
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

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");

			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}

		#region When grid is defined by new syntax (collecion)

		// Iterator: yields non-empty filter conditions first, then the pieces of Conditions.Data,
		// then the pieces of AdvancedConditions.StrCode, both split on ';'. For example, "A > 1;B
		// < 2" yields two conditions.
		private IEnumerable<string> GetGridConditions()
		{
			FiltersNode filters = GetChildByType<FiltersNode>();

			if (filters != null && !filters.Children.IsEmpty())
			{
				// As in the base table case, empty filter conditions are skipped.
				foreach (var condition in filters.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data).Where(c => !string.IsNullOrEmpty(c)))
				{
					yield return condition;
				}
			}

			if (this.Conditions != null)
			{
				if (!String.IsNullOrEmpty(Conditions.Data))
				{
					string[] conditions = Conditions.Data.Split(';');
					foreach (var condition in conditions)
					{
						yield return condition;
					}
				}
			}

			if (this.AdvancedConditions != null)
			{
				if (!String.IsNullOrEmpty(this.AdvancedConditions.StrCode))
				{
					string[] advancedconditions = AdvancedConditions.StrCode.Split(';');
					foreach (var advancedCondition in advancedconditions)
					{
						yield return advancedCondition;
					}
				}
			}
		}

		// Same counting scheme as the data provider load, over an inferred For each. Because the
		// loop is local, it also stops with Exit once LoadCount passes start + count instead of
		// reading every remaining row.
		private string GenerateLoadMethodInferredForeach()
		{
			SDForm parentForm = this.FormDesignerPart.RootElement as SDForm;

			AttributesNode attributesNode = this.GetChildByType<AttributesNode>();

			StringBuilder sb = new StringBuilder();


			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				//Fill the count with one hole space, as it will be overridden with the summary values
				sb.AppendLine(string.Format("If &{0} = 0", parentForm.GetVariableNameFromId("start")));

				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));

				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			// The leading "\r\n" puts the For each on a fresh line after the optional summary
			// block.
			if (BaseTrn != null)
				sb.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
			else
				sb.AppendLine("\r\nFor each");

			foreach (string condition in GetGridConditions())
			{
				// Each condition becomes its own "where" line under the For each.
				sb.AppendLine(string.Format("where {0}", condition));
			}

			if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
				sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));

			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			AppendInitializeInGridItemsCode(sb);
			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());

			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
			sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
				GetVariableNameFromId("LoadCount"),
				parentForm.GetVariableNameFromId("start"),
				parentForm.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			// Example with start = 0 and count = 10: the 11th kept row triggers Exit. When count
			// is 0 the first test always holds, so the loop never exits early.
			sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}",
				GetVariableNameFromId("LoadCount"),
				parentForm.GetVariableNameFromId("start"),
				parentForm.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			// As in the data provider load, a row the user dropped gives back its count.
			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");

			sb.AppendLine("EndFor");

			// No provider paging exists here, so the bottom summary always compares LoadCount with
			// count + start.
			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				//Set the layout for the final summary values
				sb.AppendLine(string.Format("If &{0} < &{1} + &{2}",
					GetVariableNameFromId("LoadCount"),
					parentForm.GetVariableNameFromId("count"),
					parentForm.GetVariableNameFromId("start")));

				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));

				sb.AppendLine("Load");

				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}
		#endregion

		#region When grid is defined by GeneXus attributes

		// Base-table grids get no loop or paging code here. Their conditions reach the grid
		// through GenerateGridConditionsPropertyValue in AppendGridData instead.
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder sb = new StringBuilder();

			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());

			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}

		#endregion

		// Always true, so GenerateDefaultActionMethod always returns code and its null branch is
		// not reached.
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}


		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		// The generated default action holds only a user section and a call to the
		// UserDefaultAction subroutine.
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (ShouldGenerateDefaultAction())
			{
				StringBuilder sb = new StringBuilder();
				UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("DefaultAction");
				sb.AppendLine(helper.GetUserSectionStart());
				sb.AppendLine(helper.GetUserSectionEnd());
				sb.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));

				return sb.ToString();
			}
			return null;
		}
		#endregion

		// No generated method declares parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// User-edited parameters are never kept for any method.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// Precedence runs as GridSDT, then DataProvider, then attributes (split by whether
		// variables exist), then variables alone. For example, no attributes plus one
		// Selection-based variable with LoadFromAttribute gives WithoutBaseTableForEachInfered.
		// The value is recomputed on each access.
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

				if (!GridAttributes.IsEmpty())
				{
					if (!GridVariables.IsEmpty())
					{
						return GridType_Enum.WithBaseTableWithVariables;
					}

					return GridType_Enum.WithBaseTableOnlyAttributes;
				}

				if (GridVariables.IsEmpty())
				{
					return GridType_Enum.WithoutBaseTable;
				}

				// Only a Selection-based variable loaded from an attribute makes the For each
				// inferable; other variables leave the grid without a base table.
				if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Selection && varNode.LoadFromAttribute))
				{
					return GridType_Enum.WithoutBaseTableForEachInfered;
				}

				return GridType_Enum.WithoutBaseTable;
			}
		}
		#region Generate conditions & Order

		// Non-null only for base-table grids. Each non-empty filter condition goes on its own line
		// ending in ';', followed by Conditions.Data unchanged. For example, filter "A > 1" and
		// conditions "B = 2" give the lines "A > 1;" and "B = 2".
		public string GenerateGridConditionsPropertyValue()
		{
			if (GridType != GridType_Enum.WithBaseTableOnlyAttributes && GridType != GridType_Enum.WithBaseTableWithVariables)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();

			FiltersNode filters = GetChildByType<FiltersNode>();

			if (filters != null && filters.GetChildrenByType<FilterNode>().Count() > 0)
			{
				foreach (var filter in filters.GetChildrenByType<FilterNode>())
				{
					if (string.IsNullOrEmpty(filter.Condition.Data))
					{
						continue;
					}
					sb.AppendLine(filter.Condition.Data + ";");
				}
			}

			if (this.Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
			{
				sb.AppendLine(Conditions.Data);
			}

			return sb.ToString();
		}
		#endregion

		#region Variables generation

		// Iterator whose ids match the class's VariableDef attributes and the names used in
		// generated code. DataProviderSdtItem is declared for provider grids, LoadCount and
		// LoadRow for provider and inferred grids, SDTVariable when the grid defines its own SDT,
		// and ItemSelected when a selection variable appears in the layout.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			Jalnora.Genexus.Common.Variable variable;
			GridType_Enum gridType = this.GridType;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = this.FormDesignerPart.Model;
				DataProvider dataProvider = this.DataProvider.GetKBObject(model) as DataProvider;

				SDT dataProviderSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				// With OutputCollection true the item variable is typed on the output SDT itself;
				// otherwise it is typed on the level named by the root's CollectionItemName.
				bool outputCollection = dataProvider.GetPropertyValue<bool>("OutputCollection");

				variable = new Jalnora.Genexus.Common.Variable(varsPart);
				if (outputCollection)
				{
					Jalnora.SELDAZO.Common.VariableGenerationHelper.DefineVariableOnSDT(variable, dataProviderSDT);
				}
				else
				{
					string levelSDT = dataProviderSDT.SDTStructure.Root.CollectionItemName;
					Jalnora.SELDAZO.Common.VariableGenerationHelper.DefineVariableOnSDTLevel(variable, dataProviderSDT, levelSDT);
				}
				yield return new FormVariable(variable, "DataProviderSdtItem");
			}

			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				//Integer
				variable = new Jalnora.Genexus.Common.Variable(varsPart);
				variable.Type = eDBType.INT;
				yield return new FormVariable(variable, "LoadCount");

				//Load row
				variable = new Jalnora.Genexus.Common.Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "LoadRow");
			}

			if (this.GridDefinesSDT())
			{
				variable = new Jalnora.Genexus.Common.Variable(varsPart);
				SDT sdt = this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				Jalnora.SELDAZO.Common.VariableGenerationHelper.DefineVariableOnSDT(variable, sdt);
				yield return new FormVariable(variable, "SDTVariable");
			}

			if (this.ContainsSelectionVariableInLayout())
			{
				variable = new Jalnora.Genexus.Common.Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "ItemSelected");
			}
		}

		/// <summary>
		/// Returns whether the grid will need start, count, orderby and/or searchtext variables
		/// </summary>
		public bool RequiresPagingVariables()
		{
			// No-base-table, inferred and data provider grids page through the form's variables;
			// SDT and base-table grids do not.
			GridType_Enum gridType = this.GridType;

			if (gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered)
			{
				return true;
			}

			return gridType == GridType_Enum.DataProviderGrid;
		}

		public bool RequiresSearchVariables()
		{
			// Search variables are needed only for fixed-position filters with at least one
			// FilterNode.
			FiltersNode filters = this.GetChildByType<FiltersNode>();
			if (filters != null && filters.VisualizationMode == VisualizationModeEnum.FixedPosition && !filters.GetChildrenByType<FilterNode>().IsEmpty())
			{
				return true;
			}
			return false;
		}

		public bool RequiresSearchAction()
		{
			// An OnDemand filters node needs a search action even when it has no children.
			FiltersNode filters = this.GetChildByType<FiltersNode>();
			if (filters != null && filters.VisualizationMode == VisualizationModeEnum.OnDemand)
				return true;
			else
				return false;
		}

		#endregion

		#region Layout/code generation

		// The grid data element carries the conditions property value, which is null for
		// non-base-table grids. Its search section lists each filter's variable and name only when
		// filters are fixed-position and not empty.
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filters = this.GetChildByType<FiltersNode>();

			sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));
			sb.Append(SDLayoutHelper.BeginGridDataSearch());

			if (filters != null && !filters.Children.IsEmpty() && filters.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
					sb.Append(SDLayoutHelper.GridDataAttribute("&" + filter.GetVariableNameFromId("FilterVariable"), filter.Name));
			}

			sb.Append(SDLayoutHelper.EndGridDataSearch());
			sb.Append(SDLayoutHelper.EndGridData());
		}
		// Example: main SDT variable Grid1_SDT with level Item gives "&Grid1_SDT.Item"; with no
		// level it gives "&Grid1_SDT".
		internal string GetSDTCollection()
		{
			string mainSDTCollection = "&" + GetMainSDT();
			if (!string.IsNullOrEmpty(this.LevelGridSDT))
				return mainSDTCollection + "." + this.LevelGridSDT;
			return mainSDTCollection;
		}

		// If this grid defines the SDT, its own variable is used. Otherwise the node found by
		// SDTHandlingHelper decides: a grid recurses into its own GetMainSDT, an AttributesNode
		// gives its level SDT, and anything else or nothing throws.
		internal string GetMainSDT()
		{
			if (GridDefinesSDT())
			{
				return GridSDTVariableName();
			}
			BaseDesignerNode node = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (node == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));
			}
			if (node is BaseGridNode)
			{
				return ((BaseGridNode)node).GetMainSDT();
			}
			if (node is AttributesNode)
			{
				return ((AttributesNode)node).GetLevelSDT();
			}

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));

		}

		// True only for SDT grids with no level, the case in which the grid itself owns the SDT
		// variable.
		internal bool GridDefinesSDT()
		{
			if (this.GridType != GridType_Enum.SDTGrid)
				return false;

			if (string.IsNullOrEmpty(this.LevelGridSDT))
				return true;

			return false;
		}

		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}
		#endregion

		// Only data provider grids are checked; every other grid type passes.
		protected override bool InternalValidateData(OutputMessages output)
		{
			return GridType != GridType_Enum.DataProviderGrid || ValidateDataProviderGrid(output);
		}

		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool areValidNames = true;

			IEnumerable<string> validNames = this.GetValidNamesFromDataProvider();

			// Every mismatch is reported before false is returned, so the user sees all invalid
			// variables at once.
			foreach (IGridVariableNode variable in GridVariables)
			{
				if (variable.LoadFromDataProvider && !validNames.Contains(variable.InternalName))
				{
					areValidNames = false;
					output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, variable.InternalName, DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
				}
			}

			return areValidNames;
		}

		/// <summary>
		/// Returns the names of the leaf items of the data provider's output SDT
		/// </summary>
		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> finalList = new List<string>();

			KBModel model = FormDesignerPart.Model;

			// Resolves the provider and then its OutputSDT reference, and keeps only the items
			// marked as leaves.
			foreach (var item in (DataProvider.GetKBObject(model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT).SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
			{
				finalList.Add(item.Name);
			}

			return finalList;
		}

		// A constant id, not derived from the grid's state.
		public override int GetHelpPageId()
		{
			return 20912;
		}

	}
}
