/*
 * Builds the default business-analysis component name for a work-with element by putting the
 * related work-with object name in place of <ObjectName> in the BusinessAnalysisComponent
 * template. The work-with name comes from the parent element: an explicit name is used as it is,
 * while "<default>" is expanded from the WorkWith or SubWorkWith template.
 */
using System;

using Artech.Common.Properties;

using Artech.Common.Framework;
using Artech.Architecture.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Collections;
using Artech.Packages.Patterns;
using Artech.Architecture.UI.Framework.Services
	;
using Artech.Genexus.Common.Services;
using LanviRa.Utils.Helpers;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Resolvers;

namespace GarmeLin.GarroTix.Editor
{
	internal class BusinessAnalysisObjectNameResolver : IDefaultResolver
	{
		#region IDefaultResolver Members

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			PatternInstanceElementAttributes patternInstanceElementAttributes = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
			GarroTixSettings settings = GarroTixSettings.Get(patternInstanceElementAttributes.Element.Instance.Model);
			// GetRelatedWorkWithName runs twice, once for this test and once for the replacement.
			// When the name is empty, value stays null but true is still returned.
			if (GetRelatedWorkWithName(settings, patternInstanceElementAttributes.Element) != string.Empty)
			{
				value = Strings.ReplaceKeyword(settings.Objects.BusinessAnalysisComponent, "<ObjectName>", GetRelatedWorkWithName(settings, patternInstanceElementAttributes.Element));
			}
			return true;
		}

		#endregion

		#region IResolver Members

		public string[] GetDependencies()
		{
			return null;
		}

		#endregion

		#region Helpers

		private string GetRelatedWorkWithName(GarroTixSettings settings, PatternInstanceElement element)
		{
			string workWithname;

			// A parent named workWith uses the WorkWith template. Any other parent uses
			// SubWorkWith, with <MainTrnName> replaced by the name of the main transaction
			// element.
			if (element.Parent.Name == "workWith")
			{
				workWithname = settings.Objects.WorkWith;
			}
			else
			{
				workWithname = settings.Objects.SubWorkWith.Replace("<MainTrnName>",
				ResolversBasicFunctions.FindMainTransactionElement(element).Name);
			}

			// Only "<default>" is expanded, compared after ToLower. <TrnName> is replaced by the
			// related transaction's name, so "WW<TrnName>" with transaction Customer gives
			// "WWCustomer".
			if (element.Parent.Attributes["name"].ToString().ToLower() == "<default>")
			{
				return workWithname.Replace("<TrnName>",
				ResolversBasicFunctions.FindRelatedTransaction(element).Name);
			}
			return element.Parent.Attributes["name"].ToString();
		}

		#endregion
	}
}
