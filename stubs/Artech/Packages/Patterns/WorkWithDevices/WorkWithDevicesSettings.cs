// Stand-in for the host IDE SDK: the Work With Devices settings of a model (one per model, kept in memory).
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWithDevices
{
    public class WorkWithDevicesSettings
    {
        private static readonly ConditionalWeakTable<KBModel, WorkWithDevicesSettings> s_byModel = new ConditionalWeakTable<KBModel, WorkWithDevicesSettings>();

        public static WorkWithDevicesSettings Get(KBModel model) => s_byModel.GetValue(model, Read);

        /// <summary>The platforms of the model's pattern settings that hold them (as SaveTo writes them); none when no settings do.</summary>
        private static WorkWithDevicesSettings Read(KBModel model)
        {
            var settings = new WorkWithDevicesSettings();
            PatternInstanceElement platforms = model.Objects.OfType<PatternSettings>().Select(s => s.RootElement?.Children.FirstOrDefault(e => e.Type == "Platforms")).FirstOrDefault(e => e != null);
            foreach (PatternInstanceElement e in platforms?.Children ?? Enumerable.Empty<PatternInstanceElement>())
                settings.Platforms.Add(new Platform
                {
                    Name = e.Attributes.GetPropertyValueString("Name"),
                    OS = e.Attributes.GetPropertyValueString("OS"),
                    Size = e.Attributes.GetPropertyValueString("Size"),
                    NavigationStyle = e.Attributes.GetPropertyValueString("NavigationStyle"),
                    Theme = model.Objects.GetByName(e.Attributes.GetPropertyValueString("Theme") ?? string.Empty).FirstOrDefault(),
                });
            return settings;
        }

        /// <summary>The target platforms, each with its theme.</summary>
        public List<Platform> Platforms { get; } = new List<Platform>();

        /// <summary>Writes the platforms into the settings object of the pattern: a "Platforms" element with one "Platform" element each, in place of the ones written before.</summary>
        public void SaveTo(PatternSettings settings)
        {
            if (settings == null)
                return;
            if (settings.RootElement == null)
                settings.RootElement = new PatternInstanceElement("Settings") { Instance = settings };
            PatternInstanceElementCollection children = settings.RootElement.Children;
            children.RemoveAll(e => e.Type == "Platforms");
            PatternInstanceElement platforms = children.AddNewElement("Platforms");
            foreach (Platform platform in Platforms)
            {
                PatternInstanceElement element = platforms.Children.AddNewElement("Platform");
                element.Attributes.SetPropertyValue("Name", platform.Name);
                element.Attributes.SetPropertyValue("OS", platform.OS);
                element.Attributes.SetPropertyValue("Size", platform.Size);
                element.Attributes.SetPropertyValue("NavigationStyle", platform.NavigationStyle);
                element.Attributes.SetPropertyValue("Theme", platform.Theme?.Name);
            }
            settings.PatternPart.Dirty = true;
        }
    }
}
