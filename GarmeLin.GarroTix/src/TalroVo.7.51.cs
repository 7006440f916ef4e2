/*
 * Rewrites pattern-instance XML one level element at a time. ConvertLevelNode finds the level's
 * selection and view children and resets their name attributes. It then passes them to
 * ConvertSelectionNode, which renames selection to workWith, and to ConvertEntityManagerNode,
 * which converts the tabs and renames view to entityManager. Transaction lookups try the stored
 * name first, then the same name with a "T" prefix. The methods share the base helper's current
 * model, main transaction name and object, old settings file and obsolete-object list. Whether a
 * level is subordinate to the main transaction decides the warnings logged and how view parameters
 * reach each tab.
 */
using System.Collections.Generic;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common.Helpers;
using Artech.Packages.Patterns;
using Artech.Genexus.Common.Parts;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true only when levelName matches a direct child of the main transaction's root
		/// level whose parent name equals mainTransactionName; deeper levels are not visited.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Transaction transaction = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));
			if (transaction == null)
			{
				// Falls back to the "T"-prefixed name, so a main transaction named Client also
				// resolves to an object named TClient.
				transaction = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));
			}
			using (IEnumerator<TransactionLevel> enumerator = transaction.Structure.Root.Levels.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					TransactionLevel current = enumerator.Current;
					if (!string.Equals(mainTransactionName, current.Parent.Name))
					{
						continue;
					}
					if (!string.Equals(current.Name, levelName))
					{
						continue;
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Uses the same two-step lookup as LevelNodeIsSuborLevel, but with the name passed in,
		/// which hides the shared field of the same name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction result = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));
			if (result == null)
			{
				result = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			// Either child may be absent, so every later step on selection or view is guarded
			// separately.
			XmlElement xmlElement = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement xmlElement2 = (XmlElement)levelNode.SelectSingleNode("view");
			string text = levelNode.Attributes.GetNamedItem("name").Value;
			bool flag = false;
			if (LevelNodeIsSuborLevel(text))
			{
				flag = true;
				// The warning is attached to each node that exists, so a level with both children
				// logs it twice.
				string message = "Subordinated level found:" + text + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (xmlElement != null)
				{
					LogInstanceWarning(xmlElement, message);
				}
				if (xmlElement2 != null)
				{
					LogInstanceWarning(xmlElement2, message);
				}
			}
			if (xmlElement2 != null)
			{
				// Appending a new "name" attribute replaces any existing one with an empty value,
				// so the assignments below always start from a blank name.
				xmlElement2.Attributes.Append(xmlElement2.OwnerDocument.CreateAttribute("name"));
			}
			if (xmlElement != null)
			{
				xmlElement.Attributes.Append(xmlElement.OwnerDocument.CreateAttribute("name"));
			}
			// The main level keeps "<default>" names, and its old work-with web panel is queued as
			// obsolete. Any other level gets "H" plus the name read from the old settings file;
			// for example, a work-with named WWOrder becomes HWWOrder.
			if (string.Equals(mainTransactionName, text))
			{
				if (xmlElement2 != null)
				{
					xmlElement2.Attributes.GetNamedItem("name").Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(GetWorkWithForWeb(oldSettingsFile, text))));
				}
				if (xmlElement != null)
				{
					xmlElement.Attributes.GetNamedItem("name").Value = "<default>";
				}
			}
			else
			{
				if (xmlElement2 != null)
				{
					xmlElement2.Attributes.GetNamedItem("name").Value = "H" + GetWorkWithForWeb(oldSettingsFile, text);
				}
				if (xmlElement != null)
				{
					xmlElement.Attributes.GetNamedItem("name").Value = "H" + GetSelectionForWeb(oldSettingsFile, text);
				}
			}
			// The selection is converted before the view, and the subordinate flag computed above
			// is passed only to the view conversion.
			if (xmlElement != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, xmlElement, instanceName);
			}
			if (xmlElement2 != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, xmlElement2, flag, instanceName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);
			XmlAttribute xmlAttribute = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			xmlAttribute.Value = instanceName;
			selectionNode.Attributes.Append(xmlAttribute);
			// The isMain, description and caption attributes must be present, because each is read
			// without a null check; isMain is compared case-insensitively.
			if (string.Equals(selectionNode.Attributes.GetNamedItem("isMain").Value.ToLower(), "false"))
			{
				selectionNode.Attributes.GetNamedItem("isMain").Value = "<default>";
			}
			// This runs before the caption step so that an empty caption inherits the level's
			// description rather than the literal "<default>".
			if (string.Equals(selectionNode.Attributes.GetNamedItem("description").Value, "<default>"))
			{
				selectionNode.Attributes.GetNamedItem("description").Value = levelElement.Attributes.GetNamedItem("description").Value;
			}
			string innerText = selectionNode.Attributes.GetNamedItem("caption").Value;
			// Quotes are stripped rather than escaped: the caption 'My "List"' becomes My List. A
			// caption that contained only quotes ends up empty and is not refilled.
			if (innerText.Contains("'") || innerText.Contains("\""))
			{
				selectionNode.Attributes.GetNamedItem("caption").Value = selectionNode.Attributes.GetNamedItem("caption").Value.Replace("'", "");
				selectionNode.Attributes.GetNamedItem("caption").Value = selectionNode.Attributes.GetNamedItem("caption").Value.Replace("\"", "");
			}
			else if (string.Equals(innerText, string.Empty))
			{
				selectionNode.Attributes.GetNamedItem("caption").Value = selectionNode.Attributes.GetNamedItem("description").Value;
			}
			// The rename comes last because the earlier steps look up attributes on the node under
			// its old name.
			RenameNode(selectionNode, "workWith");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			XmlAttribute xmlAttribute = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			xmlAttribute.Value = instanceName;
			entityManagerNode.Attributes.Append(xmlAttribute);
			ConvertTextProperty(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);
			if (entityManagerNode != null)
			{
				string caption = entityManagerNode.Attributes.GetNamedItem("caption").Value;
				// When no model attribute carries the caption's name, the text moves to captionAtt
				// and an attribute is generated for it; otherwise it moves to captionValue. In
				// both cases caption is cleared.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, caption) == null)
				{
					XmlAttribute xmlAttribute2 = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					xmlAttribute2.Value = entityManagerNode.Attributes.GetNamedItem("caption").Value;
					entityManagerNode.Attributes.Append(xmlAttribute2);
					entityManagerNode.Attributes.GetNamedItem("caption").Value = string.Empty;
					GenerateAttributeIfNotGenerated(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					XmlAttribute xmlAttribute3 = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					xmlAttribute3.Value = entityManagerNode.Attributes.GetNamedItem("caption").Value;
					entityManagerNode.Attributes.Append(xmlAttribute3);
					entityManagerNode.Attributes.GetNamedItem("caption").Value = string.Empty;
				}
				RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");
				Transaction transaction = (Transaction)_mainTransactionObject;
				// flag allows obsolete parameters to be removed, flag2 copies view parameters into
				// tabs that have none, and flag3 marks the node to build its components from
				// parameters.
				bool flag = true;
				bool flag2 = false;
				bool flag3 = false;
				// A subordinate level, or parameters that match any non-root level, enables
				// copying and the marker and skips removal. Parameters that differ from the root
				// level also skip removal, and they raise an error only when they do not contain
				// the root's key.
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
						LogWarning(text + "EntityManager: " + entityManagerNode.Attributes.GetNamedItem("name").Value);
					}
					flag = false;
				}
				if (flag)
				{
					RemoveObsoleteParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
				}
				if (flag3)
				{
					XmlAttribute newAttribute = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					newAttribute.Value = "True";
					entityManagerNode.Attributes.Append(newAttribute);
				}
				bool flag4 = false;
				foreach (XmlNode item in entityManagerNode.SelectNodes("tabs/tab"))
				{
					// Copies are cloned so that each tab gets its own parameter nodes, and a
					// missing parameters element is created first.
					if (flag2 && item.SelectNodes("parameters/parameter").Count == 0)
					{
						XmlNode xmlNode = item.SelectSingleNode("parameters");
						if (xmlNode == null)
						{
							xmlNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
							item.AppendChild(xmlNode);
						}
						foreach (XmlNode item2 in entityManagerNode.SelectNodes("parameters/parameter"))
						{
							xmlNode.AppendChild(item2.Clone());
						}
					}
					string type = item.Attributes.GetNamedItem("type").Value.ToLower();
					if (string.Equals(type, "tabular"))
					{
						// The non-short-circuit | always calls ConvertTabularNode and keeps flag4
						// true once any tabular tab returned true; the current value is also
						// passed into the call.
						flag4 = ConvertTabularNode(levelElement, (XmlElement)item, false, flag4) | flag4;
					}
					else if (string.Equals(type, "grid"))
					{
						ConvertGridTab(levelElement, (XmlElement)item, entityManagerNode);
					}
					else if (string.Equals(type, "defaultgrid"))
					{
						// Default grids get their own conversion and then the ordinary grid
						// conversion. Tab types not listed here are left unchanged.
						ConvertDefaultGridTab(levelElement, (XmlElement)item);
						ConvertGridTab(levelElement, (XmlElement)item, entityManagerNode);
					}
					else if (string.Equals(type, "userdefined") || string.Equals(type, "referencedtab"))
					{
						ConvertUserDefinedTab(levelElement, (XmlElement)item);
					}
				}
			}
			// tabs is renamed only after the loop, because the loop selects nodes by the path
			// "tabs/tab".
			RenameNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			RenameNode(entityManagerNode, "entityManager");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			// Walks every level of the structure, skipping the root by reference comparison, and
			// returns true on the first level whose key matches the node's parameters.
			using (IEnumerator<TransactionLevel> enumerator = ((StructurePart)mainTransactionObject.Structure).GetLevels().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					TransactionLevel current = enumerator.Current;
					if (current == mainTransactionObject.Structure.Root)
					{
						continue;
					}
					if (EntityManagerParametersEqualToLevel(entityManagerNode, current))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
