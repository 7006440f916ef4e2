/*
 * Converts one pattern instance's level XML to a newer layout. ConvertLevelNode reads a level's
 * "selection" and "view" children and checks whether the level is a subordinated level of the main
 * transaction. It then names both nodes and hands them to ConvertSelectionNode and
 * ConvertEntityManagerNode, which rewrite their attributes and finally rename them to "workWith"
 * and "entityManager". The methods share the class fields currentModel, mainTransactionName,
 * oldSettingsFile, obsoleteObjects and _mainTransactionObject, and warnings and errors are
 * attached to the XML nodes being converted.
 */
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Packages.Patterns;
using Jalnora.Genexus.Common.Parts;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : Custom.PatternImportHelper
	{
		#region Public Methods

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			// The transaction is looked up by its plain name first and then with a "T" prefix, so
			// "Customer" tries "Customer" and then "TCustomer".
			Transaction transactionObject = Transaction.Get((KBModel)currentModel, new QualifiedName(mainTransactionName));
			if (transactionObject == null)
			{
				transactionObject = Transaction.Get((KBModel)currentModel, new QualifiedName("T" + mainTransactionName));
			}
			// The main level's own name is excluded, so only a child level under the root whose
			// name matches counts as subordinated.
			return transactionObject.Structure.Root.Levels.Any(t => mainTransactionName != t.Name && levelName == t.Name);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			// Uses the same two-step lookup as LevelNodeIsSuborLevel but with the parameter name,
			// and returns null when neither name exists.
			Transaction transaction = Transaction.Get((KBModel)currentModel, new QualifiedName(mainTransactionName));
			if (transaction == null)
			{
				transaction = Transaction.Get((KBModel)currentModel, new QualifiedName("T" + mainTransactionName));
			}
			return transaction;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement mainSelectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement entityManagerNode = (XmlElement)levelNode.SelectSingleNode("view");
			// The level element must carry a "name" attribute, since its value is read without a
			// null check.
			string levelName = levelNode.Attributes["name"].Value;

			bool isSubordLevel = false;
			if (LevelNodeIsSuborLevel(levelName))
			{
				isSubordLevel = true;
				// The same warning is attached to each of the two child nodes that exists, so a
				// maintainer sees it on both.
				string subord = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (mainSelectionNode != null)
				{
					LogInstanceWarning(mainSelectionNode, subord);
				}
				if (entityManagerNode != null)
				{
					LogInstanceWarning(entityManagerNode, subord);
				}
			}

			if (entityManagerNode != null)
			{
				// The empty "name" attribute is added here so that the indexer assignments below
				// find it in both branches.
				entityManagerNode.Attributes.Append(entityManagerNode.OwnerDocument.CreateAttribute("name"));
			}
			if (mainSelectionNode != null)
			{
				mainSelectionNode.Attributes.Append(mainSelectionNode.OwnerDocument.CreateAttribute("name"));
			}

			// On the main level both nodes get "<default>", and the old web panel named
			// oldSettingsFile plus the level name is queued in obsoleteObjects.
			if (mainTransactionName == levelName)
			{
				if (entityManagerNode != null)
				{
					entityManagerNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile + levelName)));
				}
				if (mainSelectionNode != null)
				{
					mainSelectionNode.Attributes["name"].Value = "<default>";
				}
			}
			else
			{
				if (entityManagerNode != null)
				{
					// Other levels get a derived name; with oldSettingsFile "WW" and level "Order"
					// this gives "HWWOrder".
					entityManagerNode.Attributes["name"].Value = "H" + oldSettingsFile + levelName;
				}
				if (mainSelectionNode != null)
				{
					mainSelectionNode.Attributes["name"].Value = "H" + oldSettingsFile + levelName;
				}
			}

			// The conversions run after naming, so each converted node already has its final
			// "name" value.
			if (mainSelectionNode != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, mainSelectionNode, instanceName);
			}

			if (entityManagerNode != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, entityManagerNode, isSubordLevel, instanceName);
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode,
		                                 string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);

			// Records the instance name the node came from.
			var attConvertedFrom = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			attConvertedFrom.Value = instanceName;
			selectionNode.Attributes.Append(attConvertedFrom);

			// The comparison ignores case, so "False" and "FALSE" also become "<default>".
			if (selectionNode.Attributes.GetNamedItem("isMain").Value.ToLower().Equals("false"))
			{
				selectionNode.Attributes.GetNamedItem("isMain").Value = "<default>";
			}

			// A default description is replaced by the level's own description, which the
			// empty-caption branch below may then reuse.
			if (selectionNode.Attributes.GetNamedItem("description").Value.Equals("<default>"))
			{
				selectionNode.Attributes.GetNamedItem("description").Value = levelElement.Attributes.GetNamedItem("description").Value;
			}

			// When the caption starts with a quote, every single and double quote in it is
			// stripped, not only the outer ones; "'Customers'" becomes "Customers".
			if (selectionNode.Attributes.GetNamedItem("caption").Value.StartsWith("\'") || selectionNode.Attributes.GetNamedItem("caption").Value.StartsWith("\""))
			{
				selectionNode.Attributes.GetNamedItem("caption").Value = selectionNode.Attributes.GetNamedItem("caption").Value.Replace("\'", "");
				selectionNode.Attributes.GetNamedItem("caption").Value = selectionNode.Attributes.GetNamedItem("caption").Value.Replace("\"", "");
			}
			else
			{
				if (selectionNode.Attributes.GetNamedItem("caption").Value.Equals(string.Empty))
				{
                    selectionNode.Attributes.GetNamedItem("caption").Value = selectionNode.Attributes.GetNamedItem("description").Value;
				}
			}

			// The element is renamed last, after all its attributes have been adjusted.
			RenameElement(selectionNode, "workWith");
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			var attConvertedFrom = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			attConvertedFrom.Value = instanceName;
			entityManagerNode.Attributes.Append(attConvertedFrom);

			// The caption is converted before it is tested against model attributes below.
			ConvertStringAttribute(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			if (entityManagerNode != null)
			{
				// If the caption text names an existing model attribute, it moves to "captionAtt";
				// otherwise it moves to "captionValue". In both cases "caption" is left empty.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get((KBModel)currentModel, entityManagerNode.Attributes.GetNamedItem("caption").Value) != null)
				{
					var attCaptionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					attCaptionAtt.Value = entityManagerNode.Attributes.GetNamedItem("caption").Value;
					entityManagerNode.Attributes.Append(attCaptionAtt);
					entityManagerNode.Attributes.GetNamedItem("caption").Value = string.Empty;

					CheckHandleVariablesCaption(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					var attKeyToFinding = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					attKeyToFinding.Value = entityManagerNode.Attributes.GetNamedItem("caption").Value;
					entityManagerNode.Attributes.Append(attKeyToFinding);
					entityManagerNode.Attributes.GetNamedItem("caption").Value = string.Empty;
				}

				RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

				// Parameter checks use the stored main transaction object rather than a fresh
				// lookup.
				Transaction transactionObject = (Transaction)_mainTransactionObject;
				bool convertParameters = true;
				bool addNewProperty = false;
				bool useParametersToCreateComponents = false;

				// Subordinated levels keep their parameters unconverted and pass them on to their
				// tabs and components. Parameters that differ from the root level are also left
				// unconverted, and an error is logged when they do not even contain its key.
				if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, transactionObject))
				{
					convertParameters = false;
					addNewProperty = true;
					useParametersToCreateComponents = true;
				}
				else if (!EntityManagerParametersEqualToLevel(entityManagerNode, transactionObject.Structure.Root))
				{
					if (!EntityManagerParametersContainsLevelPK(entityManagerNode, transactionObject.Structure.Root))
					{
						const string notice = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, notice);
                        LogWarning(notice + "EntityManager: " + entityManagerNode.Attributes.GetNamedItem("name").Value);
					}
					convertParameters = false;
				}

				if (convertParameters)
				{
					XmlElement paramsElement = (XmlElement)entityManagerNode.SelectSingleNode("parameters");
					// Runs only when the parameters already match the root level.
					ConvertParameters(paramsElement);
				}

				if (useParametersToCreateComponents)
				{
					var useParameters = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParameters.Value = "True";
					entityManagerNode.Attributes.Append(useParameters);
				}

				bool toUpdateFK = false;
				XmlNodeList tabs = entityManagerNode.SelectNodes("tabs/tab");
				foreach (XmlNode tab in tabs)
				{
					// Only tabs with no parameters of their own receive deep clones of the entity
					// manager's parameters, so each tab owns separate copies.
					if (addNewProperty && tab.SelectNodes("parameters/parameter").Count == 0)
					{
						XmlNode nodeToUpdate = tab.SelectSingleNode("parameters");
						if (nodeToUpdate == null)
						{
							// A missing "parameters" element is created so the clones have a
							// parent.
							nodeToUpdate = entityManagerNode.OwnerDocument.CreateElement("parameters");
							tab.AppendChild(nodeToUpdate);
						}

						IEnumerator pkEnumerator = entityManagerNode.SelectNodes("parameters/parameter")
                                                                    .GetEnumerator();
						while (pkEnumerator.MoveNext())
						{
							var pkParameter = (XmlNode)pkEnumerator.Current;
							nodeToUpdate.AppendChild(pkParameter.CloneNode(true));
						}
					}

                    // Tab types are matched ignoring case.
                    if (tab.Attributes.GetNamedItem("type").Value.ToLower().Equals("tabular"))
					{
						// The flag is passed into each tabular conversion and ORed with its
						// result, so once true it stays true for later tabs.
						toUpdateFK = ConvertTabularNode(levelElement, (XmlElement)tab, false, toUpdateFK) | toUpdateFK;
					}
                    else if (tab.Attributes.GetNamedItem("type").Value.ToLower().Equals("grid"))
					{
						ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
					}
                    else if (tab.Attributes.GetNamedItem("type").Value.ToLower().Equals("defaultgrid"))
					{
						// A "defaultgrid" tab gets its default-grid conversion first and then the
						// same grid conversion as a plain grid tab. Tabs of other types are left
						// as they are.
						ConvertDefaultGridTab(levelElement, (XmlElement)tab);
						ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
					}
                    else if (tab.Attributes.GetNamedItem("type").Value.ToLower().Equals("userdefined") || tab.Attributes.GetNamedItem("type").Value.ToLower().Equals("referencedtab"))
					{
						ConvertUserDefinedTab(levelElement, (XmlElement)tab);
					}
				}
			}

			// "tabs" is renamed only after the loop, because the loop selects children through the
			// "tabs/tab" path.
			RenameElement((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			// The entity manager element itself is renamed last, after its general node has been
			// ensured.
			RenameElement(entityManagerNode, "entityManager");
		}

		#endregion
	}
}
