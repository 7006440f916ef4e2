/*
 * Produces GeneXus source text for the searchable-transaction feature: variable declarations, a
 * Parm rule, a Start event and the statements that fill a search result, all derived from the
 * bound Transaction, its primary key and the search-result properties. It also exposes
 * transaction-level property values read through property definitions, and it computes this
 * element's 1-based position among same-type siblings for path building. The variable-name
 * constants are shared, so the text from GenerateGetSearchDataEvents only works together with the
 * declarations from GenerateGetSearchDataVariables. Almost every member dereferences Transaction,
 * so it must be set or resolvable through its stored reference before these are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.GarroTix.Helpers.Transaction.UpdateTransaction;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using LanviRa.Utils;
using Messages = LanviRa.Resources.Messages;

namespace GarmeLin.GarroTix
{
	public partial class TransactionElement : IGetSettingsThemeElement
	{
		#region Constants
		
		/// <summary>
		/// These names appear both in the declarations built by GenerateGetSearchDataVariables and
		/// in the statements built by GenerateGetSearchDataEvents; renaming one side without the
		/// other leaves generated code pointing at undeclared variables.
		/// </summary>
		private const string SearchCriteriaVarName = "SearchCriteria";
		private const string SearchResultTitleVarName = "SearchResultTitle";
		private const string SearchResultDescriptionVarName = "SearchResultDescription";
		private const string SearchResultImageVarName = "SearchResultImage";
		private const string SearchResultVarName = "SearchResult";

		#endregion

		#region Traits/Properties

		public bool GeneratedSecurity => Jalnora.SELDAZO.Common.PropertyDefinitions.SecurityTrnProperty.Instance.GetValue(this.Transaction);
		/// <summary>
		/// Reads the same property as GeneratedSecurity, so both always return the same value.
		/// </summary>
		public bool HasSecurity => Jalnora.SELDAZO.Common.PropertyDefinitions.SecurityTrnProperty.Instance.GetValue(this.Transaction);
		public string EntitySecurityName => Jalnora.SELDAZO.Common.PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(this.Transaction);
		public string UserActivityInsert => Jalnora.SELDAZO.Common.PropertyDefinitions.InsertUserActivityProperty.Instance.GetValue(this.Transaction);
		public string UserActivityUpdate => Jalnora.SELDAZO.Common.PropertyDefinitions.UpdateUserActivityProperty.Instance.GetValue(this.Transaction);
		public string UserActivityDelete => Jalnora.SELDAZO.Common.PropertyDefinitions.DeleteUserActivityProperty.Instance.GetValue(this.Transaction);
		public string UserActivityDisplay => Jalnora.SELDAZO.Common.PropertyDefinitions.DisplayUserActivityProperty.Instance.GetValue(this.Transaction);
		public string UserActivityList => Jalnora.SELDAZO.Common.PropertyDefinitions.ListUserActivityProperty.Instance.GetValue(this.Transaction);

		public BaseContent BaseContentHelper { get; set; }

		public bool AddedByPrepare { get; set; } = false;
		/// <summary>
		/// Combines ElementName with the index that Parent reports for this element; ElementName
		/// stays "&lt;Unknown&gt;" until LoadFrom has run.
		/// </summary>
		public string InternalPatternInstancePartPath => $"/{ElementName}[{Parent.GetChildIndex(this)}]";

		/// <summary>
		/// Returns the 1-based position among siblings of the same type, so the second
		/// EntityManagerElement gives 2. An element not in the list gets IndexOf -1, hence 0. Each
		/// call rebuilds the filtered list through EntityManagers or WorkWiths. Any other element
		/// type throws.
		/// </summary>
		public int GetChildIndex(IGarroTixInstanceElement instanceElement)
		{
			if (instanceElement is EntityManagerElement)
			{
				return EntityManagers.IndexOf(instanceElement as EntityManagerElement) + 1;
			}

			if (instanceElement is WorkWithElement)
			{
				return WorkWiths.IndexOf(instanceElement as WorkWithElement) + 1;
			}

			throw new PatternApplicationException("Type Error");
		}

		public bool IsSearchableTransaction
		{
			get
			{
				// Both conditions must hold: the Searchable flag alone is not enough unless the
				// transaction is also a business component.
				return Searchable && Transaction.IsBusinessComponent;
			}
		}

		/// <summary>
		/// Substitutes the transaction name into the configured pattern, e.g.
		/// "Search&lt;TrnName&gt;" with transaction "Customer" gives "SearchCustomer".
		/// </summary>
		public string SearchViewerObjectName => Instance.Settings.Objects.SearchViewer.Replace("<TrnName>", this.Transaction.Name);
		public string SearchGetDataObjectName => Instance.Settings.Objects.SearchGetDataProcedure.Replace("<TrnName>", this.Transaction.Name);

		public string GenerateSearchViewerVariablesCode()
		{
			List<string> variables = new List<string>();
			// Activity-log variables come first, then one variable per primary-key attribute based
			// on that attribute; the entries are joined by newlines.
			foreach (VariableDefinition variable in ActivityLog.Variables(ActivityLogValue))
			{
				variables.Add(Artech.Genexus.Common.Helpers.Variables.Sdt(variable.NameNoAmp, variable.Datatype));
			}

			variables.AddRange(this.Transaction.Structure.Root.PrimaryKey.ConvertAll(trnAtt => Artech.Genexus.Common.Helpers.Variables.BasedOnAttribute(trnAtt.Name, (Artech.Genexus.Common.Objects.Attribute)trnAtt)));
			
            return String.Join(Environment.NewLine, variables);
		}

		public string GenerateSearchViewerRulesCode()
		{
			// For a key of CustomerId and OrderId this yields "Parm(In:&CustomerId,In:&OrderId);".
			return "Parm(" + String.Join(",", Transaction.Structure.Root.PrimaryKey.ConvertAll(trnAtt => String.Format("In:&{0}", trnAtt.Name)).ToArray()) + ");";
		}

		public string GenerateSearchViewerEventCode()
		{
			StringBuilder sb = new StringBuilder();
			
			sb.AppendLine("Event Start");
			// With security on, the entity-manager call is wrapped in an authorization If whose
			// Else branch logs the unauthorized access and calls K2BNotAuthorized. Without
			// security, the call is emitted unconditionally.
			if (GeneratedSecurity)
			{
				sb.AppendLine("If K2BIsAuthorizedActivityName.Udp(!\"" + EntitySecurityName + "\",!\"" + TransactionName + "\", K2BStandardActivityType.Display, &Pgmname,  !\"" + UserActivityList + "\")");
			}
			if (EntityManagers.Count > 0)
			{
				var entityManager = EntityManagers[0];
				// Only the first entity manager is used. Its argument list is rewritten so &Mode
				// becomes display mode and &Tab.Code becomes an empty string.
				sb.AppendLine(entityManager.ObjectName + ".Call(" + entityManager.ArgumentsHelper.GenerateArguments(true).Replace("&Mode", "K2BTrnMode.Display").Replace("&Tab.Code", "!\"\"") + ")");
			}
			if (GeneratedSecurity)
			{
				sb.AppendLine("Else");
				string getPermissionMethodName = $"{ActivityLog.GetPermissionFromActivityElementsName}(!\"{EntitySecurityName}\", !\"{TransactionName}\", K2BStandardActivityType.Display, &userActivityType, &PgmName)";
				ActivityLog.LogUnauthorizedObjectAccess(this.ActivityLogClass,
														this.ActivityLogValue,
														this.ActivityLogDefaultItems,
														this.ActivityLogItemsCollection,
														Transaction,
														getPermissionMethodName,
														sb);
				sb.AppendLine("K2BNotAuthorized.Call(!\"" + EntitySecurityName + "\",!\"" + TransactionName + "\", K2BStandardActivityType.Display, &Pgmname,  !\"" + UserActivityList + "\")");

				sb.AppendLine("Endif");
			}
			sb.AppendLine("EndEvent");
			
            return sb.ToString();
		}

		public string GenerateGetSearchDataEvents()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine($"&{this.GetBusinessComponentVariableName()}.Load(&{SearchResultVarName})");
			// String-typed title attributes are assigned directly and other types go through
			// ToString(). Without a title attribute, the transaction name is used as a literal and
			// a warning is written to the output.
			if (SearchResultTitle != null)
			{
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(SearchResultTitle.Type))
				{
					sb.AppendLine($"&{SearchResultTitleVarName} = &{this.GetBusinessComponentVariableName()}.{SearchResultTitle.Name}");
				}
				else
				{
					sb.AppendLine($"&{SearchResultTitleVarName} = &{this.GetBusinessComponentVariableName()}.{SearchResultTitle.Name}.ToString()");
				}
			}
			else
			{
				sb.AppendLine($"&{SearchResultTitleVarName} = \"{this.Transaction.Name}\"");
				Artech.Architecture.Common.Services.CommonServices.Output.AddWarningLine(string.Format(Messages.EntityServicesTransactionSearchableWithNoDA, this.Transaction.Name));
			}

			// Decides where the result image comes from. If the attribute is set,
			// imageAttMatchExpr is true for ObjectOnly, and for PreferObject only when no entity
			// image exists. If the entity image is set, entImageMatchExpr is true for EntityOnly,
			// and for PreferObject only when no attribute exists. For example, ObjectOnly with no
			// attribute matches neither and falls through to SetEmpty.
			bool imageAttMatchExpr = SearchResultDisplayedImage == "ObjectOnly" && SearchResultImageAttribute != null || SearchResultDisplayedImage == "PreferObject" && SearchResultImageAttribute != null && Parent.EntityImage == null;
			bool entImageMatchExpr = SearchResultDisplayedImage == "EntityOnly" && Parent.EntityImage != null || SearchResultDisplayedImage == "PreferObject" && SearchResultImageAttribute == null && Parent.EntityImage != null;

			// PreferObject with both sources available defers the choice to run time: the entity
			// image is used when the attribute value is empty or null.
			if (SearchResultDisplayedImage == "PreferObject" && SearchResultImageAttribute != null && Parent.EntityImage != null)
			{
				sb.AppendLine($"If &{this.GetBusinessComponentVariableName()}.{SearchResultImageAttribute.Name}.IsEmpty() or &{this.GetBusinessComponentVariableName()}.{SearchResultImageAttribute.Name}.IsNull()");
				sb.AppendLine($"\t&{SearchResultImageVarName}.FromImage({Parent.EntityImage.Name})");
				sb.AppendLine($"Else");
				sb.AppendLine($"\t&{SearchResultImageVarName} = &{this.GetBusinessComponentVariableName()}.{SearchResultImageAttribute.Name}");
				sb.AppendLine($"EndIf");
			}
			else if (imageAttMatchExpr)
			{
				sb.AppendLine($"&{SearchResultImageVarName} = &{this.GetBusinessComponentVariableName()}.{SearchResultImageAttribute.Name}");
			}
			else if (entImageMatchExpr)
			{
				sb.AppendLine($"&{SearchResultImageVarName}.FromImage({Parent.EntityImage.Name})");
			}
			else
			{
				sb.AppendLine($"&{SearchResultImageVarName}.SetEmpty()");
			}
			
            // The HTML preview takes precedence over a configured description attribute; the
            // attribute is used only when the preview is switched off.
            if (ShowBCHTMLPreviewAsResultDescription)
			{
				sb.AppendLine($"&{SearchResultDescriptionVarName} = TextSearch.HTMLPreview(&{this.GetBusinessComponentVariableName()},&{SearchCriteriaVarName},'HTML','<span class=\"LanviRaSearchResultHighlight\"> ','</span>',200,1)");
			}
			else if (SearchResultDescription != null)
			{
				sb.AppendLine($"&{SearchResultDescriptionVarName} = &{this.GetBusinessComponentVariableName()}.{SearchResultDescription.Name}");
			}
			else
			{
				sb.AppendLine($"&{SearchResultDescriptionVarName}.SetEmpty()");
			}
			
            return sb.ToString();	
		}
		
		private string GetBusinessComponentVariableName()
		{
			// For transaction "Customer" this gives "BC_Customer". The events, the declarations
			// and the Load call must all use this same name.
			return $"BC_{Transaction.Name}";
		}

		public string GenerateGetSearchDataVariables()
		{
			StringBuilder sb = new StringBuilder();
			// Declares every variable the search-data events read or assign; the search criteria
			// is a VARCHAR of length 150.
			sb.Append(Artech.Genexus.Common.Helpers.Variables.BasedOnDomain(SearchResultTitleVarName, "K2BDescription"));
			sb.Append(Artech.Genexus.Common.Helpers.Variables.BasedOnDomain(SearchResultDescriptionVarName, "K2BSesData"));
			sb.Append(Artech.Genexus.Common.Helpers.Variables.Extended(SearchResultImageVarName, SearchResultImageVarName, "Image"));
			sb.Append(Artech.Genexus.Common.Helpers.Variables.Extended(SearchResultVarName, "SearchResultItem", "SearchResultItem"));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.VariablesHelper.BusinessComponent(GetBusinessComponentVariableName(), this.Transaction));
			sb.Append(Artech.Genexus.Common.Helpers.Variables.Basic(SearchCriteriaVarName, SearchCriteriaVarName, eDBType.VARCHAR, 150));
			
            return sb.ToString();	
		}
		#endregion
	}
}
