/*
 * Converts one pattern instance's level XML into a newer layout, reading and editing the nodes in
 * place. ConvertLevelNode takes a level's "selection" and "view" children, names them, and passes
 * them to ConvertSelectionNode (renamed "workWith") and ConvertEntityManagerNode (renamed
 * "entityManager"). The subordinate-level checks look up the main transaction in the model and
 * compare its levels' tables or parameters with the node being converted. The methods share class
 * state: currentModel, mainTransactionName, oldSettingsFile, obsoleteObjects and
 * _mainTransactionObject. _mainTransactionObject must be set before ConvertEntityManagerNode runs,
 * because that method reads it without looking the transaction up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Common;
using Artech.Genexus.Common.Entities;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.Language.Services;
using Artech.Genexus.Common.Parts.SDT;
using GxContext = GarmeLin.WorkWithDevices.ObjectModel.GxContext;
using Artech.Common.Framework.Progression;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix
{
   internal partial class TalroVo : PatternImportHelper
   {		
		/// <summary>
		/// Returns true when a level listed under the main transaction's structure root, other than
		/// one named like the main transaction, has an associated table named levelName; otherwise
		/// returns false.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(System.String levelName)
		{
			Transaction mainTransactionObject = Transaction.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
			{
				// Fallback lookup with a "T" prefix, so a name "Customer" that is not found is
				// retried as "TCustomer".
				mainTransactionObject = Transaction.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName("T" + mainTransactionName));
			}
			IEnumerator<Jalnora.Genexus.Common.Parts.TransactionLevel> levelEnumerator = mainTransactionObject.Structure.Root.Levels.GetEnumerator();
			try
			{
				while (levelEnumerator.MoveNext())
				{
					Jalnora.Genexus.Common.Parts.TransactionLevel level = levelEnumerator.Current;
					// The name check skips a level whose name equals the main transaction's name,
					// so only the other levels can match.
					if (mainTransactionName != level.Name && level.AssociatedTable.Name == levelName)
					{
						return true;
					}
				}
			}
			finally
			{
				// The finally block disposes the enumerator on both the early true return and the
				// normal exit.
				if (levelEnumerator != null)
				{
					levelEnumerator.Dispose();
				}
			}
			return false;
		}
		
		/// <summary>
		/// Uses the same two-step lookup as above but takes the name as a parameter, which hides
		/// the field of the same name, and returns null if neither name resolves.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(System.String mainTransactionName)
		{
			Transaction mainTransactionObject = Transaction.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
			{
				mainTransactionObject = Transaction.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName("T" + mainTransactionName));
			}
			return mainTransactionObject;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(System.Xml.XmlNode instanceNode, System.Xml.XmlElement levelNode, System.String instanceName)
		{
			XmlElement selectionNode = null;
			XmlElement viewNode = null;
			bool isSubordLevel = false;
			
			selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			viewNode = (XmlElement)levelNode.SelectSingleNode("view");
			string levelName = levelNode.Attributes["name"].Value;

			// A subordinate level gets a warning on each child that exists, and the flag is later
			// passed to ConvertEntityManagerNode.
			if (LevelNodeIsSuborLevel(levelName))
			{
				isSubordLevel = true;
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
				// Appending a fresh empty "name" attribute replaces any existing one of the same
				// name, so the assignments below always have an attribute to set.
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
			}
			if (selectionNode != null)
			{
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
			}

			// The main level's nodes get "<default>", and its old view web panel is queued in
			// obsoleteObjects. Other levels get "H" plus the old object name, so an old view name
			// "X" becomes "HX".
			if (levelName == mainTransactionName)
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new Jalnora.Architecture.Common.Objects.KBObjectNameKey(currentModel, ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(oldSettingsFile.GetViewObjectName(levelName))));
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

			// Conversion runs after naming, so the converted nodes keep the new name attributes.
			if (selectionNode != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			}

			if (viewNode != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isSubordLevel, instanceName);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(System.Xml.XmlNode instanceNode, System.Xml.XmlElement levelElement, System.Xml.XmlElement selectionNode, System.String instanceName)
		{
			ConvertMasterPageProperty(selectionNode);
			// Records the source instance name on the node before it is renamed.
			XmlAttribute instanceConvertedProperty = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			instanceConvertedProperty.Value = instanceName;
			selectionNode.Attributes.Append(instanceConvertedProperty);

			// Any casing of "false" becomes "<default>", and other values are kept. The isMain,
			// description and caption attributes must exist, or the lookups throw.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}

			// A "<default>" description takes the level's description. This happens before the
			// caption step, which may copy the description.
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}

			// Quote characters are stripped from the caption. Only a caption that had no quotes
			// and is empty takes the description, so a caption made only of quotes ends up empty.
			if (selectionNode.Attributes["caption"].Value.Contains("\'") || selectionNode.Attributes["caption"].Value.Contains("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}

			// The rename comes last, so every lookup above ran on the original element.
			this.RenameNode(selectionNode, "workWith");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(System.Xml.XmlNode instanceNode, System.Xml.XmlElement levelElement, System.Xml.XmlElement entityManagerNode, bool isSubordLevel, System.String instanceName)
		{
			bool convert = false;
			bool copyParametersToTabs = false;
			bool useParametersToCreateComponents = false;
			bool generatedDataGrid = false;
			string message = string.Empty;

			XmlAttribute instanceConvertedProperty = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			instanceConvertedProperty.Value = instanceName;
			entityManagerNode.Attributes.Append(instanceConvertedProperty);

			// Quotes are removed first, so the model lookup below sees the bare caption text.
			this.RemoveQuotes(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			// A caption that names a model attribute moves to "captionAtt", and any other caption
			// moves to "captionValue". Either way "caption" is left empty.
			if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
			{
				XmlAttribute captionAttNode = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
				captionAttNode.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionAttNode);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
				this.PrettyPrint(entityManagerNode, "captionAtt", Jalnora.Genexus.Common.ObjClass.Attribute);
			}
			else
			{
				XmlAttribute captionValueNode = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
				captionValueNode.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionValueNode);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
			}

			this.RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

			Jalnora.Genexus.Common.Objects.Transaction mainTransactionObject = (Jalnora.Genexus.Common.Objects.Transaction)this._mainTransactionObject;

			convert = true;
			copyParametersToTabs = false;
			useParametersToCreateComponents = false;

			// Subordinate case: parameters are not converted; instead they are copied to tabs and
			// the node is flagged. If the parameters differ from the root level, they are also
			// left unconverted, and an error is logged when they lack the root's key. Conversion
			// happens only when they equal the root level's parameters.
			if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
			{
				convert = false;
				copyParametersToTabs = true;
				useParametersToCreateComponents = true;
			}
			else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
			{
				if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
				{
					message = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
					LogInstanceError(entityManagerNode, message);
					// The warning text is joined to "EntityManager: " with no separator.
					LogWarning(message + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
				}
				convert = false;
			}

			if (convert)
			{
				this.ConvertParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
			}

			if (useParametersToCreateComponents)
			{
				XmlAttribute paramatersAttribute = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
				paramatersAttribute.Value = "True";
				entityManagerNode.Attributes.Append(paramatersAttribute);
			}

			generatedDataGrid = false;

			// Parameters are copied only into tabs with no parameter elements. A missing
			// "parameters" element is created, and clones are appended so the originals stay under
			// the entity manager.
			foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
			{
				if (copyParametersToTabs && tabNode.SelectNodes("parameters/parameter").Count == 0)
				{
					XmlNode parametersNode = tabNode.SelectSingleNode("parameters");
					if (parametersNode == null)
					{
						parametersNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
						tabNode.AppendChild(parametersNode);
					}

					foreach (XmlNode parameter in entityManagerNode.SelectNodes("parameters/parameter"))
					{
						parametersNode.AppendChild(parameter.Clone());
					}
				}
				// Every tab needs a "type" attribute. Types other than those listed below only get
				// the parameter copy.
				if (tabNode.Attributes["type"].Value.ToLower() == "tabular")
				{
					// The flag is OR-ed with its old value, so once any tabular tab reports a
					// generated data grid it stays true, and later calls receive it.
					generatedDataGrid = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, generatedDataGrid) | generatedDataGrid;
				}
				else if (tabNode.Attributes["type"].Value.ToLower() == "grid")
				{
					ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
				}
				else if (tabNode.Attributes["type"].Value.ToLower() == "defaultgrid")
				{
					// A default grid tab first goes through its own conversion, then through the
					// same grid conversion as a plain grid tab.
					ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
					ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
				}
				else if (tabNode.Attributes["type"].Value.ToLower() == "userdefined" || tabNode.Attributes["type"].Value.ToLower() == "referencedtab")
				{
					// User-defined and referenced tabs share one conversion.
					ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
				}
			}

			// Tabs become "components" before the general node step runs, and the entity manager
			// rename happens last.
			this.RenameNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			this.GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			this.RenameNode(entityManagerNode, "entityManager");
		}
		
		/// <summary>
		/// Returns true at the first non-root level whose parameters equal the entity manager's. It
		/// returns false when no such level exists, including when the structure has only its root.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(System.Xml.XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			bool subordinatedLevelFound = false;

			IEnumerator<Jalnora.Genexus.Common.Parts.TransactionLevel> levelsEnumerator = mainTransactionObject.Structure.GetLevels().GetEnumerator();
			try
			{
				while (levelsEnumerator.MoveNext())
				{
					Jalnora.Genexus.Common.Parts.TransactionLevel level = levelsEnumerator.Current;

					if (level != mainTransactionObject.Structure.Root)
					{
						if (EntityManagerParametersEqualToLevel(entityManagerNode, level))
						{
							subordinatedLevelFound = true;
							break;
						}
					}
				}
			}
			finally
			{
				// The enumerator is disposed even when the loop exits early through break.
				if (levelsEnumerator != null)
				{
					levelsEnumerator.Dispose();
				}
			}
			return subordinatedLevelFound;
		}
	}
}
