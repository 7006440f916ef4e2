/*
 * Reads an XML file of predefined options once per type load and applies a chosen option to a
 * work-with or entity-manager pattern instance by rewriting its element tree. Work-with options
 * are looked up by name, filtered against the model, and then applied in a fixed order: edit mode,
 * main grid, secondary grid, modes, filters, sort order and layout. Entity-manager options first
 * flatten all nested component groups into the main "components" node. They then optionally
 * regroup everything except "general" into a secondary container and adjust the position, pop-up
 * mode, grid, report, filter, order and scroll settings of its direct "subWorkWith" children. The
 * class shares one lazily created instance, and all options come from the static Metadata field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Editor;
using LanviRa.Utils;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
    /// <summary>
    /// This class encapsulate the predefined options that applies to the Entity Instance 
    /// </summary>
    public sealed class K2BESPredefinedOptionGenerator
    {
        #region Variables 
        /// <summary>
        /// Holds the single shared instance, created on first read of OptionGenerator.
        /// </summary>
        static K2BESPredefinedOptionGenerator m_predefinedOptionGenerator = null;
        #endregion
        #region Properties

        /// <summary>
        /// Static initializers run in textual order, so this path is built before Metadata's
        /// initializer calls LoadMetadata. The file name is a const, so its later declaration does
        /// not matter.
        /// </summary>
        private static readonly string PredefinedOptionsMetadataPath = Path.Combine(
            Constants.ToolsDirectory,
            "PredefinedOptionsMetadata",
            predefinedOptionsMetadataFileName
        );

        /// <summary>
        /// Loaded once per type. If the file is missing or malformed, the exception surfaces as a
        /// TypeInitializationException on the first use of the class, and the class stays unusable
        /// for the rest of the process.
        /// </summary>
        private static readonly PatternPredefinedOptionMetadata Metadata = LoadMetadata();

        /// <summary>
        /// Deserializes the metadata file with XmlSerializer and returns null if the root object is
        /// not a PatternPredefinedOptionMetadata.
        /// </summary>
        private static PatternPredefinedOptionMetadata LoadMetadata()
        {
            PatternPredefinedOptionMetadata metadata = null;

            XmlSerializer xml = new XmlSerializer(
                typeof(PatternPredefinedOptionMetadata)
            );

            // The using block closes the reader as soon as deserialization ends, even if it
            // throws.
            using (TextReader reader = new StreamReader(PredefinedOptionsMetadataPath))
            {
                metadata = xml.Deserialize(reader) as PatternPredefinedOptionMetadata;
            }

            return metadata;
        }

        private const string predefinedOptionsMetadataFileName = "K2BESPredefinedOptionsMetadata.xml";

        #endregion

        #region Public methods

        private K2BESPredefinedOptionGenerator()
        {  }

        /// <summary>
        /// Creates the instance on the first access and returns that same object afterwards. The
        /// constructor is private, so this property is the only way to get an instance.
        /// </summary>
        public static K2BESPredefinedOptionGenerator OptionGenerator
        {
            get
            {
                if (m_predefinedOptionGenerator == null)
                    m_predefinedOptionGenerator = new K2BESPredefinedOptionGenerator();

                return m_predefinedOptionGenerator;
            }
        }

        /// <summary>
        /// Looks for all the predefined options from the metadata that apply
        /// to the currently selected entity model.
        /// </summary>
        /// <returns>List of Predefined options that apply to the selected model.</returns>
        public IEnumerable<WorkWithPredefinedOptionMetadata> GetWorkWithPredefinedOptionsFromMetadata(KBModel model)
        {
            // The filter is lazy: IsValidWorkWithOption runs for each option only when the caller
            // enumerates the result, and it runs again on every enumeration.
            return
                Metadata.WorkWithPredefinedOptions.Where(
                    option =>
                        IsValidWorkWithOption(option, model));
        }

        /// <summary>
        /// Validates if a WorkWith predefined Option apply to a model.
        /// </summary>
        /// <returns>true if the option is valid for the model, false otherwise.</returns>
        public bool IsValidWorkWithOption(WorkWithPredefinedOptionMetadata option, KBModel model)
        {
            if (option.MainGridHasDynamicLayout && !option.GetEffectiveMainGridHasDynamicLayout(model))
            {
                return false;
            }

            if (option.HasSecondaryGrid && !option.GetEffectiveHasSecondaryGrid(model))
            {
                return false;
            }

            // A named basic layout must resolve in the model; if it does not, the option is
            // rejected. An empty or null name skips this check.
            if (!String.IsNullOrEmpty(option.BasicLayoutQualifiedName))
            {
                if (option.GetBasicLayout(model) == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns all the entity manager predefined options from the metadata.
        /// </summary>
        /// <returns>List of entity manager predefined options.</returns>
        public IEnumerable<EntityManagerPredefinedOptionsMetadata>
            GetEntityManagerPredefinedOptionsFromMetadata(KBModel model)
        {
            // The empty list is replaced at once, so the caller gets the metadata collection
            // itself, unfiltered and shared with every other caller.
            IEnumerable<EntityManagerPredefinedOptionsMetadata> result = new List<EntityManagerPredefinedOptionsMetadata>();

            result = Metadata.EntityManagerPredefinedOptions;

            return result;
        }

        /// <summary>
        /// Wizard decides which option from predefined options should be applied to the WorkWith of the Entity
        /// But that method make the actual job making the instance adjustment that the option need
        /// </summary>
        /// <param name="optionCode">Code Identifier.</param>
        /// <param name="workWithElement">WorkWith element</param>
        public void ApplyWorkWithPredefinedOption(string optionCode, PatternInstanceElement workWithElement)
        {
            // Matches the code against the option Name with an exact, case-sensitive comparison.
            // An unknown code leaves the element untouched.
            WorkWithPredefinedOptionMetadata workWithMetadataOption =
                Metadata.WorkWithPredefinedOptions.FirstOrDefault(wwo => wwo.Name == optionCode);
            if (workWithMetadataOption != null)
            {
                ApplyWorkWithPredefinedOption(workWithMetadataOption, workWithElement);
            }
        }

        /// <summary>
        /// Mutates workWithElement in place. The element must belong to an instance whose Model is
        /// set, and the SortOnlyBy branch also needs Instance.Parent to be a Transaction.
        /// </summary>
        public void ApplyWorkWithPredefinedOption(
            WorkWithPredefinedOptionMetadata option,
            PatternInstanceElement workWithElement)
        {
            ApplyWorkWithPredefinedEditMode(workWithElement, option);
            // The secondary grid is removed before the main grid becomes a dynamic layout.
            // ConvertMainGridToDynamicLayout then works on the "attributes" node when it exists
            // and on "layoutContent" only when "attributes" is absent.
            if (option.GetEffectiveMainGridHasDynamicLayout(workWithElement.Instance.Model))
            {
                RemoveSecondaryGrid(workWithElement);
                ConvertMainGridToDynamicLayout(workWithElement, option);
            }
            else
            {
                ConvertMainGridToGrid(workWithElement, option);
            }

            // This step runs after the main grid conversion, so AddOrChangeSecondaryGrid sees the
            // "layoutContent" node as that conversion left it. CheckOrAddPrimaryGrid then makes
            // sure an "attributes" node still exists beside the secondary grid.
            if (option.GetEffectiveHasSecondaryGrid(workWithElement.Instance.Model))
            {
                AddOrChangeSecondaryGrid(workWithElement, option);
                CheckOrAddPrimaryGrid(workWithElement);
            }
            else
            {
                RemoveSecondaryGrid(workWithElement);
            }

            // The nullable metadata value lets the XML leave this setting unchanged; only an
            // explicit true or false is written.
            if (option.GenerateGridSettings != null)
                workWithElement.Attributes.SetPropertyValue("generateGridSettings", option.GenerateGridSettings.Value);

            var modesNode = workWithElement.SelectSingleElement("modes");

            // Update and Delete always get the same value. The whole step is skipped when the
            // instance has no "modes" node.
            if (option.GenerateUpdateAndDeleteActions != null && modesNode != null)
            {
                modesNode.Attributes.SetPropertyValue(
                    "Update",
                    option.GenerateUpdateAndDeleteActions.Value
                );

                modesNode.Attributes.SetPropertyValue(
                      "Delete",
                     option.GenerateUpdateAndDeleteActions.Value
                 );
            }

            // Report, Export and ExportToCsvEnabled are switched together from one metadata flag.
            // Report goes through its property descriptor rather than a raw name.
            if (option.GenerateReportAndExportActions != null && modesNode != null)
            {
                ReportingProperties.ReportEnabledProperty.Instance.SetValue(
                    modesNode.Attributes,
                    option.GenerateReportAndExportActions.Value
                );

                modesNode.Attributes.SetPropertyValue(
                    "Export",
                    option.GenerateReportAndExportActions.Value
                );

                modesNode.Attributes.SetPropertyValue(
                    "ExportToCsvEnabled",
                    option.GenerateReportAndExportActions.Value
                );
            }

            var filterNode = workWithElement.SelectSingleElement("filter");
            // Clears only the children of "filter" and keeps the node itself. Nothing happens when
            // the node is missing or already empty.
            if (option.RemoveDetailedFilters && filterNode != null && filterNode.Children.Any())
            {
                filterNode.Children.Clear();
            }

            if (option.SortOnlyBy == WorkWithPredefinedOptionMetadata.SortOnlyByValue.DAAscending)
            {
                // An "orders" node is created and attached first, so the branch below can either
                // remove it or refill it.
                PatternInstanceElement ordersNode = workWithElement.SelectSingleElement("orders");
                if (ordersNode == null)
                {
                    ordersNode = workWithElement.Children.CreateChildElement("orders");
                    workWithElement.Children.Add(ordersNode);
                }

                Transaction workWithTransaction = workWithElement.Instance.Parent as Transaction;
                TransactionAttribute descrTxAtt = workWithTransaction.Structure.Root.DescriptionAttribute;
                // Without a description attribute there is nothing to sort on, so the whole
                // "orders" node is removed, including one that existed before this call.
                if (descrTxAtt == null)
                {
                    workWithElement.Children.Remove(ordersNode);
                }
                else
                {
                    // Existing orders are dropped, leaving exactly one simpleOrder: ascending on
                    // the transaction's description attribute.
                    ordersNode.Children.Clear();

                    PatternInstanceElement sortOnlyAttNode = ordersNode.Children.CreateChildElement("simpleOrder");
                    sortOnlyAttNode.Attributes.SetPropertyValue(
                         "attributeReference",
                         new KBObjectReference(descrTxAtt.Attribute)
                     );

                    sortOnlyAttNode.Attributes.SetPropertyValue("direction", "Ascending");
                    ordersNode.Children.Add(sortOnlyAttNode);
                }
            }

            // The layout reference is written only when the option names a basic layout that
            // resolves in the model. Otherwise the current reference stays.
            var basicLayout = option.GetBasicLayout(workWithElement.Instance.Model);
            if (basicLayout != null)
            {
                workWithElement.Attributes.SetPropertyValue(
                  "ResponsiveLayoutObjectReference",
                  new KBObjectReference(basicLayout)
                );
            }
        }

        /// <summary>
        /// Checks that the Grid element is not null and if so adds it.
        /// </summary>
        /// <param name="workWithElement">Instance.</param>
        private void CheckOrAddPrimaryGrid(PatternInstanceElement workWithElement)
        {
            // Creates the "attributes" main grid node only when it is missing, so an existing
            // column set is kept.
            if (GetGridColumnsNode(workWithElement) == null)
            {
                PatternDynamicLayoutHelper.CreateGridColumnsNode(workWithElement);
            }
        }

        /// <summary>
        /// Adds the secondary Grid to the main layout grid.
        /// </summary>
        private void AddOrChangeSecondaryGrid(PatternInstanceElement iWorkWithElement,
            WorkWithPredefinedOptionMetadata option)
        {
            // A missing "layoutContent" node is created through AddSecondaryView. An existing one
            // is renamed to code "SecondaryGridView" and pointed at the option's secondary layout.
            PatternInstanceElement oGridSecondaryElement = GetLayoutContentNode(iWorkWithElement);
            if (oGridSecondaryElement == null)
            {
                PatternDynamicLayoutHelper.AddSecondaryView(iWorkWithElement,
                    new KBObjectReference(
                        option.GetSecondaryGridDynamicLayout(iWorkWithElement.Instance.Model)
                    )
                );
            }
            else
            {
                oGridSecondaryElement.Attributes.SetPropertyValue("code", "SecondaryGridView");
                UpdateFromDynamicLayoutToDynamicLayout(
                  oGridSecondaryElement,
                  new KBObjectReference(
                      option.GetSecondaryGridDynamicLayout(iWorkWithElement.Instance.Model)
                  )
                );
            }
        }

        /// <summary>
        /// Deletes the secondary grid if it exists.
        /// </summary>
        private void RemoveSecondaryGrid(PatternInstanceElement iWorkWithElement)
        {
            // Acts only when both grids are present. If "attributes" is absent, "layoutContent" is
            // the only grid and is kept.
            PatternInstanceElement oGridSecondaryElement = GetLayoutContentNode(iWorkWithElement);
            PatternInstanceElement oGridElement = GetGridColumnsNode(iWorkWithElement);
            if (oGridSecondaryElement != null && oGridElement != null)
            {
                iWorkWithElement.Children.Remove(oGridSecondaryElement);
                // This must be done to avoid converting from 90 to 100
                if (iWorkWithElement.Attributes.GetPropertyValue<string>("ConvertedFrom90InstanceName") != "0")
                {
                    iWorkWithElement.Attributes.SetPropertyValue("ConvertedFrom90InstanceName", "0");
                }
                else
                {
                    iWorkWithElement.Attributes.SetPropertyValue("ConvertedFrom90InstanceName", "1");

                }
            }
        }

        /// <summary>
        /// Gets the main grid node.
        /// </summary>
        /// <param name="iGridElement">Instance.</param>
        /// <returns></returns>
        private PatternInstanceElement GetGridColumnsNode(PatternInstanceElement iGridElement)
        {
            // The main grid is the direct child named "attributes", and SelectSingleElement
            // returns null when it is absent.
            return iGridElement.SelectSingleElement("attributes");
        }

        /// <summary>
        /// Gets the secondary grid node.
        /// </summary>
        /// <param name="iGridElement">Instance.</param>
        /// <returns></returns>
        private PatternInstanceElement GetLayoutContentNode(PatternInstanceElement iGridElement)
        {
            // The secondary grid, or a main grid that is already a dynamic layout, is the direct
            // child named "layoutContent".
            return iGridElement.SelectSingleElement("layoutContent");
        }

        /// <summary>
        /// Converts the main grid from dynamic layout to grid.
        /// </summary>
        /// <param name="iWorkWithElement">Instance.</param>
        private void ConvertMainGridToGrid(PatternInstanceElement iWorkWithElement,
            WorkWithPredefinedOptionMetadata option)
        {
            // When an "attributes" grid already exists, nothing changes.
            PatternInstanceElement gridElement = GetGridColumnsNode(iWorkWithElement);

            // if primary grid is empty, then the main grid is the secondary one
            if (gridElement == null)
            {
                // convert the secondary grid in the new primary, or create the grid if there is no secondary one
                gridElement = GetLayoutContentNode(iWorkWithElement);
                if (gridElement != null)
                {
                    // The existing "layoutContent" node is turned back into a plain grid. A new
                    // columns node is created only when neither grid exists.
                    PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(gridElement);
                }
                else
                {
                    PatternDynamicLayoutHelper.CreateGridColumnsNode(iWorkWithElement);
                }
            }
        }

        /// <summary>
        /// Converts the main grid from grid to dynamic layout.
        /// </summary>
        /// <param name="iWorkWithElement">Instance.</param>
        private void ConvertMainGridToDynamicLayout(PatternInstanceElement iWorkWithElement,
            WorkWithPredefinedOptionMetadata option)
        {
            // The plain grid is detached from its parent before the helper rebuilds it as a
            // dynamic layout bound to the option's main grid layout. If neither node exists, the
            // method does nothing.
            PatternInstanceElement oGridElement = GetGridColumnsNode(iWorkWithElement);
            if (oGridElement != null)
            {
                oGridElement.Parent.Children.Remove(oGridElement);
                PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(
                 oGridElement,
                 new KBObjectReference(
                     option.GetMainGridDynamicLayout(iWorkWithElement.Instance.Model)
                 )
             );
            }
            else
            {
                // With no plain grid, an existing dynamic layout is only retargeted to the
                // option's main grid layout.
                oGridElement = GetLayoutContentNode(iWorkWithElement);
                if (oGridElement != null)
                {
                    UpdateFromDynamicLayoutToDynamicLayout(
                      oGridElement,
                      new KBObjectReference(
                          option.GetMainGridDynamicLayout(iWorkWithElement.Instance.Model)
                      )
                  );
                }
            }
        }

        /// <summary>
        /// Updates from dynamic layout element to dynamic layout element
        /// </summary>
        /// <param name="baseElement"></param>
        /// <param name="targetDynamicLayout"></param>
        private void UpdateFromDynamicLayoutToDynamicLayout(
             PatternInstanceElement baseElement,
             KBObjectReference targetDynamicLayout)
        {
            // Compares the current and target layouts by KeyString and rebuilds only when they
            // differ or no layout is set yet. This keeps the existing content when the layout is
            // already the right one.
            KBObjectReference currentDynamicLayout = (
                 baseElement.Attributes.GetPropertyValue<KBObjectReference>("dynamicLayoutReference")
             );
            if (currentDynamicLayout == null || currentDynamicLayout.KeyString != targetDynamicLayout.KeyString)
            {
                PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(
                    baseElement, targetDynamicLayout);
            }
        }

        /// <summary>
        /// Sets the edit mode of the work with from the option.
        /// </summary>
        /// <param name="workWithElement">DOA that represents the work with.</param>
        public void ApplyWorkWithPredefinedEditMode(
            PatternInstanceElement workWithElement,
            WorkWithPredefinedOptionMetadata option)
        {
            // Copies EditMode as it is. Sub work withs get "PopUp" through
            // SetEditModePopUpToSubWorkWiths instead.
            workWithElement.Attributes.SetPropertyValue(
               "EditMode", option.EditMode
            );
        }

        /// <summary>
        /// Applies the predefined option with the given code to the EntityManager.
        /// </summary>
        /// <param name="optionCode"></param>
        /// <param name="entityManagerElement"></param>
        public void ApplyEntityManagerPredefinedOption(string optionCode, PatternInstanceElement entityManagerElement)
        {
            // As with work-with options, the code must match Name exactly, or nothing happens.
            EntityManagerPredefinedOptionsMetadata entityManagerMetadataOption =
                Metadata.EntityManagerPredefinedOptions.FirstOrDefault(
                    em => em.Name == optionCode
                    );
            if (entityManagerMetadataOption != null)
            {
                ApplyEntityManagerPredefinedOption(entityManagerMetadataOption, entityManagerElement);
            }
        }

        private void ApplyEntityManagerPredefinedOption(
             EntityManagerPredefinedOptionsMetadata option, PatternInstanceElement entityManagerElement)
        {
            // Requires entityManagerElement to have a direct "components" child; the steps below
            // dereference it without a check.
            PatternInstanceElement mainComponentDistribution = GetMainComponentDistribution(
                  entityManagerElement);

            mainComponentDistribution.Attributes.SetPropertyValue(
                 "componentDistribution",
                 option.MainComponentDistribution
             );

            //every component must be in the main list
            SetAllComponentsAsMainComponentChild(mainComponentDistribution);

            // All regrouping and sub-work-with settings depend on a non-empty secondary
            // distribution. Without one, only the flattened main distribution is applied.
            if (!String.IsNullOrEmpty(option.SecondaryComponentsDistribution))
            {
                // "general" is moved to the front first, so the secondary container, which is
                // appended at the end, always comes after it.
                SetGeneralAsFirstChild(mainComponentDistribution);

                PatternInstanceElement secondaryComponentDistribution = CreateAndGetSecondaryComponentDistribution(
                 mainComponentDistribution,
                 option.SecondaryComponentsDistribution
                 );

                if (option.SetCollapsibleToSecondaryDistribution)
                {
                    SetCollapsibleToSecondaryDistribution(secondaryComponentDistribution);
                }

                // Positioning runs before the sub-work-with settings below. Any subWorkWith it
                // moves into the overflow list is no longer a direct child of the secondary
                // container, so those later settings do not reach it.
                if (option.SecondaryComponentsColumns > 0)
                {
                    SetComponentPositionToComponents(
                     secondaryComponentDistribution, option.SecondaryComponentsColumns, option.SecondaryComponentDistributionMaxRows
                    );
                }

                if (option.SetSubWorkWithEditModeToPopUp)
                {
                    SetEditModePopUpToSubWorkWiths(secondaryComponentDistribution);
                }

                if (option.SubWorkWithGenerateGridSettings != null)
                {
                    SetGenerateGridSettings(
                     secondaryComponentDistribution, option.SubWorkWithGenerateGridSettings.Value
                    );
                }

                if (option.SubWorkWithGenerateReportAndExportActions != null)
                {
                    SetSubWorkWithGenerateReportAndExportActions(
                     secondaryComponentDistribution, option.SubWorkWithGenerateReportAndExportActions.Value
                    );
                }

                if (option.SubWorkWithRemoveDetailedFilters)
                {
                    SetSubWorkWithRemoveDetailedFilters(secondaryComponentDistribution);
                }

                if (option.SubWorkWithRemoveCompoundOrders)
                {
                    SetSubWorkWithRemoveCompoundOrders(secondaryComponentDistribution);
                }

                if (option.SetSubWorkWithHorizontalScroll)
                {
                    SetSubWorkWithHorizontalScroll(secondaryComponentDistribution);
                }
            }
        }

        private void SetSubWorkWithHorizontalScroll(PatternInstanceElement secondaryComponentDistribution)
        {
            // The null-conditional skips a subWorkWith that has no "attributes" grid node.
            foreach (var subWorkWith in AllSubWorkWiths(secondaryComponentDistribution))
            {
                subWorkWith.SelectSingleElement("attributes")?.Attributes.SetPropertyValue(
                    HorizontalScrollProperty.Instance.Name, HorizontalScrollEnum.Yes
                );
            }
        }

        private void SetSubWorkWithRemoveCompoundOrders(PatternInstanceElement secondaryComponentDistribution)
        {
            foreach (var subWorkWith in AllSubWorkWiths(secondaryComponentDistribution))
            {
                // Removes only the first "order" child of each "orders" node; any further "order"
                // children stay.
                var orders = subWorkWith.SelectSingleElement("orders");
                if (orders != null)
                {
                    var order = orders.SelectSingleElement("order");
                    if (order != null)
                    {
                        orders.Children.Remove(order);
                    }
                }
            }
        }

        private void SetCollapsibleToSecondaryDistribution(PatternInstanceElement secondaryComponentDistribution)
        {
            // Marks every direct child of the secondary container as collapsible, whatever its
            // name.
            foreach (PatternInstanceElement node in secondaryComponentDistribution.Children)
            {
                node.Attributes.SetPropertyValue("collapsible", true);
            }
        }

        /// <summary>
        /// Flattens nested "components" groups. For example, [general, A, components{B,
        /// components{C}}] becomes [general, A, B, C]. Leaves are collected depth-first before any
        /// group is removed, and clones of them are appended at the end.
        /// </summary>
        private void SetAllComponentsAsMainComponentChild(PatternInstanceElement mainComponentDistribution)
        {
            var nodesToAdd = new List<PatternInstanceElement>();

            // ToList takes a snapshot, so removing the groups later does not disturb this
            // enumeration.
            var componentsToRemove = mainComponentDistribution.Children.Where(ch => ch.Name == "components").ToList();
            foreach (PatternInstanceElement oComponent in componentsToRemove)
            {
                SetAllComponentsAsMainComponentChild(oComponent, nodesToAdd);
            }
            foreach (PatternInstanceElement oComponent in componentsToRemove)
            {
                mainComponentDistribution.Children.Remove(oComponent);
            }

            foreach (PatternInstanceElement node in nodesToAdd)
            {
                // Clones are added because the collected nodes still belong to the removed groups;
                // CreateClone receives the new parent.
                mainComponentDistribution.Children.Add(node.CreateClone(mainComponentDistribution));
            }
        }

        /// <summary>
        /// Adds every non-group child of this group, then recurses into its nested groups. At each
        /// level, leaves come before the content of deeper groups.
        /// </summary>
        private void SetAllComponentsAsMainComponentChild(
            PatternInstanceElement component, List<PatternInstanceElement> nodesToAdd)
        {
            nodesToAdd.AddRange(component.Children.Where(ch => ch.Name != "components"));
            foreach (PatternInstanceElement innerComponent in component.Children.Where(ch => ch.Name == "components"))
            {
                SetAllComponentsAsMainComponentChild(innerComponent, nodesToAdd);
            }
        }

        private IEnumerable<PatternInstanceElement> AllSubWorkWiths(PatternInstanceElement secondaryComponentDistribution)
        {
            // Only direct children named "subWorkWith" are returned; nodes nested deeper are not
            // visited.
            return secondaryComponentDistribution.Children.Where(ch => ch.Name == "subWorkWith");
        }

        private void SetEditModePopUpToSubWorkWiths(PatternInstanceElement secondaryComponentDistribution)
        {
            foreach (PatternInstanceElement subWorkWith in AllSubWorkWiths(secondaryComponentDistribution))
            {
                subWorkWith.Attributes.SetPropertyValue("EditMode", "PopUp");
            }
        }

        private void SetSubWorkWithGenerateReportAndExportActions(
            PatternInstanceElement secondaryComponentDistribution, bool value)
        {
            foreach (PatternInstanceElement node in AllSubWorkWiths(secondaryComponentDistribution))
            {
                // First() requires each subWorkWith to have a "modes" child and throws
                // InvalidOperationException otherwise. Only Report and Export are set here, not
                // ExportToCsvEnabled.
                PatternInstanceElement modesNode = node.Children.Where(ch => ch.Name == "modes").First();
                ReportingProperties.ReportEnabledProperty.Instance.SetValue(
                    modesNode.Attributes,
                    value
                );
                modesNode.Attributes.SetPropertyValue("Export", value);
            }
        }

        private void SetGenerateGridSettings(PatternInstanceElement secondaryComponentDistribution, bool value)
        {
            foreach (PatternInstanceElement node in AllSubWorkWiths(secondaryComponentDistribution))
            {
                node.Attributes.SetPropertyValue("generateGridSettings", value);
            }
        }

        private void SetSubWorkWithRemoveDetailedFilters(PatternInstanceElement secondaryComponentDistribution)
        {
            foreach (PatternInstanceElement node in AllSubWorkWiths(secondaryComponentDistribution))
            {
                // Keeps the "filter" node and only empties it; subWorkWiths without one are
                // skipped.
                PatternInstanceElement filterNode = node.Children.Where(ch => ch.Name == "filter").FirstOrDefault();
                if (filterNode != null && filterNode.Children.Any())
                {
                    filterNode.Children.Clear();
                }
            }
        }

        /// <summary>
        /// Lays out the non-"general" children in rows of secondaryComponentColumns: the first of
        /// each row goes Bottom, the rest Right. When a row fills and the row count reaches
        /// maxRows, the last element of that row and all elements after it go into a new
        /// "OverflowComponent" link list. Example with 2 columns and maxRows 1 for A, B, C, D: A is
        /// Bottom, B is Right and fills row 1, and the list then takes B, C and D.
        /// </summary>
        private void SetComponentPositionToComponents(
            PatternInstanceElement secondaryComponentDistribution, int secondaryComponentColumns, int maxRows)
        {
            int columnsCount = 1;
            int rowsCount = 0;
            var lastListNode = default(PatternInstanceElement);
            var lastSubWorkWithNode = default(PatternInstanceElement);
            var nodesToDelete = new List<PatternInstanceElement>();
            foreach (PatternInstanceElement element in secondaryComponentDistribution.Children.Where(ch => ch.Name != "general"))
            {
                if (lastListNode == null)
                {
                    if (columnsCount == 1)
                    {
                        element.Attributes.SetPropertyValue(ComponentPositionProperty.Instance.Name, ComponentPosition.Bottom);
                        rowsCount++;
                    }
                    else if (columnsCount <= secondaryComponentColumns)
                    {
                        element.Attributes.SetPropertyValue(ComponentPositionProperty.Instance.Name, ComponentPosition.Right);
                    }
                    if (columnsCount == secondaryComponentColumns)
                    {
                        // rowsCount is already at least 1 whenever this is reached, so a maxRows
                        // of zero or below never creates an overflow list.
                        if (rowsCount == maxRows)
                        {
                            lastListNode = secondaryComponentDistribution.Children.CreateChildElement("components");
                            lastListNode.Attributes.SetPropertyValue("componentDistribution", "LinkList");
                            lastListNode.Attributes.SetPropertyValue("code", "OverflowComponent");
                            lastListNode.Attributes.SetPropertyValue(ComponentPositionProperty.Instance.Name, ComponentPosition.Right);
                            // The element that closed the last allowed row is remembered and moved
                            // into the list only if a further element follows.
                            lastSubWorkWithNode = element;
                        }
                        columnsCount = 1;
                    }
                    else
                    {
                        columnsCount++;
                    }
                }
                else
                {
                    // After the list exists, each later element is cloned into it and its original
                    // is queued for removal.
                    if (lastSubWorkWithNode != null)
                    {
                        nodesToDelete.Add(lastSubWorkWithNode);
                        lastListNode.Children.Add(lastSubWorkWithNode.CreateClone(lastListNode));
                        lastSubWorkWithNode = null;
                    }
                    nodesToDelete.Add(element);
                    lastListNode.Children.Add(element.CreateClone(lastListNode));
                }
            }
            // Removals are deferred to the end because the loop enumerates a lazy filter over
            // Children. The list is attached only when something was moved into it, so a row that
            // fills exactly at the last element leaves no empty list.
            if (nodesToDelete.Count > 0)
            {
                foreach (PatternInstanceElement oElement in nodesToDelete)
                {
                    secondaryComponentDistribution.Children.Remove(oElement);
                }
                secondaryComponentDistribution.Children.Add(lastListNode);
            }
        }


        /// <summary>
        /// Ensures a "general" node is at index 0: an existing one is moved there, a missing one is
        /// created and then moved, and an empty parent gets one as its only child.
        /// </summary>
        private void SetGeneralAsFirstChild(PatternInstanceElement mainComponentDistribution)
        {
            if (mainComponentDistribution.Children.Count > 0)
            {
                if (mainComponentDistribution.Children[0].Name != "general")
                {
                    PatternInstanceElement oGeneralComponent = mainComponentDistribution.Children
                        .Where(ch => ch.Name == "general")
                        .FirstOrDefault();
                    if (oGeneralComponent != null)
                    {
                        mainComponentDistribution.Children.MoveElement(oGeneralComponent, 0);
                    }
                    else
                    {
                        PatternInstanceElement newGeneralNode = CreateGeneralElement((mainComponentDistribution));
                        mainComponentDistribution.Children.MoveElement(newGeneralNode, 0);
                    }
                }
            }
            else
            {
                CreateGeneralElement(mainComponentDistribution);
            }
        }

        /// <summary>
        /// Creates a "general" node with code "General", appends it to the parent and returns it so
        /// the caller can reposition it.
        /// </summary>
        private PatternInstanceElement CreateGeneralElement(
            PatternInstanceElement parentComponent)
        {
            PatternInstanceElement generalNode = parentComponent.Children.CreateChildElement("general");
            generalNode.Attributes.SetPropertyValue("code", "General");
            parentComponent.Children.AddElement(generalNode);

            return generalNode;
        }

        /// <summary>
        /// Ceates a container for everything that's not "general"
        /// </summary>
        /// <param name="mainComponent"></param>
        /// <param name="secondaryComponentDistribution"></param>
        private PatternInstanceElement CreateAndGetSecondaryComponentDistribution(
            PatternInstanceElement mainComponent,
            string secondaryComponentDistribution)
        {
            // If the main distribution already uses the requested type, the main node itself acts
            // as the secondary container and nothing is regrouped.
            if (mainComponent.Attributes.GetPropertyValue<string>("componentDistribution") == secondaryComponentDistribution)
                return mainComponent;

            // The ToList snapshot makes it safe to remove nodes from Children while iterating. The
            // Where stays lazy over that snapshot.
            var nodesToDelete = mainComponent.Children.ToList()
                .Where(ch => ch.Name != "general" && ch.Name != "components");

            var nodesToClone = new List<PatternInstanceElement>();
            PatternInstanceElement newInnerComponentClone = mainComponent.Children.CreateChildElement("components");

            // Every child other than "general" and "components" leaves the main node. For example,
            // [general, A, B] with "Tabs" becomes [general, components{A, B}].
            foreach (PatternInstanceElement node in nodesToDelete)
            {
                mainComponent.Children.Remove(node);
                nodesToClone.Add(node.CreateClone(newInnerComponentClone));
            }
            foreach (PatternInstanceElement node in nodesToClone)
            {
                newInnerComponentClone.Children.Add(node);
            }

            newInnerComponentClone.Attributes.SetPropertyValue("code", "SecondaryComponent");

            // An empty distribution leaves the container's componentDistribution unset. The choice
            // "Tabs" also turns off tabCodeIncludedInURL.
            if (!String.IsNullOrEmpty(secondaryComponentDistribution))
            {
                newInnerComponentClone.Attributes.SetPropertyValue("componentDistribution", secondaryComponentDistribution);

                if (secondaryComponentDistribution == "Tabs")
                {
                    newInnerComponentClone.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
                }
            }

            mainComponent.Children.Add(newInnerComponentClone);

            return newInnerComponentClone;
        }

        private PatternInstanceElement GetMainComponentDistribution(
            PatternInstanceElement entityManagerElement)
        {
            // Returns the first direct "components" child, or null when there is none.
            return entityManagerElement.SelectSingleElement("components");
        }

        #endregion
    }
}
