/*
 * Rewrites pattern XML in place before import: it compares an entity manager's parameter nodes
 * with a transaction level's primary key, prefixes custom master page names, adds a default
 * general component and links tabs to transactions. The methods share no fields and need no call
 * order. Each one reads or edits only the XML nodes it is given and the document that owns them.
 */
using System;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
	//=====================================================
	//===================IMPORT PATTERN INSTANCE===========
	//=====================================================

	/// <summary>
	/// Helper class that constains methods that allow modifying the xml exported by the pattern,
	/// before it gets imported, adjust it to the different requierements.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Checks both ways, so the parameter names and the primary key attributes must match as
		/// sets. Duplicates are not counted. Example: parameters {A, B} and key {A} fail in the
		/// first loop on B and give false. An empty key with no parameters gives true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parametersNodeList = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (XmlNode parameterNode in parametersNodeList)
			{
				if (transactionLevel.PrimaryKey.Find(e => e.ToString().Equals(parameterNode.Attributes["name"].Value)) == null)
					return false;
			}

			foreach (TransactionAttribute transactionAttribute in transactionLevel.PrimaryKey)
			{
				bool parameterFound = false;
				foreach (XmlNode parameterNode in parametersNodeList)
				{
					if (parameterNode.Attributes["name"].Value.Equals(transactionAttribute.ToString()))
					{
						parameterFound = true;
						break;
					}
				}

				if (!parameterFound)
					return false;				
			}

			return true;
		}

		/// <summary>
		/// A one-way check: every key attribute must appear among the parameters, but extra
		/// parameters are allowed. Example: parameters {A, B} and key {A} give true. An empty key
		/// always gives true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parametersNodeList = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (TransactionAttribute transactionAttribute in transactionLevel.PrimaryKey)
			{
				bool parameterFound = false;
				foreach (XmlNode parameterNode in parametersNodeList)
				{
					if (parameterNode.Attributes["name"].Value.Equals(transactionAttribute.ToString()))
					{
						parameterFound = true;
						break;
					}
				}

				if (!parameterFound)
					return false;
			}

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
				masterPageNode.Attributes["masterPage"].Value = string.Concat("H", masterPageNode.Attributes["masterPage"].Value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			// The node is added only when it is absent, so repeated calls leave a single general
			// node. The entity manager needs a components child to append to. A level named
			// "Customer" gives the name "CustomerGeneral".
			if (entityManagerNode.SelectSingleNode("components/general") == null)
			{
				XmlElement general = entityManagerNode.OwnerDocument.CreateElement("general");
				XmlAttribute codeAttribute = entityManagerNode.OwnerDocument.CreateAttribute("code");
				XmlAttribute descriptionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("description");
				XmlAttribute nameAttribute = entityManagerNode.OwnerDocument.CreateAttribute("name");
				
				codeAttribute.Value = "General";					
				descriptionAttribute.Value = "General";				
				nameAttribute.Value = string.Concat(levelElement.Attributes["name"].Value, "General");

				general.Attributes.Append(codeAttribute);
				general.Attributes.Append(descriptionAttribute);
				general.Attributes.Append(nameAttribute);
				entityManagerNode.SelectSingleNode("components").AppendChild(general);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			// When the tab has no transaction child, an empty string is returned instead of a key.
			XmlElement transactionElement = tabElement.SelectSingleNode("transaction") as XmlElement;
			if (transactionElement != null)
			{
				return this.GetImportedKBKey(transactionElement.Attributes["name"].Value);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			// XmlAttributeCollection.Append replaces an existing attribute with the same name, so
			// calling this again overwrites the previous relatedTransaction value rather than
			// adding a duplicate.
			XmlAttribute relatedTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			relatedTransactionAttribute.Value = transactionName;
			entityManagerTab.Attributes.Append(relatedTransactionAttribute);
			SetRelatedObject(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
	}
}
