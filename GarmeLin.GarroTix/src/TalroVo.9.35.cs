/*
 * Converts the XML of a pattern instance, one level at a time, into the layout that uses workWith
 * and entityManager elements. ConvertLevelNode reads a level's selection and view children and
 * checks whether the level is subordinated. It names both nodes from the main transaction name or
 * the level name. It then passes the selection to ConvertSelectionNode and the view to
 * ConvertEntityManagerNode. The main transaction is looked up by its name and, failing that, by
 * the name with a "T" prefix. Nodes are edited in place, and each element is renamed only after
 * its attributes and children are converted.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Only the direct child levels of the main transaction's root are scanned, so a deeper
		/// level with the given name gives false.
		/// </summary>
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Transaction mainTransactionObject = null;
			mainTransactionObject = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
				mainTransactionObject = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			foreach (TransactionLevel level in mainTransactionObject.Structure.Root.Levels)
			{
				if (level.Name.Equals(levelName))
				{
					// A level whose name equals the main transaction name is skipped, so it does
					// not count as subordinated.
					if (mainTransactionName.Equals(level.Name))
						continue;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Uses the same two-step lookup, but on the parameter, which hides the field of the same
		/// name. It returns null when neither name matches a transaction.
		/// </summary>
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction mainTransactionObject = null;
			mainTransactionObject = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
				mainTransactionObject = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			return mainTransactionObject;

		}


		/// <summary>
		/// Reads the level name from the required "name" attribute, and reads the optional
		/// "selection" and "view" children; either child may be absent.
		/// </summary>
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement viewNode = null;
			XmlElement selectionNode = null;
			string levelName = null;
			bool subordLevel = false;
			string warning = null;
			selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			viewNode = (XmlElement)levelNode.SelectSingleNode("view");
			levelName = levelNode.Attributes.GetNamedItem("name").Value;
			// The warning goes on both nodes so that each carries it. The subordLevel flag set
			// here later decides how the view's parameters are handled.
			if (LevelNodeIsSuborLevel(levelName))
			{
				subordLevel = true;
				warning = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selectionNode != null)
					LogInstanceWarning(selectionNode, warning);
				if (viewNode != null)
					LogInstanceWarning(viewNode, warning);
			}
			// XmlAttributeCollection.Append replaces any existing attribute with the same name.
			// This gives each node an empty "name" that the branches below can set through
			// GetNamedItem.
			if (viewNode != null)
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
			if (selectionNode != null)
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
			// For the main level, both nodes get "<default>", and the web panel named by
			// OldName(levelName) is added to obsoleteObjects.
			if (mainTransactionName == levelName)
			{
				if (viewNode != null)
				{
					viewNode.Attributes.GetNamedItem("name").Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.OldName(levelName))));
				}
				if (selectionNode != null)
					selectionNode.Attributes.GetNamedItem("name").Value = "<default>";
			}
			else
			{ 
				// Other levels get "H" in front of the old names. The view uses OldName and the
				// selection uses OldSelectionName, so the two names can differ.
				if (viewNode != null)
					viewNode.Attributes.GetNamedItem("name").Value = "H" + oldSettingsFile.OldName(levelName);
				if (selectionNode != null)
					selectionNode.Attributes.GetNamedItem("name").Value = "H" + oldSettingsFile.OldSelectionName(levelName);
			}
			// Conversion runs after naming, so the converters see the new "name" values.
			if (selectionNode != null)
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			if (viewNode != null)
				ConvertEntityManagerNode(instanceNode, levelNode, viewNode, subordLevel, instanceName);
		}

		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			XmlAttribute oldInstanceName = null;
			ConvertMasterPageProperty(selectionNode);
			oldInstanceName = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			oldInstanceName.Value = instanceName;
			selectionNode.Attributes.Append(oldInstanceName);
			// Only "false", in any letter case, becomes "<default>"; any other isMain value is
			// kept.
			if (selectionNode.Attributes.GetNamedItem("isMain").Value.ToLower().Equals("false"))
				selectionNode.Attributes.GetNamedItem("isMain").Value = "<default>";
			// A default description takes the level's own description, which the empty-caption
			// fallback below may then use.
			if (selectionNode.Attributes.GetNamedItem("description").Value.Equals("<default>"))
				selectionNode.Attributes.GetNamedItem("description").Value = levelElement.Attributes.GetNamedItem("description").Value;
			// If the caption starts with a quote, every single and double quote in it is removed.
			// For example, "'Customers'" becomes "Customers", and "'It's'" becomes "Its".
			if (selectionNode.Attributes.GetNamedItem("caption").Value.StartsWith("'") || selectionNode.Attributes.GetNamedItem("caption").Value.StartsWith("\""))
			{
				selectionNode.Attributes.GetNamedItem("caption").Value = selectionNode.Attributes.GetNamedItem("caption").Value.Replace("'", "");
				selectionNode.Attributes.GetNamedItem("caption").Value = selectionNode.Attributes.GetNamedItem("caption").Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes.GetNamedItem("caption").Value.Equals(string.Empty))
				selectionNode.Attributes.GetNamedItem("caption").Value = selectionNode.Attributes.GetNamedItem("description").Value;
			// Renamed last, because the steps above address the node through its attributes only.
			RenameElement(selectionNode, "workWith");
		}

		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			XmlAttribute oldInstanceName = null;
			XmlAttribute captionValueAttribute = null;
			XmlAttribute captionAttAttribute = null;
			XmlAttribute useParametersAttribute = null;
			Transaction mainTransactionObject = null;
			bool equalToLevel = false;
			bool equalToSubord = false;
			bool useParameters = false;
			bool usesMemberParm = false;
			string warning = string.Empty;
			oldInstanceName = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			oldInstanceName.Value = instanceName;
			entityManagerNode.Attributes.Append(oldInstanceName);
			ConvertTextProperty(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);
			if (entityManagerNode != null)
			{
				// If the caption names an attribute in the model, it moves to "captionAtt" and is
				// converted as an attribute reference. Otherwise it moves to "captionValue".
				// Either way "caption" ends up empty.
				if (Attribute.Get(currentModel, entityManagerNode.Attributes.GetNamedItem("caption").Value) != null)
				{
					captionAttAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					captionAttAttribute.Value = entityManagerNode.Attributes.GetNamedItem("caption").Value;
					entityManagerNode.Attributes.Append(captionAttAttribute);
					entityManagerNode.Attributes.GetNamedItem("caption").Value = string.Empty;
					ConvertObjectReferenceProperty(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					captionValueAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					captionValueAttribute.Value = entityManagerNode.Attributes.GetNamedItem("caption").Value;
					entityManagerNode.Attributes.Append(captionValueAttribute);
					entityManagerNode.Attributes.GetNamedItem("caption").Value = string.Empty;
				}
				RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");
				// Takes the transaction from the _mainTransactionObject field instead of looking
				// it up by name.
				mainTransactionObject = (Transaction)_mainTransactionObject;
				equalToLevel = true;
				equalToSubord = false;
				useParameters = false;
				// There are three outcomes. Subordinated parameters set useParameters. Parameters
				// that match the root level keep equalToLevel. Any other parameters clear
				// equalToLevel, and if they also miss the root's key, an error and a warning are
				// logged.
				if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
				{
					equalToLevel = false;
					equalToSubord = true;
					useParameters = true;
				}
				else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
				{
					if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
					{
						warning = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, warning);
						LogWarning(warning + "EntityManager: " + entityManagerNode.Attributes.GetNamedItem("name").Value);
					}
					equalToLevel = false;
				}
				// The parameters node is converted only when the parameters match the root level.
				if (equalToLevel)
					ConvertParametersNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
				if (useParameters)
				{
					useParametersAttribute = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersAttribute.Value = "True";
					entityManagerNode.Attributes.Append(useParametersAttribute);
				}
				usesMemberParm = false;
				foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
				{
					//For the tabs that use the parameters, we have to add the parameters to the tab
					if (equalToSubord && tabNode.SelectNodes("parameters/parameter").Count == 0)
					{
						// Creates the tab's "parameters" element if it is missing, then appends
						// deep copies of the entity manager's parameters.
						XmlNode tabParameters = tabNode.SelectSingleNode("parameters");
						if (tabParameters == null)
						{
							tabParameters = entityManagerNode.OwnerDocument.CreateElement("parameters");
							tabNode.AppendChild(tabParameters);
						}
						foreach (XmlNode parmNode in entityManagerNode.SelectNodes("parameters/parameter"))
						{
							tabParameters.AppendChild(parmNode.CloneNode(true));
						}
					}

					// The tab type is compared without letter case, and tabs of any other type are
					// left unchanged. ConvertTabularNode comes first in the OR, so it runs for
					// every tabular tab even after an earlier tab returned true.
					if (tabNode.Attributes.GetNamedItem("type").Value.ToLower().Equals("tabular"))
						usesMemberParm = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, usesMemberParm) || usesMemberParm;
					else if (tabNode.Attributes.GetNamedItem("type").Value.ToLower().Equals("grid"))
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					else if (tabNode.Attributes.GetNamedItem("type").Value.ToLower().Equals("defaultgrid"))
					{
						// A defaultgrid tab gets the default-grid conversion first and then the
						// same conversion as a grid tab.
						ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if (tabNode.Attributes.GetNamedItem("type").Value.ToLower().Equals("userdefined") || tabNode.Attributes.GetNamedItem("type").Value.ToLower().Equals("referencedtab"))
						ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
				}
			}
			// "tabs" is renamed only after the loop, because the loop selects tabs through the
			// "tabs/tab" path.
			RenameElement((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			// Runs before the final rename, while the node still has its old element name.
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			RenameElement(entityManagerNode, "entityManager");
		}

		/// <summary>
		/// Returns true as soon as any level other than the root matches the entity manager's
		/// parameters; with no such level it returns false.
		/// </summary>
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			foreach (TransactionLevel level in mainTransactionObject.Structure.GetLevels())
			{
				if (!level.Equals(mainTransactionObject.Structure.Root))
				{
					if (EntityManagerParametersEqualToLevel(entityManagerNode, level))
						return true;
				}
			}
			return false;
		}
	}
}
