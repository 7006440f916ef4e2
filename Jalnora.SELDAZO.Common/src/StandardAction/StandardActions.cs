/*
 * Defines standard actions, CSV export and import, whose button class, layout and image depend on
 * the model's design system family. Collection holds the known actions and looks them up by Id.
 * Each action resolves its family-specific values through
 * ValueForDesignSystemFamilyResolverHelper, so families without an entry fall back along its
 * chain.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.BasicLayout;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using static LanviRa.Utils.Constants;
using LanviRa.Utils.PropertiesDefinition;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Common.StandardAction
{
    /// <summary>
    /// Base description of an action. By default the alternate text equals the caption, there is no
    /// button class or image, the layout is Bottom, and the action is not enabled by default.
    /// </summary>
    public abstract class ActionBase
    {
        public abstract string Id { get; }
        public abstract string Caption { get; }

        public virtual string AlternateText => Caption;
        public virtual string ButtonClass(KBModel model) => null;
        public virtual bool EnabledByDefault => false;
        public virtual Image Image(KBModel model) => null;
        public virtual ActionLayoutHelper.LayoutEnum Layout(KBModel model) => ActionLayoutHelper.LayoutEnum.Bottom;
        /// <summary>
        /// Unless overridden, the layout string is derived from the Layout enum value.
        /// </summary>
        public virtual string LayoutString(KBModel model) => ActionLayoutHelper.Layout.ToString(Layout(model));

        public virtual string GenerateObjectNameFormat => null;

        /// <summary>
        /// Image is resolved twice, once for the check and once for the reference; the result is
        /// null when no image applies.
        /// </summary>
        public KBObjectReference ImageReference(KBModel model) => Image(model) != null ? new KBObjectReference(Image(model)) : null;
    }

    public static class Collection
    {
        /// <summary>
        /// Lookup order follows this array, so with a duplicate Id the earlier entry wins.
        /// </summary>
        public static readonly ActionBase[] Definitions = new ActionBase[]
        {
            new ExportToCsv(),
            new ImportFromCsv(),
        };

        /// <summary>
        /// Discards the found action and only reports whether the Id is known.
        /// </summary>
        public static bool IsDefined(string Id) => IsDefined(Id, out _);

        public static bool IsDefined(string Id, out ActionBase action)
        {
            // Ids are compared with ordinal, case-sensitive string equality.
            action = Definitions.FirstOrDefault(x => x.Id == Id);
            return action != null;
        }
    }

    public class ExportToCsv : ActionBase
    {
        public override string Id => "ExportToCsv";

        public override string Caption => "K2BT_ExportToCsv";

        public override string ButtonClass(KBModel model)
        {
            // Modern3_2_0 reaches Bootstrap and gets Button_Standard; SELDAZOModern reaches Legacy
            // and gets null.
            return ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, string>
            {
                [DesignSystemFamily.Bootstrap] = "Button_Standard",
                [DesignSystemFamily.Legacy] = null,
            });
        }

        public override string LayoutString(KBModel model)
        {
            // Every family is listed except Modern3_2_0, which falls back to Bootstrap and gets
            // Downloads Section.
            return ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, string>
            {
                [DesignSystemFamily.Bootstrap] = "Downloads Section",
                [DesignSystemFamily.SELDAZOModern] = "Grid-Associated (Right)",
                [DesignSystemFamily.Legacy] = "Top (Right)",
            });
        }

        /// <summary>
        /// The delegates keep Image.Get from running for families that get no image; Modern3_2_0
        /// reaches Bootstrap and gets none.
        /// </summary>
        public override Image Image(KBModel model)
        {
            // Modern falls back to Classic and gets the SELDAZOActionExport image. Bootstrap
            // explicitly gets no image.
            return ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, System.Func<Image>>
            {
                [DesignSystemFamily.Bootstrap] = () => null,
                [DesignSystemFamily.Legacy] = () => Artech.Genexus.Common.Objects.Image.Get(model, "SELDAZOActionExport"),
            });
        }

        public override string GenerateObjectNameFormat => "ExportToCsv<ObjectName>";
    }

    /// <summary>
    /// Mirrors ExportToCsv with its own Id, caption, image name and name format.
    /// </summary>
    public class ImportFromCsv : ActionBase
    {
        public override string Id => "ImportFromCsv";

        public override string Caption => "K2BT_ImportFromCsv";

        public override string ButtonClass(KBModel model)
        {
            return ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, string>
            {
                [DesignSystemFamily.Bootstrap] = "Button_Standard",
                [DesignSystemFamily.Legacy] = null,
            });
        }

        public override string LayoutString(KBModel model)
        {
            return ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, string>
            {
                [DesignSystemFamily.Bootstrap] = "Downloads Section",
                [DesignSystemFamily.SELDAZOModern] = "Grid-Associated (Right)",
                [DesignSystemFamily.Legacy] = "Top (Right)",
            });
        }

        /// <summary>
        /// Modern3_2_0 falls back to Bootstrap and gets no image; Image.Get runs only for Legacy
        /// and SELDAZOModern.
        /// </summary>
        public override Image Image(KBModel model)
        {
            // Modern falls back to Classic and gets the SELDAZOActionImport image.
            return ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, System.Func<Image>>
            {
                [DesignSystemFamily.Bootstrap] = () => null,
                [DesignSystemFamily.Legacy] = () => Artech.Genexus.Common.Objects.Image.Get(model, "SELDAZOActionImport"),
            });
        }

        public override string GenerateObjectNameFormat => "ImportFromCsv<ObjectName>";
    }
}
