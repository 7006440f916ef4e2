/*
 * Turns a business-analysis view definition into the parts of a generated web component, and
 * rewrites the query objects that component shows so they accept what it sends. GetAbstractWebForm
 * lays the query viewers out in responsive rows. GetEvents emits a Start event that fills a
 * &Parameters collection and assigns each viewer its query. GetRules and GetVariablesDefinition
 * supply the parm rule and the variables that code uses. UpdateQueries clears each query's
 * parameters and filters and rebuilds them from the view's attributes, filters, context fields and
 * conditions. Parameter names on the query side, including the Use_ and LanviRa_Context_ names,
 * must match the Name strings the events send, since neither side checks the other.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.GXplorer.Common;
using Artech.GXplorer.Common.CustomTypes;
using Artech.GXplorer.Common.Objects;
using Artech.GXplorer.Common.Parts;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Messages = LanviRa.Resources.Messages;
using OutputError = LanviRa.Utils.OutputError;

namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// Wraps one IBusinessAnalysisView and derives generated text and query updates from it; the
	/// only state an instance holds is that reference.
	/// </summary>
	public class BusinessAnalysisView
	{
		#region Constructor

		public BusinessAnalysisView(IBusinessAnalysisView businessAnalysisView)
		{
			this.businessAnalysisView = businessAnalysisView;
		}

		#endregion

		#region Private Fields

		/// <summary>
		/// The definition every instance method reads; the static helpers take a definition as an
		/// argument instead of using this field.
		/// </summary>
		private readonly IBusinessAnalysisView businessAnalysisView;

		/// <summary>
		/// Prefix of the boolean flag parameter that says whether a date or string filter was given
		/// a value, so a variable "FromDate" gets the flag "Use_FromDate".
		/// </summary>
		private const string USE_DATE_PREFIX = "Use_";
		/// <summary>
		/// Finds member references such as "&amp;Ctx.Date" in "&amp;Ctx.Date &gt; &amp;X",
		/// capturing varName "Ctx" and fieldName "Date". Both names must start with a letter, and a
		/// match is only acted on when the variable names a context SDT that has a matching leaf
		/// field.
		/// </summary>
		private static readonly Regex sdtMember = new Regex(@"&(?<varName>[A-Za-z][A-Za-z0-9_]*)\.(?<fieldName>[A-Za-z][A-Za-z0-9_]*)");

		#endregion

		#region Public Classes/Enums

		/// <summary>
		/// Finds and names the web panel generated for a view.
		/// </summary>
		public static class ComponentObject
		{
			public static WebPanel Get(IBusinessAnalysisView businessAnalysisView, KBModel model)
			{
				// Looks the panel up by its module-qualified name, resolved relative to the form's
				// KB object.
				return KBObjectUtils.Get<WebPanel>(model, QualifiedName(businessAnalysisView), businessAnalysisView.Form.KBObject);
			}

			/// <summary>
			/// Builds the qualified name: in a non-root module "Sales" with generated name "BAView"
			/// the result is "Sales.BAView". With no form object or with the root module it is just
			/// "BAView".
			/// </summary>
			public static string QualifiedName(IBusinessAnalysisView businessAnalysisView)
			{
				string modulePrefix = string.Empty;

				// KBObject is checked before Module is read, and the root module adds no prefix.
				if (businessAnalysisView.Form.KBObject != null && !businessAnalysisView.Form.KBObject.Module.IsRoot)
				{
					modulePrefix = businessAnalysisView.Form.KBObject.Module.QualifiedNameString + ".";
				}

				return modulePrefix + businessAnalysisView.GeneratedObjectName;
			}
		}

		/// <summary>
		/// Checks on view settings; each adds its messages to the given output and returns whether
		/// the check passed.
		/// </summary>
		public static class Validate
		{
			public static bool QueryObject(KBObjectReference queryReference, OutputMessages output, IPosition position)
			{
				// A missing query reference is reported at the given position and fails the check.
				if (queryReference == null)
				{
					output.Add(SELDAZOOutput.GetError(Messages.QueryObjectPropertyMustBeSet, position));
					return false;
				}
				return true;
			}

			public static bool AdditionalConditions(string additionalConditions, OutputMessages output, IPosition position)
			{
				// Null or empty conditions pass, and trailing whitespace is ignored, so "A = 1; "
				// passes while "A = 1" fails.
				if (!string.IsNullOrEmpty(additionalConditions) && !additionalConditions.TrimEnd().EndsWith(";"))
				{
					output.Add(SELDAZOOutput.GetError(Messages.AdditionalConditionsMustEndWithSemicolon, position));
					return false;
				}
				return true;
			}

			/// <summary>
			/// Looks in the web form XML for two responsive text blocks, "ContentViewToolbar" and
			/// then "BusinessAnalysisViewRegion", and adds one warning with a help link for each
			/// that is missing. Missing blocks are only warnings, so the method returns true in
			/// every case.
			/// </summary>
			public static bool WarningMissingViews(WebPanel webPanel, System.Xml.XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
			{
				Helpers.WebLayoutValidator.ControlToFindInLayout toFind = Helpers.WebLayoutValidator.BaseLayoutValidator.ControlToFindRWDTextBlock("ContentViewToolbar");
				if (xmlDocumentWebForm.SelectSingleNode(toFind.XPath()) == null)
				{
					outputMessages.Add(new OutputWarning(new Message(Messages.ControlNotFoundInLayoutValidationWarning, webPanel.Name, toFind.FriendlyControlTypeName, toFind.ControlName),
						new UrlPosition("http://wiki.example/servlet/hwikibypageid?21391", Messages.HowToSolveThisProblem)));
				}

				toFind = Helpers.WebLayoutValidator.BaseLayoutValidator.ControlToFindRWDTextBlock("BusinessAnalysisViewRegion");
				if (xmlDocumentWebForm.SelectSingleNode(toFind.XPath()) == null)
				{
					outputMessages.Add(new OutputWarning(new Message(Messages.ControlNotFoundInLayoutValidationWarning, webPanel.Name, toFind.FriendlyControlTypeName, toFind.ControlName),
						new UrlPosition("http://wiki.example/servlet/hwikibypageid?21391", Messages.HowToSolveThisProblem)));
				}
				return true;
			}

			/// <summary>
			/// A null layout passes; only a layout that does not support business-analysis views
			/// gives an error.
			/// </summary>
			public static bool LayoutSupported(LayoutObject l, OutputMessages output)
			{
				if (l != null && !l.SupportBusinessAnalysisView)
				{
					output.Add(new OutputError(new Message(Messages.LayoutDoesNotSupportBusinessAnalysisView, l.Layout.Name),
						new UrlPosition("http://wiki.example/servlet/hwikibypageid?21392", Messages.MoreInformation)));
					return false;
				}
				return true;
			}
		}

		#endregion

		/// <summary>
		/// Passes the definition's security flag through; GetEvents emits the authorization check
		/// when it is set.
		/// </summary>
		public bool HasSecurity => businessAnalysisView.HasSecurity;

		/// <summary>
		/// Runs only when the update policy is ParametersAndConditions and the knowledge base is
		/// not a server one; otherwise it does nothing. queriesConditions gathers the non-null
		/// additional conditions of all items, so every query gets parameters for context fields
		/// referenced by any item, not only its own.
		/// </summary>
		public void UpdateQueries(KBModel model)
		{
			if (businessAnalysisView.UpdatePolicy == BusinessAnalysisQueryUpdatePolicy.ParametersAndConditions && !Context.GetIsServerKnowledgeBase(model))
			{
				List<string> queriesConditions = new List<string>(businessAnalysisView.QueryObjectItems.Select(s => s.AdditionalConditions).Where(x => x != null));

				foreach (IBusinessAnalysisQueryItem al in businessAnalysisView.QueryObjectItems)
				{
					// A fresh copy for each item, because AddFilterParametersAndConditions appends
					// that item's additional conditions to the list. A shared list would carry one
					// item's conditions into the next query.
					List<string> allGridConditions = new List<string>(businessAnalysisView.GetFilterContext().AllContextConditions);
					UpdateParametersAndConditions(al.QueryObject, allGridConditions, al.AdditionalConditions, queriesConditions);
				}
			}
		}

		/// <summary>
		/// Rebuilds one query from scratch: clears its parameters and filters, adds them again,
		/// then saves. A failed save is logged and not thrown, so UpdateQueries moves on to the
		/// next query.
		/// </summary>
		private void UpdateParametersAndConditions(QueryObject query, List<string> allGridConditions, string additionalConditions, IEnumerable<string> queriesConditions)
		{
			SELDAZOOutput.Message(string.Format("Updating query {0}", query.QualifiedNameString));

			if (query.QueryStructurePart.Parameters != null)
			{
				// Clearing first drops parameters left by earlier runs, so the query ends up with
				// exactly the set built below.
				query.QueryStructurePart.Parameters.Clear();
			}

			QueryFilterGroup queryFilters = query.QueryStructurePart.Filter;

			// Removes old filters before AddAllConditionsToQuery adds the current ones, so
			// repeated updates do not pile up conditions.
			queryFilters?.RemoveAllFilters();

			query.QueryStructurePart.RemoveDuplicates = false;

			AddFilterParametersAndConditions(query, allGridConditions, additionalConditions, queriesConditions);

			// The structure part is saved before the object itself.
			query.QueryStructurePart.Save();

			try
			{
				query.Save();
			}
			catch (Exception ex)
			{
				SELDAZOOutput.Error(ex.Message);
				SELDAZOOutput.Error(string.Format(Messages.QueryConditionsCouldNotBeUpdated, query.Name));
				// On failure the expressions that were built are written to the output, so the log
				// shows which conditions the save rejected.
				foreach (QueryElement element in query.QueryStructurePart.Filter.OtherFiltersChilds)
				{
					SELDAZOOutput.Message(element.Expression);
				}
				SELDAZOOutput.Message("");

				Artech.Common.Tracing.TraceManager.Error(Messages.QueryConditionsCouldNotBeUpdatedTrace, ex);
			}
		}

		/// <summary>
		/// Adds parameters in a fixed order: view attributes, generic filter, each filter by type,
		/// then context fields, and finally appends the conditions.
		/// dateVariablesToReplaceInCondition collects every variable that got a Use_ flag so that
		/// FixCondition can rewrite IsEmpty tests on it.
		/// </summary>
		private void AddFilterParametersAndConditions(QueryObject query, List<string> gridConditions, string additionalConditions, IEnumerable<string> queriesConditions)
		{
			AddObjectParameter(query);

			// Comparing with true treats a null filter context or filter set as no generic filter.
			if (businessAnalysisView.GetFilterContext()?.Filters?.IncludeGenericFilter == true)
			{
				AddGenericFilterParameters(query);
			}

			BaseCollection<string> dateVariablesToReplaceInCondition = new BaseCollection<string>();

			if (businessAnalysisView.GetFilterContext()?.Filters?.GetAllFilters() != null)
			{
				foreach (IFilterAttribute filterAtt in businessAnalysisView.GetFilterContext().Filters.GetAllFilters())
				{
					//In GeneXus 16 Actual Test if a filter is collection or not was done within the filter type.
					//Now it is done with a CollectionAttribute field. thus the first condition.
					if (filterAtt.IsCollection)
					{
						AddMultipleFilterToQuery(query, filterAtt);
					}
					else
					{
						// A filter type that is not listed adds no parameters.
						switch (filterAtt.FilterType)
						{
							case FilterType.Standard:
								AddStandardFilterToQuery(query, filterAtt, dateVariablesToReplaceInCondition);
								break;

							case FilterType.StringSearch:
								AddStringSearchFilterParametersToQuery(query, filterAtt);
								break;

							case FilterType.Multiple:
								AddMultipleFilterToQuery(query, filterAtt);
								break;

							case FilterType.DateRange:
								AddDateRangeFilterToQuery(query, filterAtt, dateVariablesToReplaceInCondition);
								break;

							case FilterType.NumericRange:
								AddNumericRangeFilterToQuery(query, filterAtt);
								break;
						}
					}
				}
			}

			// Each context field referenced in any condition becomes a flat parameter named
			// LanviRa_Context_{Var}_{Field}, typed from the SDT field. Date and string fields
			// also get a boolean "UseDate" flag parameter, matching the flag that GetEvents sends
			// when the field is not empty.
			foreach ((string variableName, string fieldName) in GetContextFields(gridConditions, queriesConditions))
			{
				QueryParameter parm = new QueryParameter(query.QueryStructurePart)
				{
					Name = GetParameterNameForContextField(variableName, fieldName),
					BasedOn = new QueryParameterBasedOn(query.Model, GetContextSDTFieldBasedOn(variableName, fieldName).Key)
				};
				// Added only when no parameter of that name exists yet.
				AddQueryParameterIfNotExist(query, parm);
				
				// A field whose context SDT cannot be found reports NUMERIC and so gets no flag.
				if(UseVariableRequired(GetContextSDTFieldType(variableName, fieldName)))
				{
					AddQueryParameterIfNotExist(query, new QueryParameter(query.QueryStructurePart) { Name = GetUseDateParameterNameForContextField(variableName, fieldName), Type = eDBType.BOOLEAN });
				}
			}

			// The item's additional conditions, split by ConditionsHelper, are placed after the
			// grid conditions.
			gridConditions.AddRange(ConditionsHelper.GetConditionList(additionalConditions));
			AddAllConditionsToQuery(query, gridConditions, dateVariablesToReplaceInCondition, queriesConditions);
		}

		/// <summary>
		/// Sets the group operator to id_AND so all conditions must hold together, then adds one
		/// filter per condition. Every semicolon is removed after rewriting, so "&amp;A &gt; 1;"
		/// becomes "&amp;A &gt; 1".
		/// </summary>
		private void AddAllConditionsToQuery(QueryObject query, List<string> allConditions, BaseCollection<string> dateVariablesToReplaceInCondition, IEnumerable<string> queriesConditions)
		{
			QueryFilterGroup filterGroup = query.QueryStructurePart.Filter;
			filterGroup.Operator = "id_AND";

			foreach (string condition in allConditions)
			{
				filterGroup.NewFilter().Expression = FixCondition(condition, dateVariablesToReplaceInCondition, allConditions, queriesConditions).Replace(";", "");
			}
		}

		/// <summary>
		/// Each attribute the view takes as a parameter becomes a query parameter of the same name,
		/// based on the attribute found in the model.
		/// </summary>
		private void AddObjectParameter(QueryObject query)
		{
			foreach (string attName in businessAnalysisView.AttributesParameters)
			{
				QueryParameter parm = new QueryParameter(query.QueryStructurePart)
				{
					Name = attName,
					BasedOn = new QueryParameterBasedOn(query.Model, Artech.Genexus.Common.Objects.Attribute.Get(query.Model, attName).Key)
				};
				AddQueryParameterIfNotExist(query, parm);
			}
		}

		/// <summary>
		/// Adds the generic filter text as a VARCHAR(100) parameter, plus one collection parameter
		/// for each enumerated-domain variable that string search over the generic filter's
		/// condition attributes defines.
		/// </summary>
		private void AddGenericFilterParameters(QueryObject query)
		{
			QueryParameter genericQueryParameter = new QueryParameter(query.QueryStructurePart)
			{
				Name = this.businessAnalysisView.GetFilterContext()?.Filters?.GenericFilterVariableName,
				Type = Artech.Genexus.Common.eDBType.VARCHAR,
				Length = 100
			};
			AddQueryParameterIfNotExist(query, genericQueryParameter);

			foreach (VariableDefinition enumeratedDomainVariable in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(query.Model, this.businessAnalysisView.GetFilterContext()?.Filters?.GenericFilterVariableName, this.businessAnalysisView.GetFilterContext()?.Filters?.GenericFilterConditionAttributes).Where(v=> v.IsCollection))
			{
				genericQueryParameter = new QueryParameter(query.QueryStructurePart)
				{
					Name = enumeratedDomainVariable.NameNoAmp,
					DomainBasedOn = enumeratedDomainVariable.Domain,
					IsCollection = enumeratedDomainVariable.IsCollection
				};
				AddQueryParameterIfNotExist(query, genericQueryParameter);
			}

		}

		/// <summary>
		/// Adds a parameter based on the filter's attribute. Time-based and string types also get a
		/// Use_ flag, and their names are recorded for FixCondition.
		/// </summary>
		private static void AddStandardFilterToQuery(QueryObject query, IFilterAttribute filterAtt, BaseCollection<string> dateVariablesToReplaceInCondition)
		{
			QueryParameter parm = new QueryParameter(query.QueryStructurePart)
			{
				Name = filterAtt.Name,
				BasedOn = new QueryParameterBasedOn(query.Model, filterAtt.BasedOn.Key)
			};
			AddQueryParameterIfNotExist(query, parm);

			if(UseVariableRequired(filterAtt.TypedObject.Type))
			{
				AddUseVariableParameter(query, filterAtt.Name, dateVariablesToReplaceInCondition);
			}
		}

		/// <summary>
		/// True for time-based and string types, the types whose IsEmpty tests are replaced with a
		/// flag parameter.
		/// </summary>
		private static bool UseVariableRequired(eDBType type)
		{
			return type.IsTimeBasedDataType() || type.IsStringDataType();
		}

		/// <summary>
		/// Event side of a string-search filter: sends the text itself, emits the code that fills
		/// the enumerated-domain collections, and sends each of those collections as JSON.
		/// </summary>
		private void AddStringSearchFilterToQuery(StringBuilder sb, IFilterAttribute filterAtt, KBModel model)
		{
			AddParameter(sb, filterAtt.Name, string.Format("&{0}", filterAtt.Name));
			ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, model, filterAtt.Name, filterAtt.ConditionAttributes);
			foreach (VariableDefinition enumeratedDomainVariable in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(model, filterAtt.Name, filterAtt.ConditionAttributes).Where(i=>i.IsCollection))
			{
				AddParameter(sb, enumeratedDomainVariable.NameNoAmp, $"{enumeratedDomainVariable.Name}.ToJson()");
			}
		}

		/// <summary>
		/// Query side of a string-search filter: the text is a VARCHAR(20) parameter, and each
		/// enumerated-domain collection variable becomes a collection parameter on its domain.
		/// </summary>
		private static void AddStringSearchFilterParametersToQuery(QueryObject query, IFilterAttribute filterAtt)
		{
			QueryParameter filterParam = new QueryParameter(query.QueryStructurePart)
			{
				Name = filterAtt.Name,
				Type = Artech.Genexus.Common.eDBType.VARCHAR,
				Length = 20
			};
			AddQueryParameterIfNotExist(query, filterParam);

			foreach (VariableDefinition enumeratedDomainVariable in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(query.Model, filterAtt.Name, filterAtt.ConditionAttributes).Where(v=>v.IsCollection))
			{
				filterParam = new QueryParameter(query.QueryStructurePart)
				{
					Name = enumeratedDomainVariable.NameNoAmp,
					DomainBasedOn = enumeratedDomainVariable.Domain,
					IsCollection = enumeratedDomainVariable.IsCollection
				};
				AddQueryParameterIfNotExist(query, filterParam);
			}
			
		}

		/// <summary>
		/// Event side of a multiple-selection filter: the selected-items parameter gets the value
		/// of the filter's JSON collection variable.
		/// </summary>
		private void AddMultipleFilterToQuery(StringBuilder sb, IFilterAttribute filterAtt)
		{
			AddParameter(sb, filterAtt.GetMultipleFilterSelectedItemsCollectionVariableName(), string.Format("&{0}", FilterHelper.MultipleFilterReportJSonCollectionVariable(filterAtt.Name)));
		}

		/// <summary>
		/// Query side of a multiple-selection filter: one collection parameter based on the
		/// filter's attribute.
		/// </summary>
		private static void AddMultipleFilterToQuery(QueryObject query, IFilterAttribute filterAtt)
		{
			QueryParameter parm = new QueryParameter(query.QueryStructurePart)
			{
				Name = filterAtt.GetMultipleFilterSelectedItemsCollectionVariableName(),
				BasedOn = new QueryParameterBasedOn(query.Model, filterAtt.BasedOn.Key),
				IsCollection = true,
			};

			AddQueryParameterIfNotExist(query, parm);
		}

		/// <summary>
		/// True only for a DATETIME attribute whose effective granularity is Date.
		/// </summary>
		private static bool DefineDateTimeAsDate(IFilterAttribute filterAttribute)
		{
			return (filterAttribute.BasedOn as ITypedObject).Type == eDBType.DATETIME && DateTimeFilterGranularity(filterAttribute) == DateTimeFilterGranularity_Enum.Date;
		}

		/// <summary>
		/// A datetime filtered by date is typed DATE; every other case copies its type from the
		/// filter's attribute.
		/// </summary>
		private static void DefineDateParameter(QueryObject query, QueryParameter queryParameter, IFilterAttribute filterAttribute)
		{
			if (DefineDateTimeAsDate(filterAttribute))
			{
				queryParameter.Type = eDBType.DATE;
			}
			else
			{
				queryParameter.BasedOn = new QueryParameterBasedOn(query.Model, filterAttribute.BasedOn.Key);
			}
		}

		/// <summary>
		/// Adds From and To bound parameters and a Use_ flag for each. Both bound names are
		/// recorded, so FixCondition rewrites IsEmpty tests on either bound.
		/// </summary>
		private static void AddDateRangeFilterToQuery(QueryObject query, IFilterAttribute filterAtt, BaseCollection<string> dateVariablesToReplaceInCondition)
		{
			QueryParameter dateParm = new QueryParameter(query.QueryStructurePart)
			{
				Name = FilterHelper.GetRangeFromVariableName(filterAtt.Name)
			};

			DefineDateParameter(query, dateParm, filterAtt);
			AddQueryParameterIfNotExist(query, dateParm);

			dateParm = new QueryParameter(query.QueryStructurePart)
			{
				Name = FilterHelper.GetRangeToVariableName(filterAtt.Name)
			};

			DefineDateParameter(query, dateParm, filterAtt);
			AddQueryParameterIfNotExist(query, dateParm);

			AddUseVariableParameter(query, FilterHelper.GetRangeFromVariableName(filterAtt.Name), dateVariablesToReplaceInCondition);
			AddUseVariableParameter(query, FilterHelper.GetRangeToVariableName(filterAtt.Name), dateVariablesToReplaceInCondition);
		}

		/// <summary>
		/// Event side of a numeric range: both bounds are sent as text through ToString(), and
		/// unlike date ranges no flags are sent.
		/// </summary>
		private void AddNumericRangeFilterToQuery(StringBuilder sb, IFilterAttribute filterAtt)
		{
			AddParameter(sb, FilterHelper.GetRangeFromVariableName(filterAtt.Name), string.Format("&{0}.ToString()", FilterHelper.GetRangeFromVariableName(filterAtt.Name)));
			AddParameter(sb, FilterHelper.GetRangeToVariableName(filterAtt.Name), string.Format("&{0}.ToString()", FilterHelper.GetRangeToVariableName(filterAtt.Name)));
		}

		/// <summary>
		/// Query side of a numeric range: both bounds are based on the filter's attribute.
		/// </summary>
		private static void AddNumericRangeFilterToQuery(QueryObject query, IFilterAttribute filterAtt)
		{
			QueryParameter parm = new QueryParameter(query.QueryStructurePart)
			{
				Name = FilterHelper.GetRangeFromVariableName(filterAtt.Name),
				BasedOn = new QueryParameterBasedOn(query.Model, filterAtt.BasedOn.Key)
			};
			AddQueryParameterIfNotExist(query, parm);

			parm = new QueryParameter(query.QueryStructurePart)
			{
				Name = FilterHelper.GetRangeToVariableName(filterAtt.Name),
				BasedOn = new QueryParameterBasedOn(query.Model, filterAtt.BasedOn.Key)
			};
			AddQueryParameterIfNotExist(query, parm);
		}

		/// <summary>
		/// The first parameter with a given name wins, compared exactly with ==. A filter and a
		/// context field that yield the same name keep whichever was added first.
		/// </summary>
		private static void AddQueryParameterIfNotExist(QueryObject query, QueryParameter queryParameter)
		{
			if (!query.QueryStructurePart.Parameters.Any(collectionParameter => collectionParameter.Name == queryParameter.Name))
			{
				query.QueryStructurePart.Parameters.Add(queryParameter);
			}
		}

		/// <summary>
		/// Adds the flag parameter and records the variable so FixCondition rewrites its IsEmpty
		/// tests.
		/// </summary>
		private static void AddUseVariableParameter(QueryObject query, string varName, BaseCollection<string> dateVariablesToReplaceInCondition)
		{
			AddUseVariableParameter(query, varName);
			dateVariablesToReplaceInCondition.Add(varName);
		}

		/// <summary>
		/// Adds only the boolean Use_ flag parameter; the variable is not recorded.
		/// </summary>
		private static void AddUseVariableParameter(QueryObject query, string varName)
		{
			QueryParameter parm = new QueryParameter(query.QueryStructurePart)
			{
				Name = GetUsedFlagForFilter(varName),
				Type = eDBType.BOOLEAN
			};
			AddQueryParameterIfNotExist(query, parm);
		}

		/// <summary>
		/// For "Ctx" and "Date" this gives "LanviRa_Context_Ctx_Date".
		/// </summary>
		private static string GetParameterNameForContextField(string variableName, string fieldName) => $"LanviRa_Context_{variableName}_{fieldName}";

		/// <summary>
		/// For "Ctx" and "Date" this gives "LanviRa_Context_UseDate_Ctx_Date".
		/// </summary>
		private static string GetUseDateParameterNameForContextField(string variableName, string fieldName) => $"LanviRa_Context_UseDate_{variableName}_{fieldName}";

		private static string GetUsedFlagForFilter(string varName) => $"{USE_DATE_PREFIX}{varName}";

		/// <summary>
		/// Matches the field name without regard to case among leaf items that have a BasedOn.
		/// First throws when no item matches.
		/// </summary>
		public static SDTItem GetNamedItem(SDT obj, string fieldName) => obj.SDTStructure.Root.Items.First(i => i.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase) && i.IsLeafItem && (i as SDTItem).BasedOn != null) as SDTItem;

		/// <summary>
		/// Falls back to NUMERIC when no context SDT has that name, which keeps the field out of
		/// the flag handling.
		/// </summary>
		private eDBType GetContextSDTFieldType(string varName, string fieldName)
		{
			var sdt = Entities.GlobalSettings.GetContextSDT(businessAnalysisView.Model, varName);
			if(sdt != null)
			{
				return GetNamedItem(sdt, fieldName).Type;
			}
			return eDBType.NUMERIC;
		}


		/// <summary>
		/// Returns null when no context SDT has that name.
		/// </summary>
		private BasedOnReference GetContextSDTFieldBasedOn(string varName, string fieldName)
		{
			var sdt = Entities.GlobalSettings.GetContextSDT(businessAnalysisView.Model, varName);
			if (sdt != null)
			{
				return GetNamedItem(sdt, fieldName)?.BasedOn;
			}
			return null;
		}

		private string FixCondition(string condition, BaseCollection<string> dateVariablesToReplaceInCondition, List<string> conditions, IEnumerable<string> queriesConditions)
		{
			// Pairs each value to rewrite with its flag parameter. Filter variables are matched by
			// name, so FromDate pairs with Use_FromDate. Context fields are matched as
			// "Var.Field", so Ctx.Date pairs with LanviRa_Context_UseDate_Ctx_Date. The dot is
			// escaped before it goes into the pattern so it matches only a literal dot.
			foreach ((string param, string useParam) in dateVariablesToReplaceInCondition.Select(d => (d, GetUsedFlagForFilter(d)))
				.Union(GetContextFields(conditions, queriesConditions).Select(p => ($"{p.variableName}.{p.fieldName}", GetUseDateParameterNameForContextField(p.variableName, p.fieldName)))))
			{
				// Rewrites are applied in this order: ".not. &X.IsEmpty()" becomes "&Use_X =
				// True", "not &X.IsEmpty()" becomes the same, and only then a bare "&X.IsEmpty()"
				// becomes "not &Use_X = True". If the bare form ran first, "not &X.IsEmpty()"
				// would turn into "not not &Use_X = True".
				condition = Regex.Replace(condition, $@"\.not\.(\s)+&{param.Replace(".", @"\.")}\.IsEmpty\(\)", $"&{useParam} = True", RegexOptions.IgnoreCase);
				condition = Regex.Replace(condition, $@"not(\s)+&{param.Replace(".", @"\.")}\.IsEmpty\(\)", $"&{useParam} = True", RegexOptions.IgnoreCase);
				condition = Regex.Replace(condition, $@"&{param.Replace(".", @"\.")}\.IsEmpty\(\)", $"not &{useParam} = True", RegexOptions.IgnoreCase);
			}

			// Remaining context references are replaced with flat parameter names, so "&Ctx.Date >
			// &X" becomes "&LanviRa_Context_Ctx_Date > &X". This runs after the flag rewrites,
			// because those look for the "&Var.Field" form.
			condition = sdtMember.Replace(condition, ContextVariableUsageEvaluator);

			return condition;
		}

		/// <summary>
		/// Callback for sdtMember.Replace. The variable name is kept as written, and the field name
		/// takes the SDT's casing, so "&amp;ctx.date" with an SDT item "Date" becomes
		/// "&amp;LanviRa_Context_ctx_Date". Matches that are not context fields are returned
		/// unchanged.
		/// </summary>
		private string ContextVariableUsageEvaluator(Match match)
		{
			string variableName = match.Groups["varName"].Value;
			string fieldName = match.Groups["fieldName"].Value;
			var field = GetContextVariableFields(variableName).FirstOrDefault(name => name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase));
			
			if (field != null)
			{
				return $"&{GetParameterNameForContextField(variableName, field)}";
			}
			else
			{
				return match.ToString();
			}
		}

		/// <summary>
		/// Names of the leaf fields that have a BasedOn in the named context SDT, or an empty
		/// sequence when no such SDT exists.
		/// </summary>
		private IEnumerable<string> GetContextVariableFields(string varName)
		{
			var sdt = Entities.GlobalSettings.GetContextSDT(businessAnalysisView.Model, varName);
			if(sdt != null)
			{
				return sdt.SDTStructure.Root.Items.Where(i => i.IsLeafItem && (i as SDTItem).BasedOn != null).Select(i => i.Name);
			}
			return System.Linq.Enumerable.Empty<string>();
		}

		/// <summary>
		/// Joins the grid conditions with every query's additional conditions, split by
		/// ConditionsHelper, and returns each (variable, field) pair once.
		/// </summary>
		private IEnumerable<(string variableName, string fieldName)> GetContextFields(IEnumerable<string> gridConditions, IEnumerable<string> queriesConditions)
		{
			List<string> allConditions = new List<string>(gridConditions);
			foreach (string conditions in queriesConditions)
			{
				allConditions.AddRange(ConditionsHelper.GetConditionList(conditions));
			}
			
			return allConditions.SelectMany(c => GetContextFieldsFromCondition(c)).Distinct();
		}

		/// <summary>
		/// Yields a pair for each "&amp;Var.Field" match that names a real context field, using the
		/// SDT's casing for the field name.
		/// </summary>
		private IEnumerable<(string variableName, string fieldName)> GetContextFieldsFromCondition(string c)
		{
			foreach (Match match in sdtMember.Matches(c))
			{
				string variableName = match.Groups["varName"].Value;
				string fieldName = match.Groups["fieldName"].Value;
				var field = GetContextVariableFields(variableName).FirstOrDefault(name => name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase));
				if (field != null)
				{

					yield return (variableName, field);
				}
			}
		}

		#region Generate Web Form

		/// <summary>
		/// Nests a multi-form, a layout form, a layout and a responsive table, with one table row
		/// per group from GetTableStructure and one cell per query item. Each close call mirrors
		/// its open call in reverse order.
		/// </summary>
		public string GetAbstractWebForm()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine(WebMultiForm.BeginMultiForm(1));
			sb.AppendLine(WebMultiForm.BeginLayoutForm(1));
			sb.Append(WebLayoutHelper.BeginLayout());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(businessAnalysisView.ResponsiveSizes, "MainBusinessAnalysisTable", "LanviRaTable_BusinessAnalysisContainer"));

			foreach (List<IBusinessAnalysisQueryItem> queryObjects in GetTableStructure())
			{
				sb.Append(WebLayoutHelper.BeginTableRow());

				foreach (var queryObject in queryObjects)
				{
					sb.Append(WebLayoutHelper.BeginTableCell());
					AppendAbstractWebForm(queryObject, sb);
					sb.Append(WebLayoutHelper.EndTableCell());
				}

				sb.AppendLine(WebLayoutHelper.EndTableRow());
			}

			sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndLayout());
			sb.AppendLine(WebMultiForm.EndLayoutForm());
			sb.AppendLine(WebMultiForm.EndMultiForm());

			return sb.ToString();
		}

		/// <summary>
		/// Groups items into rows: an item marked NewRow starts a new row unless the current row is
		/// empty, and any other item joins the current row. Items A(NewRow), B(other), C(NewRow)
		/// give [[A, B], [C]]. No items give no rows.
		/// </summary>
		private List<List<IBusinessAnalysisQueryItem>> GetTableStructure()
		{
			List<List<IBusinessAnalysisQueryItem>> result = new List<List<IBusinessAnalysisQueryItem>>();
			List<IBusinessAnalysisQueryItem> lstControlColumn = new List<IBusinessAnalysisQueryItem>();

			foreach (var queryObject in businessAnalysisView.QueryObjectItems)
			{
				if (queryObject.ComponentPosition == ComponentPosition.NewRow && lstControlColumn.Any())
				{
					result.Add(lstControlColumn);
					lstControlColumn = new List<IBusinessAnalysisQueryItem>();
				}

				lstControlColumn.Add(queryObject);
			}

			if (lstControlColumn.Any())
			{
				result.Add(lstControlColumn);
			}

			return result;
		}

		/// <summary>
		/// Each item becomes a container user control named QueryContainer_{Code} with Title,
		/// Collapsible and Open, where Open is the opposite of StartCollapsed. Its "Content" slot
		/// holds a table with one cell containing QueryViewer_{Code}, whose Parameters property is
		/// bound to &amp;Parameters.
		/// </summary>
		private void AppendAbstractWebForm(IBusinessAnalysisQueryItem queryObject, StringBuilder sb)
		{
			Dictionary<string, object> parms = new Dictionary<string, object>
			{
				{ "Title", queryObject.Title },
				{ "Collapsible", queryObject.Collapsible },
				{ "Open", !(queryObject.StartCollapsed) }
			};
			sb.Append(WebLayoutHelper.BeginUserControl(queryObject.QueryObject.Model, QueryContainerControlName(queryObject), Entities.SELDAZOGeneralSettings.Get(queryObject.QueryObject.Model).ComponentUserControlName, parms));

			sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(QueryContainerControlName(queryObject), "Content", "LanviRaTable_TabularContentContainer"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			Dictionary<string, object> parm = new Dictionary<string, object>()
			{
				{ "Parameters", "&Parameters" }
			};
			sb.Append(WebLayoutHelper.UserControl(queryObject.QueryObject.Model, QueryViewerControlName(queryObject), "QueryViewer", parm));

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			sb.Append(WebLayoutHelper.EndUserControl());
		}

		#endregion

		#region Generate Events

		/// <summary>
		/// Emits the Start event: context loading, an optional authorization check, per-item setup,
		/// the filling of &amp;Parameters, and viewer assignment. A collapsed item is assigned its
		/// query in Start only if it is already visible and open. Otherwise its OnOpen event
		/// assigns it once, guarded by the item's _Loaded variable.
		/// </summary>
		public string GetEvents(KBModel model)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Event Start");

			Helpers.Helpers.ContextHelper.ContextLoadCode(sb, businessAnalysisView.Model);

			if (businessAnalysisView.HasSecurity)
			{
				sb.AppendLine("If not " + CheckSecurityCode());
				sb.AppendLine("K2BNotAuthorized(" + SecurityParameters() + ")");
				sb.AppendLine("EndIf");
			}

			foreach (IBusinessAnalysisQueryItem businessAnalysisItem in businessAnalysisView.QueryObjectItems)
			{
				AppendInitializationCode(businessAnalysisItem, sb);
			}

			// &Parameters is recreated before any entries are added, so each Start builds the full
			// list again.
			sb.AppendLine("&Parameters = new()");
			foreach (var att in businessAnalysisView.AttributesParameters.Select(x => Artech.Genexus.Common.Objects.Attribute.Get(model, x)))
			{
				if (att != null)
				{
					// Non-string attributes are sent as text through ToString(), and string
					// attributes as they are.
					if (!att.Type.IsStringDataType())
					{
						AddParameter(sb, att.Name, string.Format("&{0}.ToString()", att.Name));
					}
					else
					{
						AddParameter(sb, att.Name, string.Format("&{0}", att.Name));
					}
				}
			}

			if (businessAnalysisView.GetFilterContext()?.Filters?.IncludeGenericFilter == true)
			{
				AddParameter(sb, businessAnalysisView.GetFilterContext()?.Filters?.GenericFilterVariableName, $"&{businessAnalysisView.GetFilterContext()?.Filters?.GenericFilterVariableName}");

				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, model, businessAnalysisView.GetFilterContext()?.Filters?.GenericFilterVariableName, businessAnalysisView.GetFilterContext()?.Filters?.GenericFilterConditionAttributes);
				foreach (VariableDefinition enumeratedDomainVariable in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(model, businessAnalysisView.GetFilterContext()?.Filters?.GenericFilterVariableName, businessAnalysisView.GetFilterContext()?.Filters?.GenericFilterConditionAttributes).Where(i=>i.IsCollection))
				{
					AddParameter(sb, enumeratedDomainVariable.NameNoAmp, $"{enumeratedDomainVariable.Name}.ToJson()");
				}
			}

			if (businessAnalysisView.GetFilterContext()?.Filters?.GetAllFilters() != null)
			{
				foreach (IFilterAttribute filterAtt in businessAnalysisView.GetFilterContext().Filters.GetAllFilters())
				{
					//In GeneXus 16 Actual Test if a filter is collection or not was done within the filter type.
					//Now it is done with a CollectionAttribute field. thus the first condition.
					if (filterAtt.IsCollection)
					{
						this.AddMultipleFilterToQuery(sb, filterAtt);
					}
					else
					{
						switch (filterAtt.FilterType)
						{
							case FilterType.Standard:
								// Time-based and string standard filters send their value and a
								// Use_ flag; other types are sent as text through ToString().
								if (UseVariableRequired(filterAtt.TypedObject.Type))
								{
									AddParametersForFiltersRequiringUsedFlag(sb, filterAtt.Name);
								}
								else if (!filterAtt.TypedObject.Type.IsStringDataType())
								{
									AddParameter(sb, filterAtt.Name, $"&{filterAtt.Name}.ToString()");
								}
								else
								{
									AddParameter(sb, filterAtt.Name, $"&{filterAtt.Name}");
								}
								break;

							case FilterType.StringSearch:
								AddStringSearchFilterToQuery(sb, filterAtt, model);
								break;

							case FilterType.Multiple:
								this.AddMultipleFilterToQuery(sb, filterAtt);
								break;

							case FilterType.DateRange:
								this.AddDateRangeFilterToQuery(sb, filterAtt);
								break;

							case FilterType.NumericRange:
								this.AddNumericRangeFilterToQuery(sb, filterAtt);
								break;
						}
					}
				}
			}

			// Context fields are found with the same grid and additional conditions that
			// UpdateQueries uses, so each parameter sent here exists on the query.
			foreach (var field in GetContextFields(businessAnalysisView.GetFilterContext().AllContextConditions, businessAnalysisView.QueryObjectItems.Select(s => s.AdditionalConditions)))
			{
				var type = GetContextSDTFieldType(field.variableName, field.fieldName);
				string attName = GetParameterNameForContextField(field.variableName, field.fieldName);
				string attMemberReference = $"{field.variableName}.{field.fieldName}";

				if (UseVariableRequired(type))
				{
					string useDateVariable = GetUseDateParameterNameForContextField(field.variableName,field.fieldName);
					// The value is sent only when the field is not empty, and the UseDate flag
					// tells the query whether to apply the condition.
					sb.AppendLine($"If not &{attMemberReference}.IsEmpty()");
					AddParameter(sb, attName, $"&{attMemberReference}.ToString()");
					AddParameter(sb, useDateVariable, "!\"True\"");
					sb.AppendLine("Else");
					AddParameter(sb, useDateVariable, "!\"False\"");
					sb.AppendLine("EndIf");
				}
				else if (!type.IsStringDataType())
				{
					AddParameter(sb, attName, $"&{attMemberReference}.ToString()");
				}
				else
				{
					AddParameter(sb, attName, $"&{attMemberReference}");
				}
			}

			foreach (IBusinessAnalysisQueryItem businessAnalysisItem in businessAnalysisView.QueryObjectItems)
			{
				// A collapsed section that is not open yet is skipped here and loaded by its
				// OnOpen event.
				if (ShouldGenerateCollapsibleSection(businessAnalysisItem) && businessAnalysisItem.StartCollapsed)
				{
					sb.AppendLine(string.Format("If {0}.Visible and {0}.Open", QueryContainerControlName(businessAnalysisItem)));
					AssignQueryObject(businessAnalysisItem, sb);
					sb.AppendLine(string.Format("&{0}=True", IsQueryLoaded(businessAnalysisItem)));
					sb.AppendLine("EndIf");
				}
				else
				{
					AssignQueryObject(businessAnalysisItem, sb);
				}
			}

			sb.AppendLine("EndEvent");

			// Every collapsible section gets an OnOpen event. Only those that start collapsed load
			// their query there, once, and the rest get an empty event.
			foreach (IBusinessAnalysisQueryItem businessAnalysisItem in businessAnalysisView.QueryObjectItems)
			{
				if (ShouldGenerateCollapsibleSection(businessAnalysisItem))
				{
					sb.AppendLine(string.Format("Event {0}.OnOpen", QueryContainerControlName(businessAnalysisItem)));
					if (businessAnalysisItem.StartCollapsed)
					{
						sb.AppendLine(string.Format("If not &{0}", IsQueryLoaded(businessAnalysisItem)));
						AssignQueryObject(businessAnalysisItem, sb);
						sb.AppendLine(string.Format("&{0} = True", IsQueryLoaded(businessAnalysisItem)));
						sb.AppendLine("EndIf");
					}
					sb.AppendLine("EndEvent");
				}
			}

			// The generated text is passed through EventCodeIndenter before it is returned.
			return EventCodeIndenter.IndentEventCode(sb.ToString());
		}

		/// <summary>
		/// Builds a single "parm(In:&amp;A, In:&amp;B, ...);" rule listing attributes, then
		/// filters, then the generic filter, or an empty string when there are none.
		/// Multiple-selection filters are listed by their JSON collection variable.
		/// </summary>
		public string GetRules()
		{
			BaseCollection<string> parms = new BaseCollection<string>();

			parms.AddRange(businessAnalysisView.AttributesParameters.Select(x => "In:&" + x));

			this.AddFilterRelatedParameters("In:", parms, true);

			StringBuilder sb = new StringBuilder();

			if (parms.Count > 0)
			{
				sb.AppendLine(string.Format("parm({0});", string.Join(", ", parms.ToArray())));
			}

			return EventCodeIndenter.IndentEventCode(sb.ToString());
		}

		/// <summary>
		/// Adds prefixed entries: multiple or collection filters add the JSON or selected-items
		/// variable depending on the flag, range filters add their From and To variables, and other
		/// filters add FieldName as it stands, with no "&amp;" added here. The generic filter
		/// variable comes last.
		/// </summary>
		private void AddFilterRelatedParameters(string prefix, IBaseCollection<string> result, bool addJsonForMultipleSelectionVariables)
		{
			if (businessAnalysisView.GetFilterContext()?.Filters?.GetAllFilters() != null)
			{
				foreach (IFilterAttribute filterAtt in businessAnalysisView.GetFilterContext().Filters.GetAllFilters())
				{
					if (filterAtt.FilterType == FilterType.Multiple || filterAtt.IsCollection)
					{
						if (addJsonForMultipleSelectionVariables)
						{
							result.Add(string.Format("{0}&{1}", prefix, FilterHelper.MultipleFilterReportJSonCollectionVariable(filterAtt.Name)));
						}
						else
						{
							result.Add(string.Format("{0}&{1}", prefix, filterAtt.GetMultipleFilterSelectedItemsCollectionVariableName()));
						}
					}
					else if (filterAtt.FilterType == FilterType.DateRange || filterAtt.FilterType == FilterType.NumericRange)
					{
						result.Add(string.Format("{0}&{1}", prefix, FilterHelper.GetRangeFromVariableName(filterAtt.Name)));
						result.Add(string.Format("{0}&{1}", prefix, FilterHelper.GetRangeToVariableName(filterAtt.Name)));
					}
					else
					{
						result.Add(string.Format("{0}{1}", prefix, filterAtt.FieldName));
					}
				}
			}

			if (businessAnalysisView.GetFilterContext()?.Filters?.IncludeGenericFilter == true)
			{
				result.Add(prefix + "&" + this.businessAnalysisView.GetFilterContext()?.Filters?.GenericFilterVariableName);
			}
		}

		/// <summary>
		/// Sets the container's icon link when an icon is given, and closes a collapsible section
		/// that starts collapsed.
		/// </summary>
		private void AppendInitializationCode(IBusinessAnalysisQueryItem queryObject, StringBuilder sb)
		{
			if (queryObject.Icon != null)
			{
				sb.AppendLine(string.Format("{0}.{1} = {2}.Link()", QueryContainerControlName(queryObject), "Icon", queryObject.Icon.QualifiedName));
			}

			if (ShouldGenerateCollapsibleSection(queryObject) && queryObject.StartCollapsed)
			{
				sb.AppendLine(string.Format("{0}.Open = False", QueryContainerControlName(queryObject)));
			}
		}

		/// <summary>
		/// A section can collapse only when it has a title and is marked collapsible.
		/// </summary>
		private static bool ShouldGenerateCollapsibleSection(IBusinessAnalysisQueryItem queryObject) => !string.IsNullOrEmpty(queryObject.Title) && queryObject.Collapsible;

		/// <summary>
		/// Container control name; the same name is used in the form, the initialization code and
		/// the OnOpen event, so they must stay in step.
		/// </summary>
		private static string QueryContainerControlName(IBusinessAnalysisQueryItem queryObject) => string.Format("QueryContainer_{0}", queryObject.Code);

		static string CollapsibleImageControlName(IBusinessAnalysisQueryItem queryObject) => string.Format("CollapsibleImage_{0}", queryObject.Code);

		static string ResponsiveTableMainContainerControlName(IBusinessAnalysisQueryItem queryObject) => string.Format("ResponsiveTable_MainContainer_{0}", queryObject.Code);

		/// <summary>
		/// Name of the boolean variable that records whether a collapsed item's query was assigned;
		/// GetVariablesDefinition declares it for the same items.
		/// </summary>
		private static string IsQueryLoaded(IBusinessAnalysisQueryItem queryObject) => string.Format("{0}_Loaded", queryObject.Code);

		/// <summary>
		/// Viewer control name, shared by the form and AssignQueryObject.
		/// </summary>
		private static string QueryViewerControlName(IBusinessAnalysisQueryItem queryObject) => string.Format("QueryViewer_{0}", queryObject.Code);

		/// <summary>
		/// Authorization test expression used in the Start event; its arguments come from
		/// SecurityParameters.
		/// </summary>
		public string CheckSecurityCode() => string.Format("K2BIsAuthorizedActivityName({0})", SecurityParameters());

		/// <summary>
		/// Five arguments in order: entity name, transaction name, a member of
		/// K2BStandardActivityType, user activity and generated object name. Every argument except
		/// the activity type is quoted as a literal string.
		/// </summary>
		private string SecurityParameters()
		{
			return string.Format("!\"{0}\", !\"{1}\", K2BStandardActivityType.{2}, !\"{3}\", !\"{4}\"",
								 businessAnalysisView.EntityName,
								 businessAnalysisView.TransactionName,
								 businessAnalysisView.StandardActivityType,
								 businessAnalysisView.UserActivity,
								 businessAnalysisView.GeneratedObjectName) ;
		}

		/// <summary>
		/// Emits four lines that create a parameter, set its quoted Name, set its Value and add it
		/// to &amp;Parameters. The value is inserted verbatim, so callers pass a complete
		/// expression such as "&amp;A.ToString()".
		/// </summary>
		private void AddParameter(StringBuilder sb, string name, string value)
		{
			sb.AppendLine("&Parameter = new()");
			sb.AppendLine("&Parameter.Name= !\"" + name + "\"");
			sb.AppendLine("&Parameter.Value= " + value);
			sb.AppendLine("&Parameters.Add(&Parameter)");
		}

		/// <summary>
		/// For name "X" this emits: if &amp;X is not empty, send X and Use_X = "True", else send
		/// only Use_X = "False". The query then tests the flag instead of an empty value.
		/// </summary>
		private void AddParametersForFiltersRequiringUsedFlag(StringBuilder sb, string name)
		{
			sb.AppendLine($"If not &{name}.IsEmpty()");
			AddParameter(sb, name, $"&{name}.ToString()");
			AddParameter(sb, GetUsedFlagForFilter(name), $"!\"{Boolean.TrueString}\"");
			sb.AppendLine("Else");
			AddParameter(sb, GetUsedFlagForFilter(name), $"!\"{Boolean.FalseString}\"");
			sb.AppendLine("EndIf");
		}

		/// <summary>
		/// Event side of a date range: each bound is sent with its own Use_ flag, matching the two
		/// flags AddDateRangeFilterToQuery creates.
		/// </summary>
		private void AddDateRangeFilterToQuery(StringBuilder sb, IFilterAttribute filterAtt)
		{
			AddParametersForFiltersRequiringUsedFlag(sb, FilterHelper.GetRangeFromVariableName(filterAtt.Name));
			AddParametersForFiltersRequiringUsedFlag(sb, FilterHelper.GetRangeToVariableName(filterAtt.Name));
		}

		private void AssignQueryObject(IBusinessAnalysisQueryItem queryObject, StringBuilder sb)
		{
			// Points the viewer at the query by its module-qualified name.
			sb.AppendLine(QueryViewerControlName(queryObject) + ".ObjectName = !\"" + queryObject.QueryObject.QualifiedNameString + "\"");
		}

		/// <summary>
		/// A date range entered manually in one field, either because the range is Manual or
		/// because it includes a manual option, is filtered by Date. Every other filter uses its
		/// own granularity.
		/// </summary>
		private static DateTimeFilterGranularity_Enum DateTimeFilterGranularity(IFilterAttribute filter)
		{
			if (filter.FilterType == FilterType.DateRange && (filter.DateRangeType == DateRangeType_Enum.Manual || filter.DateRangeIncludeManualOption) && filter.DateRangeManualInputType == DateRangeManualInputType_Enum.OneField)
			{
				return DateTimeFilterGranularity_Enum.Date;
			}
			return filter.DateTimeFilterGranularity;
		}

		/// <summary>
		/// Yields, in order: filter variables, one variable for each attribute parameter found in
		/// the model (unknown names are skipped), the Parameters and Parameter SDT variables used
		/// by GetEvents, a _Loaded flag for each collapsed item, and the context variables.
		/// </summary>
		public IEnumerable<VariableDefinition> GetVariablesDefinition(bool isGeneratingSecondaryGrid, KBModel model)
		{
			foreach (var filter in FilterHelper.DefineFiltersForReports(this.businessAnalysisView.GetFilterContext()?.Filters, model))
			{
				yield return filter;
			}

			foreach (string attName in businessAnalysisView.AttributesParameters)
			{
				var att = Artech.Genexus.Common.Objects.Attribute.Get(model, attName);
				if (att != null)
				{
					var variableAtt = new VariableDefinition(attName, att);

					yield return variableAtt;
				}
			}

			yield return new VariableDefinition("Parameters") { SdtType = "QueryViewerParameters" };
			yield return new VariableDefinition("Parameter") { SdtType = "QueryViewerParameters.Parameter" };

			foreach (IBusinessAnalysisQueryItem businessAnalysisItem in businessAnalysisView.QueryObjectItems)
			{
				if (ShouldGenerateCollapsibleSection(businessAnalysisItem) && businessAnalysisItem.StartCollapsed)
				{
					yield return new VariableDefinition(IsQueryLoaded(businessAnalysisItem), Artech.Genexus.Common.eDBType.BOOLEAN);
				}
			}

			foreach (var varDef in VariableDefinitionHelper.DefineContextVariables(businessAnalysisView.Model))
			{
				yield return varDef;
			}
		}

		/// <summary>
		/// For a data provider that outputs a collection this returns "Sdt.ItemName, Module";
		/// otherwise it returns "Sdt, QualifiedName".
		/// </summary>
		private string GetDataProviderSdtItemTypeName(Artech.Genexus.Common.Objects.DataProvider dp)
		{
			var sdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dp.Model) as Artech.Genexus.Common.Objects.SDT;
			if (dp.GetPropertyValue<bool>("OutputCollection"))
			{
				return $"{sdt.Name}.{sdt.SDTStructure.Root.CollectionItemName}, {sdt.Module.QualifiedNameString}";
			}
			else
			{
				return $"{sdt.Name}, {sdt.QualifiedNameString}";
			}
		}

		#endregion

		#region ReutilizableCode

		/// <summary>
		/// Emits an If block that creates the component when the view selector variable equals
		/// viewCode. The grid's security check is added to the same condition when the grid has
		/// security.
		/// </summary>
		public static void GridRefreshCode(IBusinessAnalysisView businessAnalysisView, IGridElementContent gridView, string viewSelectorVariable, string viewCode, ISecurity security, StringBuilder sb)
		{
			sb.Append("If &" + viewSelectorVariable + " = !\"" + viewCode + "\"");
			if (gridView.HasSecurity)
			{
				sb.Append(" and " + Security.CheckSecurityCode(security));
			}
			sb.AppendLine();
			AddCreateBusinessAnalysisViewComponentCode(businessAnalysisView, sb);
			sb.AppendLine("EndIf");
		}

		public static void AddCreateBusinessAnalysisViewComponentCode(IBusinessAnalysisView businessAnalysis, StringBuilder sb)
		{
			// Emits "Control.Object = Qualified.Name.Create(args)", naming the component the same
			// way ComponentObject does.
			sb.AppendLine(businessAnalysis.WebComponentControlName + ".Object = " + ComponentObject.QualifiedName(businessAnalysis) + ".Create(" + GetBusinessAnalysisComponentArguments(businessAnalysis) + ")");
		}

		/// <summary>
		/// Lists the Create arguments as attributes, then filters, then the generic filter, the
		/// same order in which GetRules lists the parameters. Returns an empty string when there
		/// are none.
		/// </summary>
		private static string GetBusinessAnalysisComponentArguments(IBusinessAnalysisView businessAnalysis)
		{
			BaseCollection<string> parms = new BaseCollection<string>();

			parms.AddRange(businessAnalysis.AttributesParameters.Select(x => "&" + x));

			if (businessAnalysis.GetFilterContext()?.Filters?.GetAllFilters() != null)
			{
				FilterHelper.AddFilterRelatedArguments(businessAnalysis.GetFilterContext().Filters.GetAllFilters(), parms, false);
			}

			if (businessAnalysis.GetFilterContext()?.Filters?.IncludeGenericFilter == true)
			{
				parms.Add("&" + businessAnalysis.GetFilterContext()?.Filters.GenericFilterVariableName);
			}

			if (parms.Count > 0)
			{
				return string.Join(", ", parms.ToArray());
			}

			return string.Empty;
		}

		#endregion
	}
}
