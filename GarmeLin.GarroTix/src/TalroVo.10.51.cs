/*
 * Helpers that edit an XML pattern-instance document against transaction levels. Two checks
 * compare an entity manager's parameter names with a level's primary key: one needs exact set
 * equality and the other only needs the key to be covered. Further helpers give non-special master
 * page names an "H" prefix, add a "general" component named after the level when none exists, and
 * attach a related-transaction reference to a tab.
 */
using System.Xml;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using GarmeLin.K2B.Common.Utils;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Entities;
using System.Drawing.Design;
using Artech.Packages.Patterns.Objects;
using System.Linq;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// The first pass checks that every key attribute appears among the parameters. The
			// second checks that every parameter is a key attribute. For example, key {A,B} with
			// parameters {A,B,C} passes the first pass but fails on C, so the result is false.
			// Duplicate parameter names are not counted, so they still pass.
			XmlNodeList parameterList = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (TransactionAttribute levelPKAtt in transactionLevel.PrimaryKey)
			{
				bool found = false;
				foreach (XmlNode parameterNode in parameterList)
				{
					if (parameterNode.Attributes["name"].Value == levelPKAtt.Name)
					{
						found = true;
						break;
					}
				}
				if (!found)
					return false;
			}

			foreach (XmlNode parameterNode in parameterList)
			{
				bool isFind = false;
				var parameterNameSelectedNode = parameterNode.Attributes["name"];
				if (transactionLevel.PrimaryKey.Find(x => x.Name == parameterNameSelectedNode.Value) != null)
					isFind = true;
				if (!isFind)
					return false;
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// This runs only the coverage pass, so extra parameters are allowed. Key {A,B} with
			// parameters {A,B,C} gives true, and an empty key always gives true.
			XmlNodeList parameterList = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (TransactionAttribute levelPKAtt in transactionLevel.PrimaryKey)
			{
				bool found = false;
				foreach (XmlNode parameterNode in parameterList)
				{
					if (parameterNode.Attributes["name"].Value == levelPKAtt.Name)
					{
						found = true;
						break;
					}
				}
				if (!found)
					return false;
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			// The two marker values are left unchanged. Any other value gets the prefix, so "Main"
			// becomes "HMain". A second call would prefix it again, giving "HHMain".
			if (masterPageNode.Attributes["masterPage"].Value == "<default>")
				return;
			if (masterPageNode.Attributes["masterPage"].Value == "<none>")
				return;
			masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			// Nothing is added when a general component already exists, so repeated calls add at
			// most one. The components element is expected to be present.
			if (entityManagerNode.SelectSingleNode("components/general") != null)
				return;
			XmlElement generalNode = entityManagerNode.OwnerDocument.CreateElement("general");
			XmlAttribute code = entityManagerNode.OwnerDocument.CreateAttribute("code");
			code.Value = "General";
			generalNode.Attributes.Append(code);
			XmlAttribute description = entityManagerNode.OwnerDocument.CreateAttribute("description");
			description.Value = "General";
			generalNode.Attributes.Append(description);
			XmlAttribute name = entityManagerNode.OwnerDocument.CreateAttribute("name");
			// The name is built from the level's name, so level "Customer" gives
			// "CustomerGeneral".
			name.Value = levelElement.Attributes["name"].Value + "General";
			generalNode.Attributes.Append(name);
			entityManagerNode.SelectSingleNode("components").AppendChild(generalNode);
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			XmlElement transactionTabNode = (XmlElement)tabElement.SelectSingleNode("transaction");
			// Returns an empty string when the tab has no transaction child. Otherwise the name is
			// passed through ObjectNamingUtil before it is returned.
			if (transactionTabNode != null)
				return ObjectNamingUtil.GetValidUniqueObjectName(this, transactionTabNode.Attributes["name"].Value);
			return "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			XmlAttribute attributeRelatedTx = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			attributeRelatedTx.Value = transactionName;
			entityManagerTab.Attributes.Append(attributeRelatedTx);
			// The attribute is appended first, then passed by name to SetCompleteReference
			// together with the Transaction object class.
			SetCompleteReference(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
	}
}
