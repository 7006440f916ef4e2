/*
 * Converts one level element of an XML pattern instance by naming its optional selection and view
 * children and then converting each with its own routine. The main transaction is looked up in the
 * model by name, and if that fails, by the name returned from the pattern-variable lookup with
 * "T". Its levels decide whether a level counts as subordinated. ConvertLevelNode is the entry
 * point: it calls ConvertSelectionNode and ConvertEntityManagerNode, and these share the fields
 * currentModel, mainTransactionName, _mainTransactionObject, oldSettingsFile and obsoleteObjects
 * with helpers for logging, renaming and marking nodes as generated.
 */
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Native;
using Jalnora.Common.Util;
using Jalnora.Packages.Factories;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.SELDAZO.Common.Exceptions;
using GarmeLin.SELDAZO.Common.Metadata;
using GarmeLin.SELDAZO.Common.PatternParts;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.Genexus.Common;
using LanviRa.Utils;
using Jalnora.Packages.Patterns.Developer;
namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// True only when levelName names a child level directly under the transaction root and
		/// differs from the main transaction name. For a transaction "Customer" whose root holds a
		/// level "Address", "Address" gives true, while "Customer" and any deeper level give false.
		/// </summary>
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Transaction mainTransactionObject = (Transaction)KBObject.Get(currentModel, new QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
			{
				// If the plain name finds nothing, the lookup is retried with the value the
				// pattern-variable table holds for "T" and that name.
				mainTransactionObject = (Transaction)KBObject.Get(currentModel, new QualifiedName(PatternVarInstanceNamesMigration.GetPatternVariableValue("T", mainTransactionName)));
			}
			IEnumerator<TransactionLevel> enumerator = mainTransactionObject.Structure.Root.Levels.GetEnumerator();
			// The finally block disposes the enumerator even when the loop returns early on a
			// match.
			try
			{
				while (enumerator.MoveNext())
				{
					TransactionLevel current = enumerator.Current;
					if (mainTransactionName != current.Name && current.Name == levelName)
					{
						return true;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			return false;
		}
		/// <summary>
		/// Same two-step lookup as LevelNodeIsSuborLevel, but for the given name, which hides the
		/// field of the same name. It returns null when neither name finds an object.
		/// </summary>
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction transaction = (Transaction)KBObject.Get(currentModel, new QualifiedName(mainTransactionName));
			if (transaction == null)
			{
				transaction = (Transaction)KBObject.Get(currentModel, new QualifiedName(PatternVarInstanceNamesMigration.GetPatternVariableValue("T", mainTransactionName)));
			}
			return transaction;
		}
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement xmlElement = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement xmlElement2 = (XmlElement)levelNode.SelectSingleNode("view");
			// The level element must carry a name attribute; "selection" and "view" children are
			// optional, and each step below checks for them.
			string text = levelNode.Attributes["name"].Value;
			bool flag = false;
			// The subordinated result is kept in flag for ConvertEntityManagerNode, and the same
			// warning is attached to each child that exists.
			if (LevelNodeIsSuborLevel(text))
			{
				flag = true;
				string text2 = "Subordinated level found:" + text + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (xmlElement != null)
				{
					LogInstanceWarning(xmlElement, text2);
				}
				if (xmlElement2 != null)
				{
					LogInstanceWarning(xmlElement2, text2);
				}
			}
			if (xmlElement2 != null)
			{
				// XmlAttributeCollection.Append replaces an attribute of the same name, so this
				// leaves an empty name attribute whether or not one was there before.
				xmlElement2.Attributes.Append(xmlElement2.OwnerDocument.CreateAttribute("name"));
			}
			if (xmlElement != null)
			{
				xmlElement.Attributes.Append(xmlElement.OwnerDocument.CreateAttribute("name"));
			}
			// The main level's children are named "<default>", and the web panel that served as
			// its old view is queued in obsoleteObjects. Other levels take names from the "H"
			// pattern variable applied to the old settings' view or selection object names.
			if (text == mainTransactionName)
			{
				if (xmlElement2 != null)
				{
					xmlElement2.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewObjectName(text))));
				}
				if (xmlElement != null)
				{
					xmlElement.Attributes["name"].Value = "<default>";
				}
			}
			else
			{
				if (xmlElement2 != null)
				{
					xmlElement2.Attributes["name"].Value = PatternVarInstanceNamesMigration.GetPatternVariableValue("H", oldSettingsFile.GetViewObjectName(text));
				}
				if (xmlElement != null)
				{
					xmlElement.Attributes["name"].Value = PatternVarInstanceNamesMigration.GetPatternVariableValue("H", oldSettingsFile.GetSelectionObjectName(text));
				}
			}
			// Conversion runs after naming, so both routines see the new name attribute.
			if (xmlElement != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, xmlElement, instanceName);
			}
			if (xmlElement2 != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, xmlElement2, flag, instanceName);
			}
		}
		/// <summary>
		/// Requires isMain, description and caption attributes on the selection node and a
		/// description on the level.
		/// </summary>
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);
			XmlAttribute xmlAttribute = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			xmlAttribute.Value = instanceName;
			selectionNode.Attributes.Append(xmlAttribute);
			// Any casing of "false" becomes "<default>"; other values are kept.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}
			// A caption that begins with a quote loses every single and double quote, not only the
			// outer ones: 'Cust"s' becomes Custs. An empty caption takes the description, which
			// may itself have just been filled in from the level.
			if (selectionNode.Attributes["caption"].Value.StartsWith("'") || selectionNode.Attributes["caption"].Value.StartsWith("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}
			AddGeneratedTakenProperty(selectionNode, "workWith");
		}
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			XmlAttribute xmlAttribute = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			xmlAttribute.Value = instanceName;
			entityManagerNode.Attributes.Append(xmlAttribute);
			ConvertCaptionProperty(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);
			if (entityManagerNode != null)
			{
				// If the caption does not name an attribute in the model, it moves to captionValue.
				// Otherwise it moves to captionAtt and is converted as an attribute reference. In
				// both cases "caption" itself is cleared.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) == null)
				{
					XmlAttribute attribute = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					attribute.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(attribute);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
				}
				else
				{
					XmlAttribute xmlAttribute2 = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					xmlAttribute2.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(xmlAttribute2);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
					ConvertObjectReferenceProperty(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				RenameProperty(entityManagerNode, "backToSelection", "backToWorkWith");
				// Reads the _mainTransactionObject field rather than looking the transaction up
				// again.
				Transaction transaction = (Transaction)_mainTransactionObject;
				// flag converts the parameters node, flag2 copies parameters into tabs that have
				// none, and flag3 sets useParametersToCreateComponents. A subordinated level, or
				// parameters that match a non-root level, clears flag and sets the other two.
				// Parameters that differ from the root level only clear flag, and they also log an
				// error unless they contain the root level's primary key.
				bool flag = true;
				bool flag2 = false;
				bool flag3 = false;
				if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, transaction))
				{
					flag = false;
					flag2 = true;
					flag3 = true;
				}
				else if (!EntityManagerParametersEqualToLevel(entityManagerNode, transaction.Structure.Root))
				{
					if (!EntityManagerParametersContainsLevelPK(entityManagerNode, transaction.Structure.Root))
					{
						string text = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, text);
						LogWarning(text + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					flag = false;
				}
				if (flag)
				{
					ConvertParametersNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
				}
				if (flag3)
				{
					XmlAttribute xmlAttribute3 = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					xmlAttribute3.Value = "True";
					entityManagerNode.Attributes.Append(xmlAttribute3);
				}
				// flag4 collects the results of tabular conversions. Each call receives the value
				// so far, so later tabular tabs know whether an earlier one returned true.
				bool flag4 = false;
				foreach (XmlNode xmlNode2 in entityManagerNode.SelectNodes("tabs/tab"))
				{
					// Tabs with no parameter get clones of the entity manager's parameters, and a
					// parameters element is created if missing. Cloning leaves the originals in
					// place.
					if (flag2 && xmlNode2.SelectNodes("parameters/parameter").Count == 0)
					{
						XmlNode xmlNode3 = xmlNode2.SelectSingleNode("parameters");
						if (xmlNode3 == null)
						{
							xmlNode3 = entityManagerNode.OwnerDocument.CreateElement("parameters");
							xmlNode2.AppendChild(xmlNode3);
						}
						foreach (XmlNode xmlNode4 in entityManagerNode.SelectNodes("parameters/parameter"))
						{
							xmlNode3.AppendChild(xmlNode4.Clone());
						}
					}
					// Tab types are compared in lower case; a tab of any other type is left
					// unconverted.
					if (xmlNode2.Attributes["type"].Value.ToLower() == "tabular")
					{
						flag4 = ConvertTabularNode(levelElement, (XmlElement)xmlNode2, false, flag4) | flag4;
					}
					else if (xmlNode2.Attributes["type"].Value.ToLower() == "grid")
					{
						ConvertGridTab(levelElement, (XmlElement)xmlNode2, entityManagerNode);
					}
					else if (xmlNode2.Attributes["type"].Value.ToLower() == "defaultgrid")
					{
						// A defaultgrid tab first gets the default-grid conversion and then the
						// same grid conversion as a grid tab.
						ConvertDefaultGridTab(levelElement, (XmlElement)xmlNode2);
						ConvertGridTab(levelElement, (XmlElement)xmlNode2, entityManagerNode);
					}
					else if (xmlNode2.Attributes["type"].Value.ToLower() == "userdefined" || xmlNode2.Attributes["type"].Value.ToLower() == "referencedtab")
					{
						ConvertUserDefinedTab(levelElement, (XmlElement)xmlNode2);
					}
				}
			}
			// The tabs element, the general node and the entity manager are marked only after all
			// tabs have been processed.
			AddGeneratedTakenProperty((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			AddGeneratedTakenProperty(entityManagerNode, "entityManager");
		}
		/// <summary>
		/// Walks every level returned by GetLevels, skips the root by reference, and returns true
		/// at the first level whose parameters match the entity manager's.
		/// </summary>
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			IEnumerator<TransactionLevel> enumerator = ((StructurePart)mainTransactionObject.Structure).GetLevels().GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					TransactionLevel current = enumerator.Current;
					if (current != mainTransactionObject.Structure.Root && EntityManagerParametersEqualToLevel(entityManagerNode, current))
					{
						return true;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			return false;
		}
	}
}
