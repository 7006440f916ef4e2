/*
 * Turns an older pattern instance XML document into the newer layout built around an entity
 * manager. AddEntityManager adds a default entityManager element when the document has none.
 * UpdateTransactionNodeProperties copies the instance's transaction settings onto the transaction
 * element. ConvertLevelNode names each level's selection and view nodes, then passes them to
 * ConvertSelectionNode and ConvertEntityManagerNode. Lookups rely on inherited state
 * (currentModel, mainTransactionName, mainTransactionInKBName, oldSettingsFile, obsoleteObjects),
 * which must be set before these methods run.
 */
using GarmeLin.Services;
using System;
using System.Collections.Generic;
using Artech.Packages.Patterns.UI.Windows.Forms;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Structure;
using System.Xml;
using Artech.Packages.Patterns.Helpers;
using Artech.Genexus.Common;
using Artech.Architecture.Language.Parser.Structure;
using Artech.Architecture.Language.Types.Services;
using Artech.Architecture.Language.Types;
using Artech.Genexus.Common.Types;
using Artech.Common.ObjectModel;
using Artech.Common.Helpers.Types;
using Artech.Architecture.Language.Parsers.Structure;
using Artech.GXplorer.Common.Services;
using Artech.Architecture.Common.Utils;
using System.Windows.Forms;
using System.Xml.Schema;
using Artech.Template.Base.UI.Windows.Forms;
using Artech.Common.UI.Wizards;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UI.Forms;
using Artech.Common;
using Artech.Common.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.Common.Objects;
using Artech.Architecture.UI.Framework.Explorer;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Xml;
using Artech.Template.Base.UI;
using Artech.Packages.Patterns.UI;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Enum;
using GarmeLin.Common.Objects;
using Artech.Architecture.Common;
using Artech.GXplorer.Common;
using Artech.Architecture.Common.Types;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Fields and helpers such as LogInstanceWarning, AssignXmlElement and
	/// FixVariableBasedOnProperty are not declared here, so they come from PatternImportHelper.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		public void AddEntityManager(XmlDocument instanceFile)
		{
			string transactionName;
			transactionName = string.Empty;
			// Nothing is added if an entityManager element exists anywhere in the document, so a
			// second call changes nothing.
			if (instanceFile.SelectSingleNode($"//{"entityManager"}") == null)
			{
				// Throws a NullReferenceException if there is no transaction element or it has no
				// name attribute.
				transactionName = instanceFile.SelectSingleNode($"//{"transaction"}").Attributes["name"].Value;
				// Keeps the text after the first colon and drops the last character, so
				// "X:Invoice;" becomes "Invoice". With no colon, IndexOf gives -1 and the whole
				// value is kept. A value like "X:" leaves an empty string, and Remove(-1) then
				// throws.
				transactionName = transactionName.Substring(transactionName.IndexOf(':') + 1);
				transactionName = transactionName.Remove(transactionName.Length - 1);

				// Only the first instance element is used. If there is none, the AppendChild at
				// the end throws.
				XmlNode instanceNode = instanceFile.SelectSingleNode("//instance");

				// The entity manager gets a single "General" component, placed inside a components
				// element.
				XmlNode generalNode = (XmlNode)instanceFile.CreateElement("general");

				XmlAttribute generalNameAtt = (XmlAttribute)instanceFile.CreateAttribute("name");
				// The default placeholder is stored as the attribute value; the XML writer escapes
				// the angle brackets when saving.
				generalNameAtt.Value = "<default>";

				XmlAttribute codeAtt = (XmlAttribute)instanceFile.CreateAttribute("code");
				codeAtt.Value = "General";

				XmlAttribute descriptionAtt = (XmlAttribute)instanceFile.CreateAttribute("description");
				descriptionAtt.Value = "General";

				generalNode.Attributes.Append(generalNameAtt);
				generalNode.Attributes.Append(codeAtt);
				generalNode.Attributes.Append(descriptionAtt);

				XmlNode entityManagerNode = instanceFile.CreateElement("entityManager");
				XmlNode componentsNode = instanceFile.CreateElement("components");

				componentsNode.AppendChild(generalNode);
				entityManagerNode.AppendChild(componentsNode);

				// The caption and description are both the trimmed transaction name. The name and
				// masterPage attributes use the default placeholder.
				XmlAttribute nameAtt = (XmlAttribute)instanceFile.CreateAttribute("name");
				nameAtt.Value = "<default>";

				XmlAttribute backToWWAtt = (XmlAttribute)instanceFile.CreateAttribute("backToWorkWith");
				backToWWAtt.Value = "True";

				XmlAttribute masterPageAtt = (XmlAttribute)instanceFile.CreateAttribute("masterPage");
				masterPageAtt.Value = "<default>";

				XmlAttribute captionAtt = (XmlAttribute)instanceFile.CreateAttribute("caption");
				captionAtt.Value = transactionName;

				XmlAttribute descriptionEMAtt = (XmlAttribute)instanceFile.CreateAttribute("description");
				descriptionEMAtt.Value = transactionName;

				entityManagerNode.Attributes.Append(nameAtt);
				entityManagerNode.Attributes.Append(backToWWAtt);
				entityManagerNode.Attributes.Append(masterPageAtt);
				entityManagerNode.Attributes.Append(captionAtt);
				entityManagerNode.Attributes.Append(descriptionEMAtt);

				// The new element is added as the last child of the instance element.
				instanceNode.AppendChild(entityManagerNode);
			}
		}

		public void ConverParameters(XmlDocument instanceFile)
		{
			// The same fix, with the name and basedOn attributes, runs on parameters under
			// selection, tab and view nodes.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}

		/// <summary>
		/// The attribute is attached before its value is set. XmlAttributeCollection.Append
		/// replaces an existing attribute of the same name rather than adding a duplicate.
		/// </summary>
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute newAttribute;
			newAttribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			currentNode.Attributes.Append(newAttribute);
			newAttribute.Value = attributeValue;
		}

		/// <summary>
		/// The comparison ignores case, so "Go To View" also maps to "EntityManager". Any other
		/// value is returned unchanged, with its original casing. A missing attribute throws.
		/// </summary>
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			if (((string)instanceNode.Attributes[property].Value).ToLower().Equals("go to view"))
			{
				return "EntityManager";
			}
			else if (((string)instanceNode.Attributes[property].Value).ToLower().Equals("continue in transaction"))
			{
				return "Return to Caller";
			}
			else
			{
				return (string)instanceNode.Attributes[property].Value;
			}
		}

		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// Both old values become "Apply ES Style", but only the change from "Do not update"
			// logs a warning.
			if (instanceNode.Attributes["updateTransaction"].Value.Equals("Apply K2BWW Style"))
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}

			if (instanceNode.Attributes["updateTransaction"].Value.Equals("Do not update"))
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}

			XmlUtils.AppendAssignableElement(this, transactionNode, "name", "transaction");

			// Expects the transaction attribute to exist after the previous call. When the name
			// found in the KB differs from the instance's name, the KB name is used.
			if (!string.Equals(mainTransactionInKBName, mainTransactionName))
			{
				transactionNode.Attributes["transaction"].Value = mainTransactionInKBName;
			}

			// The qualified-name check runs after any rename, so it validates the final value.
			AssignQualifiedNameWithCheck(transactionNode, "transaction", ObjClass.Transaction);
			AppendAttributeWithValue(transactionNode, "updateTransaction", (string)instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", (string)instanceNode.Attributes["generateSlotsForFK"].Value);
			// The after-navigation options go through AfterNavigationValue, so old wording is
			// mapped to the new values.
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			AssignXmlElement(transactionNode, "parameters");
		}

		public bool LevelNodeIsSuborLevel(string levelName)
		{
			// Tries the plain name first, then the "T:"-prefixed name. If both lookups fail, the
			// loop below throws a NullReferenceException.
			Transaction mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName($"{mainTransactionName}"));
			if (mainTransactionObject == null)
			{
				mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName($"T:{mainTransactionName}"));
			}

			// Only direct child levels of the root are checked, so deeper levels never match. A
			// level whose name equals the main transaction name is skipped.
			foreach (TransactionLevel level in mainTransactionObject.Structure.Root.Levels)
			{
				if (!string.Equals(mainTransactionName, level.Name))
				{
					if (string.Equals(level.Name, levelName))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Uses the same two-step lookup as LevelNodeIsSuborLevel but returns null instead of
		/// failing. The parameter hides the inherited field of the same name, so the argument is
		/// what gets looked up.
		/// </summary>
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName($"{mainTransactionName}"));
			if (mainTransactionObject == null)
			{
				mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName($"T:{mainTransactionName}"));
			}
			return mainTransactionObject;
		}

		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			// Only direct child selection and view elements are found. Either may be null, so
			// every later step checks for that.
			XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement viewNode = (XmlElement)levelNode.SelectSingleNode("view");
			string levelName = (string)levelNode.Attributes["name"].Value;
			bool isSubordinated = false;

			// For a subordinated level, both nodes get the same warning, and the flag is later
			// passed to ConvertEntityManagerNode.
			if (LevelNodeIsSuborLevel(levelName))
			{
				isSubordinated = true;
				string message = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";

				if (selectionNode != null)
				{
					LogInstanceWarning(selectionNode, message);
				}

				if (viewNode != null)
				{
					LogInstanceWarning(viewNode, message);
				}
			}

			if (viewNode != null)
			{
				// An empty name attribute is created here, and both branches below fill it in for
				// each node that exists.
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
			}

			if (selectionNode != null)
			{
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
			}

			// On the main level, both nodes get the default name, and the old view web panel is
			// queued as obsolete. Other levels get an "H" prefix: a view object named "ViewOrders"
			// becomes "HViewOrders".
			if (mainTransactionName == levelName)
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewObjectName(levelName))));
				}

				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = "<default>";
				}
			}
			else
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "H" + oldSettingsFile.GetViewObjectName(levelName);
				}

				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionObjectName(levelName);
				}
			}

			// The selection node is converted before the view node.
			if (selectionNode != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			}

			if (viewNode != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isSubordinated, instanceName);
			}
		}

		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);

			// The source instance name is stored on the selection node as a new attribute.
			XmlAttribute convertedFrom90InstanceName = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			convertedFrom90InstanceName.Value = instanceName;
			selectionNode.Attributes.Append(convertedFrom90InstanceName);

			// "False" in any casing becomes the default placeholder. Other values are kept.
			if (((string)selectionNode.Attributes["isMain"].Value).ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}

			// This runs before the caption step, so an empty caption can pick up the level
			// description.
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = (string)levelElement.Attributes["description"].Value;
			}

			// If the caption starts with a quote, every single and double quote in it is removed,
			// including inner ones: "'Orders list'" becomes "Orders list". An empty caption falls
			// back to the description.
			if (((string)selectionNode.Attributes["caption"].Value).StartsWith("'") || ((string)selectionNode.Attributes["caption"].Value).StartsWith("\""))
			{
				selectionNode.Attributes["caption"].Value = ((string)selectionNode.Attributes["caption"].Value).Replace("'", "");
				selectionNode.Attributes["caption"].Value = ((string)selectionNode.Attributes["caption"].Value).Replace("\"", "");
			}
			else if ((string)selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = (string)selectionNode.Attributes["description"].Value;
			}

			// The workWith element is appended only after all attribute rewrites are finished.
			XmlUtils.AppendAssignableElement(this, selectionNode, "workWith");
		}
	}
}
