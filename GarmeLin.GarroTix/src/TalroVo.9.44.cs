/*
 * Helpers that reshape a pattern instance's XML during import. Three predicates compare the name
 * attributes of an entity manager's parameters/parameter nodes with the primary key attributes of
 * transaction levels. The other methods edit nodes in place: they rewrite a masterPage value, add
 * a missing general component, read a tab's transaction name, and attach a relatedTransaction
 * attribute. The methods keep no state between calls and work only on the nodes passed in.
 */
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.SELDAZO.Common;
using System;
using System.Xml;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper

	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode,
			Transaction mainTransactionObject)
		{
			// Looks for the first non-root level whose key matches the parameters exactly. For
			// example, with levels Order and Line, where Line's key is {OrderId, LineId} and the
			// parameters are {OrderId, LineId}, the result is true.
			foreach (TransactionLevel transactionLevel in
				mainTransactionObject.Structure.GetLevels())
			{
				// The root level is skipped, so a match on the main level alone gives false.
				if (transactionLevel != mainTransactionObject.Structure.Root)
				{
					if (EntityManagerParametersEqualToLevel(entityManagerNode, transactionLevel))
						return true;
				}
			}
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode,
		TransactionLevel transactionLevel)
		{
			// Checks set equality in both directions: every parameter must name a key attribute,
			// and every key attribute must appear as a parameter. With parameters {A} and key {A,
			// B}, the first loop passes and the second fails at B.
			XmlNodeList parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (XmlNode parameterNode in parameterNodes)
			{
				if (transactionLevel.PrimaryKey.Find(l => parameterNode.Attributes["name"].Value == l.Name) == null)
					return false;
			}
			// If the parameters and the key are both empty, the method returns true.
			foreach (TransactionAttribute transactionAttribute in transactionLevel.PrimaryKey)
			{
				bool parameterContainsPK = false;
				foreach (XmlNode parameterNode in parameterNodes)
				{
					if (parameterNode.Attributes["name"].Value == transactionAttribute.Name)
					{
						parameterContainsPK = true;
						break;
					}

				}
				if (!parameterContainsPK)
					return false;
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode,
		TransactionLevel transactionLevel)
		{

			// Checks containment in one direction only, so extra parameters are allowed. With
			// parameters {A, B, C} and key {A, B}, the result is true, while
			// EntityManagerParametersEqualToLevel would return false.
			XmlNodeList parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (TransactionAttribute transactionAttribute in transactionLevel.PrimaryKey)
			{
				bool parameterContainsPK = false;
				foreach (XmlNode parameterNode in parameterNodes)
				{
					if (parameterNode.Attributes["name"].Value == transactionAttribute.Name)
					{
						parameterContainsPK = true;
						break;
					}

				}
				if (!parameterContainsPK)
					return false;
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			if (masterPageNode.Attributes["masterPage"].Value == "<default>")
				return;

			else if (masterPageNode.Attributes["masterPage"].Value == "<none>")
				return;

			masterPageNode.Attributes["masterPage"].Value = TalroVo.Generate("H",
						masterPageNode.Attributes["masterPage"].Value);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode
			, XmlNode levelElement)
		{

			XmlElement generalComponent;
			// The component is created only when it is missing, so repeated calls add at most one
			// general element.
			if (entityManagerNode.SelectSingleNode("components/general") == null)
			{
				generalComponent = entityManagerNode.OwnerDocument.CreateElement("general");
				XmlAttribute code = entityManagerNode.OwnerDocument.CreateAttribute("code");
				XmlAttribute description = entityManagerNode.OwnerDocument.CreateAttribute("description");
				XmlAttribute name = entityManagerNode.OwnerDocument.CreateAttribute("name");
				code.Value = "General";
				description.Value = "General";
				name.Value = TalroVo.Generate(levelElement.Attributes["name"].Value, "General");
				generalComponent.Attributes.Append(code);
				generalComponent.Attributes.Append(description);
				generalComponent.Attributes.Append(name);
				entityManagerNode.SelectSingleNode("components").AppendChild(generalComponent);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			// The first transaction child is used; if there is none, an empty string is returned.
			XmlElement element = tabElement.SelectSingleNode("transaction") as XmlElement;
			if (element != null)
				return PatternIdentifierHelper.DecodeString(element.Attributes["name"].Value);

			// if it couldn´t be found, return an empty string
			return String.Empty;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			// Appending an attribute with an existing name replaces the old one, so repeated calls
			// leave a single relatedTransaction.
			XmlAttribute attribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			attribute.Value = transactionName;
			entityManagerTab.Attributes.Append(attribute);
			// The attribute is appended first because SetRefKBParts receives its name and reads it
			// from the tab.
			SetRefKBParts(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
	}


}
