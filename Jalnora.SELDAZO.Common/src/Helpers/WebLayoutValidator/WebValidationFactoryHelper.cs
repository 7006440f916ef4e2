/*
 * The property is read as the layout type enum and compared against each case. For eight layout
 * types, the abstract flag chooses between a responsive validator and a classic one. The remaining
 * four listed types have a single validator whatever the flag. The returned objects come from each
 * validator's GetInstance or Instance member.
 */
using static LanviRa.Utils.Constants;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    /// <summary>
    /// Picks the layout validator for a web panel from its LanviRa_LayoutType property and whether
    /// its form root is abstract.
    /// </summary>
    internal static class WebValidationFactoryHelper
    {
        public static BaseLayoutValidator CreateValidator(WebPanel webPanel)
        {
            LayoutType_Enum layoutType = webPanel.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
            bool isAbstract = WebLayoutHelper.WebPanelFormRootIsAbstract(webPanel);

            switch (layoutType)
            {
                case LayoutType_Enum.WorkWith:
                    return (isAbstract ? ResponsiveWWLayoutValidator.GetInstance() : WWLayoutValidator.GetInstance());
                case LayoutType_Enum.SubWorkWith:
                    return (isAbstract ? ResponsiveSubWWValidator.GetInstance() : SubWwLayoutValidator.GetInstance());
                case LayoutType_Enum.General:
                    return (isAbstract ? ResponsiveGeneralLayoutValidator.GetInstance() : GeneralLayoutValidator.GetInstance());
                case LayoutType_Enum.EntityManager:
                    return (isAbstract ? ResponsiveEntityManagerLayoutValidator.GetInstance() : EntityManagerLayoutValidator.GetInstance());
                case LayoutType_Enum.Prompt:
                    return (isAbstract ? ResponsivePromptValidator.GetInstance() : PromptLayoutValidator.GetInstance());
                case LayoutType_Enum.TwoPaneWorkWith:
                    return (isAbstract ? ResponsiveWWMasterDetailValidator.GetInstance() : MasterDetailWWLayoutValidator.GetInstance());
                case LayoutType_Enum.TwoPaneSubWorkWith:
                    return (isAbstract ? ResponsiveSubWWMasterDetailValidator.GetInstance() : MasterDetailSubWWLayoutValidator.GetInstance());
                case LayoutType_Enum.WebPanelDesigner:
                    return (isAbstract ? ResponsivePELRETECValidator.GetInstance() : PELRETECLayoutValidator.GetInstance());
                // The wizard, grid settings, import preview and collection view cases ignore
                // isAbstract and always return the same validator type.
                case LayoutType_Enum.WizardLayout:
                    return ResponsiveBasicWizardLayoutValidator.GetInstance();
                case LayoutType_Enum.GridSettings:
                    return GridSettingsValidator.GetInstance();
                case LayoutType_Enum.ImportPreview:
                    return ImportFromCSVPreviewLayoutValidator.GetInstance();
                case LayoutType_Enum.CollectionView:
                    return CollectionViewLayoutValidator.Instance;
                // Any layout type not listed above, for example one added to the enum later,
                // yields null, so callers must handle a missing validator.
                default:
                    return null;
            }
        }
    }
}
