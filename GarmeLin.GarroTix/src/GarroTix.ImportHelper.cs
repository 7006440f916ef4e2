/*
 * Converts an older entity manager XML element into the newer layout, editing the document in
 * place. ConvertEntityManagerNode records the source instance, splits the caption into an
 * attribute reference or a literal value, and compares the node's parameter names with primary
 * keys of the main transaction's levels. That comparison decides whether parameters are converted
 * directly or copied into each tab. It then converts every tab by its type, renames tabs to
 * components, adds a general component, and finally renames the node. The private comparison
 * helpers look only at names.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Relies on the model, main transaction, logging, renaming and reference-conversion members
	/// reached through its PatternImportHelper base.
	/// </summary>
	internal class TalroVo: PatternImportHelper
	{
		/// <summary>
		/// Expects caption and masterPage attributes on the node, a type attribute on every tab,
		/// and a main transaction object that casts to Transaction; the cast throws otherwise.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, Boolean isSubordLevel, String instanceName)
		{
			XmlAttribute convertedFromAttributeNode;
			Transaction mainTransactionObject;
			Boolean processed,
			notProcessed,
			useParameters,
			wwMasterPageSet;
			XmlAttribute captionAttributeNode, captionValueNode, useParametersToCreateComponentsPropertyNode;
			String message;

			convertedFromAttributeNode = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			convertedFromAttributeNode.Value = instanceName;
			// XmlAttributeCollection.Append replaces an existing attribute of the same name, so
			// calling this again leaves a single ConvertedFrom90InstanceName.
			entityManagerNode.Attributes.Append(convertedFromAttributeNode);

			ConvertTextProperty(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			if (entityManagerNode != null)
			{
				// A caption that names a model attribute, such as "CustomerName", moves to
				// captionAtt and becomes an attribute reference; any other text, such as
				// "Customers", moves to captionValue as a literal. In both branches caption is
				// then blanked.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
				{
					captionAttributeNode = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					captionAttributeNode.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionAttributeNode);
					entityManagerNode.Attributes["caption"].Value = String.Empty;
					// ConvertObjectReference is given the attribute's name, so the attribute is
					// appended first.
					ConvertObjectReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					captionValueNode = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					captionValueNode.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionValueNode);
					entityManagerNode.Attributes["caption"].Value = String.Empty;
				}

				RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

				mainTransactionObject = (Transaction)this._mainTransactionObject;

				// Parameters equal to a subordinate level's key, e.g. {A,B} for a child level
				// keyed by A and B, clear processed and set the copy-to-tabs and useParameters
				// flags. Parameters {A,X} against a root key {A} only clear processed. Parameters
				// {X} lacking root key A also log an error and a warning.
				processed = true;
				notProcessed = false;
				useParameters = false;

				if (isSubordLevel || this.EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
				{
					processed = false;
					notProcessed = true;
					useParameters = true;
				}
				else if (!this.EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
				{
					if (!this.EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
					{
						message = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						this.LogInstanceError(entityManagerNode, message);
						this.LogWarning(message + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					processed = false;
				}

				// Reached with processed still true only when the names match the root level's key
				// exactly.
				if (processed)
					this.ConvertParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));

				if (useParameters)
				{
					useParametersToCreateComponentsPropertyNode = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersToCreateComponentsPropertyNode.Value = "True";
					entityManagerNode.Attributes.Append(useParametersToCreateComponentsPropertyNode);
				}

				wwMasterPageSet = false;

				foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
				{
					if (notProcessed)
        {
	        // Tabs that already list parameters keep them; only empty tabs receive copies, and a
	        // parameters element is created if absent.
	        if (tabNode.SelectNodes("parameters/parameter").Count == 0)
	        {
		        XmlNode parametersNode = tabNode.SelectSingleNode("parameters");
		        if (parametersNode == null)
		        {
			        parametersNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
			        tabNode.AppendChild(parametersNode);
		        }
		        foreach (XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
		        {
			        // Cloning lets every tab own its copy while the entity manager keeps its
			        // originals.
			        parametersNode.AppendChild(parameterNode.Clone());
		        }
	        }
        }

					// Type matching ignores case; a tab of any other type is left unconverted but
					// still moves under components.
					if (tabNode.Attributes["type"].Value.ToLowerInvariant() == "tabular")
					{
						// The flag only ever turns on and is passed to later tabular tabs: results
						// false, true, false leave it false, true, true.
						wwMasterPageSet |= this.ConvertTabularNode(levelElement, (XmlElement) tabNode, false, wwMasterPageSet);
					}
					else if (tabNode.Attributes["type"].Value.ToLowerInvariant() == "grid")
					{
						this.ConvertGridTab(levelElement, (XmlElement) tabNode, entityManagerNode);
					}
					else if (tabNode.Attributes["type"].Value.ToLowerInvariant() == "defaultgrid")
					{
						// A defaultgrid tab gets its own conversion and then the same grid
						// conversion as a grid tab.
						this.ConvertDefaultGridTab(levelElement, (XmlElement) tabNode);
						this.ConvertGridTab(levelElement, (XmlElement) tabNode, entityManagerNode);
					}
					else if (tabNode.Attributes["type"].Value.ToLowerInvariant() == "userdefined" || tabNode.Attributes["type"].Value.ToLowerInvariant()=="referencedtab")
					{
						this.ConvertUserDefinedTab(levelElement, (XmlElement) tabNode);
					}
				}
			}

			// This rename must come before GenerateGeneralNodeIfNotGenerated, which looks up and
			// appends to components.
			RenameNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");

			this.GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);

			RenameNode(entityManagerNode, "entityManager");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Boolean EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			// The root is skipped because the caller checks it separately; the first matching
			// subordinate level ends the search.
			foreach (TransactionLevel transactionLevel in mainTransactionObject.Structure.GetLevels())
			{
				if (transactionLevel != mainTransactionObject.Structure.Root)
				{
					if (this.EntityManagerParametersEqualToLevel(entityManagerNode, transactionLevel))
						return true;
				}
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Boolean EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// Checks set equality of names in both directions: {A,B} against key {B,A} is true,
			// {A} against {A,B} or {A,B,C} against {A,B} is false. Repeated names count once, and
			// no parameters against an empty key is true.
			XmlNodeList parametersNodes;

			parametersNodes = entityManagerNode.SelectNodes("parameters/parameter");

			foreach (XmlNode parameterNode in parametersNodes)
			{
				if (transactionLevel.PrimaryKey.Find(transactionAttr => transactionAttr.Name == parameterNode.Attributes["name"].Value) == null)
					return false;
			}

			foreach (TransactionAttribute transactionAttr in transactionLevel.PrimaryKey)
			{
				Boolean nodeEqualToAttr = false;
				foreach (XmlNode parameterNode in parametersNodes)
				{					
					if (parameterNode.Attributes["name"].Value == transactionAttr.Name)
					{
						nodeEqualToAttr = true;
						break;
					}
				}

				if (!nodeEqualToAttr)
					return false;
			}
		
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Boolean EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parametersNodes;

			// Only checks that every key name appears among the parameters, so extras pass:
			// {A,B,C} against key {A,B} is true, {A} against {A,B} is false.
			parametersNodes = entityManagerNode.SelectNodes("parameters/parameter");

			foreach (TransactionAttribute transactionAttr in transactionLevel.PrimaryKey)
			{
				Boolean found = false;
				foreach (XmlNode parameterNode in parametersNodes)
				{
					if (parameterNode.Attributes["name"].Value == transactionAttr.Name)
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			// Every value except the two placeholders gets an "H" prefix, so "Main" becomes
			// "HMain".
			if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
				masterPageNode.Attributes["masterPage"].Value = String.Concat("H", masterPageNode.Attributes["masterPage"].Value);
		}

		/// <summary>
		/// Creates the general element if it does not exist yet.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			XmlAttribute nameAttributeNode, codeAttributeNode,descAttributeNode;
			XmlElement generalNode;

			// Returning early when general exists means repeated calls add at most one; a missing
			// components element makes the later append throw.
			if (entityManagerNode.SelectSingleNode("components/general") != null)
			{
				//General is created
				return;
			}

			//General has to be created
			generalNode = entityManagerNode.OwnerDocument.CreateElement("general");

			codeAttributeNode = entityManagerNode.OwnerDocument.CreateAttribute("code");

			descAttributeNode = entityManagerNode.OwnerDocument.CreateAttribute("description");

			nameAttributeNode = entityManagerNode.OwnerDocument.CreateAttribute("name");

			codeAttributeNode.Value = "General";
			descAttributeNode.Value = "General";
			// A level named "Customer" gives "CustomerGeneral".
			nameAttributeNode.Value = String.Concat(levelElement.Attributes["name"].Value, "General");

			generalNode.Attributes.Append(codeAttributeNode);
			generalNode.Attributes.Append(descAttributeNode);
			generalNode.Attributes.Append(nameAttributeNode);

			entityManagerNode.SelectSingleNode("components").AppendChild(generalNode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			// Returns the result of GetObjectGuidString for the transaction child's name, or an
			// empty string when the tab has no transaction child.
			XmlElement transactionIdElement = (XmlElement)tabElement.SelectSingleNode("transaction");

			if (transactionIdElement != null)
			{
				return GetObjectGuidString(transactionIdElement.Attributes["name"].Value);
			}

			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			XmlAttribute relatedTransactionAttribute;

			// Append replaces any earlier relatedTransaction attribute; it must exist before
			// ConvertObjectReference converts it to a transaction reference.
			relatedTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			relatedTransactionAttribute.Value = transactionName;
			entityManagerTab.Attributes.Append(relatedTransactionAttribute);

			ConvertObjectReference(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
	}
}
