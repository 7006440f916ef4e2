/*
 * Declares the activity log property stored under the key "SELDAZOActivityLog" and shared through
 * a static instance; its description text names the ActivityLogValue.Enabled value, and it sits
 * under an Object category.
 */
using System;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class ActivityLogPropertyBase : Property<ActivityLogValue>
    {
        private static readonly ActivityLogPropertyBase instance = new ActivityLogPropertyBase();
        public static ActivityLogPropertyBase Instance { get { return instance; } }
        public ActivityLogPropertyBase() : base("SELDAZOActivityLog", DisplayName: "Activity log")
        {
            Description = string.Format("Set to {0} to automatically generate activity log entries.", ActivityLogValue.Enabled);
            Category = "Object\\SELDAZO Activity Log";
        }
    }
}
