using System;
using System.Linq;
using System.Xml;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Services;
using Artech.Common.Framework.Instructions;
using Artech.Common.Text;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using GarmeLin.K2B.Common;
using Artech.Genexus.Common.Parts;
using vgsgs = GarmeLin.K2B.Common.K2BPatternsWrapper;
using gs = Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using GarmeLin.WorkWithDevices;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Framework.MetaModel;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Import helper that compares entity-manager XML parameters with transaction level keys and
	/// patches the imported XML in place.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		#region Private Methods


		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			// The root level is skipped, so this only reports true when the parameters match the
			// key of a subordinate level.
			foreach (TransactionLevel transactionLevel in mainTransactionObject.Structure.GetLevels()) //Iterate levels
			{
				if (transactionLevel != mainTransactionObject.Structure.Root)//If not the root
				{
					if (EntityManagerParametersEqualToLevel(entityManagerNode, transactionLevel))
						return true;//The attributes of the current level matches the manager parameters
				}
			}
			return false;

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// With no parameter nodes, the first check passes. The match then depends only on
			// whether the level has an empty primary key.
			XmlNodeList paramNodes = (XmlNodeList)entityManagerNode.SelectNodes("parameters/parameter");

			//Rules for matching

			//Every parameter must be an attribute of the Level PK => Returns false otherwise
			foreach (XmlNode parameterNode in paramNodes)
			{
				// The name comparison is exact and case-sensitive. A parameter node with no "name"
				// attribute throws instead of failing the match.
				if (transactionLevel.PrimaryKey.Find(delegate (TransactionAttribute ta)
				{
					return ta.Name.Equals(parameterNode.Attributes["name"].Value);
				}) == null)
					return false;
			}

			//The parameters must contain the Level PK (all the Pk must exist in parameters!) => Returns false otherwise
			foreach (TransactionAttribute ta in transactionLevel.PrimaryKey)
			{
				bool asParameter = false;
				foreach (XmlNode node in paramNodes)
				{
					if (node.Attributes["name"].Value.Equals(ta.Name))
					{
						asParameter = true;
						break;
					}
				}
				if (!asParameter)
					return false;
			}


			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// This is only the second half of EntityManagerParametersEqualToLevel. Extra
			// parameters outside the key still return true.
			XmlNodeList paramNodes = (XmlNodeList)entityManagerNode.SelectNodes("parameters/parameter");
			//The parameters must belong to Level=> Returns true
			foreach (TransactionAttribute ta in transactionLevel.PrimaryKey)
			{
				bool asParameter = false;
				foreach (XmlNode node in paramNodes)
				{
					if (node.Attributes["name"].Value.Equals(ta.Name))
					{
						asParameter = true;
						break;
					}
				}
				if (!asParameter)
					return false;
			}
			return true;
		}


		/// <summary>
		/// Convert entity master page in web to current web format
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
			{
				masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
			}

		}

		/// <summary>
		/// Adds a node of type general if not generated
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			// Nothing is added when a general component already exists. The "components" node must
			// exist, or the append below throws.
			if (entityManagerNode.SelectSingleNode("components/general") == null)
			{
				XmlElement generalElement = (XmlElement)entityManagerNode.OwnerDocument.CreateElement("general");

				//attributes
				XmlAttribute code = (XmlAttribute)entityManagerNode.OwnerDocument.CreateAttribute("code");
				XmlAttribute description = (XmlAttribute)entityManagerNode.OwnerDocument.CreateAttribute("description");
				XmlAttribute name = (XmlAttribute)entityManagerNode.OwnerDocument.CreateAttribute("name");

				code.Value = "General";
				description.Value = "General";
				// For example, a level named "Customer" gets the component name "CustomerGeneral".
				// The code and description are always "General".
				name.Value = levelElement.Attributes["name"].Value + "General";

				generalElement.Attributes.Append(code);
				generalElement.Attributes.Append(description);
				generalElement.Attributes.Append(name);

				entityManagerNode.SelectSingleNode("components").AppendChild(generalElement);
			}
		}

		/// <summary>
		/// Gets the transaction name in the imported tab from XML
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			XmlElement transactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");
			if (transactionElement != null)
			{
				// The stored name passes through GetNameProperty before it is returned. An empty
				// string means the tab has no transaction element.
				string attname = GetNameProperty(transactionElement.Attributes["name"].Value);
				return attname;
			}
			else
			{
				return "";
			}
		}


		/// <summary>
		/// Sets the tab related transaction by name (already imported)
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			XmlAttribute transactionAttribute;
			// The attribute is appended without checking for an existing one. The relationship
			// info below must be set after it, so the property is tagged as a transaction
			// reference.
			transactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");

			transactionAttribute.Value = transactionName;
			entityManagerTab.Attributes.Append(transactionAttribute);

			this.SetXmlNodeRelationshipInfoProperty(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
		#endregion
	}
}
