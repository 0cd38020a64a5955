// This is a generated file. DO NOT CHANGE THIS FILE! See Cloudonce->Edit Settings... instead.
using CloudOnce.Internal;

namespace CloudOnce.CloudPrefs {
    /// <summary>
    /// A float based currency wrapper - This allows for additions and subtractions.
    /// <para>This instance keeps track of the total additions and total subtractions made via its <see cref="PersistentCurrency.Value"/> property since the start or load
    /// of your app. See <see cref="PersistentCurrency.Additions"/> and <see cref="PersistentCurrency.Subtractions"/>.
    /// </para>
    /// </summary>
    public sealed class CloudCurrencyFloat : PersistentCurrency {
        /// <summary>
        /// Initializes a new instance of the <see cref="CloudCurrencyFloat"/> wrapper.
        /// <para>This instance keeps track of the total additions and total subtractions made via its <see cref="PersistentCurrency.Value"/> property since the start or load
        /// of your app. See <see cref="PersistentCurrency.Additions"/> and <see cref="PersistentCurrency.Subtractions"/>.
        /// </para>
        /// </summary>
        /// <param name="key">The unique key for the float to be stored with.</param>
        /// <param name="defaultValue">Sets the initial value and default, if the Reset method is called it will set the value back to this.</param>
        /// <param name="allowNegative">Do you want the total to be able to be negative? default false.</param>
        public CloudCurrencyFloat(string key, float defaultValue = 0.0f, bool allowNegative = false) : base(key, defaultValue, allowNegative) {
            // Only the key is registered here, unlike the bool and date wrappers. The default
            // value goes to the base, and Load then runs on the registered key.
            DataManager.InitializeCurrency(key);
            Load();
        }
    }
}
