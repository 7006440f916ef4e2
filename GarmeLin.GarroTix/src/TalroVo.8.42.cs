/*
 * Converts the XML of one pattern instance level so that it fits the newer pattern format.
 * ConvertLevelNode is the entry point. It checks whether the level is a subordinated level of the
 * main transaction, then names the level's selection and view child elements, and then passes each
 * of them to ConvertSelectionNode or ConvertEntityManagerNode. The transaction is looked up by its
 * name, or else by that name prefixed with "T". Shared state comes from inherited members such as
 * currentModel, mainTransactionName, oldSettingsFile and obsoleteObjects. ConvertEntityManagerNode
 * also reads _mainTransactionObject, so that member must already hold the main transaction.
 */
using System;
using System.Xml;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Properties;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Adds level, selection and view conversion to PatternImportHelper, whose inherited members
	/// supply the model, the main transaction name and the logging used here.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true only when levelName equals the name of a level listed directly under the
		/// transaction's root and is not the main transaction name itself.
		/// </summary>
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			bool empl=false;
			Transaction transactionObject;
			transactionObject = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName)); 
			if(transactionObject == null)
			{
				transactionObject = (Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
			}
			// Stops at the first matching level, so duplicate level names make no difference.
			foreach (TransactionLevel trL in transactionObject.Structure.Root.Levels)
			{
				if(mainTransactionName != trL.Name && trL.Name == levelName)
				{
					empl = true;
					break;
				}
			}
			return empl;
		}
		/// <summary>
		/// The parameter and the local variable hide the inherited members with the same names, so
		/// this method neither reads nor sets them. It only returns the lookup result, which may be
		/// null.
		/// </summary>
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction _mainTransactionObject;
			_mainTransactionObject = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName)); 
			
			if (_mainTransactionObject == null)
			{
				_mainTransactionObject = (Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
			}
			return _mainTransactionObject;
		}
		
		/// <summary>
		/// Requires levelNode to have a name attribute. A missing selection or view child is simply
		/// skipped at every step.
		/// </summary>
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selection = null;
			XmlElement view = null;
			string levelName;
			bool isSubordLevel = false;
			string error = "";

			selection = (XmlElement)levelNode.SelectSingleNode("selection");
			view = (XmlElement)levelNode.SelectSingleNode("view");
			levelName = levelNode.Attributes["name"].Value;

			// The same warning is attached to both child nodes so it shows wherever the user
			// looks.
			if (LevelNodeIsSuborLevel(levelName))
			{
				isSubordLevel = true;
				error = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selection != null)
				{
					LogInstanceWarning(selection, error);
				}
				if (view != null)
				{
					LogInstanceWarning(view, error);
				}
			}

			// Appends an empty name attribute first, so that the Attributes["name"] lookups below
			// find a node to set.
			if (view != null)
			{
				view.Attributes.Append(view.OwnerDocument.CreateAttribute("name"));
			}
			if (selection != null)
			{
				selection.Attributes.Append(selection.OwnerDocument.CreateAttribute("name"));
			}

			// The main level's nodes get "<default>", and its old view web panel is queued in
			// obsoleteObjects. Any other level gets "H" plus its old object name, so an old view
			// name "ViewLine" becomes "HViewLine".
			if (mainTransactionName == levelName)
			{
				if (view != null)
				{
					view.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewObjectName(levelName))));
				}
				if (selection != null)
				{
					selection.Attributes["name"].Value = "<default>";
				}
			}
			else
			{
				if (view != null)
				{
					view.Attributes["name"].Value = "H" + oldSettingsFile.GetViewObjectName(levelName);
				}
				if (selection != null)
				{
					selection.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionObjectName(levelName);
				}
			}

			// Converts the selection before the view, after both names have been set.
			if (selection != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, selection, instanceName);
			}
			if (view != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, view, isSubordLevel, instanceName);
			}
		}
		
		/// <summary>
		/// Requires isMain, description and caption attributes. Also tags the node with the
		/// instance name it came from.
		/// </summary>
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			XmlAttribute refAtt = null;

			ConvertMasterPageProperty(selectionNode);

			refAtt = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			refAtt.Value = instanceName;
			selectionNode.Attributes.Append(refAtt);

			// The comparison ignores case, so both "False" and "false" become "<default>".
			if(selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";	
			}

			// A "<default>" description inherits the description of the level element.
			if(selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}

			// Strips single and double quotes, so 'Orders' becomes Orders. A caption without
			// quotes that is empty takes the description instead, which may already have been
			// inherited above. A caption made only of quotes ends up empty, because the else
			// branch is not taken.
			if(selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else
			{
				if(selectionNode.Attributes["caption"].Value == string.Empty)
				{
					selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
				}
			}

			ReplaceWorkWithDescriptionByEntityDescription(selectionNode, "workWith");
		}
		
		/// <summary>
		/// Tags the node with the source instance name, converts its caption and master page, and
		/// then moves the caption into captionAtt or captionValue. It then decides how parameters
		/// are handled and converts each tab by its type.
		/// </summary>
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			XmlAttribute refAtt = null;
			Transaction mainTransaction;
			XmlAttribute titleAtt;
			XmlAttribute titleValue = null;
			XmlAttribute useParametersAtt;
			bool convertParameters, keepGenericSearchNode, useParametersToCreateComponents, tabularConverted;
			string error = "";

			refAtt = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			refAtt.Value = instanceName;
			entityManagerNode.Attributes.Append(refAtt);

			ConvertCaptionAttribute(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			if(entityManagerNode != null)
			{
				// If the caption names an attribute in the model, it becomes an object reference
				// in captionAtt. Otherwise the text is kept in captionValue. In both cases caption
				// is left empty.
				if(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
				{
					titleAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					titleAtt.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(titleAtt);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
					ConvertObjectReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					titleValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					titleValue.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(titleValue);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
				}

				RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

				mainTransaction = (Transaction)_mainTransactionObject;
				convertParameters = true;
				keepGenericSearchNode = false;
				useParametersToCreateComponents = false;

				// Parameters are converted only when they match the root level. For a subordinated
				// level they stay as they are, are copied to the tabs and are flagged for creating
				// components. When they differ from the root level, an error is logged only if
				// they also lack the root key.
				if(isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransaction))
				{
					convertParameters = false;
					keepGenericSearchNode = true;
					useParametersToCreateComponents = true;
				}
				else
				{
					if(!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransaction.Structure.Root))
					{
						if(!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransaction.Structure.Root))
						{
							error = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
							LogInstanceError(entityManagerNode, error);
							LogWarning(error + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
						}
						convertParameters = false;
					}
				}

				if(convertParameters)
				{
					ConvertParametersNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
				}

				if(useParametersToCreateComponents)
				{
					useParametersAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersAtt.Value = "True";
					entityManagerNode.Attributes.Append(useParametersAtt);
				}

				tabularConverted = false;
				// For a subordinated level, each tab without parameter children gets a parameters
				// element, created if absent, holding clones of the entity manager's parameters.
				// The originals stay in place.
				foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
				{					
					if(keepGenericSearchNode)
					{
						if((tabNode.SelectNodes("parameters/parameter").Count == 0))
						{
							XmlNode parameters = tabNode.SelectSingleNode("parameters");
							if(parameters == null)
							{
								parameters = entityManagerNode.OwnerDocument.CreateElement("parameters");
								tabNode.AppendChild(parameters);
							}
							foreach (XmlNode parameter in entityManagerNode.SelectNodes("parameters/parameter"))
							{
								parameters.AppendChild(parameter.Clone());
							}
						}

					}
					// Tab types are compared case-insensitively, and types not listed are left
					// untouched. tabularConverted is ORed, so once true it stays true and is
					// passed to later ConvertTabularNode calls.
					if(tabNode.Attributes["type"].Value.ToLowerInvariant() == "tabular")
					{
						tabularConverted = (ConvertTabularNode(levelElement, (XmlElement)tabNode, false, tabularConverted) || tabularConverted);
					}			
					else
						if(tabNode.Attributes["type"].Value.ToLowerInvariant() == "grid")
						{
							ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
						}
						else
							if(tabNode.Attributes["type"].Value.ToLowerInvariant() == "defaultgrid")
							{
								// A defaultgrid tab is first converted as a default grid and then
								// also as a grid.
								ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
								ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
							}
							else
								if((tabNode.Attributes["type"].Value.ToLowerInvariant() == "userdefined") | (tabNode.Attributes["type"].Value.ToLowerInvariant() == "referencedtab"))
								{
									ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
								}
				}
			}

			// These steps run after all tabs are processed, once for the tabs element and once for
			// the entity manager node.
			ReplaceWorkWithDescriptionByEntityDescription((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			ReplaceWorkWithDescriptionByEntityDescription(entityManagerNode, "entityManager");
		}

		/// <summary>
		/// Returns true as soon as any non-root level matches the entity manager's parameters. The
		/// root level is excluded explicitly.
		/// </summary>
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			foreach (TransactionLevel level in mainTransactionObject.Structure.GetLevels())
			{
				if(level != mainTransactionObject.Structure.Root && EntityManagerParametersEqualToLevel(entityManagerNode, level))
				{
					return true;
				}
			}
			return false;
		}
	}
}
