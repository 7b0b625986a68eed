/*
 * Wraps a JSON settings object and reads three values from it lazily, caching each value the first
 * time its getter runs. Setters replace the cached value and leave the JObject unchanged. The
 * static constructor initializes the shared string table before any key lookup runs.
 */
namespace Configuration {
    using Newtonsoft.Json.Linq;

    internal class EndpointSettings {
        private JObject _settings;
        private string _endpoint;
        private string _apiKey;
        private bool? _isEnabled;

        public EndpointSettings(JObject settings) {
            this._settings = settings;
        }

        public string Endpoint {
            get {
                // A missing entry gives null through the ?. operator, so the field stays null and
                // the lookup repeats on every read until a non-null value is found or set.
                if (this._endpoint == null) {
                    this._endpoint = this._settings[Resources.StringTable.GetString(-283981681 ^ -283980057)]?.ToString();
                }
                return this._endpoint;
            }
            set {
                this._endpoint = value;
            }
        }

        public string ApiKey {
            get {
                if (this._apiKey == null) {
                    this._apiKey = this._settings[Resources.StringTable.GetString(unchecked(-(-935596900)) ^ 935597334)]?.ToString();
                }
                return this._apiKey;
            }
            set {
                this._apiKey = value;
            }
        }

        public bool IsEnabled {
            get {
                // If the entry is missing or isn't a valid boolean, TryParse leaves false in
                // isEnabled, and that false is cached, so later reads don't consult the JObject
                // again.
                if (this._isEnabled == null) {
                    bool.TryParse(this._settings[Resources.StringTable.GetString(331493796 ^ 331495386)]?.ToString(), out bool isEnabled);
                    this._isEnabled = isEnabled;
                }
                return this._isEnabled.Value;
            }
            set {
                this._isEnabled = value;
            }
        }

        /// <summary>
        /// Runs once before the first member access, so GetString in the getters always sees an
        /// initialized table.
        /// </summary>
        static EndpointSettings() {
            Resources.StringTable.Initialize();
        }
    }
}
