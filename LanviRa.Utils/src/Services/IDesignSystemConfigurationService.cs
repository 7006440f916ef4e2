/*
 * Contract for reading a model's default design style through out parameters (type and name) and
 * for setting a style by name, with a bool result.
 */
using Artech.Architecture.Common.Objects;

namespace LanviRa.Utils.Services
{
    public interface IDesignSystemConfigurationService
    {
        void GetDefaultDesignStyle(KBModel model, out StyleTypes styleType, out string styleName);
        bool SetDesignStyle(KBModel model, string styleName);

        string ApplyingMessageText { get; }
    }
}
