/*
 * Converts the level nodes of a pattern instance XML document in place into the newer instance
 * layout. ConvertLevelNode handles each level: it asks LevelNodeIsSuborLevel whether the level is
 * subordinated, names the level's "selection" and "view" children, then hands them to
 * ConvertSelectionNode and ConvertEntityManagerNode. These rename the children to "workWith" and
 * "entityManager" and rewrite their attributes, parameters and tabs. All of them read class state
 * set elsewhere (currentModel, mainTransactionName, _mainTransactionObject, oldSettingsFile), and
 * main-level conversion adds to obsoleteObjects.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Windows.Forms;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;

using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;

using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Language.Parser.Definitions;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.Language.Source;
using Artech.Architecture.Language.Export;

using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.Structure;
using Artech.Common.Storage;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Conversion;
using Artech.Udm.Framework;
using Framework = Artech.Architecture.Common.Framework;
using Category = Artech.Architecture.Common.Categories;
using Artech.Common.Xml;
using Visual = Artech.Architecture.UI.Framework.Visual;
using Artech.Genexus.Common.Parts.Reorg;
using Artech.Packages.Editors.UI;

using Jalnora.SELDAZO.Common;

using Artech.Genexus.Common.Converters;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Import;
using Artech.Architecture.Common.Packages;
using Jalnora.SELDAZO.Common.Packages;
using Jalnora.SELDAZO.ObjectDesigner;
using Helper = Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Project;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using GXplorer = Artech.GXplorer.Common;
using CommonHelpers = Artech.Common.Helpers;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Scans the levels of the main transaction's root and returns true at the first one,
		/// skipping those whose KeyName equals mainTransactionName, whose Attribute.ParentKey full
		/// name equals levelName.
		/// </summary>
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Transaction mainTransactionObject;
			IEnumerator<TransactionLevel> levels;
			bool suborLevelfound = false;
			// The transaction is looked up by the field's name as is, then with a "T" prefix, so a
			// name "X" also tries "TX".
			mainTransactionObject = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
			{
				mainTransactionObject = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}

			levels = mainTransactionObject.Structure.Root.Levels.GetEnumerator();
			try
			{
				while (levels.MoveNext())
				{
					TransactionLevel lvl = levels.Current;
					if (mainTransactionName != lvl.KeyName)
					{
						if (lvl.Attribute.ParentKey.FullyQualifiedName == levelName)
						{
							suborLevelfound = true;
							// The first match settles the answer, so the scan stops here.
							break;
						}
					}
				}
			}
			finally
			{
				// The finally block disposes the enumerator even when a property access inside the
				// loop throws, as a foreach would.
				if (levels != null) levels.Dispose();
			}
			return suborLevelfound;
		}

		/// <summary>
		/// Same two-step lookup as in LevelNodeIsSuborLevel, but the parameter hides the field, so
		/// the caller chooses the name.
		/// </summary>
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction mainTransactionObject;
			mainTransactionObject = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
			{
				mainTransactionObject = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}
			return mainTransactionObject;
		}

		/// <summary>
		/// Converts one level element: it warns on subordinated levels, names the child nodes by
		/// level kind, and converts the selection before the view.
		/// </summary>
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selectionNode;
			XmlElement entityManagerNode;
			string levelName;
			string suborLevelMsg;
			bool suborLevelFound = false;
			selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			entityManagerNode = (XmlElement)levelNode.SelectSingleNode("view");
			levelName = levelNode.Attributes["name"].Value;
			// For a subordinated level, a warning is attached to each child node present, and the
			// flag is passed on to the entity manager conversion.
			if (LevelNodeIsSuborLevel(levelName))
			{//Subordinated level conversion
				suborLevelFound = true;
				suborLevelMsg = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selectionNode != null)
				{
					LogInstanceWarning(selectionNode, suborLevelMsg);
				}
				if (entityManagerNode != null)
				{
					LogInstanceWarning(entityManagerNode, suborLevelMsg);
				}
			}
			if (entityManagerNode != null)
			{
				// Appending a new "name" attribute replaces any existing one of that name, so the
				// value comes only from the branches below.
				entityManagerNode.Attributes.Append(entityManagerNode.OwnerDocument.CreateAttribute("name"));
			}
			if (selectionNode != null)
			{
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
			}
			// The main level gets "<default>" names, and the web panel named by the old view
			// setting is listed as obsolete. Any other level gets "H" plus the old name, e.g. a
			// view named "X" becomes "HX".
			if (mainTransactionName == levelName)
			{//main Level conversion
				if (entityManagerNode != null)
				{
					entityManagerNode.SetAttribute("name", "<default>");
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewName(levelName))));
				}
				if (selectionNode != null)
				{
					selectionNode.SetAttribute("name", "<default>");
				}
			}
			else
			{//Regular level conversion
				if (entityManagerNode != null)
				{
					entityManagerNode.SetAttribute("name", "H" + oldSettingsFile.GetViewName(levelName));
				}
				if (selectionNode != null)
				{
					selectionNode.SetAttribute("name", "H" + oldSettingsFile.GetSelectionName(levelName));
				}
			}
			if (selectionNode != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			}
			if (entityManagerNode != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, entityManagerNode, suborLevelFound, instanceName);
			}
		}

		/// <summary>
		/// Marks the selection with its source instance name, normalizes isMain, description and
		/// caption, then renames the element to "workWith".
		/// </summary>
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			XmlAttribute instanceNameAtt;
			ConvertMasterPageProperty(selectionNode);
			instanceNameAtt = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			instanceNameAtt.Value = instanceName;
			selectionNode.Attributes.Append(instanceNameAtt);

			// GetAttribute returns an empty string for a missing attribute, so the ToLower call is
			// safe. Any casing of "false" becomes "<default>", and other values are kept.
			if (selectionNode.GetAttribute("isMain").ToString().ToLower() == "false")
			{
				selectionNode.SetAttribute("isMain", "<default>");
			}

			// A "<default>" description takes the level element's description.
			if (selectionNode.GetAttribute("description") == "<default>")
			{
				selectionNode.SetAttribute("description", levelElement.GetAttribute("description"));
			}
			// Both kinds of quote are stripped, e.g. 'Clients' becomes Clients. An empty caption
			// takes the description, which may already be the level's from the step above.
			if (selectionNode.GetAttribute("caption").Contains("'") || selectionNode.GetAttribute("caption").Contains("\""))
			{
				selectionNode.SetAttribute("caption", selectionNode.GetAttribute("caption").Replace("'", ""));
				selectionNode.SetAttribute("caption", selectionNode.GetAttribute("caption").Replace("\"", ""));
			}
			else if (selectionNode.GetAttribute("caption") == string.Empty)
			{
				selectionNode.SetAttribute("caption", selectionNode.GetAttribute("description"));
			}
			// Renaming comes last, after all attributes are in place.
			RenameNode(selectionNode, "workWith");
		}

		/// <summary>
		/// Converts a view node into an entityManager node, moving its caption into a typed
		/// attribute, choosing how its parameters are treated, and converting each tab by type.
		/// </summary>
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			bool convertParameters;
			bool copyParametersToTabs;
			bool useParametersToCreateComponents;
			bool todoConvert;
			Transaction mainTransactionObject;
			string errorMessage;
			XmlAttribute instanceNameAtt;
			XmlAttribute captionAtt;
			XmlAttribute captionValue;
			XmlAttribute useParametersAtt;
			XmlNode parametersNode;

			instanceNameAtt = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			instanceNameAtt.Value = instanceName;
			entityManagerNode.Attributes.Append(instanceNameAtt);

			ConvertCaptionProperty(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);
			// A caption naming an attribute in the model moves into "captionAtt" as an object
			// reference. Any other caption moves into "captionValue". Either way, "caption" is
			// left empty.
			if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.GetAttribute("caption")) != null)
			{
				captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
				captionAtt.Value = entityManagerNode.GetAttribute("caption");
				entityManagerNode.Attributes.Append(captionAtt);
				entityManagerNode.SetAttribute("caption", string.Empty);
				ConvertObjectReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
			}
			else
			{
				captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
				captionValue.Value = entityManagerNode.GetAttribute("caption");
				entityManagerNode.Attributes.Append(captionValue);
				entityManagerNode.SetAttribute("caption", string.Empty);
			}
			RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

			// Here the transaction comes from the _mainTransactionObject field, not from a lookup
			// by name.
			mainTransactionObject = (Transaction)_mainTransactionObject;
			convertParameters = true;
			copyParametersToTabs = false;
			useParametersToCreateComponents = false;
			// When the level is subordinated or the parameters match a non-root level, the
			// parameters are left unconverted, copied into tabs and flagged for building
			// components. When they match the root level, they are converted below. Otherwise they
			// stay unconverted, and an error is logged if they are not within the root primary
			// key.
			if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
			{
				convertParameters = false;
				copyParametersToTabs = true;
				useParametersToCreateComponents = true;
			}
			else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
			{
				convertParameters = false;
				if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
				{
					errorMessage = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
					LogInstanceError(entityManagerNode, errorMessage);
					LogWarning(errorMessage + "EntityManager: " + entityManagerNode.GetAttribute("name"));
				}
			}

			if (convertParameters)
			{
				ConvertParametersNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
			}
			if (useParametersToCreateComponents)
			{
				useParametersAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
				useParametersAtt.Value = "True";
				entityManagerNode.Attributes.Append(useParametersAtt);
			}

			todoConvert = false;
			// Each tab is converted by its type; the type test ignores case and leaves
			// unrecognized types untouched.
			foreach (XmlElement tab in entityManagerNode.SelectNodes("tabs/tab"))
			{
				// Parameters are copied only into tabs with no parameter elements, creating the
				// "parameters" element if needed. Deep clones give each tab its own copies.
				if (copyParametersToTabs && tab.SelectNodes("parameters/parameter").Count == 0)
				{
					parametersNode = tab.SelectSingleNode("parameters");
					if (parametersNode == null)
					{
						parametersNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
						tab.AppendChild(parametersNode);
					}
					foreach (XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
					{
						parametersNode.AppendChild(parameterNode.CloneNode(true));
					}
				}
				if (tab.GetAttribute("type").ToLower() == "tabular")
				{
					todoConvert = ConvertTabularNode(levelElement, tab, false, todoConvert) || todoConvert;
				}
				else if (tab.GetAttribute("type").ToLower() == "grid")
				{
					ConvertGridTab(levelElement, tab, entityManagerNode);
				}
				else if (tab.GetAttribute("type").ToLower() == "defaultgrid")
				{
					// A default grid tab gets its own conversion first, then the same grid
					// conversion as a "grid" tab.
					ConvertDefaultGridTab(levelElement, tab);
					ConvertGridTab(levelElement, tab, entityManagerNode);
				}
				else if (tab.GetAttribute("type").ToLower() == "userdefined" || tab.GetAttribute("type").ToLower() == "referencedtab")
				{
					ConvertUserDefinedTab(levelElement, tab);
				}
			}
			// The tabs container is renamed "components" only after all tabs are converted. The
			// element itself is renamed last, after the general node is ensured.
			RenameNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			RenameNode(entityManagerNode, "entityManager");
		}

		/// <summary>
		/// Returns true when the entity manager's parameters equal those of any level other than
		/// the root, stopping at the first match.
		/// </summary>
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			bool found = false;
			foreach (TransactionLevel level in mainTransactionObject.Structure.GetLevels())
			{
				if (level != mainTransactionObject.Structure.Root && EntityManagerParametersEqualToLevel(entityManagerNode, level))
				{
					found = true;
					break;
				}
			}
			return found;
		}
	}
}
