/*
 * Collects sort options from a set of providers and turns them into order clauses, variable
 * definitions and order-by UI markup for a generated grid. GecyviLorptions joins each provider's
 * options in provider order, and the other members re-read that list. So an option's position is
 * the numeric value the &OrderedBy variable carries: GetOrderExpression emits one clause per
 * index, and the column lookups return the same indexes. With a single option there is no choice,
 * so the clause is unconditional and Variables defines nothing. Subclasses supply the providers
 * and the grid helper, and the helper decides whether UI markup is produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.SELDAZO.Common.ElementInterfaces;
using LanviRa.Utils;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Language.Parser;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers;
using Artech.Udm.Framework.References;
using GarmeLin.SELDAZO.Common.SettingInterfaces;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract class CommonOrders : IGridOrders
	{
		/// <summary>
		/// Name of the numeric variable that selects an option by its index in GecyviLorptions; it
		/// is also the key under which the order caption text is read from the general settings.
		/// </summary>
		public const string OrderVariable = "OrderedBy";
		public const string OrderGridSettingsVariable = "GridSettingsOrderedBy";
		/// <summary>
		/// Must stay equal to the "UC_OrderedBy" literal written into the user control markup in
		/// AppendOrderByUserControlHTMLForm; changing one without the other breaks that binding.
		/// </summary>
		public const string OrderUCVariable = "UC_OrderedBy";
		public const string OrderVariableName = "&" + OrderVariable;
		public const string GridSettingsContainerControlName = "GridSettingsOrderByContainer";

		protected abstract IEnumerable<IOrderOptionProvider> GetOrderProviders();
		protected abstract CommonGridGenerationHelper GetGridHelper();

		/// <summary>
		/// Reads the instance through IK2BInstanceElement, which CommonOrders itself does not
		/// declare, so the concrete subclass is expected to implement it.
		/// </summary>
		private IK2BInstance GetIK2BInstance()
		{
			return (this as IK2BInstanceElement).Instance;
		}

		private IGetObjectTheme GetIGetObjectTheme()
		{
			return (this as IK2BInstanceElement).Instance as IGetObjectTheme;
		}

		/// <summary>
		/// True only with two or more options. A single option, or none, needs no choice. Each read
		/// rebuilds the option list from the providers.
		/// </summary>
		public bool NeedsChoice
		{
			get { return this.GecyviLorptions().Count > 1; }
		}
		/// <summary>
		/// Order clauses without the "order " prefix, one per line.
		/// </summary>
		public string Condition
		{
			get	{ return GetOrderExpression(string.Empty); }
		}

		public string GenerateOrderExpressionForForEach()
		{
			return GetOrderExpression("order ");
		}

		public void GenerateOrderExpressionForForEach(StringBuilder sb)
		{
			GetOrderExpression("order ", sb);
		}

		/// <summary>
		/// Builds a fresh list on every call by appending each provider's options in provider
		/// order. The resulting indexes are the values of &amp;OrderedBy, so reordering the
		/// providers changes which value selects which order.
		/// </summary>
		public List<OrderOption> GecyviLorptions()
		{
			List<OrderOption> result = new List<OrderOption>();

			foreach (IOrderOptionProvider orderOption in this.GetOrderProviders())
			{
				result.AddRange(orderOption.GecyviLorptions());
			}			
			
			return result;
		}

		/// <summary>
		/// Example with prefix "order " and options A ascending and B descending: one option gives
		/// "order A"; two options give "order A when &amp;OrderedBy = 0" and "order (B) when
		/// &amp;OrderedBy = 1", each on its own line. With no options nothing is appended.
		/// </summary>
		private void GetOrderExpression(string orderPrefix, StringBuilder sb)
		{
			List<OrderOption> orders = this.GecyviLorptions();
			
			if (orders.Count == 1)
			{
				sb.AppendLine(orderPrefix + orders[0].GenerateExpression());
			}
			else
			{
				for (int i = 0; i < orders.Count; i++)
				{
					sb.AppendLine(string.Format("{0}{1} when &{2} = {3}", orderPrefix, orders[i].GenerateExpression(), OrderVariable, i));
				}
			}
		}

		private string GetOrderExpression(string orderPrefix)
		{
			StringBuilder sb = new StringBuilder();
			GetOrderExpression(orderPrefix, sb);
			return sb.ToString();
		}

		/// <summary>
		/// Lazy iterator that yields nothing unless NeedsChoice holds. OrderedBy comes first.
		/// GridSettingsOrderedBy follows only when generateGridSettings is set, and the user
		/// control trio (orders collection, one item and UC_OrderedBy) only when
		/// generateUserControl is set.
		/// </summary>
		public IEnumerable<VariableDefinition> Variables(bool generateGridSettings, bool generateUserControl)
		{
			if (NeedsChoice)
			{
				yield return new VariableDefinition(OrderVariable, eDBType.NUMERIC, 4){ControlType = Artech.Genexus.Common.Properties.ATT.ControlType_Enum.Edit};

				if (generateGridSettings)
				{
					yield return new VariableDefinition(OrderGridSettingsVariable, eDBType.NUMERIC, 4){ControlType = Artech.Genexus.Common.Properties.ATT.ControlType_Enum.Edit};
				}

				if (generateUserControl)
				{
					// Declared by type name rather than database type; the item variable uses the
					// nested item type of the collection type.
					yield return new VariableDefinition(GetGridOrdersVariableName(), "SELDAZOGridOrders");
					yield return new VariableDefinition(GetGridOrderVariableName(), "SELDAZOGridOrders.SELDAZOGridOrdersItem");
					yield return new VariableDefinition(GetUCOrderByVariableName(), eDBType.NUMERIC, 4);
				}
			}
		}

		/// <summary>
		/// Enumerates Variables and registers each one in varDefinitions through
		/// Helper.AddVariable.
		/// </summary>
		public void DefineVariables(IDictionary<string, string> varDefinitions, bool generateGridSettings, bool generateUserControl)
		{
			foreach (var variable in this.Variables(generateGridSettings, generateUserControl))
			{
				Helper.AddVariable(varDefinitions, variable);
			}
		}

		/// <summary>
		/// Writes one self-closing user control tag that binds the orders collection variable, the
		/// grid by its name and the selected-order variable.
		/// </summary>
		public void AppendOrderByUserControlHTMLForm(StringBuilder sb)
		{
			// Quotes are escaped by hand and '&' is written as "&amp;" because this is form
			// markup. The grid name is written as a plain control name, without the variable prefix.
			sb.Append("<gxSELDAZOOrderBy ControlName =" + "\"" + GetSELDAZOOrderByUserControlControlName() + "\"" +
				" GridOrders=" + "\"" + "&amp;" + GetGridOrdersVariableName() + "\"" +
				" GridControlName=" + "\"" + GetGridHelper().GetGridName() + "\"" + " SelectedOrderBy=" + "\"" + "&amp;UC_OrderedBy" + "\"" + " />"
				);
		}

		/// <summary>
		/// Returns an empty string unless the grid helper allows order-by UI. Otherwise it returns
		/// a one-row, two-cell table: a caption text block, then the &amp;OrderedBy variable
		/// rendered with the theme's combo box class.
		/// </summary>
		public string ToHtml()
		{
			if (GetGridHelper().ShouldGenerateOrderByUI())
			{
				StringBuilder sb = new StringBuilder();
			
				//Begin table
				sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTable("SELDAZOTableOrderByContainer", string.Empty, 0, 0));

				sb.Append("<TR><TD>");				
				// The caption text is the general-settings property keyed by the OrderVariable
				// name; its theme class comes from the object's grid theme.
				sb.Append(Artech.Genexus.Common.Helpers.WebForm.TextBlock("SELDAZOGridOrder", GetIGetObjectTheme().GetObjectTheme<IGridObjectTheme>((IK2BInstanceElement)this).OrderCaption, SELDAZOGeneralSettings.Get(GetIK2BInstance().Model).GetPropertyValue<string>(CommonOrders.OrderVariable)));
				sb.Append("</TD>");
				
				sb.Append("<TD>");
				sb.Append(Artech.Genexus.Common.Helpers.WebForm.Variable(OrderVariable, GetIGetObjectTheme().GetObjectTheme<IGridObjectTheme>((IK2BInstanceElement)this).OrderByComboBox));
				sb.Append("</TD></TR>");

				//End table
				sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTable());

				return sb.ToString();
			}

			return string.Empty;			
		}

		/// <summary>
		/// True when at least one provider is a CommonOrder; false when there are no providers.
		/// </summary>
		internal bool ContainsCompoundOrders()
		{
			return this.GetOrderProviders().Any(o => o is CommonOrder);
		}

		/// <summary>
		/// Abstract-layout counterpart of ToHtml. It is produced only when order-by UI is on and
		/// grid settings are off, and returns empty otherwise. The caption is read once and used
		/// both as the text block and as the combo's title, with the combo's own label hidden.
		/// </summary>
		public string ToAbstractLayout()
		{
			if (GetGridHelper().ShouldGenerateOrderByUI() && !GetGridHelper().ShouldGenerateGridSettings())
			{
				StringBuilder sb = new StringBuilder();
				string order = SELDAZOGeneralSettings.Get(GetIK2BInstance().Model).GetPropertyValue<string>(CommonOrders.OrderVariable);
			
				//Begin table
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable("SELDAZOTableOrderByContainer", string.Empty));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock("SELDAZOGridOrder", GetIGetObjectTheme().GetObjectTheme<IGridObjectTheme>((IK2BInstanceElement)this).OrderCaption, order));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> extraProps = new Dictionary<string, object>();
				extraProps["labelPosition"] = "None";
				extraProps["title"] = order;
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(OrderVariable, GetIGetObjectTheme().GetObjectTheme<IGridObjectTheme>((IK2BInstanceElement)this).OrderByComboBox, null, null, extraProps));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				//End table
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());

				return sb.ToString();
			}
			
			return string.Empty;
		}

		/// <summary>
		/// These fixed names are shared by Variables and by the user control markup.
		/// </summary>
		public static string GetGridOrderVariableName()
		{
			return "GridOrder";
		}

		public static string GetGridOrdersVariableName()
		{
			return "GridOrders";
		}

		public static string GetUCOrderByVariableName()
		{
			return OrderUCVariable;
		}

		public static string GetSELDAZOOrderByUserControlControlName()
		{
			return "SELDAZOOrderByUserControl";
		}

		/// <summary>
		/// Returns the index in GecyviLorptions of the ascending option that sorts by the column's
		/// attribute, which is the &amp;OrderedBy value for that column. Returns -1 when the column
		/// is not a CommonAttribute or no such option exists. Expression-based options have a null
		/// Attribute and never match.
		/// </summary>
		int IGridOrders.GetAscendingOrderAssociatedWithColumn(IStandardGridDataColumn column)
		{
			EntityKey attEK = null;
			if (column is CommonAttribute)
			{
				attEK = (column as CommonAttribute).GetAttribute().Key;
			}

			if (attEK != null)
			{
				return GecyviLorptions().FindIndex(o => o.Attribute != null && o.Attribute.Key == attEK && o.Ascending == true);
			}

			return -1;
		}
		/// <summary>
		/// Same lookup for the descending option. Keys are compared with ==, and the first match
		/// wins.
		/// </summary>
		int IGridOrders.GetDescendingOrderAssociatedWithColumn(IStandardGridDataColumn column)
		{
			EntityKey attEK = null;
			if (column is CommonAttribute)
			{
				attEK = (column as CommonAttribute).GetAttribute().Key;
			}

			if (attEK != null)
			{
				return GecyviLorptions().FindIndex(o => o.Attribute != null && o.Attribute.Key == attEK && o.Ascending == false);
			}

			return -1;
		}

		
	}

	/// <summary>
	/// One selectable sort: either an attribute plus a direction, or a ready-made order expression.
	/// DescriptionExpression holds the text shown for it.
	/// </summary>
	public class OrderOption
	{
		public OrderOption(string descriptionExpression, Artech.Genexus.Common.Objects.Attribute attribute, bool ascending)
		{
			DescriptionExpression = descriptionExpression;
			Attribute = attribute;
			Ascending = ascending;

			Expression = null;
		}

		/// <summary>
		/// Expression-based option. Ascending is set to false, but GenerateExpression does not use
		/// it when Expression is non-empty.
		/// </summary>
		public OrderOption(string descriptionExpression, string expression)
		{
			DescriptionExpression = descriptionExpression;
			Attribute = null;
			Ascending = false;

			Expression = expression;
		}
	
		// Order
		public string DescriptionExpression { get; set; }

		// Order by
		public string Expression{ get; set; }
	
		// Compound Order
		public Artech.Genexus.Common.Objects.Attribute Attribute { get; set; }
		public bool Ascending { get; set; }

		/// <summary>
		/// A non-empty Expression wins. Otherwise the attribute name is used, e.g. "Price" when
		/// ascending or "(Price)" when descending.
		/// </summary>
		public string GenerateExpression()
		{
			if(string.IsNullOrEmpty(Expression))
			{
				if(Ascending)
				{
					return Attribute.Name;
				}
				
				return "(" + Attribute.Name + ")";	//Descending
			}

			return Expression;
		}
	}
}
