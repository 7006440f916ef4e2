using System;
using System.Text;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// Common link is an abstract class that can be implemented by packages to provide
	/// links. Pattern always assumes that the web panel managed by the link already 
	/// implement a standard security check. So, if pattern uses a link whose security 
	/// "is not compatible", all users will have access to the web panel and the system won't
	/// apply the standard security model.
	/// </summary>
	public abstract class CommonLink: IGetArguments
	{
		/// <summary>
		/// Generated code refers to this name as &amp;AutoLinksActivityList, both in
		/// AppendSecurityCheckCode and in the indexed IsAuthorized check, so the two must stay in
		/// step.
		/// </summary>
		public const string ActivityListSDTName = "AutoLinksActivityList";

		protected string _entitySecurityName;
		protected string _transactionSecurityName;
		protected string _displayUserActivity;
		/// <summary>
		/// Zero means no batched check was appended yet, so GetAllConditions falls back to a direct
		/// K2BIsAuthorizedActivityName call.
		/// </summary>
		protected int _securityIndex;

		/// <summary>
		/// Gets the web panel managed by this link, if the link reference a web panel programatically.
		/// </summary>
		public abstract KBObject GetWebpanel();

        /// <summary>
        /// Sets the web panel managed by this link, if the link reference a web panel programatically
        /// </summary>
		public abstract void SetWebpanel(KBObject wbp);

		/// <summary>
		/// Gets the web panel name managed by this link, if the link reference a web panel programatically.
		/// </summary>
		public abstract string GetWebpanelName();

		/// <summary>
		/// Gets a condition that may be used to implement some functionality orthogonal to standard
		/// security. Example: show the link only if some additional validations are passed.
		/// </summary>
		public abstract string GetCustomCondition();

		/// <summary>
		/// Gets the arguments that must be passed to the web panel managed by this link.
		/// </summary>
		public abstract CommonArguments GetArguments();

		/// <summary>
		/// Adds an argument.
		/// </summary>
		/// <remarks>
		/// This method is only used by the package during the Pattern Instance add. Pattern
		/// don't use it to set the argument list.
		/// </remarks>
		public abstract void AddArgument(string argument);

		/// <summary>
		/// Sets the internal values that compose the security information that can be verified programatically
		/// by pattern before initiating the execution of the web panel.
		/// </summary>
		public void SetSecurity(CommonLink commonLink)
		{
			// _securityIndex is not copied, so a link given security this way still uses the
			// direct call until AppendSecurityCheckCode runs on it.
			_transactionSecurityName = commonLink._transactionSecurityName;
			_entitySecurityName = commonLink._entitySecurityName;
			_displayUserActivity = commonLink._displayUserActivity;
		}

		/// <summary>
		/// Gets the condition obtained concatenating the GetCustomCondition with the
		/// standard security check code. This method must be used by pattern to 
		/// generate the conditions to execute the WebPanel.
		/// </summary>
		public string GetAllConditions()
		{
			string customSecurityCheck = string.Empty;
			if (HasSecurity())
			{
				//If _securityIndex > 0, means that we are automatically checking all the page security when loading&calling the 
				// web panel and therefore we do not need to call the standard security check isAuthorized method.
				if (_securityIndex > 0)
				{
					// The index is written as given; callers must pass the position the item will
					// hold in the list at runtime, counting from one.
					customSecurityCheck = String.Format("&{0}.Item({1}).IsAuthorized", ActivityListSDTName, _securityIndex);
				}
				else
				{
					// Names are inlined between !" quotes with no escaping, so a name containing a
					// double quote yields broken generated code.
					customSecurityCheck = "K2BIsAuthorizedActivityName(!\"" + _entitySecurityName + "\", !\"" + _transactionSecurityName +
						"\",K2BStandardActivityType.Display, !\"" + _displayUserActivity + "\", !\"" + GetWebPanelName() + "\")";
				}
			}

			// The four branches join the custom condition and the security check with " and ",
			// with the custom condition first; either may be empty on its own.
			if (string.IsNullOrEmpty(customSecurityCheck) && string.IsNullOrEmpty(GetCustomCondition()))
			{
				return string.Empty;
			}
			else if (!string.IsNullOrEmpty(customSecurityCheck) && !string.IsNullOrEmpty(GetCustomCondition()))
			{
				return GetCustomCondition() + " and " + customSecurityCheck ;
			}
			else if (string.IsNullOrEmpty(customSecurityCheck))
			{
				return GetCustomCondition();
			}
			else
			{
				return customSecurityCheck;
			}
		}

		/// <summary>
		/// Determines if this link has security information available that pattern can use 
		/// to implement the optimized working mode.
		/// </summary>
		public bool HasSecurity()
		{
            return !string.IsNullOrEmpty(_entitySecurityName) || !string.IsNullOrEmpty(_transactionSecurityName);
		}

		/// <summary>
		/// Transforms the list of arguments in text.
		/// </summary>
		/// <remarks>
		/// This method is only used by the Pattern Instance Part. Packages don't need to override it.
		/// </remarks>
        public BaseCollection<string> ArgumentsStringList()
        {
			BaseCollection<string> listRet = new BaseCollection<string>();
			// A link without arguments yields an empty list, not null.
			if (GetArguments() == null)
			{
				return listRet;
			}
			foreach (CommonArgument commonArgument in GetArguments().GetArguments())
			{
				listRet.Add(commonArgument.GetValue());
			}
			return listRet;
        }

		/// <summary>
		/// Gets the web panel name if the web panel is set in pattern.
		/// </summary>
		private string GetWebPanelName()
		{
			// Returns empty text when no web panel is set, so the authorization call still gets a
			// fifth argument.
			if (GetWebpanel() == null)
			{
				return string.Empty;
			}
			return GetWebpanel().QualifiedName.ToString();
		}

		/// <summary>
		/// Gets the .NET expression that implements the link expression.
		/// </summary>
		public string LinkExpression(string itemId)
		{
			KBObject Webpanel = GetWebpanel();
			if (Webpanel != null)
			{
				Arguments Arguments = new Arguments(this);
                // With a condition, the link is cleared to an empty string in the Else branch so
                // unauthorized users get no target.
                if (!string.IsNullOrEmpty(GetAllConditions()))
                {
					StringBuilder sb = new StringBuilder();
					sb.AppendLine("If " + GetAllConditions());
					sb.AppendLine(itemId + ".Link = " + Webpanel.QualifiedNameString + ".Link(" + Arguments.GenerateArguments(false) + ")");
					sb.AppendLine("Else");
					sb.AppendLine(itemId + ".Link = !''");
					sb.Append("EndIf");					
					return sb.ToString();
                }
				// With no condition and no security, the link is set unconditionally.
				return itemId + ".Link = " + Webpanel.QualifiedNameString + ".Link(" + Arguments.GenerateArguments(false) + ")";
			}
			// Without a web panel no code is produced, so callers must accept an empty result.
			return string.Empty;
		}

		/// <summary>
		/// Sets the security information that will be used in the link expression or the link processing.
		/// </summary>
		public void SetSecurityTransaction(Transaction trn)
		{
			_transactionSecurityName = trn.Name;
			// Entity name and display activity come from transaction properties; HasSecurity is
			// true here because the transaction name is set.
			_entitySecurityName = PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(trn);
			_displayUserActivity = PropertyDefinitions.DisplayUserActivityProperty.Instance.GetValue(trn);
		}

        /// <summary>
        /// Appends the commands to validate the link at runtime to a StringBuilder
        /// </summary>
        public void AppendSecurityCheckCode(StringBuilder sb, int securityIndex)
        {
            if (HasSecurity())
            {
                // The index is stored before the code is appended, so later calls to
                // GetAllConditions use the batched item instead of the direct call.
                _securityIndex = securityIndex;
				sb.AppendLine("&ActivityListItem = new ()");
				sb.AppendLine("&ActivityListItem.Activity.EntityName = !\"" + _entitySecurityName + "\"");
				sb.AppendLine("&ActivityListItem.Activity.TransactionName = !\"" + _transactionSecurityName + "\"");
				sb.AppendLine("&ActivityListItem.Activity.StandardActivityType = K2BStandardActivityType.Display");
				sb.AppendLine("&ActivityListItem.Activity.UserActivityType =!\"" + _displayUserActivity + "\"");
				string webPanelName = GetWebpanelName();
				// PgmName is written only when a web panel name is known; otherwise the item is
				// added without it.
				if (webPanelName != string.Empty)
				{
					sb.AppendLine("&ActivityListItem.Activity.PgmName = !\"" + webPanelName + "\"");
				}
				sb.AppendLine("&AutoLinksActivityList.Add(&ActivityListItem)");
            }
        }

        /// <summary>
        /// Gets the .NET expression that implements the link expression in grid indirect links
        /// </summary>
        public string LinkExpressionAsRuleInDisplay(string itemId)
        {
            string webpanelName = null;
           
            if (GetWebpanel() != null)
            {
                webpanelName = GetWebpanel().QualifiedName.ToString();
            }

            if(!string.IsNullOrEmpty(webpanelName))
            {
                Arguments Arguments = new Arguments(this);
                if (!string.IsNullOrEmpty(GetAllConditions()))
                {
                    StringBuilder sb = new StringBuilder();
                    // Written as a single rule that applies only in display mode, with the link
                    // conditions joined after the mode test.
                    sb.AppendLine(string.Format("{0}.Link = {1}.Link({2}) if &Mode = K2BTrnMode.Display and {3};", itemId,  webpanelName, Arguments.GenerateArguments(false), GetAllConditions()));
                    return sb.ToString();
                }
                return string.Format("{0}.Link = {1}.Link({2}) if &Mode = K2BTrnMode.Display;", itemId, webpanelName, Arguments.GenerateArguments(false));
            }
            return string.Empty;
        }

	}
}
