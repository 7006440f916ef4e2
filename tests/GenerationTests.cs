using System;
using System.IO;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Xunit;
using SD = Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Web = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Tests
{
    // The designers' main job, just behind the licence check that refuses it at the start: a panel of the sample, loaded as
    // the start loads it, is designed through its generator manager as the editor designs it, and the designer's save
    // (FormDesignerPart.GenerateObjectContent) writes its parts. Each test runs in a domain of the start's own folder (stubs/Host's output), whose packages are created
    // by the start's code, so the web panel designer is 006 itself (in the test domain DesignerTestGenerator stands in its name).
    [Collection("Designer")] // run while no other test runs: run beside the UI tests, this domain made their browser calls fail under Mono
    public class GenerationTests
    {
        // One domain for the tests of this class, kept until the test process ends (a second domain of the start's folder crashes Mono).
        static readonly Lazy<GenerationDomain> s_start = new Lazy<GenerationDomain>(() => (GenerationDomain)AppDomain.CreateDomain("Start", null, new AppDomainSetup { ApplicationBase = StartDomain.HostDir })
            .CreateInstanceFromAndUnwrap(StartDomain.CopyOfTests(), typeof(GenerationDomain).FullName));

        static string[] InStart(Func<GenerationDomain, string[]> run) => run(s_start.Value);

        [Fact]
        public void DesignedWebPanel_IsGeneratedIntoItsFormEventsRulesAndVariables()
        {
            string[] parts = InStart(d => d.GenerateWebPanel());
            string form = parts[0], events = parts[1], variables = parts[3];
            string[] declared = variables.Split(',');

            // The layout's table holds a control per node: the group with its attribute, the grid of the transaction with its column, the action.
            Assert.Contains("<table controlName=\"GlobalGridTable\">", form);
            Assert.Contains("<group controlName=\"Group\"", form);
            Assert.Contains("<data class=\"Attribute_Trn\" attribute=\"CustomerName\"", form);
            Assert.Contains("<simplegrid controlName=\"Grid\"", form);
            Assert.Contains("ControlBaseTable=\"Customer\"", form);
            Assert.Contains("<item class=\"Attribute_Grid\" attribute=\"CustomerName\"", form);
            Assert.Contains("<action controlName=\"Action\"", form);
            // The grid's load event, the action's event and the web form's events (its modal window ones only with a control that adds items).
            Assert.Contains("Event Grid.Load", events);
            Assert.Contains("Event 'E_Action'", events);
            Assert.Contains("Event Start", events);
            // The grid pages by default: the form's start calls its paging controls subroutine, which the events hold.
            Assert.Contains("Do 'UpdatePagingControls(Grid)'", events);
            Assert.Contains("Sub 'UpdatePagingControls(Grid)'", events);
            // A grid with no page number yet starts on its first page.
            Assert.Matches(@"If &CurrentPage_Grid\.IsEmpty\(\)\s+&CurrentPage_Grid = 1", events);
            Assert.DoesNotContain("K2BT_ModalWindow.OnClose", events);
            // A grid without row selection gets no select-all header over a variable it does not define.
            Assert.DoesNotContain("ItemSelected_Grid", events);
            Assert.Contains("Reload_Grid", declared);
            // Each variable the events, rules and form use is declared (the paging ones too), each subroutine called is defined.
            Assert.Empty(CodeChecks.Undeclared(declared, events, parts[2], System.Net.WebUtility.HtmlDecode(form)));
            Assert.Empty(CodeChecks.Undefined(events));
            // The save's output names the new methods, as many as it counts.
            Assert.Contains("'E_Action'", NewMethods(parts[8], "CustomerList"));
            // Only the numeric column summed gets aggregation variables; the character column has no aggregation.
            Assert.Contains("Aggregation_CustomerId", declared);
            Assert.DoesNotContain(declared, v => v.StartsWith("Aggregation") && v.Contains("CustomerName"));
            // The filter added to the grid filters it: its condition on its variable stands in the grid's conditions.
            Assert.Matches("<simplegrid controlName=\"Grid\"[^>]*conditions=\"CustomerName like  &amp;CustomerName\\d* when not", form);
        }

        [Fact]
        public void GridWithExport_IsGeneratedWithItsExportEventAndVariables()
        {
            // The grid's export generator is found under the report type its export helper (001's ExportToExcel) asks for.
            string[] parts = InStart(d => d.GenerateWebPanel(export: true));
            Assert.Contains("Event 'Export_Grid'", parts[1]);
            string[] declared = parts[3].Split(',');
            Assert.Contains("OutFile", declared);
            Assert.Empty(CodeChecks.Undeclared(declared, parts[1], parts[2]));
            // The export procedure is generated under its settings' name and called by it, with the variables its parm rule takes
            // (the filter's value among them); it declares what it uses and filters as the grid does.
            string procedure = parts[4], rules = parts[5], source = parts[6];
            Assert.Equal("ExportCustomerListGrid", procedure);
            string arguments = System.Text.RegularExpressions.Regex.Match(parts[1], @"\bExportCustomerListGrid\(([^)]*)\)").Groups[1].Value;
            Assert.Matches(@"^&CustomerName\d*, &OutFile$", arguments);
            Assert.Equal(arguments, System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Match(rules, @"parm\((.*)\);").Groups[1].Value, @"\b(in|out|inout): ", ""));
            Assert.Empty(CodeChecks.Undeclared(parts[7].Split(','), rules, source));
            // The grid has no orders (the designer adds them on demand): its export procedure declares no order variable.
            Assert.DoesNotContain(parts[7].Split(','), v => v.StartsWith("OrderedBy"));
            Assert.Contains("Where CustomerName like  " + arguments.Split(',')[0] + " when not", source);
        }

        [Fact]
        public void GridWithExport_OfACharacterColumn_ExportsItsTitleAndValues()
        {
            // A column of a fixed-length character attribute is exported as a variable-length one is.
            string source = InStart(d => d.GenerateWebPanel(export: true, characterName: true))[6];
            Assert.Contains(".Text = \"Customer name\"", source);
            Assert.Contains(".Text = CustomerName.TrimEnd()", source);
        }

        [Fact]
        public void GridOfAClassicForm_WithRuntimeColumnSelection_IsGeneratedWithoutTheMissingSelectColumnImage()
        {
            // The sample has no select-column image: the grid's form is generated without the image that opens the column chooser,
            // and its events load, apply and save the columns shown, on variables they declare and subroutines they define.
            string[] parts = InStart(d => d.GenerateClassicGridWithRuntimeColumnSelection());
            Assert.Contains("<grid id=\"Grid\"", parts[0]);
            Assert.DoesNotContain("SelectColumns", parts[0]);
            Assert.Contains("Do 'E_LoadAvailableColumns(Grid)'", parts[1]);
            Assert.Empty(CodeChecks.Undeclared(parts[2].Split(','), parts[1]));
            Assert.Empty(CodeChecks.Undefined(parts[1]));
        }

        [Fact]
        public void GridOfInfiniteScrolling_WithAnAggregation_IsRefused()
        {
            // Its save is refused with the error that says why.
            var refused = Assert.Throws<InvalidOperationException>(() => InStart(d => d.GenerateWebPanel(infiniteScrolling: true)));
            Assert.Contains("Aggregations cannot be displayed on a grid using infinite scrolling", refused.Message);
        }

        [Fact]
        public void WebPanel_WhoseWizardMainPanelHasNoWizard_IsGeneratedOutsideAWizard()
        {
            // Its wizard main panel is a designed web panel without a wizard node: the panel is in no wizard.
            Assert.Contains("Event Start", InStart(d => d.GenerateWithWizardMainPanel("CustomerEntry"))[0]);
        }

        [Fact]
        public void SelectionSummary_InADynamicLayoutNotChosenYet_IsGenerated()
        {
            // A grid's summary rendered through a dynamic layout whose layout is not chosen yet, with a field added by hand.
            Assert.Contains("Event Start", InStart(d => d.GenerateWithSummaryOfUnboundFields(false))[0]);
        }

        [Fact]
        public void SelectionSummary_OfFieldsBoundToNoGridField_DeclaresTheirEmptyVariables()
        {
            // Fields of a summary rendered through a layout, one for a slot that prefers no item, one for a slot the layout lacks:
            // each declares the empty variable that the summary's load code clears and its layout's slot is mapped to.
            string variables = InStart(d => d.GenerateWithSummaryOfUnboundFields(true))[1];
            Assert.Contains(",EmptyVariable_SelectionSummaryField,EmptyVariable_SelectionSummaryField1", variables);
        }

        [Fact]
        public void WebPanel_OfAClassicFormWithoutAResponsiveLayout_IsGenerated()
        {
            // Its events take their layout code from no layout: they are generated without it.
            Assert.Contains("Event Start", InStart(d => d.GenerateWithoutResponsiveLayout())[0]);
        }

        [Fact]
        public void Calendar_OnAReferenceThatIsNotADataProvider_IsInvalid()
        {
            // Its validation reports the reference instead of throwing.
            Assert.False(s_start.Value.CalendarOnAWebPanelIsValid());
        }

        [Fact]
        public void WizardStep_OfADeletedMainPanel_IsInvalid()
        {
            // Its validation reports the reference instead of throwing.
            Assert.False(s_start.Value.StepOfADeletedWizardIsValid());
        }

        [Fact]
        public void WizardNext_RaisesTheEventThatItsStepsHandle()
        {
            // The wizard's next raises the global confirm event that each step's form handles.
            string[] events = InStart(d => d.WizardNextAndStepConfirm());
            Assert.Equal(events[1] + "()", events[0]);
        }

        [Fact]
        public void ConditionalConfirm_OfAnActionAndOfAWizard_CallsItsRequiredConfirmSubroutine()
        {
            // An action and a wizard whose confirmation is conditional: each calls its own RequiredConfirm subroutine, which
            // the save defines.
            string[] events = InStart(d => d.GenerateWithConditionalConfirm());
            Assert.Contains("Do 'U_RequiredConfirm(Action)'", events[0]);
            Assert.Empty(CodeChecks.Undefined(events[0]));
            Assert.Empty(CodeChecks.Undeclared(events[2].Split(','), events[0], events[3], System.Net.WebUtility.HtmlDecode(events[4])));
            Assert.Matches(@"^'U_RequiredConfirm\(\w+\)'$", events[1]);
        }

        [Fact]
        public void WizardLayoutSubroutine_NamesTheWizardsControls_ItsFirstWordToo()
        {
            // A subroutine of the wizard's layout whose first word is a layout control, copied into the wizard.
            string[] copied = InStart(d => d.CopyWizardLayoutSubroutine("Title.Visible = ContentTable.Visible"));
            Assert.Equal($"LayoutDefined_Title_{copied[1]}.Visible = LayoutDefined_ContentTable_{copied[1]}.Visible", copied[0].Trim());
        }

        [Fact]
        public void WizardStep_WithoutItsWebComponent_IsLoadedWithoutCreatingOne()
        {
            // A step added before its web component is chosen: the wizard's load-step subroutine is generated,
            // the step's Case sets the buttons and creates no component.
            string loadStep = InStart(d => d.GenerateWizardLoadStep())[0];
            Assert.Matches(@"Case &WizardStep_\w+ = 1\s+Previous_\w+\.Visible = False", loadStep);
            Assert.DoesNotContain(".Create(", loadStep);
        }

        [Fact]
        public void DesignedSDPanel_IsGeneratedIntoItsLayoutEventsAndVariables()
        {
            string[] parts = InStart(d => d.GenerateSDPanel());
            string layout = parts[0], events = parts[1], variables = parts[2];

            // The template's content table holds a control per node; its control definitions are taken out.
            Assert.Contains("<table controlName=\"ContentTable\">", layout);
            Assert.Contains("<table controlName=\"FieldContainer_Attribute\"><row rowHeight=\"pd\"><cell><data attribute=\"CustomerName\"", layout);
            Assert.Contains("<grid ", layout);
            Assert.Contains("controlName=\"FieldContainer_Attribute1\"", layout);
            Assert.Contains("<action controlName=\"Action_Action\"", layout);
            Assert.DoesNotContain("ControlsDefinitionsTable", layout);
            Assert.Contains("Event FreeStyleGrid.Load", events);
            Assert.Contains("Event 'E_Action'", events);
            // The form's and the grid's subroutines ('U_Start', 'U_LoadRowVarsFreeStyleGrid', ...) are defined as the subroutines they are called as.
            Assert.Empty(CodeChecks.Undefined(events));
            Assert.Contains("<Variable Name=\"ActivityList\"", variables);
            Assert.Contains("'E_Action'", NewMethods(parts[3], "CustomerPanel"));
        }

        [Fact]
        public void SDPanelDynamicCombo_OnADataProvider_UnderAnUnbasedVariableOrAFilter_HasNoItemValueDefault_AndValidates()
        {
            // The sample's data provider returns no SDT: the item-values field gets no default, and a field name set by hand
            // is not checked against an output that is not there, instead of either failing.
            Assert.Equal(new[] { "", "True", "", "True" }, InStart(d => d.SDPanelDataProviderComboDefaults()));
        }

        [Fact]
        public void SDPanelGridOfVariablesLoadedFromAttributes_LoadsThemInAValidForEach()
        {
            string[] parts = InStart(d => d.GenerateSDPanelWithInferredGrid());
            string events = parts[0];
            string[] declared = System.Text.RegularExpressions.Regex.Matches(parts[1], "<Variable Name=\"(\\w+)\"").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value).ToArray();

            // The grid's Load is a For each on the transaction: a filter left without a condition gives no where clause, the
            // defined-by clause ends its line, and every variable the Load counts and pages with is declared.
            Assert.Contains("For each Customer", events);
            Assert.DoesNotMatch(@"(?im)^\s*where\s*$", events);
            Assert.Matches(@"defined by CustomerId\s*\n\s*&LoadCount_\w+ \+= 1", events);
            Assert.Empty(CodeChecks.Undeclared(declared, events));
        }

        [Fact]
        public void SDPanelGroup_WithoutATitle_IsTitledByItsName()
        {
            // A group whose title was never set shows its name, split into words, as its caption.
            Assert.Matches("<group [^>]*controlName=\"Group_CustomerInfo\"[^>]*caption=\"Customer Info\"", InStart(d => d.GenerateSDPanelWithGroup())[0]);
        }

        [Fact]
        public void SDPanel_OnATemplateTableWithoutFormClass_IsGenerated()
        {
            // The template's table names no size: the size comes from the platform's, and the layout is written.
            Assert.Contains("controlName=\"ContentTable\"", InStart(d => d.GenerateSDPanelOnTemplateWithoutFormClass())[0]);
        }

        [Fact]
        public void SDPanelGrid_OnADataProviderWithoutAnSDTOutput_OrDeleted_IsInvalid()
        {
            // The sample's data provider returns no SDT; validating the grid reports it instead of failing.
            Assert.Equal(new[] { "False", "False" }, InStart(d => d.SDPanelDataProviderGridIsValid()));
        }

        [Fact]
        public void DesignerSave_KeepsTheRulesAfterItsSlot()
        {
            // The designer's rules slot is followed by the panel's own rule and another slot, each closed by "//-".
            string rules = InStart(d => d.GenerateRulesAfterSlots("//+ LanviRa.PELRETEC.Fixed\nparm(in: &Old);\n//-\nerror('No name') if CustomerName.IsEmpty();\n//+ K2BES.Rules.Fixed\nparm(in: &Mode);\n//-\n"))[0];
            Assert.Contains("error('No name') if CustomerName.IsEmpty();", rules);
            Assert.Contains("//+ K2BES.Rules.Fixed", rules);
            Assert.DoesNotContain("&Old", rules);
        }

        [Fact]
        public void SDPanelActions_InBothRegions_GetACellPerColumnWidth()
        {
            // An actions node with a button and a custom button (its Width left at 0) on the left, and an image action (its image
            // position set) on the right.
            string layout = InStart(d => d.GenerateSDPanelActions())[0];
            var tables = new System.Xml.XmlDocument();
            tables.LoadXml("<detail>" + layout + "</detail>");
            foreach (string region in new[] { "Left", "Right" })
            {
                var table = (System.Xml.XmlElement)tables.SelectSingleNode($"//table[@controlName='Actions_{region}Table']");
                var cells = table.SelectNodes("row/cell").Cast<System.Xml.XmlNode>().ToList();
                Assert.Equal(table.GetAttribute("columnsStyle").Split(';').Length, cells.Count);
                // The empty cell sits where the spacer's width is: after the left actions, before the right ones.
                Assert.False((region == "Left" ? cells.Last() : cells.First()).HasChildNodes);
            }
            // A custom button of no width takes a share of the table, not a zero-width column.
            Assert.Equal("50%;50%;0%", ((System.Xml.XmlElement)tables.SelectSingleNode("//table[@controlName='Actions_LeftTable']")).GetAttribute("columnsStyle"));
            Assert.Matches("<action controlName=\"Photo_Action\"[^>]* imagePosition=\"Below Text\"", layout);
        }

        [Fact]
        public void SDPanelAction_WithAConditionalConfirm_SetsItsWholeMessageAndDefinesItsSubroutine()
        {
            // A confirm message holding quotes stays one string, and the confirmation subroutine the event calls is defined.
            string events = InStart(d => d.GenerateSDPanelActionWithConfirm("Delete \"this\" customer?"))[0];
            Assert.Matches(@"(?m)^\s*&\w*ConfirmMessage\w* = ""Delete """"this"""" customer\?""\r?$", events);
            Assert.Empty(CodeChecks.Undefined(events));
        }

        [Fact]
        public void DynamicLayout_OfSeveralLayouts_RenamesEachLayoutsControlsOnce()
        {
            // Two layouts whose user regions place the text blocks that were generated as First and Second, since renamed
            // Second and Third: each layout names them once, Second and Third.
            string[] regions = InStart(d => d.GenerateDynamicLayoutOfTwoLayouts());
            Assert.Equal(2, regions.Length);
            Assert.All(regions, r => Assert.Equal("Textblock_Second,Textblock_Third", r));
        }

        [Fact]
        public void LayoutContent_WhoseAttributesSlotWasRenamed_IsGenerated()
        {
            // The panel's section still names the slot that the layout has renamed since (before the panel is updated).
            Assert.Contains("<layout", InStart(d => d.GenerateWithRenamedAttributesSlot())[0]);
        }

        [Fact]
        public void LayoutContent_RenamesEveryControlOfItsLayout_InTheLayoutsCode()
        {
            // The layout's subroutine names its table right after "If " and its text block at the start of a line.
            string start = InStart(d => d.LayoutSubroutineOfTheCardPanel())[0];
            Assert.Contains("If LayoutContent_Card.Visible", start);
            Assert.Contains("\nLayoutContent_Hint.Caption = 'Shown'", start);
        }

        [Fact]
        public void LayoutContent_WhoseTextSlotWasRenamed_IsGenerated()
        {
            // The content's text block still names the slot that the layout has renamed since (before the panel is updated).
            Assert.Contains("<layout", InStart(d => d.GenerateWithRenamedTextSlot())[0]);
        }

        [Fact]
        public void LayoutGrid_WithALeftOutVariableBasedOnNothing_IsGenerated()
        {
            // Whether the grid loads its variables from attributes is asked of each of them: the left-out one, based on
            // nothing, is not. The grid's load event is written.
            Assert.Contains("Event LayoutGrid.Load", InStart(d => d.GenerateLayoutGridWithLeftOutVariable())[0]);
        }

        [Fact]
        public void ImageAction_OfTheEnterEventType_IsBoundToEnter()
        {
            // An image action on the panel whose event type is Enter has no event of its own: its image raises Enter, as a
            // button's does.
            string form = InStart(d => d.GenerateImageActionOfTheEnterEventType())[0];
            Assert.Matches("<image controlName=\"Action\"[^>]*eventGX=\"Enter\"", form);
        }

        [Fact]
        public void AdvancedFilter_OfAVariableBasedOnNothing_IsGeneratedWithItsAddAndDeleteEvents()
        {
            // The advanced filter's variable stands for a variable of the panel (based on nothing): its row is emptied on
            // add, on restoring a saved filter and on delete, as the grid's refresh empties it.
            string events = InStart(d => d.GenerateAdvancedFilterOfAnUnbasedVariable())[0];
            Assert.Matches(@"Event 'E_AdvancedFilters_AddFilter'[^']*&Search_OptionalFilter1\.SetEmpty\(\)", events);
            Assert.Matches(@"Sub 'E_AdvancedFilters_AddSavedFilter'[^']*&Search_OptionalFilter1\.SetEmpty\(\)", events);
            Assert.Matches(@"Event 'E_AdvancedFilters_DeleteRow1'[^']*&Search_OptionalFilter1\.SetEmpty\(\)", events);
        }

        [Fact]
        public void AttributeOfAnImage_OffersItsAlternateText()
        {
            // Whether the alternate text is shown asks the node's property bag for its Attribute, the property's own name.
            Assert.True(s_start.Value.AlternateTextIsOfferedForAnImageAttribute());
        }

        [Fact]
        public void ActionGroup_WithoutActionsYet_IsGeneratedHiddenByItsVisibilitySubroutine()
        {
            // A group outside any grid (the start event initializes it) hides itself while none of its actions shows: with no
            // actions yet its condition is False.
            string events = InStart(d => d.GenerateActionGroupWithoutActions())[0];
            Assert.Matches(@"Sub 'UpdateVisibility_ActionGroup'\s+If False\s", events);
        }

        [Fact]
        public void GridColumn_OnAnObjectDeletedSince_IsGenerated()
        {
            // A column on an attribute deleted since takes the grid's attribute class.
            Assert.Contains("<item class=\"Attribute_Grid\"", InStart(d => d.GenerateGridColumnAfterDeleting("InvoiceDate", "InvoiceDate"))[0]);
            // A grid whose base transaction was deleted since has no description attribute to show at extra small widths, so its
            // column hides there.
            Assert.Matches("<item class=\"Attribute_Grid\" attribute=\"CustomerName\"[^>]* ColumnClass=\"LanviRaGridColumn InvisibleInExtraSmallColumn\"",
                InStart(d => d.GenerateGridColumnAfterDeleting("CustomerName", "Customer"))[0]);
        }

        [Fact]
        public void CalendarView_WithoutViewSelection_KeepsItsCalendarSelection()
        {
            // The calendar's user control takes each of the two selections from its own property.
            string form = InStart(d => d.CalendarViewWithoutViewSelectionForm())[0];
            Assert.Contains("ShowViewSelection=\"False\"", form);
            Assert.Contains("ShowCalendarSelection=\"True\"", form);
        }

        [Fact]
        public void Columns_OfEveryClassicGenerator_OfferTheirCellPadding()
        {
            // Every generator but the responsive one writes the columns' classic table, which takes their padding and spacing.
            Assert.Equal(new[] { true, true, false }, s_start.Value.CellPaddingOfColumnsIsOffered());
        }

        [Fact]
        public void SingleSelectionAction_OnAGridWithoutBaseTable_KeepsTheGridFromReloadingWhenItStops()
        {
            // A grid of variables whose rows are selected the current way: the single-selection action stops with a message
            // when no row or more than one is selected, and turns the grid's Reload off first, as the multiple-selection
            // action does.
            string events = InStart(d => d.GenerateSingleSelectionActionOnAGridOfVariables())[0];
            Assert.Matches(@"Event 'E_Action'\s[^']*If &SelectedRows_Grid = 0\s+&Reload_Grid = False\s+LanviRaMsg", events);
            Assert.Matches(@"Event 'E_Action'\s[^']*If &SelectedRows_Grid > 1\s+&Reload_Grid = False\s+LanviRaMsg", events);
        }

        [Fact]
        public void ConditionalConfirmAction_InAGridOfVariables_RunsItsEventOnTheFirstMatchingLineOnly()
        {
            // A row action confirmed on condition in a grid of variables: once confirmed, its row-position subroutine runs the
            // event on the line whose key matches and leaves the loop, as with a base table.
            string events = InStart(d => d.GenerateConditionalConfirmActionInAGridOfVariables())[0];
            Assert.Matches(@"Sub 'E_SetRowPosition\(Action\)'\s[^']*If &Code = &GridKey_Code\s+Do 'U_Action'\s+Exit\s+EndIf", events);
        }

        [Fact]
        public void GridWithExport_OnAConditionOfTwoTerms_ShowsItsButtonOnlyWhenAuthorized()
        {
            // The export button of a grid on a secured transaction shows when the security check and the whole export
            // condition hold (the condition bracketed, so that an Or in it shows the button to no one who is not authorized).
            string events = InStart(d => d.GenerateWebPanel(export: true, exportCondition: "CustomerId > 0 Or CustomerName <> ''"))[1];
            Assert.Matches(@"If \S.* And \(CustomerId > 0 Or CustomerName <> ''\)\s+Export_Grid\.Visible = True", events);
        }

        [Fact]
        public void AdvancedFilterCombo_OnADataProviderNotChosenOrWithoutAnSDTOutput_IsSavedWithItsListRefreshed()
        {
            // A data-source combo among the advanced filters, its data provider not chosen yet or returning no SDT (the sample's):
            // the save writes the row's refresh, which clears the list and keeps the value.
            foreach (string dataProvider in new[] { null, "CustomerData" })
                Assert.Matches(@"&Search = &Search_OptionalFilter1\s+&Search_OptionalFilter1\.Clear\(\)\s+&Search_OptionalFilter1 = &Search",
                    InStart(d => d.GenerateAdvancedFilterComboOnADataProvider(dataProvider))[0]);
        }

        [Fact]
        public void GridFilter_OnANumericRangeBySlider_OutsideTheSmoothUX_CallsOnlyDefinedSubroutines()
        {
            // The subroutine that keeps a slider's range within its bounds is written under the smooth UX alone, and so is
            // its call.
            Assert.Empty(CodeChecks.Undefined(InStart(d => d.GenerateWithNumericRangeSliderFilter())[0]));
        }

        [Fact]
        public void MultipleSelection_OfDragAndDrop_IsSavedWithItsAddSubroutine_ItsKeyDropped_AndHiddenInTheSelectedGrid()
        {
            // Its add and drop events call its add subroutine, which the save defines; the drop takes the key as well as the column shown, as its body reads both; the selected grid of the
            // responsive form hides the key not marked to show there, as the classic form does.
            string[] parts = InStart(d => d.GenerateMultipleSelection(false));
            Assert.Contains("Sub 'U_AddMultipleSelection(MultipleSelection)'", parts[1]);
            Assert.Empty(CodeChecks.Undefined(parts[1]));
            Assert.Contains("Event SelectedGrid_MultipleSelection.Drop(&Code, &Name)", parts[1]);
            Assert.Matches("attribute=\"&amp;S_Code\"[^>]* ColVisible=\"False\"", parts[0]);
            Assert.Matches("attribute=\"&amp;S_Name\"[^>]* ColVisible=\"True\"", parts[0]);
        }

        [Fact]
        public void MultipleSelection_WhoseAttributesComeBeforeItsGrid_IsSaved()
        {
            // Its children are in no order: its grid, after its attributes, is still its source grid.
            string form = InStart(d => d.GenerateMultipleSelection(true))[0];
            Assert.Contains("ControlName=\"Attributes\"", form);
            Assert.Contains("<simplegrid controlName=\"SelectedGrid_MultipleSelection\"", form);
        }

        [Fact]
        public void MultipleSelection_WithoutItsGridOrItsSDT_IsInvalid()
        {
            // Its validation reports each instead of throwing.
            string[] validated = InStart(d => d.ValidateMultipleSelectionWithoutItsGridOrSDT());
            Assert.Equal("False: Child grid not found", validated[0]);
            Assert.Equal("False: Multiple selection SDT must be collection with same name as grid.", validated[1]);
        }

        [Fact]
        public void LayoutContentKeyVariable_LeftOut_ShowsTheLeftOutIcon_AndIsSavedUndeclared()
        {
            // The key variable a content on a transaction adds fills no slot: left out, the designer's tree shows its left-out icon,
            // and it is not declared; the slot's variable is.
            Assert.Equal("InvisibleVar", InStart(d => d.LeftOutKeyVariableOfALayoutContent(false))[0]);
            string[] variables = InStart(d => d.LeftOutKeyVariableOfALayoutContent(true));
            Assert.Contains("CustomerName", variables);
            Assert.DoesNotContain("CustomerId", variables);
        }

        [Fact]
        public void LayoutGrid_OnATransaction_WithItsKeyVariableAlone_IsNotACalculatedGrid()
        {
            // The key variable loads from its attribute by default: the grid is a for each on Customer, not one of computed rows
            // (whose start and refresh reload it).
            string events = InStart(d => d.GenerateLayoutGridOfItsKeyVariableAlone())[0];
            Assert.Contains("Event LayoutGrid.Load", events);
            Assert.DoesNotContain("&Reload_LayoutGrid = True", events);
        }

        [Fact]
        public void LayoutGrid_OnADataProvider_LoadsItsVariableFromTheDataProviderOnly()
        {
            // The inference sets the slot variable's own flag, as the property grid reads it, and not the one of the attribute.
            Assert.Equal(new[] { "LoadFromAttribute=False", "LoadFromDataProvider=True" }, InStart(d => d.LoadingFlagsOfALayoutGridVariableOnADataProvider()));
        }

        // The names the save's output lists under its count of new methods in the panel; the count is checked against them.
        static string[] NewMethods(string output, string panel)
        {
            var listed = System.Text.RegularExpressions.Regex.Match(output, $@"New methods in {panel}: (\d+)\n(?:\w+: )?(.*)");
            string[] names = listed.Groups[2].Value.Split(new[] { ", " }, StringSplitOptions.None);
            Assert.Equal(listed.Groups[1].Value, names.Length.ToString());
            return names;
        }

        [Fact]
        public void UpdateRelatedPanels_OfAWebLayout_UpdatesItsContentBesideContentsWithoutALayout()
        {
            // A web layout changed since its panel's content followed it; the panel also holds a content of a deleted layout and one of no layout yet.
            int layout = File.ReadAllText(Path.Combine(StartDomain.HostDir, "sample.kb.xml")).Split(new[] { "<Object " }, StringSplitOptions.None).Length;
            const string Key = "a7e1c0de-0000-4000-8000-000000000011:";
            string Node(string type, string attributes, string children = "") => $"<Jalnora.SELDAZO.WebPanelBuilderGen.{type} {attributes}>{children}</Jalnora.SELDAZO.WebPanelBuilderGen.{type}>";
            string objects = "<Object type='DynamicLayoutWeb' name='CardLayoutWeb'><Part type='0b6c8a65-e172-4196-a2b6-abd64ebd96d6'><![CDATA[<FormDesignerData GeneratorId='bd7c4dea-c08c-498e-9f27-00d0e8a2c8c6' GeneratorVersion='14.5'>"
                + Node("LayoutNodes.LayoutDefinitionRootNode", "InternalName='WebDynamicLayout' Title='Card' DynamicLayoutVersion='1'",
                    Node("LayoutNodes.LayoutDefinitionUIElementsNode", "InternalName='Layout'", Node("LayoutNodes.LayoutDefinitionTextblockNode", "InternalName='Title'")))
                + "</FormDesignerData>]]></Part></Object><Object type='WebPanel' name='CardWebPanel'><Part type='0b6c8a65-e172-4196-a2b6-abd64ebd96d6'><![CDATA[<FormDesignerData GeneratorId='562b39a3-dde2-4349-9252-e9e69090c53e' GeneratorVersion='14.5'>"
                + Node("Nodes.WebFormNode", $"InternalName='WebForm' ResponsiveLayoutObject='{Key}11'",
                    Node("Nodes.LayoutGridNode", "InternalName='GoneGrid'", Node("Nodes.LayoutContentNode", $"InternalName='Gone' DynamicLayout='{Key}{layout + 2}'"))
                    + Node("Nodes.LayoutGridNode", "InternalName='CardGrid'", Node("Nodes.LayoutContentNode", $"InternalName='Card' DynamicLayout='{Key}{layout}'"))
                    + Node("Nodes.LayoutContentNode", "InternalName='Other'"))
                + "</FormDesignerData>]]></Part></Object>";

            string output = StartDomain.Run(null, objects, out string kb, "open", "CardLayoutWeb", "UpdateRelatedPanels");

            Assert.True(output.Contains("Ran UpdateRelatedPanels"), output);
            Assert.Matches("LayoutContentNode InternalName=\"Card\"[^&]*&gt;&lt;Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.TextBlockNode [^&]*LayoutSlotName=\"Title\"", kb);
        }

        [Fact]
        public void LineSeparator_OfASmartphoneForm_TitlesItsControlWithItsWholeTitle()
        {
            // A separator whose title holds quotes: its start code sets the title as one string.
            Assert.Contains(".Title = \"Say \" + '\"' + \"hi\" + '\"' + \"\"", InStart(d => d.GenerateSmartphoneLineSeparator("Say \"hi\""))[0]);
        }

        [Fact]
        public void QueryViewer_OfADeletedQuery_IsSavedWithItsTitlesWhole()
        {
            // Its object deleted, the save leaves out its name, in the markup and in the responsive layout; titles
            // and refresh group holding quotes and ampersands are escaped in the markup's attributes.
            string[] forms = InStart(d => d.GenerateQueryViewerOfADeletedQuery());
            Assert.Contains("XAxisTitle=\"Say &quot;hi&quot;\" YAxisTitle=\"Sales &amp; costs\" AutoRefreshGroup=\"A&amp;B\"", forms[0]);
            Assert.Contains("Object=", forms[0]);
            Assert.DoesNotContain("ObjectName", forms[0]);
            Assert.Contains("QueryViewer", forms[1]);
            Assert.DoesNotContain("ObjectName", forms[1]);
        }

        [Fact]
        public void PopOver_WhoseArgumentsEndWithANewLine_LinksItsComponentWithTheseArgumentsAlone()
        {
            // An argument a line, the last line ended as editors end it: its link takes no empty argument.
            Assert.Contains("CustomerSelection.Link(A,B)", InStart(d => d.GeneratePopOver("A" + Environment.NewLine + "B" + Environment.NewLine))[0]);
        }

        [Fact]
        public void SDTVariable_WithControlInfo_WhoseClassWasCleared_IsSaved()
        {
            // A field of an attributes section on a business component, with control info and its class cleared (the class's list
            // offers an empty first entry): the save writes it without a class.
            Assert.Contains("<data class=\"\" attribute=\"&amp;Attributes_SDT\"", InStart(d => d.GenerateSDTVariableWithout("class"))[0]);
        }

        [Fact]
        public void SDTVariable_WithoutADescriptionClass_OrADeletedCategory_IsSaved()
        {
            // A field of an attributes section whose description class was cleared is described; a dynamic combo box whose
            // category attribute was deleted since declares its values without a category.
            Assert.Contains("<textblock controlName=\"TextBlock_var_SDTVariable\" class=\"K2BT_LabelLeft\" caption=\"Customer name\" />", InStart(d => d.GenerateSDTVariableWithout("description class"))[0]);
            Assert.EndsWith(",Attributes_SDT,SDTVariable_DynamicComboValues,SDTVariable_DynamicComboValue", InStart(d => d.GenerateSDTVariableWithout("category"))[1]);
        }

        [Fact]
        public void SDTVariable_OfADeletedBusinessComponent_IsRefused()
        {
            // Its save is refused with the error that says why.
            var refused = Assert.Throws<InvalidOperationException>(() => InStart(d => d.GenerateSDTVariableWithout("business component")));
            Assert.Contains("SDT Object does not exist in tree.", refused.Message);
        }

        [Fact]
        public void SDTVariable_OfASelectableGrid_OnAnItemRemovedSince_IsRefused()
        {
            // A column of a grid on a business component whose rows are selectable is saved with its row selection variable; on an
            // attribute removed from the transaction since, the save is refused with the error that says why.
            Assert.Contains("S_SDTVariable", InStart(d => d.GenerateSelectableGridOfAnSDTItem(false)));
            var refused = Assert.Throws<InvalidOperationException>(() => InStart(d => d.GenerateSelectableGridOfAnSDTItem(true)));
            Assert.Contains("SDT used by this variable does not contain element mentioned in this rule.", refused.Message);
        }
    }

    /// <summary>The start's packages and the sample, in a domain of the start's folder; each method returns what was written.</summary>
    public class GenerationDomain : MarshalByRefObject
    {
        KnowledgeBase m_kb;

        public GenerationDomain()
        {
            var parts = Host.Program.LoadParts(AppDomain.CurrentDomain.BaseDirectory);
            foreach (Type type in Host.Program.FindPackages(parts))
                Host.Program.CreatePackage(type);
            Artech.Packages.Patterns.PatternEngine.LoadPatterns(parts, AppDomain.CurrentDomain.BaseDirectory).ToList();
        }

        // The sample, opened afresh as the start opens it.
        protected void OpenSample()
        {
            m_kb = Host.KnowledgeBaseFile.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.kb.xml"));
            AbstractPackage.RaiseAfterOpenKB(m_kb);
        }

        protected KBObject Get(string name) => m_kb.DesignModel.Objects.GetByName(name).First();

        // A node added as the editor adds one: with its required children.
        protected static BaseDesignerNode Add(BaseDesignerNode parent, Type type) => parent.FormDesignerPart.GeneratorManager.CreateNode(parent, type, true, out int _);

        // The designer's command of the given assembly-qualified type, run on the given node as the designer runs it.
        static void RunCommand(string type, BaseDesignerNode node)
        {
            object command = Activator.CreateInstance(Type.GetType(type, true));
            command.GetType().GetMethod("Exec").Invoke(command, new object[] { node, null });
        }

        // A filter on the given grid column, added as the designer's command adds it.
        static void AddFilterFromAttribute(BaseDesignerNode column) => RunCommand("Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands.AddFilterFromAttributeCommand, Jalnora.SELDAZO.WebPanelBuilderGen.UI", column);

        // An exception of a part's own type does not cross domains: its text does.
        static string[] Reported(Func<string[]> run)
        {
            try { return run(); }
            catch (Exception e) { throw new InvalidOperationException((e as Artech.Common.Diagnostics.ValidationException)?.FullMessage + e); }
        }

        // The designer's save, as the save hook runs it just behind the licence check (this domain is not named as the IDE):
        // the objects the nodes generate (the grid's export), then the panel's parts; returns what it wrote to the output.
        protected static string Save(FormDesignerPart part)
        {
            var output = (Artech.Architecture.Common.Services.OutputService)Artech.Architecture.Common.Services.CommonServices.Output;
            output.SelectOutput("General");
            output.Clear();
            FormDesignerPart.GenerateObjectContent(part);
            return string.Join("\n", output.GetLines("General"));
        }

        public string[] GenerateWebPanel(bool export = false, bool characterName = false, string exportCondition = null, bool infiniteScrolling = false) => Reported(() =>
        {
            OpenSample();
            if (characterName)
                ((Artech.Genexus.Common.Objects.Attribute)Get("CustomerName")).Type = Artech.Genexus.Common.eDBType.CHARACTER;
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            var customer = new KBObjectReference(Get("Customer"));
            var name = new KBObjectReference(Get("CustomerName"));
            var group = (Web.GroupNode)Add(part.RootElement, typeof(Web.GroupNode));
            ((Web.AttributeNode)Add(group, typeof(Web.AttributeNode))).Attribute = name;
            var grid = (Web.GridNode)Add(part.RootElement, typeof(Web.GridNode));
            grid.BaseTrn = customer;
            grid.Export = export;
            grid.ExportCondition = exportCondition;
            var columns = grid.GetChildByType<Web.GridColumnsNode>();
            if (infiniteScrolling)
                columns.PagingMode = Web.PagingMode.InfiniteScrolling;
            var column = (Web.AttributeNode)Add(columns, typeof(Web.AttributeNode));
            column.Attribute = name;
            var id = (Web.AttributeNode)Add(columns, typeof(Web.AttributeNode));
            id.Attribute = new KBObjectReference(Get("CustomerId"));
            id.IncludeAggregation = Jalnora.SELDAZO.Common.IncludeAggregation_Enum.Sum;
            AddFilterFromAttribute(column);
            Add(part.RootElement, typeof(Web.ActionNode));

            string output = Save(part);

            // The procedure the grid's export generates, a child of the panel.
            Procedure generated = m_kb.DesignModel.Objects.GetAll().OfType<Procedure>().FirstOrDefault(p => p.Parent == panel);
            return new[] { panel.WebForm.EditableContent, panel.Events.Source, panel.Rules.Source, string.Join(",", panel.Variables.Variables.Select(v => v.Name)),
                generated?.Name, generated?.Rules.Source, generated?.ProcedurePart.Source, generated == null ? null : string.Join(",", generated.Variables.Variables.Select(v => v.Name)), output };
        });

        // The sample's panel, of a classic form generator, with a grid of the transaction whose column the user may hide at run
        // time: its form, events and variables.
        public string[] GenerateClassicGridWithRuntimeColumnSelection() => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            UseClassicLayout(part, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.PreviousVersionsCompatible);
            var grid = (Web.GridNode)Add(part.RootElement, typeof(Web.GridNode));
            grid.BaseTrn = new KBObjectReference(Get("Customer"));
            var columns = grid.GetChildByType<Web.GridColumnsNode>();
            columns.AllowRuntimeColumnSelection = true;
            var column = (Web.AttributeNode)Add(columns, typeof(Web.AttributeNode));
            column.Attribute = new KBObjectReference(Get("CustomerName"));
            column.AllowRuntimeColumnSelection = true;
            Save(part);
            return new[] { panel.WebForm.EditableContent, panel.Events.Source, string.Join(",", panel.Variables.Variables.Select(v => v.Name)) };
        });

        public string[] GenerateRulesAfterSlots(string rules) => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            panel.Rules.Source = rules;
            Save(panel.Parts.Get<FormDesignerPart>());
            return new[] { panel.Rules.Source };
        });

        public string[] GenerateWithWizardMainPanel(string mainPanel) => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            ((Web.WebFormNode)part.RootElement).WizardMainPanel = new KBObjectReference(Get(mainPanel));
            Save(part);
            return new[] { panel.Events.Source };
        });

        // A grid's summary rendered through a dynamic layout, with fields added by hand and bound to no grid field: without a
        // layout chosen yet, one field; or laid out by a web layout of one variable slot Name that prefers no item, one field
        // for the slot Name and one for a slot Gone the layout lacks. Saved: its events and variables.
        public string[] GenerateWithSummaryOfUnboundFields(bool layout) => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            var grid = (Web.GridNode)Add(part.RootElement, typeof(Web.GridNode));
            grid.BaseTrn = new KBObjectReference(Get("Customer"));
            grid.ResponsiveLayoutObject = new KBObjectReference(Get("WebPanelDesignerLayoutFlat"));
            var summary = (Web.SelectionSummaryNode)Add(grid, typeof(Web.SelectionSummaryNode));
            summary.GridSummaryRender = Web.SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
            if (!layout)
                Add(summary, typeof(Web.SelectionSummaryFieldNode));
            else
            {
                summary.DynamicLayout = new KBObjectReference(NewLayout("Detail", "LayoutDefinitionVariableNode InternalName='Name'"));
                ((Web.SelectionSummaryFieldNode)Add(summary, typeof(Web.SelectionSummaryFieldNode))).LayoutSlotName = "Name";
                ((Web.SelectionSummaryFieldNode)Add(summary, typeof(Web.SelectionSummaryFieldNode))).LayoutSlotName = "Gone";
            }
            Save(part);
            return new[] { panel.Events.Source, string.Join(",", panel.Variables.Variables.Select(v => v.Name)) };
        });

        // The classic form generator fills the sections of its layout object's form; no responsive layout is chosen.
        public string[] GenerateWithoutResponsiveLayout() => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            UseClassicLayout(part, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.PreviousVersionsCompatible);
            Save(part);
            return new[] { panel.Events.Source };
        });

        // The panel's form, of a classic form generator, laid out by a layout object's form with the sections it fills, and no responsive layout.
        void UseClassicLayout(FormDesignerPart part, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum generator)
        {
            var form = (Web.WebFormNode)part.RootElement;
            var layout = (WebPanel)Get("CustomerEntry");
            layout.WebForm.EditableContent = "<Form><DIV id=\"K2BSection_ErrorViewerContainer\"/><DIV id=\"K2BSection_AllGridContainer\"/><DIV id=\"K2BSection_DataGen\"/><DIV id=\"K2BSection_HiddenItemsContainer\"/></Form>";
            form.WebFormGenerator = generator;
            form.LayoutObject = new KBObjectReference(layout);
            form.ResponsiveLayoutObject = null;
        }

        // A grid's calendar whose data provider reference names a web panel.
        public bool CalendarOnAWebPanelIsValid()
        {
            OpenSample();
            FormDesignerPart part = ((WebPanel)Get("CustomerList")).Parts.Get<FormDesignerPart>();
            var grid = (Web.GridNode)Add(part.RootElement, typeof(Web.GridNode));
            BaseDesignerNode calendar = Add(Add(grid, typeof(Web.CalendarViewNode)), WebNode("CalendarNode"));
            calendar.Attributes.SetPropertyValue("DatasourceFrom", Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.DataSourceFromValues.Dataprovider);
            calendar.Attributes.SetPropertyValue("DataProvider", new KBObjectReference(Get("CustomerSelection")));
            return calendar.IsValid();
        }

        // A web form in the deprecated multirow mode (the mode that checks its wizard) naming a wizard main panel since deleted.
        public bool StepOfADeletedWizardIsValid()
        {
            OpenSample();
            var form = (Web.WebFormNode)((WebPanel)Get("CustomerList")).Parts.Get<FormDesignerPart>().RootElement;
            KBObject main = Get("CustomerSelection");
            form.WizardMainPanel = new KBObjectReference(main);
            form.UseDeprecatedMultirowLogic = true;
            main.Delete();
            return form.IsValid();
        }

        // What a wizard on the sample's panel raises to go next, and the event that a step's form handles.
        public string[] WizardNextAndStepConfirm() => Reported(() =>
        {
            OpenSample();
            FormDesignerPart part = ((WebPanel)Get("CustomerList")).Parts.Get<FormDesignerPart>();
            var wizard = (Web.WizardMainNode)Add(part.RootElement, typeof(Web.WizardMainNode));
            return new[] { wizard.GenerateDoNextSub(), part.RootElement.GetEventNameFromId("GlobalWizardConfirm") };
        });

        // The sample's panel with an action confirmed on condition, saved: its events; and the subroutine that a wizard confirmed
        // on condition calls before it finishes.
        public string[] GenerateWithConditionalConfirm() => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            ((Web.ActionNode)Add(part.RootElement, typeof(Web.ActionNode))).Confirm = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ConfirmTypeEnum.Conditional;
            Save(part);
            var wizard = (Web.WizardMainNode)Add(part.RootElement, typeof(Web.WizardMainNode));
            wizard.Confirm = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ConfirmTypeEnum.Conditional;
            return new[] { panel.Events.Source, wizard.GetEventNameFromId("RequiredConfirm"), string.Join(",", panel.Variables.Variables.Select(v => v.Name)), panel.Rules.Source, panel.WebForm.EditableContent };
        });

        // A wizard on the panel, laid out by a wizard layout (the sample's layout, its form now a wizard's table holding two
        // controls of its own) whose events hold subroutine 'Show' with the given body: the subroutine as the wizard copies
        // it, and the wizard's internal name.
        public string[] CopyWizardLayoutSubroutine(string body) => Reported(() =>
        {
            OpenSample();
            var layout = (WebPanel)Get("WebPanelDesignerLayoutFlat");
            layout.WebForm.EditableContent = "<GxMultiForm rootId=\"1\"><Form id=\"1\" type=\"layout\"><table controlName=\"TableMainWizard\"><row><cell>"
                + "<textblock controlName=\"Title\" /></cell></row><row><cell><table controlName=\"ContentTable\" /></cell></row></table></Form></GxMultiForm>";
            layout.Events.Source = "Sub 'Show'\r\n" + body + "\r\nEndSub";
            FormDesignerPart part = ((WebPanel)Get("CustomerList")).Parts.Get<FormDesignerPart>();
            var wizard = (Web.WizardMainNode)Add(part.RootElement, typeof(Web.WizardMainNode));
            wizard.ResponsiveLayoutObject = new KBObjectReference(layout);
            var show = new Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("'Show'", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Subroutine,
                Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Internal, "'Show'");
            return new[] { wizard.GetMethod(show), wizard.InternalName };
        });

        // A wizard on the sample's panel, whose layout (another panel of the sample) holds the wizard's table, with one step whose
        // web component is not set yet.
        public string[] GenerateWizardLoadStep() => Reported(() =>
        {
            OpenSample();
            FormDesignerPart part = ((WebPanel)Get("CustomerList")).Parts.Get<FormDesignerPart>();
            var layout = (WebPanel)Get("CustomerEntry");
            layout.WebForm.EditableContent = "<table controlName=\"TableMainWizard\" />";
            var wizard = (Web.WizardMainNode)Add(part.RootElement, typeof(Web.WizardMainNode));
            wizard.ResponsiveLayoutObject = new KBObjectReference(layout);
            Add(wizard.GetChildByType<Web.WizardStepsNode>(), typeof(Web.WizardStepNode));
            return new[] { wizard.GenerateLoadStepSub() };
        });

        static Type SDNode(string name) => typeof(SD.SDForm).Assembly.GetType("Jalnora.SELDAZO.SDPanelBuilderGen.Nodes." + name, true);

        // A node type the web panel designer keeps internal, by its name.
        static Type WebNode(string name) => typeof(Web.GridNode).Assembly.GetType("Jalnora.SELDAZO.WebPanelBuilderGen.Nodes." + name, true);

        public string[] GenerateSDPanel() => Reported(() =>
        {
            OpenSample();
            var panel = (Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("CustomerPanel");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            var name = new KBObjectReference(Get("CustomerName"));
            ((SD.AttributeNode)Add(Add(part.RootElement, typeof(SD.AttributesNode)), typeof(SD.AttributeNode))).Attribute = name;
            var grid = (SD.FreeStyleGridNode)Add(part.RootElement, typeof(SD.FreeStyleGridNode));
            grid.BaseTrn = new KBObjectReference(Get("Customer"));
            BaseDesignerNode section = Add(grid, SDNode("FreeStyleSectionNode"));
            ((SD.AttributeNode)Add(section.GetChildByType<SD.AttributesNode>(), typeof(SD.AttributeNode))).Attribute = name;
            Add(Add(part.RootElement, SDNode("ActionsNode")), typeof(SD.ActionNode));

            string output = Save(part);

            var written = new System.Xml.XmlDocument().CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(written);
            return new[] { written.InnerXml, written.GetAttribute("events"), written.GetAttribute("variables"), output };
        });

        // A dynamic combo on the sample's data provider under a variable not yet based on anything, then under a grid's
        // filter: per combo, its item-values field as the property grid reads it (its default), and whether its values are
        // valid once that field is set by hand.
        public string[] SDPanelDataProviderComboDefaults() => Reported(() =>
        {
            OpenSample();
            FormDesignerPart part = ((Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("CustomerPanel")).Parts.Get<FormDesignerPart>();
            BaseDesignerNode variable = Add(Add(part.RootElement, typeof(SD.AttributesNode)), typeof(SD.VariableNode));
            BaseDesignerNode filter = Add(Add(part.RootElement, typeof(SD.FreeStyleGridNode)), typeof(SD.FiltersNode)).GetChildByType<SD.FilterNode>();
            return new[] { variable, filter }.SelectMany(parent =>
            {
                var combo = (SD.ControlInfoNode)Add(parent, typeof(SD.ControlInfoNode));
                combo.ControlType = SD.ControlInfoNode.ControlType_Enum.DynamicComboBox;
                combo.DataSourceFrom = Artech.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
                combo.DataProvider = new KBObjectReference(Get("CustomerData"));
                string itemValues = combo.DataProviderItemValues ?? "";
                combo.DataProviderItemValues = "CustomerName";
                return new[] { itemValues, combo.Attributes.ValidateState(null).ToString() };
            }).ToArray();
        });

        // The sample's SD panel with a grid on the transaction whose only field is a variable based on an attribute (so the
        // grid loads it in an inferred For each), filtered by an attribute filter whose condition is left empty and defined
        // by another attribute, saved: its events and variables.
        public string[] GenerateSDPanelWithInferredGrid() => Reported(() =>
        {
            OpenSample();
            var panel = (Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("CustomerPanel");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            var grid = (SD.FreeStyleGridNode)Add(part.RootElement, typeof(SD.FreeStyleGridNode));
            grid.BaseTrn = new KBObjectReference(Get("Customer"));
            grid.DefinedBy = new Artech.Genexus.Common.CustomTypes.ParseAttributesList("CustomerId");
            BaseDesignerNode section = Add(grid, SDNode("FreeStyleSectionNode"));
            ((SD.VariableNode)Add(section.GetChildByType<SD.AttributesNode>(), typeof(SD.VariableNode))).BasedOn = new Jalnora.SELDAZO.Common.Types.BasedOnReference(Get("CustomerName").Key);
            var filter = Add(grid, typeof(SD.FiltersNode)).GetChildByType<SD.FilterNode>(); // the filter the filters node is created with
            filter.BasedOn = new Jalnora.SELDAZO.Common.Types.BasedOnReference(Get("CustomerName").Key);
            filter.Condition = new Jalnora.SELDAZO.Common.Types.ConditionType(panel, "");

            Save(part);

            var written = new System.Xml.XmlDocument().CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(written);
            return new[] { written.GetAttribute("events"), written.GetAttribute("variables") };
        });

        // The sample's SD panel with a group named CustomerInfo whose title is left unset, saved: its layout.
        public string[] GenerateSDPanelWithGroup() => Reported(() =>
        {
            OpenSample();
            var panel = (Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("CustomerPanel");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            Add(part.RootElement, typeof(SD.GroupNode)).InternalName = "CustomerInfo";

            Save(part);

            var written = new System.Xml.XmlDocument().CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(written);
            return new[] { written.InnerXml };
        });

        // The sample's SD panel on its layout template, the template's table left without a formClass, saved: its layout.
        public string[] GenerateSDPanelOnTemplateWithoutFormClass() => Reported(() =>
        {
            OpenSample();
            var template = (Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("SDDesignerLayout");
            var detail = new System.Xml.XmlDocument().CreateElement("detail");
            template.PatternPart.PanelElement.ToXml(detail);
            ((System.Xml.XmlElement)detail.SelectSingleNode("layout/table")).RemoveAttribute("formClass");
            template.PatternPart.PanelElement.FromXml(detail, Artech.Packages.Patterns.Objects.SerializationFormat.Internal);
            var panel = (Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("CustomerPanel");

            Save(panel.Parts.Get<FormDesignerPart>());

            var written = new System.Xml.XmlDocument().CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(written);
            return new[] { written.InnerXml };
        });

        // A grid of the sample's SD panel on the sample's data provider (which returns no SDT): whether it is valid, then
        // whether it is valid once the data provider is deleted.
        public string[] SDPanelDataProviderGridIsValid() => Reported(() =>
        {
            OpenSample();
            FormDesignerPart part = ((Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("CustomerPanel")).Parts.Get<FormDesignerPart>();
            var grid = (SD.FreeStyleGridNode)Add(part.RootElement, typeof(SD.FreeStyleGridNode));
            KBObject dataProvider = Get("CustomerData");
            grid.DataProvider = new KBObjectReference(dataProvider);
            bool withoutSDT = grid.IsValid();
            dataProvider.Delete();
            return new[] { withoutSDT.ToString(), grid.IsValid().ToString() };
        });

        // The sample's layout template, with an image action's template beside the button's.
        void AddImageActionTemplate()
        {
            var template = (Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("SDDesignerLayout");
            var detail = new System.Xml.XmlDocument().CreateElement("detail");
            template.PatternPart.PanelElement.ToXml(detail);
            var button = (System.Xml.XmlElement)detail.SelectSingleNode("//action[@controlName='Action_Level2_HighPriority']");
            var image = (System.Xml.XmlElement)button.CloneNode(true);
            image.SetAttribute("controlName", "Action_Image");
            button.ParentNode.AppendChild(image);
            template.PatternPart.PanelElement.FromXml(detail, Artech.Packages.Patterns.Objects.SerializationFormat.Internal);
        }

        public string[] GenerateSDPanelActions() => Reported(() =>
        {
            OpenSample();
            AddImageActionTemplate();
            var panel = (Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("CustomerPanel");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            BaseDesignerNode actions = Add(part.RootElement, SDNode("ActionsNode"));
            Add(actions, typeof(SD.ActionNode));
            ((SD.ActionNode)Add(actions, typeof(SD.ActionNode))).ButtonType = SD.ActionNode.ButtonTypeEnum.Custom;
            var image = (SD.ActionNode)Add(actions, typeof(SD.ActionNode));
            image.InternalName = "Photo";
            image.Type = SD.ActionTypeEnum.Image;
            image.Region = SD.Region_Enum.Right;
            image.ImagePosition = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.ImagePositionEnum.BelowText;

            Save(part);

            var written = new System.Xml.XmlDocument().CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(written);
            return new[] { written.InnerXml };
        });

        public string[] GenerateSDPanelActionWithConfirm(string message) => Reported(() =>
        {
            OpenSample();
            var panel = (Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("CustomerPanel");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            var action = (SD.ActionNode)Add(Add(part.RootElement, SDNode("ActionsNode")), typeof(SD.ActionNode));
            action.Confirm = SD.ActionNode.ConfirmTypeEnum.Conditional;
            action.ConfirmMessage = message;

            Save(part);

            var written = new System.Xml.XmlDocument().CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(written);
            return new[] { written.GetAttribute("events") };
        });

        // The sample's card layout with two text block slots, generated as First and Second and renamed Second and Third since;
        // its object holds two layouts whose user regions place both. Returns the control names in each user region.
        public string[] GenerateDynamicLayoutOfTwoLayouts() => Reported(() =>
        {
            OpenSample();
            var layout = (Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("CardLayout");
            FormDesignerPart part = layout.Parts.Get<FormDesignerPart>();
            var root = (BaseDesignerDynamicLayoutRootNode)part.RootElement;
            root.Title = "Card";
            root.LayoutType = DynamicLayoutTypeEnum.Detail;
            BaseDesignerNode elements = part.RootElement.GetChildByType<Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode>();
            BaseDesignerNode first = elements.Children.Single();
            BaseDesignerNode second = Add(elements, typeof(Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionTextblockNode));
            first.InternalName = "Second";
            first.InternalNameUsedInGenerator = "First";
            second.InternalName = "Third";
            second.InternalNameUsedInGenerator = "Second";
            string region = "<table controlName=\"UserRegion\"><row><cell><textblock controlName=\"Textblock_First\" /></cell><cell><textblock controlName=\"Textblock_Second\" /></cell></row></table>";
            var detail = new System.Xml.XmlDocument();
            detail.LoadXml("<detail><layout Platform=\"Any Android\">" + region + "</layout><layout Platform=\"Any iOS\">" + region + "</layout></detail>");
            layout.PatternPart.PanelElement.FromXml(detail.DocumentElement, Artech.Packages.Patterns.Objects.SerializationFormat.Internal);

            Save(part);

            var written = new System.Xml.XmlDocument().CreateElement("detail");
            layout.PatternPart.PanelElement.ToXml(written);
            return written.SelectNodes("//table[@controlName='UserRegion']").Cast<System.Xml.XmlNode>()
                .Select(r => string.Join(",", r.SelectNodes(".//textblock").Cast<System.Xml.XmlElement>().Select(t => t.GetAttribute("controlName")))).ToArray();
        });

        // The sample's card panel, its content given an attributes section in the card layout's attributes slot, which the
        // layout then renames; the panel is saved before it is updated.
        public string[] GenerateWithRenamedAttributesSlot() => Reported(() =>
        {
            OpenSample();
            var layout = (Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("CardLayout");
            ((BaseDesignerDynamicLayoutRootNode)layout.Parts.Get<FormDesignerPart>().RootElement).Title = "Card";
            BaseDesignerNode elements = layout.Parts.Get<FormDesignerPart>().RootElement.GetChildByType<Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode>();
            BaseDesignerNode slot = Add(elements, typeof(Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionAttributesNode));
            slot.InternalName = "Fields";
            var detail = new System.Xml.XmlDocument();
            detail.LoadXml("<detail><layout Platform=\"Any Android\" /></detail>");
            layout.PatternPart.PanelElement.FromXml(detail.DocumentElement, Artech.Packages.Patterns.Objects.SerializationFormat.Internal);
            Save(layout.Parts.Get<FormDesignerPart>());
            var panel = (Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("CardPanel");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            var content = part.RootElement.GetChildByType<SD.LayoutContentNode>();
            var section = (SD.AttributesNode)Add(content, typeof(SD.AttributesNode));
            section.LayoutSlotName = "Fields";
            slot.InternalName = "Details";

            Save(part);

            var written = new System.Xml.XmlDocument().CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(written);
            return new[] { written.InnerXml };
        });

        // The sample's card layout holding a table and a text block of its own, which its subroutine 'Show' uses: the
        // subroutine as the card panel's content copies it.
        public string[] LayoutSubroutineOfTheCardPanel() => Reported(() =>
        {
            OpenSample();
            var layout = (Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("CardLayout");
            BaseDesignerNode root = layout.Parts.Get<FormDesignerPart>().RootElement;
            Type eventsType = typeof(SD.SDForm).Assembly.GetType("Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionEventsNode", true);
            BaseDesignerNode events = root.Children.FirstOrDefault(n => n.GetType() == eventsType) ?? Add(root, eventsType);
            BaseDesignerNode show = Add(events, typeof(SD.SDForm).Assembly.GetType("Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionEventNode", true));
            show.GetType().GetProperty("MethodType").SetValue(show, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Subroutine);
            show.GetType().GetProperty("MethodName").SetValue(show, "'Show'");
            typeof(BaseDesignerNode).GetMethod("UpdatePropertiesUsedInGenerator", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(show, null);
            var detail = new System.Xml.XmlDocument();
            detail.LoadXml("<detail><layout Platform=\"Any Android\"><table controlName=\"Card\"><textblock controlName=\"Hint\" /></table></layout></detail>");
            layout.PatternPart.PanelElement.FromXml(detail.DocumentElement, Artech.Packages.Patterns.Objects.SerializationFormat.Internal);
            layout.Parts.Get<Artech.Packages.Patterns.WorkWithDevices.Parts.VirtualEventsPart>().Source = "Sub 'Show'\n\tIf Card.Visible\nHint.Caption = 'Shown'\n\tEndIf\nEndSub\n";
            var panel = (Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("CardPanel");
            var content = panel.Parts.Get<FormDesignerPart>().RootElement.GetChildByType<SD.LayoutContentNode>();
            return new[] { content.GetMethod(new Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("'Show'", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Subroutine,
                Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Internal, "'Show'")) };
        });

        // The sample's card panel, its content given a text block in the card layout's text slot, which the layout then
        // renames; the panel is saved before it is updated.
        public string[] GenerateWithRenamedTextSlot() => Reported(() =>
        {
            OpenSample();
            var layout = (Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("CardLayout");
            ((BaseDesignerDynamicLayoutRootNode)layout.Parts.Get<FormDesignerPart>().RootElement).Title = "Card";
            BaseDesignerNode slot = layout.Parts.Get<FormDesignerPart>().RootElement.GetChildByType<Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode>().Children.Single();
            var detail = new System.Xml.XmlDocument();
            detail.LoadXml("<detail><layout Platform=\"Any Android\"><textblock controlName=\"Title\" /></layout></detail>");
            layout.PatternPart.PanelElement.FromXml(detail.DocumentElement, Artech.Packages.Patterns.Objects.SerializationFormat.Internal);
            Save(layout.Parts.Get<FormDesignerPart>());
            var panel = (Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("CardPanel");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            var content = part.RootElement.GetChildByType<SD.LayoutContentNode>();
            ((SD.TextBlockNode)Add(content, typeof(SD.TextBlockNode))).LayoutSlotName = "Title";
            slot.InternalName = "Heading";

            Save(part);

            var written = new System.Xml.XmlDocument().CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(written);
            return new[] { written.InnerXml };
        });

        // The sample's SD panel with a grid laid out by the card layout, made a grid layout with an optional variable slot
        // used in the grid's navigation; the grid's content takes variables, and the slot, which finds no attribute to be
        // based on, is left out. The panel is saved: its events.
        public string[] GenerateLayoutGridWithLeftOutVariable() => Reported(() =>
        {
            OpenSample();
            var layout = (Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("CardLayout");
            var root = (BaseDesignerDynamicLayoutRootNode)layout.Parts.Get<FormDesignerPart>().RootElement;
            root.Title = "Card";
            root.LayoutType = DynamicLayoutTypeEnum.Grid;
            BaseDesignerNode elements = root.GetChildByType<Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode>();
            var slot = (Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)Add(elements, typeof(Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode));
            slot.InternalName = "Photo";
            slot.Optional = true;
            slot.UseInGridNavigation = true;
            var detail = new System.Xml.XmlDocument();
            detail.LoadXml("<detail><layout Platform=\"Any Android\"><textblock controlName=\"Title\" /></layout></detail>");
            layout.PatternPart.PanelElement.FromXml(detail.DocumentElement, Artech.Packages.Patterns.Objects.SerializationFormat.Internal);
            Save(layout.Parts.Get<FormDesignerPart>());
            var panel = (Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)Get("CustomerPanel");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            BaseDesignerNode grid = Add(part.RootElement, SDNode("LayoutGridNode"));
            var content = grid.GetChildByType<SD.LayoutContentNode>();
            content.DefaultSource = SD.DynamicLayoutVariableSourceEnum.Variable;
            content.DynamicLayout = new KBObjectReference(layout);
            content.OnDynamicLayoutChanged();
            content.Children.Single(n => n.GetType().Name == "LayoutVariableNode").Attributes.SetPropertyValue("Include", false);

            Save(part);

            var written = new System.Xml.XmlDocument().CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(written);
            return new[] { written.GetAttribute("events") };
        });

        // The sample's web panel with an image action of the Enter event type outside any grid, saved: its form.
        public string[] GenerateImageActionOfTheEnterEventType() => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            var action = (Web.ActionNode)Add(part.RootElement, typeof(Web.ActionNode));
            action.Type = Web.ActionTypeEnum.Image;
            action.Image = new KBObjectReference(Get("K2BActionAdd"));
            action.EventType = Web.BaseStandaloneAction.EventTypeEnum.Enter;
            Save(part);
            return new[] { panel.WebForm.EditableContent };
        });

        // The sample's panel with a grid of customers whose filters hold advanced filters of one variable based on nothing,
        // which stands for a variable of the panel. The panel is saved: its events.
        public string[] GenerateAdvancedFilterOfAnUnbasedVariable() => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            part.RootElement.Attributes.SetPropertyValue("WebUX", "SMOOTH"); // advanced filters are for smooth panels
            var grid = (Web.GridNode)Add(part.RootElement, typeof(Web.GridNode));
            grid.BaseTrn = new KBObjectReference(Get("Customer"));
            BaseDesignerNode advanced = Add(Add(grid, typeof(Web.FiltersNode)), typeof(Web.AdvancedFilters));
            Add(advanced, typeof(Web.VariableNode)).InternalName = "Search";

            Save(part);

            return new[] { panel.Events.Source };
        });

        // An attribute field in a group of the panel, on an attribute of type image: whether the designer shows its alternate text.
        public bool AlternateTextIsOfferedForAnImageAttribute()
        {
            OpenSample();
            var image = (Artech.Genexus.Common.Objects.Attribute)Get("CustomerName");
            image.Type = Artech.Genexus.Common.eDBType.IMAGE;
            FormDesignerPart part = ((WebPanel)Get("CustomerList")).Parts.Get<FormDesignerPart>();
            var field = (Web.AttributeNode)Add(Add(part.RootElement, typeof(Web.GroupNode)), typeof(Web.AttributeNode));
            field.Attribute = new KBObjectReference(image);
            return field.Attributes.GetProperties()["AlternateText"].IsBrowsable;
        }

        // The sample's web panel, of the native responsive generator on the classic layout, with an action group outside any grid and no actions
        // in it yet, saved: its events.
        public string[] GenerateActionGroupWithoutActions() => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            UseClassicLayout(part, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.NativeResponsive);
            foreach (Web.ActionNode action in Add(part.RootElement, typeof(Web.ActionGroupNode)).GetChildrenByType<Web.ActionNode>().ToList())
                action.Parent.RemoveChild(action);
            Save(part);
            return new[] { panel.Events.Source };
        });

        // The sample's panel with a grid of customers holding a column on the given attribute, the given object (the attribute
        // or the grid's transaction) deleted since, saved: its form.
        public string[] GenerateGridColumnAfterDeleting(string attribute, string deleted) => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            var grid = (Web.GridNode)Add(part.RootElement, typeof(Web.GridNode));
            grid.BaseTrn = new KBObjectReference(Get("Customer"));
            ((Web.AttributeNode)Add(grid.GetChildByType<Web.GridColumnsNode>(), typeof(Web.AttributeNode))).Attribute = new KBObjectReference(Get(attribute));
            Get(deleted).Delete();
            Save(part);
            return new[] { panel.WebForm.EditableContent };
        });

        // A calendar view of a collection view of the sample's panel, whose view selection is turned off: the form it writes in
        // its collection view (the collection view's save calls it), with the tools' user controls imported as the preview imports them.
        public string[] CalendarViewWithoutViewSelectionForm() => Reported(() =>
        {
            OpenSample();
            LanviRa.Utils.ImportExport.ImportXPZ(m_kb.DesignModel, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Packages", "LanviRa", "UserControls.xml"), null);
            FormDesignerPart part = ((WebPanel)Get("CustomerList")).Parts.Get<FormDesignerPart>();
            BaseDesignerNode view = Add(part.RootElement, WebNode("CollectionViewNode"));
            var calendar = (Web.CalendarViewNode)Add(view, typeof(Web.CalendarViewNode));
            calendar.ShowViewSelection = false;
            return new[] { calendar.GetAbstractWebForm() };
        });

        // Columns in a group of the panel: whether the designer shows their cell padding under the Original, Standard and Responsive generators.
        public bool[] CellPaddingOfColumnsIsOffered()
        {
            OpenSample();
            FormDesignerPart part = ((WebPanel)Get("CustomerList")).Parts.Get<FormDesignerPart>();
            BaseDesignerNode columns = Add(Add(part.RootElement, typeof(Web.GroupNode)), typeof(Web.ColumnsNode));
            var form = (Web.WebFormNode)part.RootElement;
            var generators = new[] { Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Original,
                Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Standard, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Responsive };
            // A loop, not a lambda: a closure over the part's nodes would hold a field of the part's type, which the test assembly's
            // own domain cannot load.
            bool[] offered = new bool[generators.Length];
            for (int i = 0; i < generators.Length; i++)
            {
                form.WebFormGenerator = generators[i];
                offered[i] = columns.Attributes.GetProperties()["CellPadding"].IsBrowsable;
            }
            return offered;
        }

        // A grid of the panel whose one column is a variable, Code, marked as its selected key. (Typed by the designer's own
        // node class: a signature naming the part's types fails the test discovery, which cannot load the part.)
        static BaseDesignerNode AddGridKeyedByAVariable(FormDesignerPart part)
        {
            BaseDesignerNode grid = Add(part.RootElement, typeof(Web.GridNode));
            var code = (Web.VariableNode)Add(grid.GetChildByType<Web.GridColumnsNode>(), typeof(Web.VariableNode));
            code.InternalName = "Code";
            code.SelectedKey = true;
            return grid;
        }

        // The sample's smooth panel, on the current row selection, with a grid of one variable, its selected key, and two actions
        // of the grid: one of single selection and one of multiple selection (which makes the grid's rows selectable). Saved: its events.
        public string[] GenerateSingleSelectionActionOnAGridOfVariables() => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            part.RootElement.Attributes.SetPropertyValue("WebUX", "SMOOTH");
            ((Web.WebFormNode)part.RootElement).UseDeprecatedMultirowLogic = false;
            BaseDesignerNode actions = Add(AddGridKeyedByAVariable(part), typeof(Web.ActionsNode));
            ((Web.ActionNode)Add(actions, typeof(Web.ActionNode))).RowSelection = Web.BaseStandaloneAction.RowSelectionEnum.Single;
            ((Web.ActionNode)Add(actions, typeof(Web.ActionNode))).RowSelection = Web.BaseStandaloneAction.RowSelectionEnum.Multiple;
            Save(part);
            return new[] { panel.Events.Source };
        });

        // The sample's panel with a grid of one variable, its selected key, and a text action among its columns confirmed on
        // condition. Saved: its events.
        public string[] GenerateConditionalConfirmActionInAGridOfVariables() => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            var action = (Web.ActionNode)Add(AddGridKeyedByAVariable(part).GetChildByType<Web.GridColumnsNode>(), typeof(Web.ActionNode));
            action.Type = Web.ActionTypeEnum.Text;
            action.Confirm = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ConfirmTypeEnum.Conditional;
            Save(part);
            return new[] { panel.Events.Source };
        });

        // The sample's smooth panel with a grid whose advanced filter Search is a data-source combo on the given data provider
        // (none if null), saved: its events.
        public string[] GenerateAdvancedFilterComboOnADataProvider(string dataProvider) => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            part.RootElement.Attributes.SetPropertyValue("WebUX", "SMOOTH");
            var grid = (Web.GridNode)Add(part.RootElement, typeof(Web.GridNode));
            grid.BaseTrn = new KBObjectReference(Get("Customer"));
            BaseDesignerNode search = Add(Add(Add(grid, typeof(Web.FiltersNode)), typeof(Web.AdvancedFilters)), typeof(Web.VariableNode));
            search.InternalName = "Search";
            var combo = (Web.ControlInfoNode)Add(search, typeof(Web.ControlInfoNode));
            combo.ControlType = Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.DataSourceComboBox;
            combo.DataSourceFrom = Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum.DataProvider;
            if (dataProvider != null)
                combo.DataProvider = new KBObjectReference(Get(dataProvider));
            Save(part);
            return new[] { panel.Events.Source };
        });

        // The sample's panel, of its default UX, with a grid filtered by a numeric range on CustomerId entered by a slider: its events.
        public string[] GenerateWithNumericRangeSliderFilter() => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            var grid = (Web.GridNode)Add(part.RootElement, typeof(Web.GridNode));
            grid.BaseTrn = new KBObjectReference(Get("Customer"));
            var id = (Web.AttributeNode)Add(grid.GetChildByType<Web.GridColumnsNode>(), typeof(Web.AttributeNode));
            id.Attribute = new KBObjectReference(Get("CustomerId"));
            AddFilterFromAttribute(id);
            var filter = grid.GetChildByType<Web.FiltersNode>().SelectElements<Web.VariableNode>(".//Variable").First();
            filter.Type = Jalnora.SELDAZO.Common.FilterType.NumericRange;
            filter.NumericRangeManualInputType = Jalnora.SELDAZO.Common.ManualInputType_Enum.Slider;
            Save(part);
            return new[] { panel.Events.Source };
        });

        // The sample's panel with a multiple selection of drag and drop (its attributes added first, if asked) whose grid holds two
        // variables: Code, its selected key not shown in the selected grid, and Name, shown there. Saved: its form, events and variables.
        public string[] GenerateMultipleSelection(bool attributesFirst) => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            AddMultipleSelection(part, attributesFirst);
            Save(part);
            return new[] { panel.WebForm.EditableContent, panel.Events.Source, string.Join(",", panel.Variables.Variables.Select(v => v.Name)) };
        });

        // That multiple selection, with its images and its data SDT, GridSDT, generated by the designer's command.
        BaseDesignerNode AddMultipleSelection(FormDesignerPart part, bool attributesFirst)
        {
            var selection = (Web.MultipleSelectionNode)Add(part.RootElement, typeof(Web.MultipleSelectionNode));
            if (attributesFirst)
                Add(selection, typeof(Web.AttributesNode));
            BaseDesignerNode columns = Add(selection, typeof(Web.GridNode)).GetChildByType<Web.GridColumnsNode>();
            var code = (Web.VariableNode)Add(columns, typeof(Web.VariableNode));
            code.InternalName = "Code";
            code.BasedOn = new Jalnora.SELDAZO.Common.Types.BasedOnReference(Get("CustomerId").Key);
            code.LoadFromAttribute = false;
            code.SelectedKey = true;
            var name = (Web.VariableNode)Add(columns, typeof(Web.VariableNode));
            name.InternalName = "Name";
            name.BasedOn = new Jalnora.SELDAZO.Common.Types.BasedOnReference(Get("CustomerName").Key);
            name.LoadFromAttribute = false;
            name.ShowInSelectedGrid = true;
            selection.AllowDragAndDrop = true;
            selection.AddImage = selection.RemoveImage = new KBObjectReference(Get("K2BActionAdd"));
            RunCommand("Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandGenerateDataSDT, Jalnora.SELDAZO.WebPanelBuilderGen", selection);
            return selection;
        }

        // The panel's validation, as the designer's reapply runs it before saving each panel, on that multiple selection once its
        // grid is removed and once its SDT is deleted: for each, whether valid and the messages.
        public string[] ValidateMultipleSelectionWithoutItsGridOrSDT() => Reported(() =>
        {
            var validated = new string[2];
            for (int i = 0; i < 2; i++)
            {
                OpenSample();
                FormDesignerPart part = ((WebPanel)Get("CustomerList")).Parts.Get<FormDesignerPart>();
                BaseDesignerNode selection = AddMultipleSelection(part, false);
                if (i == 0)
                    selection.RemoveChild(selection.Children.First());
                else
                    Get("GridSDT").Delete();
                var output = new Artech.Common.Diagnostics.OutputMessages();
                validated[i] = part.Validate(output) + ": " + string.Join(" / ", output.Select(m => m.Text));
            }
            return validated;
        });

        // The given layout content (its variables taken as variables) laid out by a new web layout of the given type (Detail
        // or Grid) holding one slot: Name, a variable slot that prefers the description attribute, or Title, a text block.
        void LayOut(BaseDesignerNode content, string type, bool variableSlot)
        {
            KBObject layout = NewLayout(type, variableSlot ? "LayoutDefinitionVariableNode InternalName='Name' PreferDescriptionAttribute='True'" : "LayoutDefinitionTextblockNode InternalName='Title'");
            var laidOut = (Web.LayoutContentNode)content;
            laidOut.DefaultSource = Web.DynamicLayoutVariableSourceEnum.Variable;
            laidOut.DynamicLayout = new KBObjectReference(layout);
            laidOut.OnDynamicLayoutChanged();
        }

        // A new web layout of the given type holding the given slot (a layout node's name and attributes).
        KBObject NewLayout(string type, string slot)
        {
            var e = new System.Xml.XmlDocument();
            e.LoadXml("<Object name='CardLayoutWeb'><Part type='WebForm'>&lt;GxMultiForm&gt;&lt;Form&gt;&lt;table controlName='UserRegion'&gt;"
                + (type == "Grid" ? "&lt;grid controlName='Grid'&gt;&lt;table controlName='GridTable' /&gt;&lt;/grid&gt;" : "") + "&lt;/table&gt;&lt;/Form&gt;&lt;/GxMultiForm&gt;</Part>"
                + "<Part type='0b6c8a65-e172-4196-a2b6-abd64ebd96d6'><![CDATA[<FormDesignerData GeneratorId='bd7c4dea-c08c-498e-9f27-00d0e8a2c8c6' GeneratorVersion='14.5'>"
                + "<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode InternalName='WebDynamicLayout' Title='Card' LayoutType='" + type + "'>"
                + "<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode InternalName='Layout'><Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes." + slot + " />"
                + "</Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode></Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode></FormDesignerData>]]></Part></Object>");
            KBObject layout = KBObject.Create(m_kb.DesignModel, Artech.Genexus.Common.ObjClass.WebPanel);
            layout.SetPropertyValue("SELDAZOObjectDesigner_IsDesignerDynamicLayout", true);
            KBObjectXml.ReadInto(e.DocumentElement, layout);
            layout.Save();
            return layout;
        }

        // The sample's panel, laid out by CustomerLayout, with a content on the transaction Customer laid out by a web layout
        // of the variable slot Name; the content adds the key variable CustomerId, which is left out. Returns the icon the
        // designer's tree shows for it or, saved, the panel's variables.
        public string[] LeftOutKeyVariableOfALayoutContent(bool save) => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            ((Web.WebFormNode)part.RootElement).LayoutObject = new KBObjectReference(Get("CustomerLayout"));
            BaseDesignerNode content = Add(part.RootElement, typeof(Web.LayoutContentNode));
            content.Attributes.SetPropertyValue("BaseTrn", new KBObjectReference(Get("Customer")));
            LayOut(content, "Detail", true);
            BaseDesignerNode key = content.Children.Single(n => n.InternalName == "CustomerId");
            key.Attributes.SetPropertyValue("Include", false);
            if (!save)
                return new[] { key.ImageName };
            Save(part);
            return panel.Variables.Variables.Select(v => v.Name).ToArray();
        });

        // The sample's panel, laid out by CustomerLayout, with a grid on the transaction Customer laid out by a web grid layout
        // of the text block Title alone; its content adds the key variable CustomerId. Saved: its events.
        public string[] GenerateLayoutGridOfItsKeyVariableAlone() => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            ((Web.WebFormNode)part.RootElement).LayoutObject = new KBObjectReference(Get("CustomerLayout"));
            BaseDesignerNode grid = Add(part.RootElement, WebNode("LayoutGridNode"));
            grid.Attributes.SetPropertyValue("BaseTrn", new KBObjectReference(Get("Customer")));
            LayOut(grid.GetChildByType<Web.LayoutContentNode>(), "Grid", false);
            Save(part);
            return new[] { panel.Events.Source };
        });

        // A grid of the sample's panel on the data provider CustomerData, whose output is the transaction Customer, laid out by
        // a web grid layout of the variable slot Name: the loading flags of the slot's variable, read as the property grid reads them.
        public string[] LoadingFlagsOfALayoutGridVariableOnADataProvider() => Reported(() =>
        {
            OpenSample();
            KBObject data = Get("CustomerData");
            data.SetPropertyValue("OutputSDT", new KBObjectReference(Get("Customer")));
            BaseDesignerNode grid = Add(((WebPanel)Get("CustomerList")).Parts.Get<FormDesignerPart>().RootElement, WebNode("LayoutGridNode"));
            grid.Attributes.SetPropertyValue("DataProvider", new KBObjectReference(data));
            BaseDesignerNode content = grid.GetChildByType<Web.LayoutContentNode>();
            LayOut(content, "Grid", true);
            BaseDesignerNode name = content.Children.Single();
            return name.Attributes.GetProperties().Cast<System.ComponentModel.PropertyDescriptor>().Where(p => p.Name.StartsWith("LoadFrom"))
                .Select(p => p.Name + "=" + p.GetValue(name.Attributes)).ToArray();
        });

        // The sample's panel under the Smartphone form generator with a line separator of the given title holding a text block, saved: its events.
        public string[] GenerateSmartphoneLineSeparator(string title) => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            UseClassicLayout(part, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Smartphone);
            var separator = (Web.LineSeparatorNode)Add(part.RootElement, typeof(Web.LineSeparatorNode));
            separator.Label = title;
            Add(separator, typeof(Web.TextBlockNode));
            Save(part);
            return new[] { panel.Events.Source };
        });
        // A query viewer of the sample's data provider, titled with quotes and ampersands, the data provider deleted; saved under the
        // classic generator, then in the sample's responsive layout: its forms.
        public string[] GenerateQueryViewerOfADeletedQuery() => Reported(() =>
        {
            var forms = new string[2];
            for (int i = 0; i < 2; i++)
            {
                OpenSample();
                var panel = (WebPanel)Get("CustomerList");
                FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
                if (i == 0)
                    UseClassicLayout(part, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.PreviousVersionsCompatible);
                BaseDesignerNode viewer = Add(part.RootElement, WebNode("QueryViewerNode"));
                viewer.Attributes.SetPropertyValue("Object", new KBObjectReference(Get("CustomerData")));
                viewer.Attributes.SetPropertyValue("XAxisTitle", "Say \"hi\"");
                viewer.Attributes.SetPropertyValue("YAxisTitle", "Sales & costs");
                viewer.Attributes.SetPropertyValue("AutoRefreshGroup", "A&B");
                Get("CustomerData").Delete();
                Save(part);
                forms[i] = panel.WebForm.EditableContent;
            }
            return forms;
        });
        // The sample's panel with a popover of the web panel CustomerSelection, made a component, of the given arguments, on the attribute CustomerName:
        // saved, its events.
        public string[] GeneratePopOver(string arguments) => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            var name = (Web.AttributeNode)Add(part.RootElement, typeof(Web.AttributeNode));
            name.Attribute = new KBObjectReference(Get("CustomerName"));
            var popOver = (Web.PopOverNode)Add(name, typeof(Web.PopOverNode));
            Get("CustomerSelection").SetPropertyValue("WEB_COMP", "Yes");
            popOver.WebComponent = new KBObjectReference(Get("CustomerSelection"));
            popOver.Arguments = new Artech.Genexus.Common.CustomTypes.ObjectParametersType(arguments);
            Save(part);
            return new[] { panel.Events.Source };
        });
        // The sample's panel with an attributes section on the business component Customer holding the field CustomerName,
        // without its class (cleared, with control info), its description class (cleared), its category (a dynamic combo box
        // whose categories are the values of the attribute InvoiceDate, deleted since) or its business component (deleted
        // since). Saved: its form and variables.
        public string[] GenerateSDTVariableWithout(string what) => Reported(() =>
        {
            OpenSample();
            ((Transaction)Get("Customer")).IsBusinessComponent = true;
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            BaseDesignerNode section = Add(part.RootElement, typeof(Web.AttributesNode));
            section.Attributes.SetPropertyValue("BasedOnSDT", new KBObjectReference(Get("Customer")));
            var field = (Web.SDTVariableNode)Add(section, typeof(Web.SDTVariableNode));
            field.Field = "CustomerName";
            if (what == "class")
            {
                Add(field, typeof(Web.ControlInfoNode));
                field.Theme = null;
            }
            else if (what == "description class")
                field.DescriptionTheme = null;
            else if (what == "business component")
                Get("Customer").Delete();
            else
            {
                var info = (Web.ControlInfoNode)Add(field, typeof(Web.ControlInfoNode));
                info.ControlType = Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.DynamicComboBoxLanviRa;
                info.DataSourceFrom = Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum.Attributes;
                info.ItemValues = new Jalnora.SELDAZO.Common.Types.BasedOnReference(Get("CustomerId").Key);
                info.ItemDescriptions = new Jalnora.SELDAZO.Common.Types.BasedOnReference(Get("CustomerName").Key);
                info.ItemCategory = new Jalnora.SELDAZO.Common.Types.BasedOnReference(Get("InvoiceDate").Key);
                Get("InvoiceDate").Delete();
            }
            Save(part);
            return new[] { panel.WebForm.EditableContent, string.Join(",", panel.Variables.Variables.Select(v => v.Name)) };
        });

        // The sample's smooth panel with a grid on the business component Customer whose rows are selectable, holding a column
        // on CustomerName, the attribute then removed from the transaction's structure if asked. Saved: its variables.
        public string[] GenerateSelectableGridOfAnSDTItem(bool removed) => Reported(() =>
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            part.RootElement.Attributes.SetPropertyValue("WebUX", "SMOOTH");
            ((Web.WebFormNode)part.RootElement).UseDeprecatedMultirowLogic = false;
            var grid = (Web.GridNode)Add(part.RootElement, typeof(Web.GridNode));
            grid.SdtOrBC = new KBObjectReference(Get("Customer"));
            grid.ForceMultirow = true;
            ((Web.SDTVariableNode)Add(grid.GetChildByType<Web.GridColumnsNode>(), typeof(Web.SDTVariableNode))).Field = "CustomerName";
            var root = ((Transaction)Get("Customer")).Structure.Root;
            if (removed)
                root.Items.Remove(root.GetAttribute("CustomerName"));
            Save(part);
            return panel.Variables.Variables.Select(v => v.Name).ToArray();
        });
    }
}
