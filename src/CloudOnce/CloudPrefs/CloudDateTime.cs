// This is a generated file. DO NOT CHANGE THIS FILE! See Cloudonce->Edit Settings... instead.
using System;
using CloudOnce.Internal;

namespace CloudOnce.CloudPrefs {
    /// <summary>
    /// Represents a wrapper for a JSON compatible DateTime object.
    /// <para>
    /// CloudOnce saves the values to its prefs file after the value has been changed and a period of inactivity on the property.
    /// <para>When UnityPreferences is enabled or internal PersistentPrefs is disabled (within the wrapper) the changes are immediately committed.</para>
    /// </para>
    /// </summary>
    public class CloudDateTime : PersistentValue<DateTime> {
        /// <summary>
        /// Initializes a new instance of the <see cref="CloudDateTime"/> wrapper.
        /// </summary>
        /// <param name="key">The unique key for the dateTime to be stored with.</param>
        /// <param name="persistenceType">
        /// Should the value be Global or Per User?
        /// <para>Per user values are automatically logged to the correct prefs when the user changes (login/logout)</para>
        /// </param>
        /// <param name="value">Sets the initial value as the stored value, overrides the previous value if the key already exists  - Don't use very often.</param>
        public CloudDateTime(string key, PersistenceType persistenceType, DateTime value = new DateTime()) : base(key, persistenceType, value, value, DataManager.GetDateTime, DataManager.SetDateTime) {
            // The default argument new DateTime() equals DateTime.MinValue, so an instance built
            // without a value starts at that minimum. The key is registered before Load reads it.
            DataManager.InitializeDateTime(key, persistenceType, value);
            Load();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudDateTime"/> wrapper.
        /// </summary>
        /// <param name="key">The unique key for the dateTime to be stored with.</param>    
        /// <param name="persistenceType">
        /// Should the value be Global or Per User?
        /// <para>Per user values are automatically logged to the correct prefs when the user changes (login/logout)</para>
        /// </param>
        /// <param name="value">Sets the initial value as the stored value, overrides the previous value if the key already exists  - Don't use very often.</param>
        /// <param name="defaultValue">The default value, The Reset method will change the value to this.</param>
        public CloudDateTime(string key, PersistenceType persistenceType, DateTime value, DateTime defaultValue) : base(key, persistenceType, value, defaultValue, DataManager.GetDateTime, DataManager.SetDateTime) {
            // This overload sets a Reset target that can differ from the initial value. The other
            // constructor uses value for both.
            DataManager.InitializeDateTime(key, persistenceType, value);
            Load();
        }
    }
}
