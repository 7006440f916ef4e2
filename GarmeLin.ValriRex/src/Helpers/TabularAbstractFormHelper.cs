/*
 * Turns the children of a form-table element into typed element wrappers, and builds the HTML that
 * places a prompt image beside an input item. GetTableElements picks a wrapper class from each
 * child's Type string and has it load itself from the child. SeparatePromptImage nests sections
 * around the given item HTML and the image taken from the model's prompt-image property.
 */
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Helpers
{
    public static class TabularAbstractFormHelper
    {
        /// <summary>
        /// Covers only direct children, in their original order. Type matching is case-sensitive
        /// across eleven names. A child whose Type matches none of them is dropped without notice,
        /// so the result can hold fewer entries than Children.
        /// </summary>
        public static IBaseCollection<IK2BInstanceElement> GetTableElements(PatternInstanceElement element)
        {
            IBaseCollection<IK2BInstanceElement> table = new BaseCollection<IK2BInstanceElement>();
            foreach (PatternInstanceElement child in (BaseCollection<PatternInstanceElement>)element.Children)
            {
                switch (child.Type)
                {
                    case "Attribute":
                        AttributeElement attName = new AttributeElement();
                        attName.LoadFrom(child);
                        table.Add(attName);
                        break;

                    case "Variable":
                        VariableElement varName = new VariableElement();
                        varName.LoadFrom(child);
                        table.Add(varName);
                        break;

                    case "Group":
                        GroupElement groupName = new GroupElement();
                        groupName.LoadFrom(child);
                        table.Add(groupName);
                        break;

                    case "Columns":
                        ColumnsElement columnsName = new ColumnsElement();
                        columnsName.LoadFrom(child);
                        table.Add(columnsName);
                        break;

                    case "Tabs":
                        TabsElement tabsName = new TabsElement();
                        tabsName.LoadFrom(child);
                        table.Add(tabsName);
                        break;

                    case "VariableInFormSection":
                        VariableInFormSectionElement attLevelName = new VariableInFormSectionElement();
                        attLevelName.LoadFrom(child);
                        table.Add(attLevelName);
                        break;

                    case "LineSeparator":
                        LineSeparatorElement lineseparatorName = new LineSeparatorElement();
                        lineseparatorName.LoadFrom(child);
                        table.Add(lineseparatorName);
                        break;

                    case "UserRegion":
                        UserRegionElement userregionName = new UserRegionElement();
                        userregionName.LoadFrom(child);
                        table.Add(userregionName);
                        break;

                    case "TrnFormAction":
                        TrnFormActionElement actionName = new TrnFormActionElement();
                        actionName.LoadFrom(child);
                        table.Add(actionName);
                        break;

                    case "BCVariable":
                        BCVariableElement bcVariableName = new BCVariableElement();
                        bcVariableName.LoadFrom(child);
                        table.Add(bcVariableName);
                        break;

                    case "Textblock":
                        TextblockElement textblockName = new TextblockElement();
                        textblockName.LoadFrom(child);
                        table.Add(textblockName);
                        break;
                }
            }
            return table;
        }

        /// <summary>
        /// Produces an outer section with two items: the given HTML, and an inner section that
        /// holds the prompt image. The begin and end calls must stay balanced. baseName keeps the
        /// ids apart for each item: "CustomerId" gives MainInputGroupCustomerId,
        /// SectionImageContainerCustomerId and ImagePromptCustomerId.
        /// </summary>
        public static string SeparatePromptImage(KBModel model, string baseName, string htmlItem)
        {
            StringBuilder str = new StringBuilder();

            str.Append(WebLayoutHelper.BeginSection("MainInputGroup" + baseName, "input-group LanviRaSection_PromptImageAndFieldContainer"));

            str.Append(WebLayoutHelper.BeginSectionItem());
            str.Append(htmlItem);
            str.Append(WebLayoutHelper.EndSectionItem());

            str.Append(WebLayoutHelper.BeginSectionItem());
            str.Append(WebLayoutHelper.BeginSection("SectionImageContainer" + baseName, "input-group-btn LanviRaSection_PromptImageContainer"));
            str.Append(WebLayoutHelper.BeginSectionItem());

            // The model's PROMPT_IMAGE property must reference an Image, because the next line
            // reads its Key directly.
            Image imagePrompt = model.GetPropertyValue<LocalizableImageReference>("PROMPT_IMAGE").GetKBObject(model) as Image;

            str.Append(WebLayoutHelper.Image("ImagePrompt" + baseName, "Image gx-prompt LanviRaOnImagePrompt", imagePrompt.Key.ToString()));
            str.Append(WebLayoutHelper.EndSectionItem());
            str.Append(WebLayoutHelper.EndSection());
            str.Append(WebLayoutHelper.EndSectionItem());
            str.Append(WebLayoutHelper.EndSection());

            return str.ToString();
        }
    }
}
