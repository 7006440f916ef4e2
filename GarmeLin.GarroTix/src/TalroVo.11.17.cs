/*
 * Converts tab elements of an entity-manager instance into pattern tabs, editing each tab
 * XmlElement in place. A grid tab gets its related transaction resolved, its modes filled in and a
 * new name. A default grid tab gets its attribute list from a separate instance file on disk. A
 * user-defined tab gets its web panel reference and parameters rewritten. The three converters
 * share state from PatternImportHelper: the current model, the main transaction names, the old
 * settings file and the instance base path. Transaction names are looked up first as given and
 * then with a "T" prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
        /// <summary>
		/// Converts a grid tab: completes its modes, sets its related transaction and names it after its web component.
		/// </summary>
		/// <param name="levelElement">The level element.</param>
		/// <param name="entityManagerTab">The entity manager tab.</param>
		/// <param name="entityManagerNode">The entity manager node.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            // The four mode attribute names are used twice: all are forced to False when the tab
            // has no transaction, and any still missing are added as False afterwards.
            var modeNames = new[] { "Insert", "Update", "Delete", "Display" };
            var relatedTransactionName = GetTabTransactionName(entityManagerTab);

            // An empty name means the tab has no transaction of its own.
            if (relatedTransactionName != "")
            {
                relatedTransactionName = GetTransactionNameInKB(relatedTransactionName);
            }
            else
            {
                // the tab has no transaction: the instance transaction is used and every mode is turned off
                var warning = string.Concat(new string[]
                {
                    "View  ", entityManagerNode.Attributes["name"].Value,
                    " Tab Code: ", entityManagerTab.Attributes["name"].Value,
                    " ObjectName: ", entityManagerTab.Attributes["wcname"].Value,
                    ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct."
                });
                LogInstanceWarning(entityManagerTab, warning);
                // Falls back to the main transaction's name in the model.
                relatedTransactionName = mainTransactionInKBName;

                var tabModes = entityManagerTab.SelectSingleNode("modes");
                // Every mode, including ones already present, is overwritten with False. Missing
                // attributes are created first so the Value assignment has a target.
                foreach (var modeName in modeNames)
                {
                    if (tabModes.Attributes[modeName] == null)
                    {
                        tabModes.Attributes.Append(tabModes.OwnerDocument.CreateAttribute(modeName));
                    }
                    tabModes.Attributes[modeName].Value = "False";
                }
            }

            // Uses the name resolved above, which may carry an added "T" prefix.
            SetRelatedTransactionInTab(entityManagerTab, relatedTransactionName);

            // Existing mode values are kept; only absent modes are added as False. For example, a
            // modes element with just Insert="True" keeps Insert and gains Update, Delete and
            // Display set to False.
            var modesNode = entityManagerTab.SelectSingleNode("modes");
            if (modesNode == null)
            {
                modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(modesNode);
            }

            foreach (var modeName in modeNames)
            {
                if (modesNode.Attributes[modeName] == null)
                {
                    var modeAttribute = modesNode.OwnerDocument.CreateAttribute(modeName);
                    modeAttribute.Value = "False";
                    modesNode.Attributes.Append(modeAttribute);
                }
            }

            // Must run before the name is overwritten below, or the description would get
            // "<default>" or the "H" name.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            // The old settings give the default tab object for this pair of main and related
            // transactions.
            var defaultTabObjectName = oldSettingsFile.GetDefaultTabObjectName(mainTransactionName, relatedTransactionName);
            var webComponentName = entityManagerTab.Attributes["wcname"].Value;
            // A matching web component becomes "<default>"; otherwise wcname "Orders" gives the
            // name "HOrders".
            if (webComponentName == defaultTabObjectName)
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "H" + webComponentName;
            }

            SetTabType(entityManagerTab, "subWorkWith");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTransactionNameInKB(string relatedTransactionName)
        {
            // If no transaction exists under the given name, "T" is prepended, so "Customer"
            // becomes "TCustomer". The prefixed name is returned without checking that it exists.
            if (Transaction.Get(currentModel, new QualifiedName("", relatedTransactionName)) == null)
            {
                relatedTransactionName = "T" + relatedTransactionName;
            }

            return relatedTransactionName;
        }

		/// <summary>
		/// Converts the default grid tab.
		/// </summary>
		/// <param name="levelElement">The level element.</param>
		/// <param name="entityManagerTab">The entity manager tab.</param>
		/// <exception cref="System.ApplicationException"></exception>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument doc;

			doc = new XmlDocument();
            // The referenced instance file is the base instance name plus the ".GarroTix"
            // extension under the instance base path.
            var instanceName = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";

            // Example: baseinstance "Grid1" resolves to instanceBasePath combined with "Grid1",
            // plus ".GarroTix".
            if (!File.Exists(instanceName)) throw new ApplicationException("Default Grid instance " + instanceName + "not found");

			doc.Load(instanceName);
			// Attributes and variables in the loaded file are converted before its selection is
			// read.
			ConvertAttributesAndVariables(doc);

			XmlNode selection = doc.SelectSingleNode("//selection/attributes");
			if (selection == null)
			{
				throw new System.ApplicationException("Default Grid instance " + instanceName + " doesn´t have selection node");
			}

			// fixedData may be null when the level has no view/fixedData; FixDefaultGridAttributes
			// skips that part.
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selection);

			// The node belongs to another XmlDocument, so it is deep-imported before it can be
			// attached to the tab.
			XmlNode related = entityManagerTab.OwnerDocument.ImportNode(selection, true);
			// An existing attributes child is replaced, so the tab ends up with exactly one.
			if (entityManagerTab.SelectSingleNode("attributes") == null)
			{
				entityManagerTab.AppendChild(related);
			}
			else
			{
				entityManagerTab.ReplaceChild(related, entityManagerTab.SelectSingleNode("attributes"));
			}

			// A transaction from the instance file is copied only when the tab has none.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				XmlNode transaction = doc.SelectSingleNode("Pattern/instance/transaction");
				if (transaction != null)
				{
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transaction, true));
				}
			}
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            Transaction mainTransaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));

            // Same lookup rule as GetTransactionNameInKB: the plain name first, then "T" plus the
            // name.
            if (mainTransaction == null)
            {
                mainTransaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            }

            if (fixedData != null)
            {
                // AppendChild on a node that is already a child moves it to the end. Selection
                // attributes named in fixed data are therefore reordered after the others, and
                // names with no match are ignored.
                foreach (XmlNode variableNode in fixedData.SelectNodes("attributes/attribute"))
                {
                    XmlNode newAttributeNode = MemberXmlNode(variableNode.Attributes["attribute"].Value, referencedAttributesNode);
                    if (newAttributeNode != null)
                    {
                        referencedAttributesNode.AppendChild(newAttributeNode);
                    }
                }
            }

            // Primary key attributes of the root level are matched by key text "<attribute class
            // guid>-<name>" and moved last. A key that is also fixed data ends up after the fixed
            // ones.
            foreach (TransactionAttribute pk in mainTransaction.Structure.Root.PrimaryKey)
            {
                Guid gxType = ObjClass.Attribute;
                XmlNode newAttributeNode = MemberXmlNode(gxType.ToString() + "-" + GetObjectName(pk.Attribute.Name), referencedAttributesNode);
                if (newAttributeNode != null)
                {
                    referencedAttributesNode.AppendChild(newAttributeNode);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			// Linear search on the "attribute" attribute that returns the first match, or null
			// when none matches.
			foreach (XmlNode att in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == att.Attributes["attribute"].Value)
				{
					return att;
				}
			}
			return null;
		}

		/// <summary>
		/// Converts the user defined tab.
		/// </summary>
		/// <param name="levelElement">The level element.</param>
		/// <param name="entityManagerTab">The entity manager tab.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			// Copied before any renaming, as in ConvertGridTab.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			RenameAttribute(entityManagerTab, "wcname", "gxobject");

			var gxObject = GetObjectName(entityManagerTab.Attributes["gxobject"].Value.ToString());
			// A user-defined web panel is expected to be named "H" plus the object name.
			if (WebPanel.Get(currentModel, new QualifiedName("H" + gxObject)) == null)
			{
				var warningLog = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				// The missing panel is replaced by the dummy web panel and is logged both as a
				// general warning and against the instance.
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
				LogWarning(warningLog);
				LogInstanceError(entityManagerTab, warningLog);
			}

			ConvertObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);
			// Child renames run before the parent is renamed, because the "parameters/parameter"
			// path stops matching once "parameters" becomes "arguments".
			RenameAttributes(entityManagerTab, "parameters/parameter", "name", "value");
			RenameElements(entityManagerTab, "parameters/parameter", "argument");
			RenameElements(entityManagerTab, "parameters", "arguments");

			foreach (XmlNode argument in entityManagerTab.SelectNodes("arguments/argument"))
			{
				var argValue = argument.Attributes["value"].Value;
				// Values that are not attributes in the model and contain no "&" variable marker
				// are reported as expressions that need manual attention.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argValue) == null)
				{
					if (!argValue.Contains("&"))
					{
						LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argValue));
					}
				}
			}

			SetTabType(entityManagerTab, "userDefined");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            // No objects are ever reported as obsolete for this conversion.
            return new List<KBObjectNameKey>();
        }
    }
}
