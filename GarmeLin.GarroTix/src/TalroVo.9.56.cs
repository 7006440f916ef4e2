/*
 * Converts an XML pattern instance from an older level, selection and view layout into workWith
 * and entityManager elements, and resolves names against transaction objects in the current model.
 * ConvertLevelNode handles one level at a time. It reads the level's selection and view children,
 * warns about subordinated levels, names each child, and then passes the selection to
 * ConvertSelectionNode and the view to ConvertEntityManagerNode. These methods edit attributes in
 * place and rename each element only at the end, so lookups by the old element names happen first.
 * Shared state comes from the base helper: the current model, the main transaction name and
 * object, the old settings file and the obsolete-object list.
 */
using System;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Custom.Form;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.WP.Elements;
using Jalnora.SELDAZO.WP.Elements.Web;
using Artech.Architecture.Language.Services;
using Jalnora.SELDAZO.ProcessingInstructions;
using Jalnora.SELDAZO.WP.Common.Threads;
using Artech.Genexus.Common.Types.Structured;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Service;
using GarmeLin.SELDAZO.Common;
using static GarmeLin.SELDAZO.Common.PatternConstants;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Conversion helper built on PatternImportHelper; its conversion methods change the XML nodes
	/// they are given in place and return nothing new.
	/// </summary>
	class TalroVo : PatternImportHelper
	{

		/// <summary>
		/// Determines if the designated node is a subordinated level
		/// </summary>
		/// <param name="levelName"> Level name</param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			// Looks up the main transaction by its plain name first and, if that finds nothing,
			// retries with a "T" prefix, so "Customer" falls back to "TCustomer".
			Transaction mainTransactionObject = (Transaction)currentModel.GetByName(new QualifiedName(this.mainTransactionName));
			if (mainTransactionObject == null)
			{
				mainTransactionObject = (Transaction)currentModel.GetByName(new QualifiedName("T" + this.mainTransactionName));
			}
			// Only the root's direct child levels are scanned; true is returned at the first one
			// whose name differs from the main transaction name and whose Type text equals
			// levelName.
			foreach (TransactionLevel level in mainTransactionObject.Structure.Root.Levels)
			{
				if (this.mainTransactionName != level.Name)
				{
					if (level.Type.ToString() == levelName)
					{
						return true;
					}
				}
			}
			// A root with no child levels, or with no matching child level, gives false.
			return false;
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Jalnora.Genexus.Common.Objects.Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction mainTransactionObject = null;
			// Uses the same plain-name-then-"T"-prefix lookup, but returns the object, which stays
			// null when neither name resolves.
			mainTransactionObject = (Jalnora.Genexus.Common.Objects.Transaction)currentModel.GetByName(new Jalnora.Architecture.Common.Objects.QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
			{
				mainTransactionObject = (Jalnora.Genexus.Common.Objects.Transaction)currentModel.GetByName(new Jalnora.Architecture.Common.Objects.QualifiedName("T" + mainTransactionName));
			}
			return mainTransactionObject;
		}

		/// <summary>
		/// Convert the transaction level node to the suitable WorkWith and EntityManager nodes.
		/// </summary>
		/// <param name="instanceNode"></param>
		/// <param name="levelNode"></param>
		/// <param name="instanceName"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selectionNode = null, viewNode;
			string levelName;
			bool isSubordLevel;
			// Either child may be absent, and every later step checks for null, so a level with
			// only a selection or only a view is still converted.
			selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			viewNode = (XmlElement)levelNode.SelectSingleNode("view");
			levelName = levelNode.Attributes["name"].Value;
			isSubordLevel = false;

			// The same warning is attached to both children so the user can decide per node
			// whether to keep it.
			if (this.LevelNodeIsSuborLevel(levelName)) 
			{
				isSubordLevel = true;
				string message = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";

				if (selectionNode != null)
				{
						this.LogInstanceWarning(selectionNode, message);
				}
				if (viewNode != null)
				{
						this.LogInstanceWarning(viewNode, message);
				}
			}

			if (viewNode != null)
			{
				// An empty name attribute is appended to each existing child so the branches below
				// can set it through the indexer.
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
			}
			if (selectionNode != null)
			{
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
			}

			// For the main level, both children get "<default>" as their name, and the web panel
			// named by the old view settings is queued as obsolete.
			if (this.mainTransactionName == levelName)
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
					// Other levels get "H" plus the old object name; if the old settings give
					// "ViewOrder", the view is named "HViewOrder".
					viewNode.Attributes["name"].Value = "H" + oldSettingsFile.GetViewObjectName(levelName);
				}
				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionObjectName(levelName);
				}
			}

			if (selectionNode != null)
			{
				// The selection is converted before the view, and both receive the level element
				// so they can read its description and structure.
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			}
			if (viewNode != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isSubordLevel, instanceName);
			}
		}

		/// <summary>
		/// Convert the selection node to the suitable WorkWith node.
		/// </summary>
		/// <param name="instanceNode"></param>
		/// <param name="levelElement"></param>
		/// <param name="selectionNode"></param>
		/// <param name="instanceName"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			// After the master page property is converted, the source instance name is recorded on
			// a new attribute for later reference.
			ConvertMasterPageProperty(selectionNode);
			XmlAttribute oldEntityAtt = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			oldEntityAtt.Value = instanceName;
			selectionNode.Attributes.Append(oldEntityAtt);
			// The comparison ignores case, so "false" or "False" becomes "<default>"; any other
			// value is kept. The attribute must exist, as must description and caption below.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}
			// A defaulted description inherits the level's own description.
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}
			// Quotes are stripped, so a caption of Say 'Hi' "now" becomes Say Hi now. Only a
			// caption without quotes that is empty takes the description, which may be the level
			// description just copied.
			if (selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}
			// Renamed last so that the attribute edits above apply to the element under its old
			// name.
			this.RenameElement(selectionNode, "workWith");
		}

		/// <summary>
		/// Convert the view node to the suitable EntityManager node.
		/// </summary>
		/// <param name="instanceNode"></param>
		/// <param name="levelElement"></param>
		/// <param name="entityManagerNode"></param>
		/// <param name="isSubordLevel"></param>
		/// <param name="instanceName"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			bool addParameters;
			bool copyParametersToTabs;
			bool useParameters;
			string messageLog;

			// Records the source instance name, as the selection conversion does.
			XmlAttribute oldEntityAtt = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			oldEntityAtt.Value = instanceName;
			entityManagerNode.Attributes.Append(oldEntityAtt);

			// The caption text is converted before it is checked against model attributes.
			this.ConvertTextAttribute(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			//Convert the EntityManager
			if (entityManagerNode != null)
			{
				//If the caption is an attribute it is moved to captionAtt, otherwise to captionValue
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
				{
					// A caption that names a model attribute moves into captionAtt and is
					// converted as an attribute reference; caption itself is left empty.
					XmlAttribute captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionAtt);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
					this.ConvertObjectReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					// Any other caption is kept as literal text in captionValue, and caption is
					// cleared in the same way.
					XmlAttribute captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					captionValue.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionValue);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
				}
				this.RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

				Transaction mainTransactionObject = (Transaction)_mainTransactionObject;
				// By default the entity manager receives added parameters; the checks below can
				// switch this off.
				addParameters = true;
				copyParametersToTabs = false;
				useParameters = false;

				// If the level is subordinated or the parameters match a non-root level, no
				// parameters are added; they are copied to tabs and flagged for component
				// creation. If they differ from the root level, nothing is added, and if they also
				// lack the root's primary key an error is logged.
				if (isSubordLevel || this.EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
				{
					addParameters = false;
					copyParametersToTabs = true;
					useParameters = true;
				}
				else if (!this.EntityManagerParametersEqualToLevel(entityManagerNode, (TransactionLevel)mainTransactionObject.Structure.Root))
				{
					addParameters = false;
					if (!this.EntityManagerParametersContainsLevelPK(entityManagerNode, (TransactionLevel)mainTransactionObject.Structure.Root))
					{
						messageLog = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, messageLog);
						LogWarning(messageLog + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
				}

				if (addParameters)
				{
					// Only reached when the parameters already equal the root level's, and the
					// parameters child element is passed on.
					this.AddParametersToEntityManager((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
				}
				if (useParameters)
				{
					// The flag is set only in the subordinated or matching-subordinate case.
					XmlAttribute useParam = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParam.Value = "True";
					entityManagerNode.Attributes.Append(useParam);
				}

				// hasMainGrid builds up with OR across tabs, so once a tabular tab reports a main
				// grid it stays true and later tabular tabs receive true.
				bool hasMainGrid = false;
				foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
				{
					// Parameters are copied only into tabs that have no parameter elements of
					// their own. A missing parameters element is created, and each entity manager
					// parameter is cloned so the originals stay in place.
					if (copyParametersToTabs && tabNode.SelectNodes("parameters/parameter").Count == 0)
					{
						XmlNode tabParametersNode = tabNode.SelectSingleNode("parameters");
						if (tabParametersNode == null)
						{
							tabParametersNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
							tabNode.AppendChild(tabParametersNode);
						}
						foreach (XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
						{
							tabParametersNode.AppendChild(parameterNode.Clone());
						}
					}
					// Tab types are matched ignoring case. defaultgrid gets its default-grid
					// conversion and then the same grid conversion as grid, userdefined and
					// referencedtab share one conversion, and other types are left unchanged.
					if (tabNode.Attributes["type"].Value.ToLower() == "tabular")
					{
						hasMainGrid = hasMainGrid | ConvertTabularNode(levelElement, (XmlElement)tabNode, false, hasMainGrid);
					}
					else if (tabNode.Attributes["type"].Value.ToLower() == "grid")
					{
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if (tabNode.Attributes["type"].Value.ToLower() == "defaultgrid")
					{
						ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if ((tabNode.Attributes["type"].Value.ToLower() == "userdefined") ||
							(tabNode.Attributes["type"].Value.ToLower() == "referencedtab"))
					{
							ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
					}
				}
			}

			// After the tab loop, tabs becomes components, a general node is generated if needed,
			// and the element itself is renamed to entityManager last.
			this.RenameElement((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			this.RenameElement(entityManagerNode, "entityManager");
		}
		
		/// <summary>
		/// Determines if the EntityManager parameters are equal to Subordinate Level parameters
		/// </summary>
		/// <param name="entityManagerNode"></param>
		/// <param name="mainTransactionObject"></param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			// Walks every level of the structure and skips the root; true is returned at the first
			// non-root level whose parameters match, so a transaction with only a root level gives
			// false.
			foreach (TransactionLevel level in mainTransactionObject.Structure.GetLevels())
			{
				//Get the current lvl is not the main level
				if (!level.Equals(mainTransactionObject.Structure.Root))
				{
					if (EntityManagerParametersEqualToLevel(entityManagerNode, level))
					{
						return true;
					}
				}
			}
			return false;
		}

	}
}
