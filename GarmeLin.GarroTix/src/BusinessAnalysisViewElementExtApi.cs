/*
 * Exposes a business analysis view element to the grid, security and query-update machinery by
 * implementing their interfaces over its own settings and its parent grid. Most generated content
 * (events, rules, form, variables) comes from one lazily created BusinessAnalysisView helper,
 * while the web form markup is built here. The security fields are filled only when the element is
 * loaded from its pattern element. Until then they keep their defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns.Definition;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using LanviRa.Utils;
using Artech.Packages.Patterns;
using StandardActivityType = Jalnora.SELDAZO.Common.StandardActivityType;

namespace GarmeLin.GarroTix
{
	public partial class BusinessAnalysisViewElement : ISetProperties, IGridElementContent, IBusinessAnalysisView, ISecurity
	{
		#region SetProperties related members

		/// <summary>
		/// These stay at their defaults (no security, null names, Unknown activity) until loading
		/// reads them from the element's attributes.
		/// </summary>
		private bool _hasSecurity = false;
		private string _entityName = null;
		private string _transactionName = null;
		private string _userActivity = null;
		private StandardActivityType _standardActivityType = StandardActivityType.Unknown;

		public bool HasSecurity => _hasSecurity;

		public string EntityName => _entityName;

		public string TransactionName => _transactionName;

		public string UserActivity => _userActivity;

		/// <summary>
		/// Get the Standard Activity Type (Insert or Update). If can't determine, return Unknown.
		/// </summary>
		public StandardActivityType StandardActivityType => _standardActivityType;

		/// <summary>
		/// A fresh BusinessAnalysisView is built here instead of the cached one, and its queries
		/// are updated against the instance's model.
		/// </summary>
		public void UpdateParametersAndConditions()
		{
			BusinessAnalysisView businessAnalysisView = new BusinessAnalysisView(this);
			businessAnalysisView.UpdateQueries(this.Instance.Model);
		}

		#endregion

		/// <summary>
		/// Both casts go through Parent, so the parent must be a WorkWithElement that also
		/// implements IGridElement, or an InvalidCastException is thrown.
		/// </summary>
		private WorkWithElement RootNode => (WorkWithElement) this.GridNode;

		private IGridElement GridNode => (IGridElement) this.Parent;

		KBModel IBusinessAnalysisView.Model => Instance.Model;

		IForm IBusinessAnalysisView.Form => ((IGrid) Parent).Form;

		public IFilterContext GetFilterContext() => (IGrid) Parent;

		/// <summary>
		/// The stored string is parsed case-sensitively. A null or unmatched value such as
		/// "doNotUpdate" makes TryParse fail, so the enum's zero value is returned.
		/// </summary>
		BusinessAnalysisQueryUpdatePolicy IBusinessAnalysisView.UpdatePolicy =>
			Enum.TryParse<BusinessAnalysisQueryUpdatePolicy>(this.UpdatePolicy, out var result)
				? result
				: default(BusinessAnalysisQueryUpdatePolicy);

		public IEnumerable<IBusinessAnalysisQueryItem> QueryObjectItems => this.QueryObjects;

		public IEnumerable<string> AttributesParameters => GridNode.ParametersHelper.Attributes;

		string IBusinessAnalysisView.GeneratedObjectName => this.ObjectName;

		ResponsiveSizes IBusinessAnalysisView.ResponsiveSizes => this.ResponsiveSizes;

		StandardActivityType IBusinessAnalysisView.StandardActivityType => this.StandardActivityType;

		public string WebComponentControlName => "BusinessAnalysisViewComponent";

		public void AppendOnActiveViewCode(System.Text.StringBuilder sb)
		{
			BusinessAnalysisView.AddCreateBusinessAnalysisViewComponentCode(this, sb);
		}

		/// <summary>
		/// Created on first access and never reset, so GetEvents, GetRules, GetAbstractWebForm and
		/// GetVariables all share one helper bound to this element.
		/// </summary>
		private BusinessAnalysisView m_businessAnalysisView = null;

		private BusinessAnalysisView BusinessAnalysisView
		{
			get
			{
				if (m_businessAnalysisView == null)
				{
					m_businessAnalysisView = new BusinessAnalysisView(this);
				}

				return m_businessAnalysisView;
			}
		}

		public string GetEvents() => this.BusinessAnalysisView.GetEvents(Instance.Model);

		public string GetRules() => this.BusinessAnalysisView.GetRules();

		public string GetAbstractWebForm() => this.BusinessAnalysisView.GetAbstractWebForm();

		public string GetVariables() => VariableDefinitionHelper.ConvertVariableDefinitionToDKTString(
			this.BusinessAnalysisView.GetVariablesDefinition(false, Instance.Model));

		/// <summary>
		/// Wraps the web component in a one-row, one-cell responsive table named by
		/// GetContainerControlName. Each Begin call must be matched by its End call in reverse
		/// order for the markup to nest correctly.
		/// </summary>
		public string GetRelatedGridAbstractWebForm()
		{
			// cell
			System.Text.StringBuilder header = new System.Text.StringBuilder();
			header.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetContainerControlName()));
			header.Append(WebLayoutHelper.BeginTableRow());
			header.Append(WebLayoutHelper.BeginTableCell());

			{
				header.Append(WebLayoutHelper.WebComponent(this.WebComponentControlName));
			}

			header.Append(WebLayoutHelper.EndTableCell());
			header.Append(WebLayoutHelper.EndTableRow());
			header.Append(WebLayoutHelper.EndResponsiveTable());
			return header.ToString();
		}

		public void SetProperties(KBObject kbObject, PatternObject patternObject, SELDAZOGeneralSettings generalSettings)
		{
			//Does nothing for now
		}

		public string GetCode() => "BusinessAnalysisViewAction";

		public Image GetButtonImage() => Instance.Settings.Grid.ShowBusinessAnalysisViewImage;

		public string GetContainerControlName() => "BusinessAnalysisTable";

		public IEnumerable<string> GetControlsRelatedToGridView()
		{
			//This action has no buttons
			return Enumerable.Empty<string>();
		}

		public string GetOnActiveViewSecurityCondition() => Security.CheckSecurityCode(this);

		/// <summary>
		/// The grid-content form returns only the bare web component markup. It has no table
		/// wrapper and does not use the helper, unlike the public GetAbstractWebForm.
		/// </summary>
		string IGridElementContent.GetAbstractWebForm() =>
			WebLayoutHelper.WebComponent(this.WebComponentControlName);
	}
}
