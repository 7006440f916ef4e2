/*
 * Describes a grid node in a panel designer and turns its settings into generated code, layout
 * XML, variables and validation results. The GridType property chooses the kind of grid from the
 * node's settings and child nodes. That choice then decides which Load body is produced, which
 * variables are declared, which properties are shown and which checks run. Layout output wraps the
 * grid's own XML with its attributes and, in one filter mode, with a filter table. Most generated
 * names come from GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId on this node
 * or on the root SDForm, so generated code and declared variables refer to the same identifiers.
 */
using Artech.Architecture.Common.Diagnostics;
using LanviRa.Utils;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Diagnostics;
using System.Linq;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Enums;
using GarmeLin.WorkWithDevices.Common.Integration;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.UDM.Base;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System.Xml;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("DefaultAction", MethodType_Enum.BASIC, MethodVisibilityType_Enum.RESTRICTED, "'E_GridDefaultAction{InternalName}'", false)]
	[ControlDef("Grid", ControlType_Enum.FORM, ControlVisibilityType_Enum.AUTO, "{InternalName}", false)]
	[ControlDef("GridFilter", ControlType_Enum.FORM, ControlVisibilityType_Enum.AUTO, "GridFilter_{InternalName}", false)]
	[MethodDef("Load", MethodType_Enum.BASIC, MethodVisibilityType_Enum.RESTRICTED, "{InternalName}.Load", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.USERDEFINED, MethodVisibilityType_Enum.USERDEFINED, "'U_GridDefaultAction{InternalName}'", false)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.USERDEFINED, MethodVisibilityType_Enum.USERDEFINED, "'U_LoadRowVars{InternalName}'", false)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.WHEN_NEEDED, "LoadRow_{InternalName}", true)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.WHEN_NEEDED, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.WHEN_NEEDED, "LoadCount_{InternalName}", true)]
	[ControlDef("GridSummary", ControlType_Enum.FORM, ControlVisibilityType_Enum.AUTO, "GridSummary_{InternalName}", false)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.WHEN_NEEDED, "ItemSelected_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.WHEN_NEEDED, "{InternalName}_SDT", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		// Uses InternalName as the caption when it is set, and falls back to the base caption when
		// it is null or empty.
		public override string  InternalCaption { get  {if (string.IsNullOrEmpty(InternalName)) { return base.InternalCaption; } return (string)InternalName;} }
		
		// An iterator, so the single command object is created only when a caller enumerates the
		// result.
		public IEnumerable<IBaseDesignerNodeCommand>  GetCommands()
		{
			yield return new CommandChangeGridLayout();
		}

		// The Values string lists the choices offered for the property, and the default is the
		// "<default>" entry.
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		[DefaultValue("<default>")]
		public string  Page
		{
			get
			{
				return GetPropertyValue<String>("Page");
			}
			set
			{
				SetPropertyValue("Page", value);
			}
		}

		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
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

		[NodePropertyDefinition]
		[DefaultValue("100%")]
		public string  ScrollHeight
		{
			get
			{
				return GetPropertyValue<String>("ScrollHeight");
			}
			set
			{
				SetPropertyValue("ScrollHeight", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Data Source")]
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

		[KBObjectReferenceSettings(typeof(Transaction))]
		[Category("Data Source")]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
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

		/// <summary>
		/// The SDT to which the grid is bound.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		[Category("SDT")]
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

		public SDT BasedOnSdtObject { get { return GridSDT?.GetKBObject(((KBObjectPart)FormDesignerPart).Model) as SDT; } }

		/// <summary>
		/// Only needed if the SDT selected has more than one level. This property allows a user to select a level from the SDT's structure.
		/// </summary>
		[Category("SDT")]
		[NodePropertyDefinition]
		public string  LevelGridSDT
		{
			get
			{
				return GetPropertyValue<String>("LevelGridSDT");
			}
			set
			{
				SetPropertyValue("LevelGridSDT", value);
			}
		}

		[Category("Grid Summary")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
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

		[NodePropertyDefinition]
		[Category("Refresh timeout")]
		public int Lapse
		{
			get
			{
				return GetPropertyValue<Int32>("Lapse");
			}
			set
			{
				SetPropertyValue("Lapse", value);
			}
		}

		// Decides which properties the designer shows. BaseTrn is hidden once a DataProvider is
		// set. Otherwise it is shown only when the grid has attributes. SummaryLocation is shown
		// only when an AttributesNode child exists, because both generators emit summary rows only
		// in that case. Any other property name is always visible.
		public bool  IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "BaseTrn")
			{
				if (DataProvider != null)
				{
					return false;
				}

				return !(GridAttributes.IsEmpty());
			}

			if (propertyName == "SummaryLocation")
			{
				return GetChildByType<AttributesNode>() != null;
			}

			return true;
		}

		// Wraps the grid in an outer table only when a FiltersNode child has children and uses
		// FixedPosition mode. The table then has a filters row above a grid row. Inline, OnDemand
		// and empty filter nodes fall through and return only the grid layout.
		public string  GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			FiltersNode f = GetChildByType<FiltersNode>();
			if (f != null && !((IEnumerable<BaseDesignerNode>)f.Children).IsEmpty()) 
			{
				if (f.VisualizationMode == VisualizationModeEnum.FixedPosition)
				{
					StringBuilder layout = new StringBuilder();

					layout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter"), null, null));
					
					// filters row
					layout.Append(SDLayoutHelper.BeginTableRow());
					layout.Append(SDLayoutHelper.BeginTableCell());

					layout.Append(f.GetLayout(s, layoutRoot));

					layout.Append(SDLayoutHelper.EndTableCell());
					layout.Append(SDLayoutHelper.EndTableRow());

					// grid row
					layout.Append(SDLayoutHelper.BeginTableRow());
					layout.Append(SDLayoutHelper.BeginTableCell());
					layout.Append(GetGridLayout(s, layoutRoot));
					layout.Append(SDLayoutHelper.EndTableCell());
					layout.Append(SDLayoutHelper.EndTableRow());

					layout.Append(SDLayoutHelper.EndTable());

					return layout.ToString();
				}
			}

			// by default return only the grid
			return GetGridLayout(s, layoutRoot);
		}

		// Builds a high-priority action bar item that triggers the FiltersNode's ShowFilters
		// control and event, with the image taken from the panel's designer settings. The
		// FiltersNode is not null-checked here, so callers are expected to call this only when
		// that child exists.
		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			SDPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode f = GetChildByType<FiltersNode>();
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) + 
				SDLayoutHelper.Action(f.GetControlNameFromId("ShowFilters"), 
				f.GetEventNameFromId("ShowFilters"), 
				0, 
				0, 
				string.Empty, 
				true, 
				InvisibleModeEnum.CollapseSpace, 
				true, 
				settings.ShowFiltersActionImage, 
				null,
				ImagePositionEnum.AboveText,
                null) + 
				SDLayoutHelper.EndActionBarItem();
		}

		/// <summary>
		/// Gets the Layout of itself and its children if they have Layout.
		/// </summary>
		private string GetGridLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// Takes the grid element's own layout first. The attributes are then spliced into it
			// as XML rather than as text.
			string gridLayout = GetGridContentLayout(s, layoutRoot);

			AttributesNode an = GetChildByType<AttributesNode>();

			// With no AttributesNode child, the content layout is returned as it is, without being
			// parsed.
			if (an == null) return gridLayout;

			// the attributes layout is placed inside the grid element
			System.Xml.XmlDocument gridDocument = new System.Xml.XmlDocument();
			// Parsing the string needs the content layout to be a single well-formed XML document.
			gridDocument.InnerXml = gridLayout;

			// The XPath picks the first grid element at any depth, and the attributes layout is
			// appended after that element's existing children.
			System.Xml.XmlNode gridNode = gridDocument.SelectSingleNode("//grid");
			string attributesLayout = an.GetLayout(s, layoutRoot);
				
			// Setting InnerXml parses the combined string again, so the attributes layout must be
			// a well-formed XML fragment.
			gridNode.InnerXml = gridNode.InnerXml + attributesLayout;

			return gridDocument.InnerXml;
		}

		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string  GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

		// Chooses the Load body from GridType. Each branch returns generated source text, and any
		// GridType value without a case yields null.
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
				default:
					return null;
			}
		}

		// Generates a Load body that loops over the Data Provider's output and pages the rows on
		// the client when the provider takes no paging parameters. LoadCount numbers every row,
		// including a top summary row. LoadRow lets the user's LoadRowVars code veto a row.
		private string GenerateLoadMethodDataProviderGrid()
		{
			AttributesNode an = GetChildByType<AttributesNode>();

			SDForm sdform = FormDesignerPart.RootElement as SDForm;

			// The reference is resolved against the part's model. A missing or unresolvable
			// provider stops generation with a designer exception.
			DataProvider dataprovider = DataProvider.GetKBObject(((KBObjectPart)FormDesignerPart).Model) as DataProvider;
			if (dataprovider == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDDataProviderMustBeSpecified);

			StringBuilder sb = new StringBuilder();
			
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

			// if we have a GridSummary, we need to load it  
			if (an != null)
			{
				// The top summary row is emitted only on the first page (start = 0). It counts
				// toward LoadCount, so it takes one slot of the page window.
				if (SummaryLocation == SummaryLocation_Enum.Top)
				{
					sb.AppendLine(string.Format("If &{0} = 0", sdform.GetVariableNameFromId("start")));
					sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
					sb.AppendLine("Load");
					sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
					sb.AppendLine("EndIf");
				}
			}

			// The For loop calls the provider with its arguments in signature order, as built by
			// GenerateParameterOrdering.
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dataprovider.Name, GenerateParameterOrdering(dataprovider)));

			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			// Grid variable initialisation and subclass-specific code come before the user
			// section, so user code sees initialised values and can still set LoadRow to false.
			AppendInitializeInGridItemsCode(sb);
			AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			// When the provider has no paging parameters, it returns every row, so the window test
			// below keeps only rows start+1 to start+count. For example, start 20 and count 10
			// loads LoadCount 21 to 30. A count of 0 loads everything.
			if (!ParametersHelper.ContainsPagingParameters(dataprovider))
			{
				// skipping control
				sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("start"), sdform.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");

				// has to be included here to not load, else branch is needed if not the amount of loaded records is increased but not loaded
				sb.AppendLine("Else");
				// Rows vetoed through LoadRow are taken back out of LoadCount, so they do not use
				// up positions in the page window.
				sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				// A provider that does take paging parameters already returns only the requested
				// page, so each row is loaded without a window check.
				sb.AppendLine("Load");
			}

			sb.AppendLine("EndFor");

			if (an != null)
			{
				// The bottom summary is added only when LoadCount stays below count. This test,
				// unlike the inferred For each version, does not add start.
				if (SummaryLocation == SummaryLocation_Enum.Bottom)
				{
					sb.AppendLine(string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("count")));
					sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
					sb.AppendLine("Load");
					sb.AppendLine("EndIf");
				}
			}

			return sb.ToString();
		}

		// Appends the initialisation code that each grid variable produces for the current grid
		// type, in the order GridVariables returns them.
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum grid = GridType;

			foreach (var varNode in GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(grid, this));
			}
		}

		// Builds the comma-separated argument list for the provider call from its first signature.
		// The array is sized ParametersCount minus one to leave out the ReturnValue parameter.
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			SDForm sdform = (SDForm)FormDesignerPart.RootElement;

			Signature sig = dataprovider.GetSignatures().FirstOrDefault();

			if (sig != null)
			{
				// Slots that stay unassigned remain null, and string.Join writes them as empty
				// strings between the commas.
				var varNames = new string[sig.ParametersCount - 1];

				int i = 0;
				// Parameters whose Object is null are skipped without moving the index.
				foreach (Parameter p in sig.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					if (p.Object != null)
					{
						string objectType = p.Name.ToLowerInvariant();

						// The names are compared in lower case. OrderBy, Count and Skip map to the
						// form's OrderBy, count and start variables, so Skip, Count, Filter
						// becomes "&start,&count,&" plus the matched filter's load variable, with
						// the actual variable names resolved at runtime.
						if (objectType == "orderby")
						{
							varNames[i] = "&" + sdform.GetVariableNameFromId("OrderBy");
						}
						else if (objectType == "count")
						{
							varNames[i] = "&" + sdform.GetVariableNameFromId("count");
						}
						else if (objectType == "skip")
						{
							varNames[i] = "&" + sdform.GetVariableNameFromId("start");
						}
						else
						{
							// Any other parameter must match a filter by InternalName,
							// case-insensitively. The candidate name from ParametersHelper is
							// tried first, then the raw parameter name, and the first matching
							// filter wins.
							FiltersNode filtersNode = GetChildByType<FiltersNode>();
							if (filtersNode != null)
							{
								bool hasBeenFound = false;

								string parameterName = ParametersHelper.CandidateParameterName(p);

								foreach (var filter in filtersNode.GetChildrenByType<FilterNode>())
								{
									if (filter.InternalName.Equals(parameterName, StringComparison.InvariantCultureIgnoreCase))
									{
										varNames[i] = "&" + filter.GetVariableNameForLoadEvent();
										hasBeenFound = true;
										break;
									}

									if (filter.InternalName.Equals(p.Name, StringComparison.InvariantCultureIgnoreCase))
									{
										varNames[i] = "&" + filter.GetVariableNameForLoadEvent();
										hasBeenFound = true;
										break;
									}
								}
								// Generation stops with a named error when a FiltersNode exists
								// but none of its filters matches the parameter.
								if (!hasBeenFound)
								{
									throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ParameterValueNotFoundForParameter, p.Name));
								}
							}
						}
						i++;
					}
				}

				// If the provider has no signature, the method returns an empty string instead, so
				// the call has no arguments.
				return string.Join(",", varNames);
			}

			return string.Empty;
		}

		// Emits the subclass-specific load code and then the empty user section for LoadRowVars
		// followed by a call to it. This body has no loop or paging code.
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb = new StringBuilder();

			AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());

			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}

		// Emits only a comment block listing the runtime variables available to the user, plus the
		// LoadRowVars user section and its call. The user is left to write the actual loading.
		private string  GenerateLoadMethodNoBaseTable()
		{
			StringBuilder doc = new StringBuilder();

			doc.AppendLine("/* Usage tips:");
			doc.AppendLine("&SearchText: Contains the text placed in the search field");
			doc.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			doc.AppendLine("&start: Contains the index of the first record that should be loaded");
			doc.AppendLine("&count: Contains the amount of records that should be loaded");
			doc.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			doc.AppendLine("*/");

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			doc.AppendLine(helper.GetUserSectionStart());
			doc.AppendLine(helper.GetUserSectionEnd());
			doc.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			return doc.ToString();
		}

		// Lazily yields where-clause texts in a fixed order: non-blank filter conditions first,
		// then the parts of Conditions, then the parts of AdvancedConditions.
		private IEnumerable<string>  GetGridConditions()
		{
			// load the conditions from the filters
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode != null && !((IEnumerable<BaseDesignerNode>)filtersNode.Children).IsEmpty())
			{
				foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
				{
					// A filter's whole condition is one clause. It is not split on ';', unlike the
					// grid-level conditions below.
					if (!string.IsNullOrWhiteSpace(filter.Condition.Data))
						yield return filter.Condition.Data;
				}
			}

			if (Conditions != null)
			{
				string s = Conditions.Data;
				if (!string.IsNullOrEmpty(s))
				{
					string[] array = s.Split(';');
					foreach (string str in array)
					{
						if (!string.IsNullOrWhiteSpace(str))
							yield return str;
					}
				}
			}

			// Conditions and advanced conditions are split on ';', so each part becomes its own
			// where clause; blank parts are skipped.
			if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
			{
				string s = AdvancedConditions.StrCode;
				string[] array = s.Split(';');
				foreach (string str in array)
				{
					if (!string.IsNullOrWhiteSpace(str))
						yield return str;
				}
			}
		}

		// Generates a For each loop whose base table is inferred, optionally anchored on BaseTrn.
		// Each grid condition becomes its own where clause, followed by an optional defined by
		// clause. Paging is done in the loop with LoadCount, and the loop exits once it passes the
		// window. A top or bottom summary row is added when an AttributesNode is present.
		private string GenerateLoadMethodInferredForeach()
		{
			SDForm sdform = FormDesignerPart.RootElement as SDForm;

			AttributesNode an = GetChildByType<AttributesNode>();

			StringBuilder sb = new StringBuilder();

			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

			// if we have a grid summary, we need to load it
			if (an != null)
			{
				// As in the Data Provider version, the top summary counts as one row, so the first
				// page holds at most count - 1 data rows.
				if (SummaryLocation == SummaryLocation_Enum.Top)
				{
					sb.AppendLine(string.Format("If &{0} = 0", sdform.GetVariableNameFromId("start")));
					sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
					sb.AppendLine("Load");
					sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
					sb.AppendLine("EndIf");
				}
			}

			if (BaseTrn != null)
			{
				// With BaseTrn set, the loop names the transaction's fully qualified name. Without
				// it, a bare For each leaves the base table to be inferred from the attributes
				// used.
				sb.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(((KBObjectPart)FormDesignerPart).Model)));
			}
			else
			{
				sb.AppendLine("\r\nFor each");
			}

			foreach (string c in GetGridConditions())
			{
				sb.AppendLine(string.Format("where {0}", c));
			}

			// The defined-by clause is appended with a line break after it, so the following
			// assignment starts on its own line.
			if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data)) sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
			// LoadCount is incremented before LoadRowVars runs, so the user code sees the position
			// of the current row.
			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			AppendInitializeInGridItemsCode(sb);
			AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			// if we have virtual scrolling, we need to skip the load of records outside the start and count limit
			sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
			// Rows inside the window (start, start+count] are loaded, and a count of 0 loads all
			// of them. For example, with start 20 and count 10, rows 21 to 30 load, and at row 31
			// the nested check runs Exit, which ends the loop early.
			sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("start"), sdform.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("start"), sdform.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			// A vetoed row gives its position back by decrementing LoadCount, so the window counts
			// only rows that were accepted.
			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");

			sb.AppendLine("EndFor");
			if (an != null)
			{
				if (SummaryLocation == SummaryLocation_Enum.Bottom)
				{
					// Here the bottom summary compares LoadCount with count + start. It is emitted
					// only when the loop ended before filling the window, meaning the last page
					// was reached.
					sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("count"), sdform.GetVariableNameFromId("start")));
					sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
					sb.AppendLine("Load");
					sb.AppendLine("EndIf");
				}
			}
			return sb.ToString();
		}

		// Same shape as the SDT-grid body. Rows come from the grid's base table, so no loop or
		// paging code is written here.
		private string  GenerateLoadMethodWithBaseTable()
		{
			StringBuilder sb = new StringBuilder();
			
			AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}

		// Always true as written, so GenerateDefaultActionMethod always produces its body.
		public bool  ShouldGenerateDefaultAction()
		{
			return true;
		}
		
		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		// Generates the DefaultAction body as an empty user section for DefaultAction followed by
		// a call to the UserDefaultAction event. The null branch is taken only if
		// ShouldGenerateDefaultAction returns false.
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

		// Returns null for every method definition, and KeepUserParameters below returns false for
		// all of them.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// Decides the grid kind by precedence. GridSDT comes first, then DataProvider, then grid
		// attributes, then grid variables. A grid with both an SDT and a provider is therefore
		// treated as an SDT grid. A grid with none of these is WithoutBaseTable.
		public GridType_Enum GridType
		{
			get
			{
				if (this.GridSDT != null)
					return GridType_Enum.SDTGrid;

				if (this.DataProvider != null)
					return GridType_Enum.DataProviderGrid;

				if (!this.GridAttributes.IsEmpty())
					return GridType_Enum.WithBaseTable;

				// Variables lead to the inferred For each kind only when at least one variable is
				// based on an attribute and has LoadFromAttribute set. Otherwise variables alone
				// give WithoutBaseTable.
				if (!this.GridVariables.IsEmpty())
				{
					// Check if we have any infered nodes
					if (this.GridVariables.Any((varNode) => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
						return GridType_Enum.WithoutBaseTableForEachInfered;
					else
						return GridType_Enum.WithoutBaseTable;
				}

				return GridType_Enum.WithoutBaseTable;
			}
		}

		// Builds the conditions text for the grid data element, and only for base-table grids.
		// Each non-empty filter condition gets a ';' and its own line, and the grid's Conditions
		// follow unchanged. Filters "A>1" and "B<2" with Conditions "C=3" give three lines:
		// "A>1;", "B<2;", "C=3". Other grid kinds get null.
		public string GenerateGridConditionsPropertyValue()
		{
			if (GridType == GridType_Enum.WithBaseTable)
			{
				StringBuilder filter = new StringBuilder();

				FiltersNode filtersNode = GetChildByType<FiltersNode>();

				if (filtersNode != null)
				{
					if (filtersNode.GetChildrenByType<FilterNode>().Count() > 0)
					{
						foreach (var filter_node in filtersNode.GetChildrenByType<FilterNode>())
						{
							if (string.IsNullOrEmpty(filter_node.Condition.Data))
								continue;

							filter.AppendLine(filter_node.Condition.Data + ";");
						}
					}
				}

				if (this.Conditions != null)
				{
					if (!string.IsNullOrEmpty(this.Conditions.Data))
					{
						filter.AppendLine(this.Conditions.Data);
					}
				}

				return filter.ToString();
			}

			return null;
		}

		// Lazily yields the form variables this grid needs, each tagged with the VariableDef id
		// its generated code uses. What it yields depends on GridType, on whether the grid defines
		// its own SDT and on whether the layout has a selection variable.
		public IEnumerable<FormVariable>  GetVariables(VariablesPart varsPart)
		{
			BaseGridNode grid = this;

			Variable var;
			Jalnora.Architecture.Common.Objects.KBModel model = (Jalnora.Architecture.Common.Objects.KBModel)((KBObjectPart)grid.FormDesignerPart).Model;

			GridType_Enum gridType = grid.GridType;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				DataProvider dataProvider = (DataProvider)grid.DataProvider.GetKBObject(model);
				// The provider's OutputSDT and OutputCollection properties decide the item
				// variable's type. A collection output types it on the SDT itself. A single output
				// types it on the root's collection item level.
				SDT sdt = ((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				bool outputCollection = ((PropertiesObject)dataProvider).GetPropertyValue<bool>("OutputCollection");

				var = new Variable(varsPart);
				if (outputCollection)
				{
					VariableDefinitionHelper.DefineVariableOnSDT(var, sdt);
				}
				else
				{
					string collectionItemName = sdt.SDTStructure.Root.CollectionItemName;
					VariableDefinitionHelper.DefineVariableOnSDTLevel(var, sdt, collectionItemName);
				}
				yield return new FormVariable(var, "DataProviderSdtItem");
			}

			// LoadCount is an integer and LoadRow a boolean. They are declared only for the two
			// grid kinds whose generated Load bodies use them.
			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				var = new Variable(varsPart);
				var.Type = eDBType.INT;
				yield return new FormVariable(var, "LoadCount");

				var = new Variable(varsPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "LoadRow");
			}

			// An SDT grid with no level selected owns its SDT variable. Nested levels reuse the
			// variable of whichever node defines the SDT.
			if (grid.GridDefinesSDT())
			{
				var = new Variable(varsPart);
				SDT gridSdt = grid.GridSDT.GetKBObject(model) as SDT;
				VariableDefinitionHelper.DefineVariableOnSDT(var, gridSdt);
				yield return new FormVariable(var, "SDTVariable");
			}

			if (grid.ContainsSelectionVariableInLayout())
			{
				var = new Variable(varsPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "ItemSelected");
			}
		}

		// Paging variables are needed for every kind except base-table and SDT grids, because the
		// other kinds' Load bodies refer to start and count.
		public bool RequiresPagingVariables()
		{
			GridType_Enum grid = GridType;

			return (grid == GridType_Enum.WithoutBaseTable || grid == GridType_Enum.WithoutBaseTableForEachInfered || grid == GridType_Enum.DataProviderGrid);
		}

		// Search variables are needed only when a FiltersNode in Inline mode has at least one
		// FilterNode child.
		public bool RequiresSearchVariables()
		{
			FiltersNode f = GetChildByType<FiltersNode>();

			return (f != null && f.VisualizationMode == VisualizationModeEnum.Inline && !f.GetChildrenByType<FilterNode>().IsEmpty());
		}

		// The search action depends only on OnDemand mode. It does not require the filters node to
		// have any filters.
		public bool RequiresSearchAction()
		{
			FiltersNode f = GetChildByType<FiltersNode>();
			return (f != null && f.VisualizationMode == VisualizationModeEnum.OnDemand);
		}

		// Writes the grid data element in a fixed order: the header with control name, base-table
		// conditions and refresh Lapse, then the orders section, then the search section. The
		// orders and search sections are always opened and closed, even when empty.
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode f = GetChildByType<FiltersNode>();

			OrdersNode o = GetChildByType<OrdersNode>();

			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue(), this.Lapse));

			sb.Append(SDLayoutHelper.BeginGridDataOrders());

			if (o != null)
			{
				// Each order option becomes one order entry holding its attribute pairs in the
				// order the OrdersNode returns them.
				foreach (var orderOption in o.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(orderOption.Description));

					foreach (var att in orderOption.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(att.Item1, att.Item2));
					}

					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}

			sb.Append(SDLayoutHelper.EndGridDataOrders());

			sb.Append(SDLayoutHelper.BeginGridDataSearch());

			if (f != null && !((IEnumerable<BaseDesignerNode>)f.Children).IsEmpty())
			{
				// Only Inline filters add search attributes, each pairing the filter's variable
				// (prefixed with &) with the filter's name. FixedPosition and OnDemand filters
				// leave the search section empty.
				if (f.VisualizationMode == VisualizationModeEnum.Inline)
				{
					foreach (FilterNode filter_node in f.GetChildrenByType<FilterNode>())
					{
						sb.Append(SDLayoutHelper.GridDataAttribute("&" + filter_node.GetVariableNameFromId("FilterVariable"), filter_node.Name));
					}
				}
			}

			sb.Append(SDLayoutHelper.EndGridDataSearch());

			sb.Append(SDLayoutHelper.EndGridData());
		}

		/// <summary>
		/// Return the internal name for the main SDT that this grid is bound to.
		/// </summary>
		internal string GetSDTCollection()
		{
			// The result names the variable with & and appends the selected level after a dot. The
			// main SDT "Items" with level "Line" gives "&Items.Line", and no level gives "&Items".
			string main = "&" + this.GetMainSDT();

			return (LevelGridSDT != null && !string.IsNullOrEmpty(LevelGridSDT)) ? 
				main + "." + LevelGridSDT : main;
		}

		// Resolves the SDT variable name by walking up. A grid that defines its SDT uses its own
		// variable. Otherwise the definer node found by SDTHandlingHelper supplies it, recursing
		// through nested grids or taking an AttributesNode's level SDT. Any other definer, or
		// none, raises a designer error naming this grid and its SDT element.
		internal string GetMainSDT()
		{
			if (GridDefinesSDT())
				return GridSDTVariableName();

			var sdtDefiner = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (sdtDefiner is BaseGridNode)
				return ((BaseGridNode)sdtDefiner).GetMainSDT();

			if (sdtDefiner is AttributesNode)
				return ((AttributesNode)sdtDefiner).GetLevelSDT();

			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
		}

		// True only for an SDT grid with no level selected. A grid bound to a level is fed by an
		// enclosing definer.
		internal bool GridDefinesSDT()
		{
			if (GridType != GridType_Enum.SDTGrid)
				return false;

			return string.IsNullOrEmpty(LevelGridSDT) ? true : false;
		}

		internal string GridSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}

		// Data Provider grids are checked by ValidateDataProviderGrid, and base-table grids pass.
		// Any other grid kind fails if it has an OrdersNode child, because orders are only allowed
		// on grids with a base table.
		protected override bool  InternalValidateData(OutputMessages output)
		{
			if (this.GridType == GridType_Enum.DataProviderGrid)
				return ValidateDataProviderGrid(output);

			if (this.GridType == GridType_Enum.WithBaseTable)
				return true;

			// orders as children in a non-database grid
			if (this.HasChildNodeType(typeof(OrdersNode)))
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			return true;
		}

		// Reports every grid variable flagged LoadFromDataProvider whose InternalName is not a
		// leaf item name of the provider's output SDT. It checks them all rather than stopping at
		// the first mismatch, and returns false if any failed. List.Contains compares names with
		// default string equality, so matching is case-sensitive.
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool res = true;

			List<string> varNames = GetValidNamesFromDataProvider();

			foreach (var varNode in GridVariables)
			{
				if (!varNode.LoadFromDataProvider)
					continue;

				if (!varNames.Contains(varNode.InternalName))
				{
					output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, DataProvider.GetFullQualifiedName(((KBObjectPart)FormDesignerPart).Model))));
					res = false;
				}
			}

			return res;
		}

		// Collects the names of leaf items returned by GetItems on the provider's output SDT root.
		// ValidateDataProviderGrid uses these names as the allowed variable names.
		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> dpdata = new List<string>();

			var model = ((KBObjectPart)base.FormDesignerPart).Model;
			var dp = (DataProvider)this.DataProvider.GetKBObject(model);
			var sdt = ((PropertiesObject)dp).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;

			foreach (var sdtItem in sdt.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
				dpdata.Add(sdtItem.Name);

			return dpdata;
		}

		// Returns a fixed help page id for this node type.
		public override int GetHelpPageId()
		{
			return 20912;
		}
	}
}
