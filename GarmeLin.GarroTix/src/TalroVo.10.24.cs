/*
 * Adjusts entity-manager pattern XML during knowledge import and checks it against transaction
 * structures. The update helpers compare the names under an entity manager's parameters/parameter
 * nodes with a transaction level's primary-key attribute names, either as equal sets or as a
 * superset, and can scan all non-root levels. The import helpers edit XML in place: they prefix
 * master page values, add a default general component, read a tab's transaction and add a
 * relatedTransaction attribute to a tab.
 */
using System.Linq;
using System.Xml;
using System.Windows.Forms;

using Jalnora.Architecture.Language.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Log;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Types;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Genexus.Common.Abstractions;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Utils.ModulesHelpers;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		#region Knowledge update

		/// <summary>
		/// Root is skipped, so this answers true only when some subordinate level has exactly the
		/// manager's parameters as its key; a manager keyed like the root alone gives false.
		/// </summary>
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			foreach (var transactionLevel in mainTransactionObject.Structure.GetLevels())
			{
				if (transactionLevel == mainTransactionObject.Structure.Root)
					continue;

				if (EntityManagerParametersEqualToLevel(entityManagerNode, transactionLevel))
					return true;
			}

			return false;
		}

        private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
			// Matching is by name in both directions, so order is ignored and repeated parameter
			// names still pass; with no parameters and an empty key the result is true. Each
			// parameter node needs a name attribute.
			XmlNodeList parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");

			//If a parameter isn't part of the transaction level primary key, returns false
			foreach (XmlNode parameterNode in parameterNodes)
			{
				if (transactionLevel.PrimaryKey.Find(attribute => attribute.Name == parameterNode.Attributes["name"].Value) == null)
					return false;
			}

            // The first loop alone accepts a parameter subset of the key, so this reverse pass
            // rejects, for example, parameters {A} against key {A,B}.
            foreach (var transactionParameter in transactionLevel.PrimaryKey)
            {
				bool attribFound = false;

				foreach (XmlNode parameterNode in parameterNodes)
				{
					if (parameterNode.Attributes["name"].Value == transactionParameter.Name)
					{
						attribFound = true;
						break;
					}
				}
					
				//If a parameter in the transaction level primary key isn't found, returns false
				if (!attribFound)
					return false;
            }
            return true;
        }

        /// <summary>
        /// One-way check: extra parameters are allowed, so parameters {A,B,C} contain key {A,B},
        /// while {A} does not.
        /// </summary>
        private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
			foreach (var transactionParameter in transactionLevel.PrimaryKey)
			{
				bool attribFound = false;
				foreach (XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
				{
					if (parameterNode.Attributes["name"].Value == transactionParameter.Name)
					{
						attribFound = true;
						break;
					}
				}

				//If a primary key isn't found in the node parameters, return false
				if (!attribFound)
					return false;
            }
            return true;
        }

		#endregion

		#region Knowledge import

		/// <summary>
		/// Any value other than the two placeholders gets an H prefix, so "Main" becomes "HMain";
		/// running it twice would give "HHMain".
		/// </summary>
		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
				masterPageNode.Attributes["masterPage"].Value = string.Format(@"H{0}", masterPageNode.Attributes["masterPage"].Value);
		}

		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			// An existing general component makes this a no-op, so repeated imports add no
			// duplicate. A components child must already exist to append to.
			if (entityManagerNode.SelectSingleNode("components/general") != null)
				return;

			XmlElement generalElement = (XmlElement)entityManagerNode.OwnerDocument.CreateElement("general");
			XmlAttribute codeAttrib = (XmlAttribute)entityManagerNode.OwnerDocument.CreateAttribute("code");
			XmlAttribute descriptionAttrib = (XmlAttribute)entityManagerNode.OwnerDocument.CreateAttribute("description");
			XmlAttribute nameAttrib = (XmlAttribute)entityManagerNode.OwnerDocument.CreateAttribute("name");

			codeAttrib.Value = "General";
			descriptionAttrib.Value = "General";
			// The name is built from the level's name, so a level named Customer yields
			// CustomerGeneral.
			nameAttrib.Value = string.Format(@"{0}General", levelElement.Attributes["name"].Value);

			generalElement.Attributes.Append(codeAttrib);
			generalElement.Attributes.Append(descriptionAttrib);
			generalElement.Attributes.Append(nameAttrib);

			entityManagerNode.SelectSingleNode("components").AppendChild(generalElement);
		}

		public string GetTabTransactionName(XmlElement tabElement)
		{
			XmlElement transactionRelationElement = (XmlElement)tabElement.SelectSingleNode("transaction");
			if (transactionRelationElement != null)
				return GetTransactionInRelationGUIDRelationValue(transactionRelationElement.Attributes["name"].Value);
			// An empty string, not null, means the tab has no transaction child.
			return "";
		}

		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			XmlAttribute transactionNameAttrib = (XmlAttribute)entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			transactionNameAttrib.Value = transactionName;
			// Appending replaces any existing relatedTransaction attribute. The attribute must be
			// present before SetObjectReference is called with its name.
			entityManagerTab.Attributes.Append(transactionNameAttrib);
			SetObjectReference(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}

		#endregion
	}
}
