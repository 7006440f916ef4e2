/*
 * Checks a pattern instance before generation and reports each problem as an error positioned on
 * the offending element. One pass validates controls fed by a data provider: the provider must
 * exist, must have an output structure, must return a collection, and every item name the control
 * refers to must be a top-level item of that structure. A shared static helper performs the item
 * lookup for the optional fields. A second pass checks grid views against the form layout: some
 * data sections need responsive web design, and several sections need a multi-column layout. Each
 * pass returns false when it reports an error.
 */
namespace GarmeLin.K2BESVal
{
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Diagnostics;
    using Artech.Common.Location;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts.SDT;
    using Artech.Genexus.Common.Properties.ATT;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Types;
    using Artech.Packages.Patterns.Custom;
    using Artech.Packages.Patterns.Objects;

    /// <summary>
    /// Class used to valid the instance with respect to this pattern.
    /// </summary>
    internal partial class K2BESInstanceValidator: PatternInstanceValidator
    {
        [MethodImpl(MethodImplOptions.NoInlining)] 
        private bool ValidateDataProviderControlInfo(PatternInstance instance, OutputMessages output)
        {
            var isValid = true;
		
            // Visits every controlInfo element in the instance and keeps going after an error, so
            // a single run reports all faulty controls, not just the first.
            foreach (PatternInstanceElement controlInfoElm in instance.PatternPart.SelectElements("//controlInfo"))
            {
                var control = controlInfoElm.GetPropertyValue<LanviRaControlType_Enum>(PN.CONTROLINFO_CONTROLTYPE);
                var inputType = controlInfoElm.Attributes.GetPropertyValue<InputType_Enum>("InputType");

                // Only list, radio button, checkbox and HTML radio button controls are checked,
                // plus comboboxes whose input type is Descriptions. A combobox with any other
                // input type is skipped.
                if (!((control == LanviRaControlType_Enum.List) ||
                    (control == LanviRaControlType_Enum.HTML_Radio_Buttons) ||
                    (control == LanviRaControlType_Enum.Radio_Buttons) ||
                    (control == LanviRaControlType_Enum.Checkboxes) ||
                    (control == LanviRaControlType_Enum.Comboboxes && inputType == InputType_Enum.Descriptions)))
                    continue;

                var controlDataSource = controlInfoElm.GetPropertyValue<ControlDataSourceFrom_Enum>(PN.CONTROLINFO_CONTROLDATASOURCEFROM);
                if (controlDataSource != ControlDataSourceFrom_Enum.DataProvider)
                    continue;

                var dataProviderReference = controlInfoElm.GetPropertyValue<KBObjectReference>(PN.CONTROLINFO_DATAPROVIDER);

                // A missing reference and a reference whose target is not a data provider both end
                // up as null, so both get the same error.
                var dataProvider = dataProviderReference != null
                                        ? dataProviderReference.GetTarget(instance.Model) as DataProvider : null;

                if (dataProvider == null)
                {
                    output.Add(new OutputError(DataProviderEditorMessages.InvalidControlNoDP, MessageLevel.Error, 
                            new PatternElementPosition(controlInfoElm)));
                    isValid = false;
                    continue;
                }

                // The later item checks need the structure's root items, so a provider without an
                // output structure is reported and the control is skipped.
                var sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetTarget(dataProvider.Model) as SDT;
                if (sdt == null)
                {
                    output.Add(new OutputError(string.Format(DataProviderEditorMessages.InvalidControlNoOutputSDT, dataProvider.Name),
                            MessageLevel.Error, new PatternElementPosition(controlInfoElm)));
                    isValid = false;
                    continue;
                }

                // It passes if either the provider property or the structure's root marks a
                // collection. It has no continue, so the item checks below still run and can add
                // errors of their own.
                if (!dataProvider.GetPropertyValue<bool>("OutputCollection") && !sdt.SDTStructure.Root.IsCollection)
                {
                    output.Add(new OutputError(DataProviderEditorMessages.InvalidControlDPNotCollection, 
                        MessageLevel.Error, new PatternElementPosition(controlInfoElm)));
                    isValid = false;
                }

                // For plain radio buttons and checkboxes, the value and description checks run
                // only when the output structure has exactly this name. With any other structure
                // the control is done here.
                if ((control == LanviRaControlType_Enum.Radio_Buttons || control == LanviRaControlType_Enum.Checkboxes) &&
                    sdt.Name != "K2BT_ExtendedControlValues")
                    continue;

                var itemValue = controlInfoElm.GetPropertyValue<string>(PN.CONTROLINFO_ITEMVALUE);

                if (string.IsNullOrEmpty(itemValue))
                {
                    output.Add(new OutputError(ControlInfoInstanceMessages.ItemValueNotSpecified, 
                        MessageLevel.Error, new PatternElementPosition(controlInfoElm)));
                    isValid = false;
                }
                else if (!(sdt.SDTStructure.Root.Items.FirstOrDefault(x => x.Name == itemValue) is SDTItem))
                {
                    output.Add(new OutputError(string.Format(DataProviderEditorMessages.InvalidSDTItem,
                        itemValue, dataProvider.Name), MessageLevel.Error, new PatternElementPosition(controlInfoElm)));
                    isValid = false;
                }

                var itemDescription = controlInfoElm.GetPropertyValue<string>(PN.CONTROLINFO_ITEMDESCRIPTION);

                if (string.IsNullOrEmpty(itemDescription))
                {
                    output.Add(new OutputError(ControlInfoInstanceMessages.ItemDescriptionNotSpecified, 
                        MessageLevel.Error, new PatternElementPosition(controlInfoElm)));
                    isValid = false;
                }
                else
                {
                    // Only top-level items of the root are searched. An item nested inside a
                    // sub-level is not found and is reported as invalid.
                    var descriptionItem = sdt.SDTStructure.Root.Items.FirstOrDefault(x => x.Name == itemDescription) as SDTItem;
                    if (descriptionItem == null)
                    {
                        output.Add(new OutputError(string.Format(DataProviderEditorMessages.InvalidSDTItem,
                            itemDescription, dataProvider.Name), MessageLevel.Error, new PatternElementPosition(controlInfoElm)));
                        isValid = false;
                    }
                    else if (descriptionItem.Type != eDBType.CHARACTER &&
                             descriptionItem.Type != eDBType.LONGVARCHAR &&
                             descriptionItem.Type != eDBType.VARCHAR)
                    {
                        output.Add(new OutputError(string.Format(ControlInfoInstanceMessages.ItemDescriptionMustBeCharacter,
                            itemDescription), MessageLevel.Error, new PatternElementPosition(controlInfoElm)));
                        isValid = false;
                    }
                }

                // The non-short-circuit & makes sure each of the three checks runs and adds its
                // own message even when isValid is already false.
                isValid = ValidateThatSDTFieldExists(output, controlInfoElm, dataProvider, sdt,
                              controlInfoElm.GetPropertyValue<string>(PN.CONTROLINFO_NODEPARENTITEM)) & isValid;
                isValid = ValidateThatSDTFieldExists(output, controlInfoElm, dataProvider, sdt,
                              controlInfoElm.GetPropertyValue<string>(PN.CONTROLINFO_ITEMIMAGE)) & isValid;
                isValid = ValidateThatSDTFieldExists(output, controlInfoElm, dataProvider, sdt,
                              controlInfoElm.GetPropertyValue<string>(PN.CONTROLINFO_ITEMTOOLTIP)) & isValid;
            }

            return isValid;
        }
        /// <summary>
        /// Checks an optional field name against the top-level items of the structure. The
        /// parameters are typed object and are cast back to the types the caller passes, so any
        /// other argument types would fail at run time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] 
        private static bool ValidateThatSDTFieldExists(object output, object controlInfo, object dp, object dataProviderSDT, object fieldName)
        {
            string _fieldName = (string)fieldName;
            // An empty or null name means the control does not use this field, so it counts as
            // valid and nothing is reported.
            if (string.IsNullOrEmpty(_fieldName))
                return true;

            if (((SDT)dataProviderSDT).SDTStructure.Root.Items.FirstOrDefault(x => x.Name == _fieldName) is SDTItem)
                return true;

            ((OutputMessages)output).Add(new OutputError(string.Format(DataProviderEditorMessages.InvalidSDTItem,
                _fieldName, ((DataProvider)dp).Name), MessageLevel.Error, new PatternElementPosition((PatternInstanceElement)controlInfo)));
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        private LayoutObject GetLayoutObjectFromGridElement(KBModel model, PatternInstanceElement gridElem)
        {
            KBObjectReference layoutRef;

            // A grid in TwoPane edit mode takes its layout from the two-pane reference. Every
            // other edit mode uses the ordinary responsive reference.
            if (gridElem.Attributes.GetPropertyValue<string>("EditMode") == "TwoPane")
                layoutRef = gridElem.Attributes.GetPropertyValue<KBObjectReference>("TwoPaneResponsiveLayoutObjectReference");
            else
                layoutRef = gridElem.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference");
			
            // Returns null when the grid has no layout reference, which the caller treats as
            // nothing to check.
            return (layoutRef != null) ? (LayoutObject)layoutRef.GetTarget(model) : null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        private bool ValidateGridViewsLayoutSupport(PatternInstance instance, OutputMessages output)
        {
            bool valid = true;
            // When the form defaults are not responsive web design, every layout content and
            // business analysis view element is reported. The method returns without looking at
            // grid layouts.
            if (instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") != "Responsive Web Design")
            {
                foreach (PatternInstanceElement layoutContentElem in instance.PatternPart.SelectElements("//layoutContent"))
                {
                    output.Add(new OutputError(IoTMessages.LayoutContent_Not_Supported, MessageLevel.Error,
                        new PatternElementPosition(layoutContentElem)));
                    valid = false;
                }

                foreach (PatternInstanceElement empEmpLogElm in instance.PatternPart.SelectElements("//businessAnalysisView"))
                {
                    output.Add(new OutputError(IoTMessages.BusinessAnalysisView_Not_Supported, MessageLevel.Error,
                        new PatternElementPosition(empEmpLogElm)));
                    valid = false;
                }

                return valid;
            }

            // Reached only with responsive web design. Both work-with and sub-work-with grid
            // elements are checked.
            foreach (PatternInstanceElement gridElem in instance.PatternPart.SelectElements("//workWith|//subWorkWith"))
            {
                // Counts children whose names begin with one of the three section prefixes. A grid
                // with one Attributes child and one LayoutContent child counts 2 and goes on to
                // the layout check.
                int dataSectionsCount = gridElem.Children.Count(e =>
                    e.Name.StartsWith("LayoutContent") ||
                    e.Name.StartsWith("Attributes") ||
                    e.Name.StartsWith("BusinessAnalysisView"));

                if (dataSectionsCount <= 1)
                    continue;

                LayoutObject layout = GetLayoutObjectFromGridElement(instance.Model, gridElem);
                // A grid with no layout object, or with a multi-column layout, can show several
                // sections, so it passes.
                if (layout == null || layout.IsMultiColumn)
                    continue;

                output.Add(new OutputError(
                    string.Format(IoTMessages.Cannot_fit_data_section_in_the_display_support_columns, layout.Parent.Name),
                    MessageLevel.Error,
                    new UrlPosition("http://docs.example/servlet/hwikibypageid?21391", IoTMessages.More_Information)));
                // Stops at the first grid that fails, so at most one such error is reported per
                // run. Later grids are not examined.
                return false;
            }

            return true;
        }
    }
}
