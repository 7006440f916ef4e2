using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace Jalnora.SELDAZO.Common
{
    /// <summary>
    /// Security data the generator needs for one object: the entity and transaction it belongs to,
    /// the activity type and the user activity.
    /// </summary>
    public interface ISecurity
    {
        bool HasSecurity { get; }

        /// <summary>
        /// Entity name used for the object's security.
        /// </summary>
        string EntityName { get; }

        string TransactionName { get; }

        /// <summary>
        /// Gets the standard activity type.
        /// </summary>
        StandardActivityType StandardActivityType { get; }

        /// <summary>
        /// Gets the activity (action) defined by the object.
        /// </summary>
        string UserActivity { get; }

        /// <summary>
        /// Name of the object being secured.
        /// </summary>
        string ObjectName { get; }
    }
}
