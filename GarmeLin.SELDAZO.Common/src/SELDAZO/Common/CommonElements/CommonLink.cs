/*
 * Builds generated source text that assigns a link to a UI item, optionally gated by an
 * authorization condition. Subclasses supply the target web panel, its arguments and a custom
 * condition. This base class keeps security names copied from a transaction or from another link.
 * After AppendSecurityCheckCode runs with a positive index, GetAllConditions reads the prefilled
 * activity list item instead of emitting an inline authorization call. So it must run before
 * LinkExpression or LinkExpressionAsRuleInDisplay for the link to use that form.
 */
using System.Runtime.CompilerServices;
using System;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract class CommonLink : IGetArguments
	{
		/// <summary>
		/// AppendSecurityCheckCode writes the literal "&amp;AutoLinksActivityList" rather than this
		/// constant, so the two names must be changed together.
		/// </summary>
		public const string ActivityListSDTName = "AutoLinksActivityList";

		protected string _entitySecurityName;
		protected string _transactionSecurityName;
		protected string _displayUserActivity;
		/// <summary>
		/// Stays 0 until AppendSecurityCheckCode sets it. A positive value switches
		/// GetAllConditions to the list-based condition.
		/// </summary>
		protected int _securityIndex;

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected CommonLink()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetSecurity(CommonLink commonLink)
		{
			// Only the three names are copied. The other link's _securityIndex is not carried
			// over.
			_entitySecurityName = commonLink._entitySecurityName;
			_transactionSecurityName = commonLink._transactionSecurityName;
			_displayUserActivity = commonLink._displayUserActivity;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAllConditions()
		{
			string condition = string.Empty;

			if (HasSecurity())
			{
				// For example, an index of 3 yields "&AutoLinksActivityList.Item(3).IsAuthorized".
				// An index of 0 or less falls back to the inline authorization call.
				if (_securityIndex > 0)
				{
					condition = String.Format("&{0}.Item({1}).IsAuthorized", ActivityListSDTName, _securityIndex);
				}
				else
				{
					condition = "SELDAZOIsAuthorizedActivityName(!\"" + _entitySecurityName + "\", !\"" + _transactionSecurityName +
								"\",SELDAZOStandardActivityType.Display, !\"" + _displayUserActivity + "\", !\"" + GetWebPanelName() + "\")";
				}
			}

			// The custom condition goes first when both exist: custom "A > 0" with security
			// condition C gives "A > 0 and C". With only one present, that one is returned
			// unchanged.
			if (string.IsNullOrEmpty(condition) && string.IsNullOrEmpty(GetCustomCondition()))
			{
				return string.Empty;
			}
			else if (!string.IsNullOrEmpty(condition) && !string.IsNullOrEmpty(GetCustomCondition()))
			{
				return GetCustomCondition() + " and " + condition;
			}
			else if (string.IsNullOrEmpty(condition))
			{
				return GetCustomCondition();
			}

			return condition;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasSecurity()
		{
			// A display activity on its own does not count; at least one of the entity or
			// transaction names must be non-empty.
			return !string.IsNullOrEmpty(_entitySecurityName) || !string.IsNullOrEmpty(_transactionSecurityName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseCollection<string> ArgumentsStringList()
		{
			BaseCollection<string> stringList = new BaseCollection<string>();

			// With no arguments object, the result is an empty list rather than null.
			if (GetArguments() == null)
			{
				return stringList;
			}

			foreach (CommonArgument arg in GetArguments().GetArguments())
			{
				stringList.Add(arg.GetValue());
			}

			return stringList;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetWebPanelName()
		{
			if (GetWebpanel() == null)
			{
				// The inline authorization call then receives !"" as the program name.
				return string.Empty;
			}
			return GetWebpanel().QualifiedName.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string LinkExpression(string itemId)
		{
			StringBuilder linkExpression = new StringBuilder();

			KBObject wbp = GetWebpanel();

			if (wbp != null)
			{
				Arguments arguments = new Arguments(this);

				// With no conditions, a single assignment line is returned with no If/EndIf block
				// around it.
				if (string.IsNullOrEmpty(GetAllConditions()))
				{
					return itemId + ".Link = " + wbp.QualifiedName.ToString() + ".Link(" +
						   arguments.GenerateArguments(false) + ")";
				}

				linkExpression.AppendLine("If " + GetAllConditions());

				linkExpression.AppendLine(itemId + ".Link = " + wbp.QualifiedName.ToString() + ".Link(" +
										  arguments.GenerateArguments(false) + ")");

				linkExpression.Append("EndIf");
			}
			else
			{
				return string.Empty;
			}

			return linkExpression.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetSecurityTransaction(Transaction trn)
		{
			_entitySecurityName = trn.GetPropertyValue<string>("EntitySecurityName");
			// The transaction's own name serves as the transaction security name.
			_transactionSecurityName = trn.Name;
			_displayUserActivity = trn.GetPropertyValue<string>("UserActivityDisplay");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendSecurityCheckCode(StringBuilder sb, int securityIndex)
		{
			if (HasSecurity())
			{
				// The index is kept so later conditions read .Item(securityIndex). It is meant to
				// match the position this item takes in &AutoLinksActivityList.
				_securityIndex = securityIndex;
				sb.AppendLine("&ActivityListItem = new ()");
				sb.AppendLine("&ActivityListItem.Activity.EntityName = !\"" + _entitySecurityName + "\"");
				sb.AppendLine("&ActivityListItem.Activity.TransactionName = !\"" + _transactionSecurityName + "\"");
				sb.AppendLine("&ActivityListItem.Activity.StandardActivityType = SELDAZOStandardActivityType.Display");
				sb.AppendLine("&ActivityListItem.Activity.UserActivityType =!\"" + _displayUserActivity + "\"");
				string webPanelName = GetWebpanelName();
				// This uses the subclass's GetWebpanelName, not the private GetWebPanelName. The
				// PgmName line is left out when that returns an empty string.
				if (webPanelName != string.Empty)
				{
					sb.AppendLine("&ActivityListItem.Activity.PgmName = \"" + webPanelName + "\"");
				}
				sb.AppendLine("&AutoLinksActivityList.Add(&ActivityListItem)");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string LinkExpressionAsRuleInDisplay(string itemId)
		{
			string trnName = null;
			KBObject wbp = GetWebpanel();

			if (wbp != null)
			{
				trnName = wbp.QualifiedName.ToString();
			}

			// Without a web panel, or with an empty qualified name, no rule is produced.
			if (string.IsNullOrEmpty(trnName))
			{
				return string.Empty;
			}

			Arguments arguments = new Arguments(this);

			if (!string.IsNullOrEmpty(GetAllConditions()))
			{
				StringBuilder linkExpression = new StringBuilder();
				// The rule applies only in display mode, and when conditions exist it is also
				// gated on them, e.g. "X.Link = P.Link(a) if &Mode = SELDAZOTrnMode.Display and
				// C;".
				linkExpression.AppendLine(string.Format("{0}.Link = {1}.Link({2}) if &Mode = SELDAZOTrnMode.Display and {3};", itemId, trnName, arguments.GenerateArguments(false), GetAllConditions()));
				return linkExpression.ToString();
			}
			else
			{
				return string.Format("{0}.Link = {1}.Link({2}) if &Mode = SELDAZOTrnMode.Display;", itemId, trnName, arguments.GenerateArguments(false));
			}
		}

		/// <summary>
		/// Subclasses supply the target panel, custom condition and arguments, which the expression
		/// builders above read on every call.
		/// </summary>
		public abstract KBObject GetWebpanel();
		public abstract void SetWebpanel(KBObject wbp);
		public abstract string GetWebpanelName();
		public abstract string GetCustomCondition();

		public abstract CommonArguments GetArguments();

		public abstract void AddArgument(string argument);

	}
}
