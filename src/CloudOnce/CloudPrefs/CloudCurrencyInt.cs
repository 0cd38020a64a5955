// This is a generated file. DO NOT CHANGE THIS FILE! See Cloudonce->Edit Settings... instead.
using CloudOnce.Internal;

namespace CloudOnce.CloudPrefs {
    /// <summary>
    /// An int based currency wrapper - This allows for additions and subtractions.
    /// <para>This instance keeps track of the total additions and total subtractions made via its <see cref="CloudCurrencyInt.Value"/> property since the start or load
    /// of your app. See <see cref="CloudCurrencyInt.Additions"/> and <see cref="CloudCurrencyInt.Subtractions"/>.
    /// </para>
    /// </summary>
    public sealed class CloudCurrencyInt : PersistentCurrency {
        /// <summary>
        /// Initializes a new instance of the <see cref="CloudCurrencyInt"/> wrapper.
        /// <para>This instance keeps track of the total additions and total subtractions made via its <see cref="PersistentCurrency.Value"/> property since the start or load
        /// of your app. See <see cref="PersistentCurrency.Additions"/> and <see cref="PersistentCurrency.Subtractions"/>.
        /// </para>
        /// </summary>
        /// <param name="key">The unique key for the currency to be stored with.</param>
        /// <param name="defaultValue">Sets the initial value and default, if the Reset method is called it will set the value back to this.</param>
        /// <param name="allowNegative">Do you want the total to be able to be negative? default false.</param>
        public CloudCurrencyInt(string key, int defaultValue = 0, bool allowNegative = false) : base(key, defaultValue, allowNegative) {
            // The key is registered before Load, as in the float wrapper. Only the key is passed,
            // and defaultValue goes to the base.
            DataManager.InitializeCurrency(key);
            Load();
        }

        /// <summary>
        /// The total additions made to <see cref="CloudCurrencyInt"/> via its <see cref="PersistentCurrency.Value"/> property since the start/load of your app (int).
        /// </summary>
        public new int Additions {
            // The explicit cast to int truncates any fractional part toward zero, so 2.9 becomes 2
            // and -2.9 becomes -2.
            get { return (int)base.Additions; }
        }

        /// <summary>
        /// The total subtractions made to <see cref="CloudCurrencyInt"/> via its <see cref="PersistentCurrency.Value"/> property since the start/load of your app (int).
        /// </summary>
        public new int Subtractions {
            // This is truncated the same way as Additions. A total built from whole-number changes
            // only has no fraction to lose.
            get { return (int)base.Subtractions; }
        }

        /// <summary>
        /// The default value that this instance was initialized with (int).
        /// </summary>
        public new int DefaultValue {
            // This cast is exact when the instance was built through this constructor, which takes
            // an int default.
            get { return (int)base.DefaultValue; }
        }

        /// <summary>
        /// Gets or sets the value of this <see cref="CloudCurrencyInt"/>, will automatically convert to a int.
        /// <para>Will add or subtract to <see cref="PersistentCurrency.Additions"/> or <see cref="PersistentCurrency.Subtractions"/></para>
        /// </summary>
        public new int Value {
            // Any fraction in the stored value is dropped on read, not rounded.
            get { return (int)base.Value; }
            // The int converts implicitly to the base type. Setting through the base keeps the
            // Additions and Subtractions tracking.
            set { base.Value = value; }
        }
    }
}
