/*
 * Rewrites the XML of an older pattern instance in place, one transaction level at a time, using
 * the knowledge base model to look up the main transaction and its levels. ConvertLevelNode is the
 * entry point: it flags subordinated levels, names the level's selection and view elements, then
 * passes the selection to ConvertSelectionNode and the view to ConvertEntityManagerNode. Shared
 * inherited state includes currentModel, mainTransactionName, _mainTransactionObject,
 * oldSettingsFile and obsoleteObjects. Transaction lookups try the bare name first and then the
 * same name prefixed with "T".
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Design;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Descriptors;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Common.Helpers.KB;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Diagnostics;
using GarmeLin.GarroTix.Files;
using Artech.Architecture.Language.Services;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;



namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
#pragma warning disable 0219      
		/// <summary>
		/// Reports whether levelName names a child level of the main transaction's root, as opposed
		/// to the main level itself.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			{
				// Two-step lookup: for mainTransactionName "Customer", "Customer" is tried first
				// and "TCustomer" only when that yields no Transaction.
				Transaction mainTransactionObject = currentModel[new QualifiedName(this.mainTransactionName)] as Transaction;
				if (mainTransactionObject == null)
					mainTransactionObject = currentModel[new QualifiedName("T" + this.mainTransactionName)] as Transaction;

				// Only the root's direct child levels are scanned, so deeper nesting is not
				// examined.
				foreach (Jalnora.Genexus.Common.Parts.TransactionLevel tl in mainTransactionObject.Structure.Root.Levels)
				{
					// A level whose name equals the main transaction name is skipped, so the main
					// level never counts as subordinated.
					if ((this.mainTransactionName != tl.Name) && (tl.Level.Name == levelName))
						return true;
				}

				return false;
			}
		}
#pragma warning restore 0219    
#pragma warning disable 0219      
		/// <summary>
		/// Uses the same "name, then T plus name" lookup as LevelNodeIsSuborLevel and returns null
		/// when neither name resolves to a Transaction.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			{
				Transaction mainTransactionObject = currentModel[new QualifiedName(mainTransactionName)] as Transaction;
				if (mainTransactionObject == null)
					mainTransactionObject = currentModel[new QualifiedName("T" + mainTransactionName)] as Transaction;
				{
					return mainTransactionObject;
				}
			}
		}
#pragma warning restore 0219             
#pragma warning disable 0219  
		/// <summary>
		/// Requires levelNode to carry a "name" attribute; the selection and view children are each
		/// optional and handled only when present.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			{
				XmlElement selectionNode, viewNode;
				selectionNode = levelNode.SelectSingleNode("selection") as XmlElement;
				viewNode = levelNode.SelectSingleNode("view") as XmlElement;

				string levelName = levelNode.Attributes["name"].Value;
				bool isSubordinatedLevel = false;

				// The warning is attached to both child nodes so each can be kept or removed
				// separately; the flag is passed on to change parameter handling for the view.
				if (LevelNodeIsSuborLevel(levelName))
				{
					isSubordinatedLevel = true;
					string message = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
					if (selectionNode != null)
						this.LogInstanceWarning(selectionNode, message);
					if (viewNode != null)
						this.LogInstanceWarning(viewNode, message);
				}

				// An empty "name" attribute is appended first so the branches below can assign its
				// value through the indexer.
				if (viewNode != null)
					viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
				if (selectionNode != null)
					selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));

				// The main level's elements become "<default>" and its old view web panel is
				// queued as obsolete; other levels keep their old names with an "H" prefix, e.g.
				// view "ViewLine" becomes "HViewLine".
				if (this.mainTransactionName == levelName)
				{
					if (viewNode != null)
					{
						viewNode.Attributes["name"].Value = "<default>";
						obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewName(levelName))));
					}
					if (selectionNode != null)
						selectionNode.Attributes["name"].Value = "<default>";
				}
				else
				{
					if (viewNode != null)
						viewNode.Attributes["name"].Value = "H" + oldSettingsFile.GetViewName(levelName);
					if (selectionNode != null)
						selectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionName(levelName);
				}

				// Conversion runs only after naming, so the converters see the new "name" values.
				if (selectionNode != null)
					ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);

				if (viewNode != null)
					ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isSubordinatedLevel, instanceName);
			}
		}
#pragma warning restore 0219             
#pragma warning disable 0219  
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			{
				ConvertMasterPageProperty(selectionNode);

				// Tags the selection with the instance name it was converted from.
				XmlAttribute rawAttr = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
				rawAttr.Value = instanceName;
				selectionNode.Attributes.Append(rawAttr);

				// Any casing of "false" becomes "<default>"; every other isMain value is left as
				// it is.
				if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
					selectionNode.Attributes["isMain"].Value = "<default>";

				// A default description is replaced by the level's description, which the
				// empty-caption fallback below may then copy.
				if (selectionNode.Attributes["description"].Value == "<default>")
				{
					selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
				}

				// A quoted caption loses every quote character, not only the outer ones, so 'My
				// "Orders"' becomes My Orders.
				if (selectionNode.Attributes["caption"].Value.StartsWith("'") || selectionNode.Attributes["caption"].Value.StartsWith("\""))
				{
					selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
					selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
				}
				else if (selectionNode.Attributes["caption"].Value == String.Empty)
				{
					selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
				}

				AddChildNodeFromObject(selectionNode, "workWith");
			}
		}
#pragma warning restore 0219             
#pragma warning disable 0219  
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			{
				bool removeParameters;
				bool useParametersToCreateComponents;
				bool markUseParametersToCreateComponents;
				bool allParametersAreUsed;

				// Marks the view with its source instance name, as ConvertSelectionNode does for
				// the selection.
				XmlAttribute entityManagerNodeConvertedFrom90InstanceName = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
				entityManagerNodeConvertedFrom90InstanceName.Value = instanceName;
				entityManagerNode.Attributes.Append(entityManagerNodeConvertedFrom90InstanceName);

				ConvertCaptionProperty(entityManagerNode, "caption");

				ConvertMasterPageProperty(entityManagerNode);

				// Runs after ConvertCaptionProperty, so the lookup uses the converted caption; a
				// caption naming a model attribute moves to captionAtt, any other moves to
				// captionValue, and caption is emptied in both cases.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get((KBModel)currentModel, entityManagerNode.Attributes["caption"].Value) != null)
				{
					XmlAttribute entityManagerCaptionAttAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					entityManagerCaptionAttAttribute.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(entityManagerCaptionAttAttribute);
					entityManagerNode.Attributes["caption"].Value = String.Empty;
					ConvertEntityManagerCaptionProperty(entityManagerNode, "captionAtt", Jalnora.Genexus.Common.ObjClass.Attribute);
				}
				else
				{
					XmlAttribute entityManagerCaptionValueAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					entityManagerCaptionValueAttribute.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(entityManagerCaptionValueAttribute);
					entityManagerNode.Attributes["caption"].Value = String.Empty;
				}

				ConvertBackToSelectionTab(entityManagerNode, "backToSelection", "backToWorkWith");

				// Uses the cached main transaction rather than looking it up again by name.
				Transaction mainTransactionObject = (Transaction)_mainTransactionObject;
				// Parameters are dropped unless a case below keeps them: subordinated levels keep
				// and propagate them, and parameters that differ from the root level are kept even
				// when they omit part of its key, which is logged as an error.
				removeParameters = true;
				useParametersToCreateComponents = false;
				markUseParametersToCreateComponents = false;

				if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
				{
					removeParameters = false;
					useParametersToCreateComponents = true;
					markUseParametersToCreateComponents = true;
				}
				else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
				{
					if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
					{
						string message = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, message);
						LogWarning(message + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					removeParameters = false;
				}

				if (removeParameters)
					RemoveNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));

				if (markUseParametersToCreateComponents)
				{
					XmlAttribute useParametersAttribute = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersAttribute.Value = "True";
					entityManagerNode.Attributes.Append(useParametersAttribute);
				}

				// Combined with a non-short-circuit "|", so ConvertTabularNode runs for every
				// tabular tab and the flag stays true once any call returns true.
				allParametersAreUsed = false;

				foreach (XmlNode entityManagerTabNode in (entityManagerNode.SelectNodes("tabs/tab")))
				{
					// Only tabs with no parameter children receive deep clones of the view's
					// parameters; an existing empty "parameters" element is reused instead of
					// adding a second one.
					if (useParametersToCreateComponents && (entityManagerTabNode.SelectNodes("parameters/parameter").Count == 0))
					{
						XmlNode parameters = entityManagerTabNode.SelectSingleNode("parameters");
						if (parameters == null)
						{
							parameters = entityManagerNode.OwnerDocument.CreateElement("parameters");
							entityManagerTabNode.AppendChild(parameters);
						}

						foreach (XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
						{
							parameters.AppendChild(parameterNode.CloneNode(true));
						}
					}

					// The type comparison is case-insensitive; tabs of other types are only
					// affected by the parameter copying above.
					string tabType = entityManagerTabNode.Attributes["type"].Value.ToLower();
					if (tabType == "tabular")
					{
						allParametersAreUsed = ConvertTabularNode(levelElement, (XmlElement)entityManagerTabNode, false, allParametersAreUsed) | allParametersAreUsed;
					}
					else if (tabType == "grid")
					{
						ConvertGridTab(levelElement, (XmlElement)entityManagerTabNode, entityManagerNode);
					}
					else if (tabType == "defaultgrid")
					{
						// Default grids get their own conversion first and then the ordinary grid
						// conversion.
						ConvertDefaultGridTab(levelElement, (XmlElement)entityManagerTabNode);
						ConvertGridTab(levelElement, (XmlElement)entityManagerTabNode, entityManagerNode);
					}
					else if (tabType == "userdefined" || tabType == "referencedtab")
					{
						ConvertUserDefinedTab(levelElement, (XmlElement)entityManagerTabNode);
					}
				}

				// Runs after the tab loop, so it works on the tabs already converted.
				AddChildNodeFromObject((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");

				// Called after the tabs are processed, which the general-node check relies on.
				GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);

				AddChildNodeFromObject(entityManagerNode, "entityManager");
			}
		}
#pragma warning restore 0219             
	}
}
