#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Udm.Framework;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.StructureNodes;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Assets;
using Artech.Genexus.Common.CustomTypes.DataCondition;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CodeBlocks;
using Artech.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.Generator.GXBuilders;
using Artech.Genexus.Common.Expressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Binders;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

#endregion

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Abstract class that contains the common behavior among all grid types.	
	/// </summary>
	[ControlDefAttribute("Grid", ControlType_Enum.AxCall, ControlVisibilityType_Enum.UserDefined, "{InternalName}")]
	[ControlDefAttribute("GridFilter", ControlType_Enum.AxCall, ControlVisibilityType_Enum.UserDefined, "GridFilter_{InternalName}")]
	[ControlDefAttribute("GridSummary", ControlType_Enum.AxCall, ControlVisibilityType_Enum.UserDefined, "GridSummary_{InternalName}")]
	[VariableDefAttribute("LoadRow", VariableVisibilityType_Enum.UserDefined, "LoadRow_{InternalName}", true)]
	[VariableDefAttribute("DataProviderSdtItem", VariableVisibilityType_Enum.UserDefined, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDefAttribute("LoadCount", VariableVisibilityType_Enum.UserDefined, "LoadCount_{InternalName}", true)]
	[VariableDefAttribute("ItemSelected", VariableVisibilityType_Enum.UserDefined, "ItemSelected_{InternalName}", true)]
	[VariableDefAttribute("SDTVariable", VariableVisibilityType_Enum.UserDefined, "{InternalName}_SDT", true)]
	[MethodDefAttribute("SubLoadRowVars", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserDefined, "'U_LoadRowVars{InternalName}'")]
	[MethodDefAttribute("DefaultAction", MethodType_Enum.Referenced, MethodVisibilityType_Enum.InternalLink, "'E_GridDefaultAction{InternalName}'")]
	[MethodDefAttribute("UserDefaultAction", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserDefined, "'U_GridDefaultAction{InternalName}'")]
	[MethodDefAttribute("Load", MethodType_Enum.Referenced, MethodVisibilityType_Enum.InternalLink, "{InternalName}.Load")]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		#region Properties

		/// <summary>
		/// The internal caption will be the node's internal name. If the internal name is empty,
		/// the base caption is used.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				// An unnamed node falls back to the base caption so the designer never shows an
				// empty label.
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}

				return InternalName;
			}
		}

		/// <summary>
		/// Gets the commands.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandChangeGridLayout();
		}

		/// <summary>
		/// Page assignation for the grid - Won't apply for a GXStructure grid
		/// </summary>
		[NodePropertyDefinitionAttribute(Values = "{<default>;<unlimited>;*}")]
		[DefaultValue("<default>")]
		public string Page
		{
			get { return GetPropertyValue<string>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		/// <summary>
		/// Specifies the conditions under which the table should be displayed
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		/// <summary>
		/// Specifies advanced generation conditions to run the grid's load event only when they are satisfied
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		public Code AdvancedConditions
		{
			get { return GetPropertyValue<Code>("AdvancedConditions"); }
			set { SetPropertyValue("AdvancedConditions", value); }
		}

		/// <summary>
		/// Represents the attributes the table is defined by
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		public ParseAttributesList DefinedBy
		{
			get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
			set { SetPropertyValue("DefinedBy", value); }
		}

		/// <summary>
		/// Represent the height of the grid
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[DefaultValue("100%")]
		public string ScrollHeight
		{
			get { return GetPropertyValue<string>("ScrollHeight"); }
			set { SetPropertyValue("ScrollHeight", value); }
		}

		/// <summary>
		/// Represents the data provider the grid will be feed by
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		[Category("Data Source")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// Represents the transaction that should be used as base table for the grid
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[Category("Data Source")]
		[BaseDesignerNodeVisibleResolverAttribute("OnAddOrRemoveNode")]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		/// <summary>
		/// Represents the SDT the grid should be fed by
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[KBObjectReferenceSettings(typeof(SDT))]
		[Category("SDT")]
		public KBObjectReference GridSDT
		{
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { SetPropertyValue("GridSDT", value); }
		}

		/// <summary>
		/// Retrieves the SDT associated to the grid definition
		/// </summary>
		public SDT BasedOnSdtObject
		{
			get { return GridSDT?.GetKBObject(FormDesignerPart.Model) as SDT; }
		}

		/// <summary>
		/// Represents the SDT level the grid should be fed by
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[Category("SDT")]
		public string LevelGridSDT
		{
			get { return GetPropertyValue<string>("LevelGridSDT"); }
			set { SetPropertyValue("LevelGridSDT", value); }
		}

		/// <summary>
		/// Represents the summary location inside the grid
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[Category("Grid Summary")]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { SetPropertyValue("SummaryLocation", value); }
		}

		/// <summary>
		/// Represents the refresh time of the Grid
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[Category("Refresh timeout")]
		public int Lapse
		{
			get { return GetPropertyValue<int>("Lapse"); }
			set { SetPropertyValue("Lapse", value); }
		}

		#endregion
		#region Visibility
		/// <summary>
		/// Resolves the visibility
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="propertyBag"></param>
		/// <returns></returns>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "BaseTrn")
			{
				// The base transaction can't be chosen for a data provider grid, and only shows
				// once the grid has attributes to infer from.
				if (DataProvider != null) return false;
				return !GridAttributes.IsEmpty();
			}
			// The summary location only matters when there is an attributes node to lay out a
			// summary row.
			if (propertyName == "SummaryLocation") return base.GetChildByType<AttributesNode>() != null;
			return true;
		}
		#endregion
		#region Methods

		/// <summary>
		/// Generation of the Layout of the grid
		/// </summary>
		/// <param name="s"></param>
		/// <param name="layoutRoot"></param>
		/// <returns></returns>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode f = this.GetChildByType<FiltersNode>();
			// If there are filters to search defined ... append the filter table at the top
			//
			if (f != null && ((IEnumerable<BaseDesignerNode>)f.Children).IsEmpty() == false && f.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridFilter"), null, null));
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(f.GetLayout(s, layoutRoot));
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
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filterNode = GetChildByType<FiltersNode>();
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
							SDLayoutHelper.Action(filterNode.GetControlNameFromId("ShowFilters"), filterNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage) +
							SDLayoutHelper.EndActionBarItem();
		}

		/// <summary>
		/// Generates the code of the grid within the layout
		/// </summary>
		/// <param name="s"></param>
		/// <param name="layoutRoot"></param>
		/// <returns></returns>
		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			string grid = GetGridContentLayout(s, layoutRoot);

			// If there are headers defined ... insert the header into the grid tag
			AttributesNode p = this.GetChildByType<AttributesNode>();
			// Without an attributes node the grid content is returned as is, with no XML parsing.
			if (p == null) return grid;

			XmlDocument doc = new XmlDocument();
			// Clearing the resolver keeps XmlDocument from fetching external DTDs or entities
			// while parsing the generated layout.
			doc.XmlResolver = null;
			doc.InnerXml = grid;

			// Append the header at the end of the grid tag content
			//
			XmlNode gridNode = doc.SelectSingleNode("//" + "grid");
			string header = p.GetLayout(s, layoutRoot);
			// The header is appended after the existing grid content, so it follows the item
			// layouts already present.
			gridNode.InnerXml = gridNode.InnerXml + header;

			return doc.InnerXml;
		}

		/// <summary>
		/// Cretes the methods
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

		/// <summary>
		/// Returns the Load method of the grid
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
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
			}
			return null;
		}

		private string GenerateLoadMethodDataProviderGrid()
		{
			StringBuilder sb;
			AttributesNode attributesNode = base.GetChildByType<AttributesNode>();
			SDForm rootForm = this.FormDesignerPart.RootElement as SDForm;
			Jalnora.Genexus.Common.Objects.DataProvider dataprov = (this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider);
			if (dataprov == null)
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);

			sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));
			// The summary row is emitted first only on the first page (start = 0), and it counts
			// as a loaded item so the paging window below is shifted by one.
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				// Header security
				//	If count (position of next item in grid) < start (position of first in query)
				//	Then reload the grid header (we left the security zone) and then reload first item
				sb.AppendLine(string.Format("If &{0} = 0", rootForm.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			// Each data provider item bumps LoadCount before the user code runs, so LoadCount is
			// the one-based position of the current item.
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})",
				this.GetVariableNameFromId("DataProviderSdtItem"), dataprov.Name,
				GenerateParameterOrdering(dataprov)));

			sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));

			AppendInitializeInGridItemsCode(sb);

			AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper uhelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(uhelper.GetUserSectionStart());
			sb.AppendLine(uhelper.GetUserSectionEnd());

			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			// When the data provider takes paging parameters it already returns only the requested
			// page, so every item is loaded; otherwise the window filter below picks items itself.
			if (!ParametersHelper.ContainsPagingParameters(dataprov))
			{
				sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));

                // Start..Stop
				sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"), rootForm.GetVariableNameFromId("start"), rootForm.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				// A row the user code rejected by clearing LoadRow gives back its position, so
				// rejected rows do not take up slots in the page.
				sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine("Load");
			}
			sb.AppendLine("EndFor");

			// Footer security
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// The footer summary is added only while the loaded count stays below the end of the
				// requested page, which is taken to mean the last page was reached.
				sb.AppendLine(string.Format("If &{0} < &{1}" + (ParametersHelper.ContainsPagingParameters(dataprov) ? "" : " + &{2}"), this.GetVariableNameFromId("LoadCount"),
					rootForm.GetVariableNameFromId("count"), rootForm.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum GridType = this.GridType;

			foreach (IGridVariableNode varNode in GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(GridType, this));
			}
		}

		private string GenerateParameterOrdering(Jalnora.Genexus.Common.Objects.DataProvider dataprovider)
		{
			SDForm rootForm = (SDForm)this.FormDesignerPart.RootElement;

			Signature signature = dataprovider.GetSignatures().FirstOrDefault();
			// Data Providers only accept one Signature.
			if (signature != null)
			{
				// The array has one slot per parameter minus the return value, and a slot stays
				// null when its parameter has no Object or when no filters node exists, so
				// string.Join then leaves an empty position between commas for it.
				string[] parameters = new string[signature.ParametersCount - 1];
				int i = 0;

				// ReturnValue is dropped here because the array above was already sized without
				// it; skipping it keeps the index i in step with the output positions.
				IEnumerator<Parameter> paramEnum = signature.Parameters.Where(p => p.Name != "ReturnValue").GetEnumerator();

				while (paramEnum.MoveNext())
				{
					Parameter param = paramEnum.Current;
					// Parameters with no Object are skipped without advancing i, so the slot at
					// the end of the array stays unfilled and later parameters shift one position
					// left.
					if (param.Object == null) continue;
					string candidate = param.Name.ToLowerInvariant();

					// The lower-cased name is compared against the paging and ordering names:
					// orderby, count and skip map to the form's OrderBy, count and start
					// variables.
					if (candidate == "orderby")
					{
						parameters[i] = "&" + (this.FormDesignerPart.RootElement as SDForm).GetVariableNameFromId("OrderBy");
					}
					else if (candidate == "count")
					{
						parameters[i] = "&" + rootForm.GetVariableNameFromId("count");
					}
					else if (candidate == "skip")
					{
						parameters[i] = "&" + rootForm.GetVariableNameFromId("start");
					}
					else
					{
						// If is not an special parameter.

						// Find a filter matching the parameter
						FiltersNode filters = GetChildByType<FiltersNode>();
						if (filters != null)
						{
							bool found = false;
							string variableName = ParametersHelper.CandidateParameterName(param);
							foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
							{
								// A filter matches either by the parameter's own name or by its
								// candidate variable name, both compared ignoring case; the first
								// match wins and stops the search.
								if (string.Equals(filter.InternalName, param.Name, System.StringComparison.InvariantCultureIgnoreCase))
								{
									found = true;
									parameters[i] = "&" + filter.GetVariableNameForLoadEvent();
									break;
								}
								else if (string.Equals(filter.InternalName, variableName, System.StringComparison.InvariantCultureIgnoreCase))
								{
									found = true;
									parameters[i] = "&" + filter.GetVariableNameForLoadEvent();
									break;
								}
							}

							// When a filters node exists but no filter matches, generation fails
							// with an error naming the parameter; without a filters node the slot
							// is left empty and no error is raised.
							if (!found)
							{
								throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, param.Name));
							}
						}
					}
					i++;
				}
				return string.Join(",", parameters);
			}

			return string.Empty;
		}

		/// <summary>
		/// Generates the Load method when the grid is ofType SDT
		/// </summary>
		/// <returns></returns>
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb = new StringBuilder();

			AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper uhelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(uhelper.GetUserSectionStart());
			sb.AppendLine(uhelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}

		/// <summary>
		/// Generates the Load method when the grid isn't defined by any transaction.
		/// </summary>
		/// <returns></returns>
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


			UserMethodGeneratorHelper uhelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(uhelper.GetUserSectionStart());
			sb.AppendLine(uhelper.GetUserSectionEnd());

			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}

		/// <summary>
		/// Retrieves the ChildNodes Conditions including the grid's own
		/// </summary>
		private IEnumerable<string> GetGridConditions()
		{
			// Inspect all Filters to obtain their conditions
			//
			FiltersNode p = this.GetChildByType<FiltersNode>();
			if (p != null && ((IEnumerable<BaseDesignerNode>)p.Children).IsEmpty() == false)
			{
				// An explicit enumerator is used so the finally block can dispose it even when the
				// caller stops iterating early.
				IEnumerator<string> fn = p.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data).GetEnumerator();
				// Through the use of enumerator to be able to "Dispose()" the finally block
				try
				{
					while (fn.MoveNext())
					{
						yield return fn.Current;
					}
				}
				finally
				{
					if (fn!=null) fn.Dispose();
				}
			}

			// Add the Grid property Conditions to the grid conditions settings
			//
			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				// The Conditions property holds several conditions separated by ';', each returned
				// as its own entry.
				string[] conditions = this.Conditions.Data.Split(';');
				for (int i = 0; i < conditions.Length; i++)
				{
					string condition = conditions[i];
					yield return condition;
				}
			}

			// Add the Grids Advanced Conditions property to the grid conditions settings
			//
			if (this.AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
			{
				string[] conditions = this.AdvancedConditions.StrCode.Split(';');
				for (int i = 0; i < conditions.Length; i++)
				{
					string condition = conditions[i];
					yield return condition;
				}
			}
		}

		/// <summary>
		/// Generates the Load method if the grid has info inferred by a for each.
		/// </summary>
		/// <returns></returns>
		private string GenerateLoadMethodInferredForeach()
		{
			SDForm rootForm = this.FormDesignerPart.RootElement as SDForm;
			AttributesNode p = this.GetChildByType<AttributesNode>();
			StringBuilder sb = new StringBuilder();

			// LoadCount starts at zero on every load and counts rows seen by the For each, not
			// only those displayed.
			sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));

			// Header security
			//	If count (position of next item in grid) < start (position of first in query)
			//	Then reload the grid header (we left the security zone) and then reload first item
			if (p != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", rootForm.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			// For each [base transaction]
			if (BaseTrn != null)
			{
				// Without a base transaction the For each is left for the generator to infer its
				// table from the attributes used.
				sb.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
			}
			else
			{
				sb.AppendLine("\r\nFor each");
			}

			// Add All conditions of filters to the load of the grid
			foreach (string expression in GetGridConditions())
			{
				// Blank conditions, such as those left by a trailing ';' in the split below, are
				// skipped so no empty where clause is written.
				if (string.IsNullOrWhiteSpace(expression)) continue;
				sb.AppendLine(string.Format("where {0}", expression));
			}

			if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
			{
				sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
			}

			sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
			AppendInitializeInGridItemsCode(sb);

			AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper uhelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(uhelper.GetUserSectionStart());
			sb.AppendLine(uhelper.GetUserSectionEnd());

			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
			// Same window as the data provider grid: positions start+1 through start+count are
			// loaded, all rows when count is 0.
			sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"), rootForm.GetVariableNameFromId("start"), rootForm.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			// Once the position passes start + count no later row can fall in the window, so the
			// loop exits early instead of reading the rest of the table.
			sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", this.GetVariableNameFromId("LoadCount"),
				rootForm.GetVariableNameFromId("start"),
				rootForm.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");

			sb.AppendLine("Else");
			sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");

			sb.AppendLine("EndFor");

			// Footer security
			if (p != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// The footer is shown when the loaded count stays below start + count, meaning the
				// table ran out before the page filled. Example: start 0, count 20, 12 rows gives
				// 12 < 20.
				sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"),
					rootForm.GetVariableNameFromId("count"),
					rootForm.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Generates the Load method of the grid if it is has a based transaction.
		/// </summary>
		/// <returns></returns>
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder sb = new StringBuilder();

			AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper uhelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(uhelper.GetUserSectionStart());
			sb.AppendLine(uhelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}

		#endregion

		/// <summary>
		/// Indicates whether to generate the Default grid user action
		/// </summary>
		/// <returns></returns>
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		/// <summary>
		/// Returns the DefaultAction user method, which is presented to the user for code editing purposes
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		/// <summary>
		/// Returns the DefaultAction sub-method, which simply obtains the code from the DefaultAction user-method
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			// Whether a grid should support a default behavior
			if (ShouldGenerateDefaultAction())
			{
				StringBuilder sb = new StringBuilder();

				UserMethodGeneratorHelper uhelper = new UserMethodGeneratorHelper("DefaultAction");
				sb.AppendLine(uhelper.GetUserSectionStart());
				sb.AppendLine(uhelper.GetUserSectionEnd());
				sb.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));

				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// No parameters support
		/// </summary>
		/// <param name="method"></param>
		/// <returns></returns>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Parameters Should not be kept
		/// </summary>
		/// <param name="methodDef"></param>
		/// <returns></returns>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		public GridType_Enum GridType
		{
			get
			{
				// The order of these checks sets precedence: an SDT reference wins over a data
				// provider, which wins over attributes, so a grid with both GridSDT and
				// DataProvider set is treated only as an SDT grid.
				if (this.GridSDT != null) return GridType_Enum.SDTGrid;
				else if (this.DataProvider != null) return GridType_Enum.DataProviderGrid;
				else if (!this.GridAttributes.IsEmpty()) return GridType_Enum.WithBaseTable;
				else if (this.GridVariables.IsEmpty()) return GridType_Enum.WithoutBaseTable;
				else if (this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Dependency && varNode.LoadFromAttribute)) return GridType_Enum.WithoutBaseTableForEachInfered;
				else return GridType_Enum.WithoutBaseTable;
			}
		}

		public string GenerateGridConditionsPropertyValue()
		{
			if (this.GridType == GridType_Enum.WithBaseTable)
			{
				StringBuilder sb = new StringBuilder();
				// Obtain filters node conditions
				FiltersNode p = this.GetChildByType<FiltersNode>();
				if (p != null && p.GetChildrenByType<FilterNode>().Count() > 0)
				{
					// Add filters conditions
		            foreach (FilterNode f in p.GetChildrenByType<FilterNode>()) {
		            	// Filters without a condition are left out so no empty ';' entry appears
		            	// in the conditions value.
		            	if (String.IsNullOrEmpty(f.Condition.Data)) continue;
		                sb.AppendLine(f.Condition.Data + ";");
		            }
				}
				if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data))
				{
					// Add property conditions
					sb.AppendLine(this.Conditions.Data);
				}
				// Only grids with a base table carry a conditions property; every other type gets
				// null.
				return sb.ToString();
			}
			return null;
		}

		#region IDL

		/// <summary>
		/// Returns the variables.
		/// </summary>
		/// <param name="varsPart"></param>
		/// <returns></returns>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varsPart)
		{
			Variable v;
			FormVariable fv;
			GridType_Enum gridType = this.GridType;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				// This assumes the reference resolves to a data provider with an output SDT;
				// GridType only returns DataProviderGrid when DataProvider is set.
				Jalnora.Genexus.Common.Objects.DataProvider trueDataprov = (this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider);

				Jalnora.Genexus.Common.Objects.SDT outputSdt = (trueDataprov.GetPropertyValue<KBObjectReference>
					("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT);
				bool outputCollection = trueDataprov.GetPropertyValue<bool>("OutputCollection");

				// Collection Item var
				v = new Variable(varsPart);
				// When the provider outputs a collection the item variable takes the SDT type
				// itself; otherwise it takes the type of the root's collection item level.
				if (outputCollection == true)
				{
					VariableDefinitionHelper.DefineVariableOnSDT(v, outputSdt);
				}
				else
				{
					string levelName = outputSdt.SDTStructure.Root.CollectionItemName;
					VariableDefinitionHelper.DefineVariableOnSDTLevel(v, outputSdt, levelName);
				}
				fv = new FormVariable(v, "DataProviderSdtItem");

				yield return fv;
			}

			// Paging variables
			if (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.DataProviderGrid || gridType == GridType_Enum.WithoutBaseTableForEachInfered)
			{
				v = new Variable(varsPart);
				v.Type = Jalnora.Genexus.Common.eDBType.INT;
				fv = new FormVariable(v, "LoadCount");

				yield return fv;

				// Load Row Variable
				v = new Variable(varsPart);
				v.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
				fv = new FormVariable(v, "LoadRow");

				yield return fv;
			}

			if (this.GridDefinesSDT())
			{
				v = new Variable(varsPart);

				Jalnora.Genexus.Common.Objects.SDT tSDt = this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;

				VariableDefinitionHelper.DefineVariableOnSDT(v, tSDt);

				fv = new FormVariable(v, "SDTVariable");

				yield return fv;
			}

			// Selection variable
			if (this.ContainsSelectionVariableInLayout())
			{
				v = new Variable(varsPart);
				v.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
				fv = new FormVariable(v, "ItemSelected");

				yield return fv;
			}
		}

		/// <summary>
		/// Returns whether the grid requires variables for paging
		/// </summary>
		/// <returns></returns>
		public bool RequiresPagingVariables()
		{
			GridType_Enum gridType = this.GridType;
			return gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid;
		}

		/// <summary>
		/// Returns whether the grid requires variables for searching
		/// </summary>
		/// <returns></returns>
		public bool RequiresSearchVariables()
		{
			FiltersNode f = this.GetChildByType<FiltersNode>();
			return (f != null &&
				f.VisualizationMode == VisualizationModeEnum.Integrated &&
				f.GetChildrenByType<FilterNode>().IsEmpty() == false);
		}
		/// <summary>
		/// Returns whether the filters are shown on demand through the search button
		/// </summary>
		/// <returns></returns>
		public bool RequiresSearchAction()
		{
			FiltersNode f = this.GetChildByType<FiltersNode>();
			return (f != null && f.VisualizationMode == VisualizationModeEnum.OnDemand);
		}

		/// <summary>
		/// Appends the grid data definition: orders and search attributes.
		/// </summary>
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode f = this.GetChildByType<FiltersNode>();
			OrdersNode o = this.GetChildByType<OrdersNode>();

			sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), this.GenerateGridConditionsPropertyValue(), this.Lapse));

			// Append order by
			sb.Append(SDLayoutHelper.BeginGridDataOrders());

			if (o != null)
			{
				foreach (OrderOption oi in o.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(oi.Description));

					foreach ((Jalnora.Genexus.Common.Objects.Attribute, bool) option in oi.Attributes)
					{

						sb.Append(SDLayoutHelper.GridDataOrderAttribute(option.Item1, option.Item2));
					}

					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}

			sb.Append(SDLayoutHelper.EndGridDataOrders());

			// Append search attributes
			sb.Append(SDLayoutHelper.BeginGridDataSearch());

			if (f != null && ((IEnumerable<BaseDesignerNode>)f.Children).IsEmpty() == false && f.VisualizationMode == VisualizationModeEnum.Integrated)
			{
				foreach (FilterNode fi in f.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", fi.GetVariableNameFromId("FilterVariable")), fi.Name));
				}
			}

			sb.Append(SDLayoutHelper.EndGridDataSearch());

			sb.Append(SDLayoutHelper.EndGridData());
		}

		#endregion

		internal string GetSDTCollection()
		{
			
			// A non-empty level makes the collection a member path of the main SDT variable, for
			// example "&Main.Items".
			if (this.LevelGridSDT!=null && this.LevelGridSDT!="") return "&" + GetMainSDT() + "." + this.LevelGridSDT;
			return "&" + GetMainSDT();

		}

		internal string GetMainSDT()
		{
			if (this.GridDefinesSDT()) return this.GridSDTVariableName();

			// When this grid does not declare the SDT, the name comes from the node that defines
			// it, walking up through grids or attributes nodes.
			BaseDesignerNode b = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
			if (b is BaseGridNode) return (b as BaseGridNode).GetMainSDT();
			else if (b is AttributesNode) return (b as AttributesNode).GetLevelSDT();

			// Reaching this point means no node defines the SDT, which is reported as an error
			// naming the grid and its SDT element.
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));

		}

		internal bool GridDefinesSDT()
		{
			// Only an SDT grid with no level declares its own SDT variable; a grid that names a
			// level works on a collection of an SDT declared elsewhere.
			if (this.GridType != GridType_Enum.SDTGrid) return false;
			if (String.IsNullOrEmpty(this.LevelGridSDT)) return true;

			return false;
		}

		internal string GridSDTVariableName()
		{
			return (string)this.GetVariableNameFromId("SDTVariable");
		}

		#region Validaciones
		/// <summary>
		/// Validation.
		/// </summary>
		/// <param name="output"></param>
		/// <returns>True if the data is valid.</returns>
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Data provider grids skip the orders check below and are validated only by matching
			// their variables against the output SDT.
			if(GridType==GridType_Enum.DataProviderGrid)
				return ValidateDataProviderGrid(output);
			// Orders are allowed only on grids with a base table; any other type with an orders
			// node fails validation.
			if (GridType != GridType_Enum.WithBaseTable)
			{
				if(this.HasChildNodeType(typeof(OrdersNode)) == true)
				{
					output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}
			return true;
		}

		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool valid = true;
			List<string> sdtMembers = GetValidNamesFromDataProvider();
			foreach(IGridVariableNode varNode in GridVariables)
			{
				// Only variables marked to load from the data provider must match a leaf member
				// name of its output SDT, compared with case.
				if (varNode.LoadFromDataProvider && !sdtMembers.Contains(varNode.InternalName))
				{
					valid = false;
					output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName,
						DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
				}
			}

			return valid;
		}

		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> names = new List<string>();

			SDT dataProvSDT = this.DataProvider.GetKBObject(this.FormDesignerPart.Model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;

			// Only leaf items are collected, so names of nested groups are never accepted as
			// matches.
			foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem item in dataProvSDT.SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>().Where(i => i.IsLeafItem))
			{
				names.Add(item.Name);
			}
			return names;
		}
		#endregion


		public override int GetHelpPageId()
		{
			return 20912;
		}
	}
}
