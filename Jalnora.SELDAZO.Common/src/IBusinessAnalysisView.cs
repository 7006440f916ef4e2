/*
 * Exposes what a business analysis view provides: model and form, filter context, update policy,
 * responsive sizes, query items, attribute parameters, security and entity, transaction and
 * activity naming. Filters reach the view through IFilterAttribute.BusinessAnalysisView, and the
 * view reaches filters through GetFilterContext().Filters.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using Artech.Common.Helpers.Structure;
using Artech.GXplorer.Common.Objects;

namespace Jalnora.SELDAZO.Common
{
	public interface IBusinessAnalysisView
	{
		/// <summary>
		/// IForm also has a Model; nothing here ties the two together.
		/// </summary>
		KBModel Model { get; }
		IForm Form { get; }
		IFilterContext GetFilterContext();
		BusinessAnalysisQueryUpdatePolicy UpdatePolicy { get; }
		string GeneratedObjectName { get; }
		ResponsiveSizes ResponsiveSizes { get; }
		IEnumerable<IBusinessAnalysisQueryItem> QueryObjectItems { get; }
		IEnumerable<string> AttributesParameters { get; }
		bool HasSecurity { get; }
		string EntityName { get; }
		string TransactionName { get; }
		StandardActivityType StandardActivityType { get; }
		string UserActivity { get; }
		string WebComponentControlName { get; }
	}
}
