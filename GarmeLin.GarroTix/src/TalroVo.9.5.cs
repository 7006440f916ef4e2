/*
 * Converts the selection and view nodes of each transaction level in an imported pattern instance
 * into a new XML layout, working on the nodes in place. ConvertLevelNode is the entry point: it
 * checks whether the level is subordinated, names both nodes, and hands them to
 * ConvertSelectionNode and ConvertEntityManagerNode. Those two rewrite attributes and events, and
 * the entity manager path also sets up parameters and dispatches each tab by type. Shared state
 * comes from the base helper: currentModel, mainTransactionName, the main transaction object,
 * oldSettingsFile and the obsoleteObjects list.
 */
using System;
using System.Xml;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Common.Util;
using Artech.Packages.Patterns.Custom;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Genexus.Common.Parts;
using GarmeLin.K2B.Common.Properties;
using Artech.Genexus.Common.Parts.Patterns;
using GarmeLin.K2B.Common.Attributes;

namespace GarmeLin.GarroTix
{
	internal class TalroVo: PatternImportHelper
	{
		/// <summary>
		/// This method is used to determine if a Table of the current namespace is a nested Level.
		/// </summary>
		/// <param name="levelName">Table name </param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			// The transaction is looked up by the plain name first and then with a "T" prefix, so
			// a main name of "Customer" also matches "TCustomer".
			Transaction mainTransactionObject = Transaction.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
				mainTransactionObject = Transaction.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName("T" + mainTransactionName));

			foreach (Jalnora.Genexus.Common.Parts.TransactionLevel mainLevel in mainTransactionObject.Structure.Root.Levels)
			{
				// Only the direct child levels of the root are checked, and the level named like
				// the main transaction is skipped. A table counts as subordinated when a child
				// level's associated table name equals levelName.
				if (mainTransactionName == mainLevel.Name)
					continue;

				if (mainLevel.AssociatedTable.Name == levelName)
					return true;
			}
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			// Unlike LevelNodeIsSuborLevel, this uses the name passed in rather than the
			// mainTransactionName field, with the same "T" prefix fallback. It returns null when
			// neither name matches.
			Transaction mainTransactionObject = Transaction.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
				mainTransactionObject = Transaction.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName("T" + mainTransactionName));

			return mainTransactionObject;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selectionNode = null;
			XmlElement viewNode = null;

			selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			viewNode = (XmlElement)levelNode.SelectSingleNode("view");

			// The level node must carry a name attribute, or reading InnerText here throws.
			string levelName = levelNode.Attributes["name"].InnerText;
			bool isSubordLevel = false;

			if (LevelNodeIsSuborLevel(levelName))
			{
				isSubordLevel = true;

				// The warning goes on each node that exists, so a level with both children gets it
				// twice.
				string message = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";

				if (selectionNode != null)
					LogInstanceWarning(selectionNode, message);

				if (viewNode != null)
					LogInstanceWarning(viewNode, message);
			}

			// Appending an attribute whose name is already present replaces the existing one.
			// After these two calls, each existing node has a name attribute that the branches
			// below fill in.
			if (viewNode != null)
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));

			if (selectionNode != null)
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));

			// The main level gets "<default>" names, and its old web panel, named by formatting
			// oldSettingsFile with the level name, is queued as obsolete. Every other level gets
			// that same formatted name with an "H" prefix.
			if (levelName == mainTransactionName)
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].InnerText = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(String.Format(oldSettingsFile, levelName))));
				}

				if (selectionNode != null)
					selectionNode.Attributes["name"].InnerText = "<default>";
			}
			else
			{
				if (viewNode != null)
					viewNode.Attributes["name"].InnerText = "H" + String.Format(oldSettingsFile, levelName);

				if (selectionNode != null)
					selectionNode.Attributes["name"].InnerText = "H" + String.Format(oldSettingsFile, levelName);
			}

			// Names are set before conversion because the converters read the node's attributes.
			// The selection node is converted before the view node.
			if (selectionNode != null)
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);

			if (viewNode != null)
				ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isSubordLevel, instanceName);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);

			// The instance name is stored on the node so later steps can tell which 9.0 instance
			// it came from.
			XmlAttribute attInstanceName = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			attInstanceName.InnerText = instanceName;
			selectionNode.Attributes.Append(attInstanceName);

			// The check ignores case, so "False" and "FALSE" also become "<default>".
			if (selectionNode.Attributes["isMain"].InnerText.ToLower() == "false")
				selectionNode.Attributes["isMain"].InnerText = "<default>";

			if (selectionNode.Attributes["description"].InnerText == "<default>")
				selectionNode.Attributes["description"].InnerText = levelElement.Attributes["description"].InnerText;

			// If the caption ends in a quote, every single and double quote anywhere in it is
			// stripped, so 'Customers' becomes Customers. An empty caption takes the description,
			// which may just have been copied from the level.
			if (selectionNode.Attributes["caption"].InnerText.EndsWith("'") || selectionNode.Attributes["caption"].InnerText.EndsWith("\""))
			{
				selectionNode.Attributes["caption"].InnerText = selectionNode.Attributes["caption"].InnerText.Replace("'", "");
				selectionNode.Attributes["caption"].InnerText = selectionNode.Attributes["caption"].InnerText.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].InnerText == String.Empty)
				selectionNode.Attributes["caption"].InnerText = selectionNode.Attributes["description"].InnerText;

			ConvertEventNodes(selectionNode, "workWith");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			bool convertParameters = true;
			bool addNewTab = false;
			bool useParametersToCreateComponents = false;
			bool emptyView = false;
			Transaction trnObjLevelElement;
			XmlAttribute attCaption;
			XmlAttribute attUseParametersToCreateComponents;
			XmlAttribute attInstanceName;

			attInstanceName = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			attInstanceName.InnerText = instanceName;
			entityManagerNode.Attributes.Append(attInstanceName);

			// Convert description into caption node
			ConvertReference(entityManagerNode, "caption");

			ConvertMasterPageProperty(entityManagerNode);

			// When the caption text names an attribute in the model, it moves into captionAtt and
			// is resolved as an attribute reference. Otherwise it moves into captionValue as
			// literal text. In both cases caption itself is left empty.
			if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].InnerText) != null)
			{
				attCaption = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
				attCaption.InnerText = entityManagerNode.Attributes["caption"].InnerText;
				entityManagerNode.Attributes.Append(attCaption);
				entityManagerNode.Attributes["caption"].InnerText = String.Empty;

				// Create the <attName=""> node
				FindAndNameObjReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
			}
			else
			{
				attCaption = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
				attCaption.InnerText = entityManagerNode.Attributes["caption"].InnerText;
				entityManagerNode.Attributes.Append(attCaption);
				entityManagerNode.Attributes["caption"].InnerText = String.Empty;
			}

			// <! --Convert EntityManager events and layout nodes -->
			ConvertEventNodes(entityManagerNode, "backToSelection", "backToWorkWith");

			// The parameter checks use the main transaction object held by the helper, not the one
			// GetTransactionObject returns.
			trnObjLevelElement = _mainTransactionObject as Transaction;

			// Subordinated views keep their parameters unconverted and pass them to tabs and
			// components instead. Views whose parameters differ from the root level's are also
			// left unconverted, and an error is logged if a parameter lies outside the primary
			// key.
			if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, trnObjLevelElement))
			{
				convertParameters = false;
				addNewTab = true;
				useParametersToCreateComponents = true;
			}
			else if (!EntityManagerParametersEqualToLevel(entityManagerNode, trnObjLevelElement.Structure.Root))
			{
				if (!EntityManagerParametersContainsLevelPK(entityManagerNode, trnObjLevelElement.Structure.Root))
				{
					string log = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
					LogInstanceError(entityManagerNode, log);
					LogWarning(log + "EntityManager: " + entityManagerNode.Attributes["name"].InnerText);
				}
				convertParameters = false;
			}

			if (convertParameters)
				ConvertParametersNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));

			if (useParametersToCreateComponents)
			{
				attUseParametersToCreateComponents = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
				attUseParametersToCreateComponents.InnerText = "True";
				entityManagerNode.Attributes.Append(attUseParametersToCreateComponents);
			}

			XmlNodeList subValues = entityManagerNode.SelectNodes("tabs/tab");
			foreach (XmlNode nodeSubValue in subValues)
			{
				if (addNewTab)
				{
					// Only tabs with no parameter elements get a copy. A parameters element is
					// created if needed, and it is filled with deep clones of the view's own
					// parameters.
					if (nodeSubValue.SelectNodes("parameters/parameter").Count == 0)
					{
						XmlNode parametersNode = nodeSubValue.SelectSingleNode("parameters");
						if (parametersNode == null)
						{
							parametersNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
							nodeSubValue.AppendChild(parametersNode);
						}

						XmlNodeList parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");

						foreach (XmlNode param in parameterNodes)
						{
							parametersNode.AppendChild(param.Clone());
						}
					}
				}

				// Tab types are matched case-insensitively, and tabs of any other type are left as
				// they are.
				if (nodeSubValue.Attributes["type"].InnerText.ToLower() == "tabular")
				{
					// emptyView is combined with |=, so once one tabular tab reports true it stays
					// true and is passed to every later tabular conversion.
					emptyView |= ConvertTabularNode(levelElement, (XmlElement)nodeSubValue, false, emptyView);
				}
				else if (nodeSubValue.Attributes["type"].InnerText.ToLower() == "grid")
				{
					ConvertGridTab(levelElement, (XmlElement)nodeSubValue, entityManagerNode);
				}
				else if (nodeSubValue.Attributes["type"].InnerText.ToLower() == "defaultgrid")
				{
					// Default grid tabs get their default conversion first and then go through the
					// same grid conversion as plain grid tabs.
					ConvertDefaultGridTab(levelElement, (XmlElement)nodeSubValue);
					ConvertGridTab(levelElement, (XmlElement)nodeSubValue, entityManagerNode);
				}
				else if ((nodeSubValue.Attributes["type"].InnerText.ToLower() == "userdefined") || (nodeSubValue.Attributes["type"].InnerText.ToLower() == "referencedtab"))
				{
					ConvertUserDefinedTab(levelElement, (XmlElement)nodeSubValue);
				}
			}

			// Component events, the general node and entity manager events are handled only after
			// every tab has been converted.
			ConvertEventNodes((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");

			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);

			ConvertEventNodes(entityManagerNode, "entityManager");
		}
	}
}
