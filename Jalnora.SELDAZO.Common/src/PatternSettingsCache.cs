using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

namespace Jalnora.SELDAZO.Common
{
    /// <summary>
    /// Pattern Settings assigns it value to a Model, so we can check the cache corresponds to the actual model.
    /// We use this to avoid calling PatternSettings.Get(model) everytime we need to use it. It's an object from UDM
    /// so it has overhead
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    public abstract class PatternSettingsCache<TData> where TData : ISavePatternSettings
    {
        /// <summary>
        /// Cache is stored on the design model of the KB, whatever model is passed, so all models
        /// of a KB share it.
        /// </summary>
        public TData Get(KBModel model)
        {
            var designModel = model.KB.DesignModel;
            var newSettingsInstance = GetPatternSettings(model.KB.DesignModel);
            var (cachedData, cachedSettingsInstance) = designModel.GetPropertyValue<(TData cachedData, PatternSettings cachedSettingsInstance)>(MODEL_CACHE_PROPERTY);

            // The cached data is rebuilt when absent or when the settings object's VersionId has
            // changed since caching.
            if (cachedData == null || cachedSettingsInstance.VersionId != newSettingsInstance.VersionId)
            {
                cachedData = CreatePatternSettingsInstance(newSettingsInstance);
                designModel.SilentSetPropertyValue(MODEL_CACHE_PROPERTY, (cachedData, newSettingsInstance));
            }

            return cachedData;
        }

        public abstract PatternSettings GetPatternSettings(KBModel model);

        public abstract TData CreatePatternSettingsInstance(PatternSettings patternSettings);

        public void Save(KBModel model)
        {
            // Save uses whatever is cached, so Get must have run first; otherwise the data is
            // missing.
            var (data, version) = model.KB.DesignModel.GetPropertyValue<(TData, PatternSettings)>(MODEL_CACHE_PROPERTY);
            data.SaveTo(version);
            version.Save();
        }

        public void ResetCache(KBModel model)
        {
            // The next Get rebuilds the data from fresh settings.
            model.KB.DesignModel.ResetProperty(MODEL_CACHE_PROPERTY);
        }

        /// <summary>
        /// Property name under which each derived cache keeps its entry; distinct caches need
        /// distinct names.
        /// </summary>
        public abstract string MODEL_CACHE_PROPERTY { get; }

    }
}
