// This is a generated file. DO NOT CHANGE THIS FILE! See Cloudonce->Edit Settings... instead.
using CloudOnce.Internal;

namespace CloudOnce.CloudPrefs {
    /// <summary>
    /// Represents a wrapper for a JSON serializable boolean.
    /// <para>
    /// Cloud saves the values to prefs after the value has been changed.
    /// </para>
    /// </summary>
    public sealed class CloudBool : PersistentValue<bool> {
        /// <summary>
        /// Initializes a new instance of the <see cref="CloudBool"/> wrapper.
        /// </summary>
        /// <param name="key">The unique key for the bool to be stored with.</param>
        /// <param name="persistenceType">
        /// Should the value be Global or Per User?
        /// <para>Per user values are automatically logged to the correct prefs when the user changes (login/logout)</para>
        /// </param>
        /// <param name="value">Sets the initial value as the stored value, overrides the previous value if the key already exists  - Don't use very often.</param>
        public CloudBool(string key, PersistenceType persistenceType, bool value = false) : base(key, persistenceType, value, value, DataManager.GetBool, DataManager.SetBool) {
            // The key is registered with its initial value before Load runs. Load therefore sees a
            // key that already exists in DataManager.
            DataManager.InitializeBool(key, persistenceType, value);
            Load();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudBool"/> wrapper.
        /// </summary>
        /// <param name="key">The unique key for the bool to be stored with.</param>    
        /// <param name="persistenceType">
        /// Should the value be Global or Per User?
        /// <para>Per user values are automatically logged to the correct prefs when the user changes (login/logout)</para>
        /// </param>
        /// <param name="value">Sets the initial value as the stored value, overrides the previous value if the key already exists  - Don't use very often.</param>
        /// <param name="defaultValue">The default value, The Reset method will change the value to this.</param>
        public CloudBool(string key, PersistenceType persistenceType, bool value, bool defaultValue) : base(key, persistenceType, value, defaultValue, DataManager.GetBool, DataManager.SetBool) {
            // This overload lets the value restored by Reset differ from the initial value. The
            // shorter constructor passes value for both.
            DataManager.InitializeBool(key, persistenceType, value);
            Load();
        }
    }
}
