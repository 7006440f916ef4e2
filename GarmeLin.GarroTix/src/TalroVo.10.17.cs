/*
 * Helpers for rewriting pattern XML against a GeneXus transaction. Three checks compare the
 * parameter names of an entity manager node with a level's primary key attributes. The rest edit
 * nodes in place: they prefix master page names, add a default general component, read a tab's
 * transaction name, and store a related transaction on a tab before passing it to
 * ResolveComponent.
 */
using System;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal class TalroVo: PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			// The root level is skipped, so only nested levels count. The method returns true at
			// the first nested level whose key matches the parameters exactly.
			foreach (TransactionLevel level in mainTransactionObject.Structure.GetLevels())
			{
				if (level != mainTransactionObject.Structure.Root && EntityManagerParametersEqualToLevel(entityManagerNode, level))
				{
					return true;
				}
			}
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// This is a set equality check by name, in both directions. For example, parameters A
			// and B against key A and B give true, while against key A alone the first loop
			// returns false on B. A parameter node without a "name" attribute throws a
			// NullReferenceException.
			XmlNodeList parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (XmlNode parameterNode in parameterNodes)
			{
				if (transactionLevel.PrimaryKey.Find(att => att.Name.Equals(parameterNode.Attributes["name"].Value)) == null)
				{
					return false;
				}
			}
			// This loop is the reverse direction: every key attribute must appear among the
			// parameters.
			foreach (TransactionAttribute keyAttribute in transactionLevel.PrimaryKey)
			{
				bool found = false;
				foreach (XmlNode parameterNode in parameterNodes)
				{
					if (parameterNode.Attributes["name"].Value.Equals(keyAttribute.Name))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					return false;
				}
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// This is a one-way check. Extra parameters are allowed, and a level with an empty
			// primary key returns true.
			XmlNodeList parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (TransactionAttribute keyAttribute in transactionLevel.PrimaryKey)
			{
				bool found = false;
				foreach (XmlNode parameterNode in parameterNodes)
				{
					if (parameterNode.Attributes["name"].Value.Equals(keyAttribute.Name))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					return false;
				}
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			// The two placeholder values are left unchanged, and any other value gets an "H"
			// prefix, so "Main" becomes "HMain". The check does not look for an existing prefix,
			// so a second call on the same node gives "HHMain".
			if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
			{
				masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			// An existing general component makes the call a no-op, so repeated calls add only
			// one.
			if (entityManagerNode.SelectSingleNode("components/general") != null)
			{
				return;
			}
			XmlElement generalElement = entityManagerNode.OwnerDocument.CreateElement("general");
			XmlAttribute codeAttr = entityManagerNode.OwnerDocument.CreateAttribute("code");
			XmlAttribute descriptionAttr = entityManagerNode.OwnerDocument.CreateAttribute("description");
			XmlAttribute nameAttr = entityManagerNode.OwnerDocument.CreateAttribute("name");
			codeAttr.Value = "General";
			descriptionAttr.Value = "General";
			// A level named "Customer" yields "CustomerGeneral". The node must already have a
			// components child, or the append below throws.
			nameAttr.Value = levelElement.Attributes["name"].Value + "General";
			generalElement.Attributes.Append(codeAttr);
			generalElement.Attributes.Append(descriptionAttr);
			generalElement.Attributes.Append(nameAttr);
			entityManagerNode.SelectSingleNode("components").AppendChild(generalElement);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			XmlElement transactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");
			// A tab with no transaction child yields an empty string.
			if (transactionElement != null)
			{
				return GetString(transactionElement.Attributes.GetNamedItem("name").Value);
			}
			return "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			// XmlAttributeCollection.Append replaces any existing attribute with the same name, so
			// repeated calls overwrite the value rather than duplicate it.
			XmlAttribute relatedTransactionAttr = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			relatedTransactionAttr.Value = transactionName;
			entityManagerTab.Attributes.Append(relatedTransactionAttr);
			ResolveComponent(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
	}
}
