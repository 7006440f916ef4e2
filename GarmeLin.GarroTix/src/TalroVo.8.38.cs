/*
 * Converts the XML of a pattern instance, one transaction level at a time. ConvertLevelNode takes
 * a level element and finds its "selection" and "view" children. It names them from the level's
 * name and the old settings file, then passes "selection" to ConvertSelectionNode and "view" to
 * ConvertEntityManagerNode. These methods share inherited state: currentModel,
 * mainTransactionName, oldSettingsFile, obsoleteObjects and _mainTransactionObject. Their results
 * depend on how the main transaction is found: by its plain name first, then with a "T" prefix.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Transaction trn = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (trn == null)
			{
				// When the plain name finds no transaction, a second lookup tries the name with
				// "T" in front, so "Customer" falls back to "TCustomer".
				trn = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}
			// Only the direct child levels of the root are checked, and a match needs two things
			// at once: the table name equals the main transaction name and the description equals
			// the given level name.
			foreach (TransactionLevel lvl in trn.Structure.Root.Levels)
			{
				if (mainTransactionName.Equals(lvl.TableName) && lvl.Description == levelName)
				{
					return true;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			// The parameter hides the field of the same name, so the lookup here uses the caller's
			// value. The plain-then-prefixed search matches LevelNodeIsSuborLevel.
			Transaction trn = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (trn == null)
			{
				trn = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}
			return trn;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selection = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement general = (XmlElement)levelNode.SelectSingleNode("view");
			string levelName = levelNode.Attributes["name"].Value;
			string warningMsg;
			bool isSubordLevel = false;
			// A subordinated level is kept but flagged: both child nodes get the same warning, and
			// the flag later changes how the view's parameters are treated.
			if (LevelNodeIsSuborLevel(levelName))
			{
				isSubordLevel = true;
				warningMsg = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selection != null)
				{
					LogInstanceWarning(selection, warningMsg);
				}
				if (general != null)
				{
					LogInstanceWarning(general, warningMsg);
				}
			}
			if (general != null)
			{
				// Appending a "name" attribute replaces any existing one of that name. This
				// guarantees that the indexer lookups below find an attribute to assign.
				general.Attributes.Append(general.OwnerDocument.CreateAttribute("name"));
			}
			if (selection != null)
			{
				selection.Attributes.Append(selection.OwnerDocument.CreateAttribute("name"));
			}
			// The main level gets "<default>" names, and its old view web panel is queued as
			// obsolete. Other levels get "H" plus the old name, so a view named "X" becomes "HX".
			if (mainTransactionName == levelName)
			{
				if (general != null)
				{
					general.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewName(levelName))));
				}
				if (selection != null)
				{
					selection.Attributes["name"].Value = "<default>";
				}
			}
			else
			{
				if (general != null)
				{
					general.Attributes["name"].Value = "H" + oldSettingsFile.GetViewName(levelName);
				}
				if (selection != null)
				{
					selection.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionName(levelName);
				}
			}
			// Conversion runs only after naming, so each converter sees the new "name" value.
			if (selection != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, selection, instanceName);
			}
			if (general != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, general, isSubordLevel, instanceName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);
			// The source instance name is stored on the node as ConvertedFrom90InstanceName.
			XmlAttribute originalInstanceName = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			originalInstanceName.Value = instanceName;
			selectionNode.Attributes.Append(originalInstanceName);
			// The comparison ignores case, so "False" or "FALSE" is also turned into "<default>".
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}
			// A "<default>" description takes the level's description. This happens before the
			// caption step, which may then copy it.
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}
			// A caption that starts with a quote has every single and double quote removed, not
			// only the outer pair. For example 'Customers' becomes Customers.
			if (selectionNode.Attributes["caption"].Value.StartsWith("'") || selectionNode.Attributes["caption"].Value.StartsWith("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else
			{
				// An empty caption falls back to the description, which may already have been
				// taken from the level above.
				if (selectionNode.Attributes["caption"].Value == string.Empty)
				{
					selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
				}
			}
			MakeButtonCompatibleWithNewSyntax(selectionNode, "workWith");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			string warningMsg;
			XmlAttribute originalInstanceName = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			originalInstanceName.Value = instanceName;
			entityManagerNode.Attributes.Append(originalInstanceName);
			// The caption is converted before the model lookup, so the lookup sees the converted
			// text.
			ConvertCaptionProperty(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);
			// If the caption names an attribute in the model, it moves to "captionAtt" and is
			// converted as an attribute reference. Otherwise it moves to "captionValue" unchanged.
			// In both cases "caption" is left empty.
			if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
			{
				XmlAttribute captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
				captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionAtt);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
				ConvertCaptionProperty(entityManagerNode, "captionAtt", ObjClass.Attribute);
			}
			else
			{
				XmlAttribute captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
				captionValue.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionValue);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
			}
			MakeButtonCompatibleWithNewSyntax(entityManagerNode, "backToSelection", "backToWorkWith");
			Transaction mainTransactionObject = (Transaction)_mainTransactionObject;
			bool isMain = true;
			bool copyParameters = false;
			bool useParameters = false;
			// There are three outcomes. A subordinated level, or parameters matching one, makes
			// the view non-main, copies its parameters into tabs and sets
			// useParametersToCreateComponents. Parameters that differ from the root level also
			// make it non-main, with an error when one of them is outside the key. Otherwise the
			// view stays main.
			if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
			{
				isMain = false;
				copyParameters = true;
				useParameters = true;
			}
			else
			{
				if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
				{
					if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
					{
						warningMsg = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, warningMsg);
						LogWarning(warningMsg + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					isMain = false;
				}
			}
			if (isMain)
			{
				// Only a main view has its parameter list converted here.
				ConvertParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
			}
			if (useParameters)
			{
				XmlAttribute attUseParametersToCreateComponents = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
				attUseParametersToCreateComponents.Value = "True";
				entityManagerNode.Attributes.Append(attUseParametersToCreateComponents);
			}
			bool isLeft = false;
			foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
			{
				// The view's parameters are deep-cloned only into tabs with no parameter elements
				// of their own. A "parameters" element is created when the tab lacks one.
				if (copyParameters && tabNode.SelectNodes("parameters/parameter").Count == 0)
				{
					XmlNode parametersNode = tabNode.SelectSingleNode("parameters");
					if (parametersNode == null)
					{
						parametersNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
						tabNode.AppendChild(parametersNode);
					}
					foreach (XmlNode p in entityManagerNode.SelectNodes("parameters/parameter"))
					{
						parametersNode.AppendChild(p.CloneNode(true));
					}
				}
				if (tabNode.Attributes["type"].Value.ToLower() == "tabular")
				{
					// isLeft only turns on. Once a tabular tab returns true, it stays true and is
					// passed to every later tabular conversion.
					isLeft = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, isLeft) || isLeft;
				}
				else
				{
					if (tabNode.Attributes["type"].Value.ToLower() == "grid")
					{
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else
					{
						if (tabNode.Attributes["type"].Value.ToLower() == "defaultgrid")
						{
							// A default grid tab goes through the default-grid conversion first
							// and then the ordinary grid conversion.
							ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
							ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
						}
						else
						{
							// Tab types other than tabular, grid, defaultgrid, userdefined and
							// referencedtab are left as they are.
							if (tabNode.Attributes["type"].Value.ToLower() == "userdefined" || tabNode.Attributes["type"].Value.ToLower() == "referencedtab")
							{
								ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
							}
						}
					}
				}
			}
			// These final steps run after every tab is converted: the components buttons, a
			// general node if one was not generated, then the view's own buttons.
			MakeButtonCompatibleWithNewSyntax((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			MakeButtonCompatibleWithNewSyntax(entityManagerNode, "entityManager");
		}

	}
}
