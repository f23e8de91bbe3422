/*
 * Wraps JSON objects in typed, read-only views of encoding and streaming defaults. Each class
 * passes its JsonObject to the JsonObject base and reads hyphenated keys through GetValueOrDefault
 * with the property's type. ClientDefaultEncodingInfo also wraps its nested aac-country-config and
 * aac-bitrates objects in AacCountryConfig and AacBitrates on first access and reuses those
 * wrappers afterwards. ClientDefaultStreamingSettings stands apart and holds buffering limits and
 * timeouts.
 */
using Hyena.Json;

using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Localization;

namespace Syroza.Selbevio.Data
{
    public class ClientDefaultEncodingInfo : JsonObject
    {
        /// <summary>
        /// Wrapper cache, filled on the first AacCountryConfig read.
        /// </summary>
        private AacCountryConfig aac_country_config;

        /// <summary>
        /// Wrapper cache, filled on the first AacBitrates read; because it is public it can also be
        /// assigned from outside, and a non-null value set there is returned instead of a new
        /// wrapper.
        /// </summary>
        public AacBitrates aac_bitrates;

        public ClientDefaultEncodingInfo(JsonObject json)
            : base(json)
        {
        }

        public int PremiumBitrate
        {
            get
            {
                return GetValueOrDefault<int>("premium-bitrate");
            }
        }
        public int AsteriskBitrate
        {
            get
            {
                return GetValueOrDefault<int>("asterisk-bitrate");
            }
        }
        public AacCountryConfig AacCountryConfig
        {
            get
            {
                // Built once from the nested object, so replacing the aac-country-config entry
                // afterwards does not change the wrapper returned here.
                aac_country_config = aac_country_config ?? new AacCountryConfig(GetValueOrDefault<JsonObject>("aac-country-config"));
                return aac_country_config;
            }
        }
        public AacBitrates AacBitrates
        {
            get
            {
                // Cached in the same way as AacCountryConfig, so a later change to the
                // aac-bitrates entry is not reflected.
                aac_bitrates = aac_bitrates ?? new AacBitrates(GetValueOrDefault<JsonObject>("aac-bitrates"));
                return aac_bitrates;
            }
        }
    }

    /// <summary>
    /// Bitrate numbers for four AAC quality levels, each read as an int from its aac-prefixed key.
    /// </summary>
    public class AacBitrates : JsonObject
    {
        public AacBitrates(JsonObject json)
            : base(json)
        {
        }

        public int High
        {
            get
            {
                return GetValueOrDefault<int>("aac-high");
            }
        }
        public int Low
        {
            get
            {
                return GetValueOrDefault<int>("aac-low");
            }
        }
        public int VeryHigh
        {
            get
            {
                return GetValueOrDefault<int>("aac-very-high");
            }
        }
        public int VeryLow
        {
            get
            {
                return GetValueOrDefault<int>("aac-very-low");
            }
        }
    }

    /// <summary>
    /// Strings for web use and three mobile connection states, returned as stored with no parsing.
    /// </summary>
    public class AacCountryConfig : JsonObject
    {
        public AacCountryConfig(JsonObject json)
            : base(json)
        {
        }

        public string Web
        {
            get
            {
                return GetValueOrDefault<string>("web");
            }
        }
        public string MobileCellular
        {
            get
            {
                return GetValueOrDefault<string>("mobile-cellular");
            }
        }
        public string MobileWifi
        {
            get
            {
                return GetValueOrDefault<string>("mobile-wifi");
            }
        }
        public string MobileOffline
        {
            get
            {
                return GetValueOrDefault<string>("mobile-offline");
            }
        }
    }

    /// <summary>
    /// Buffering parameters for streaming, read key by key on every property access with nothing
    /// cached.
    /// </summary>
    public class ClientDefaultStreamingSettings : JsonObject
    {
        public ClientDefaultStreamingSettings(JsonObject json)
            : base(json)
        {
        }

        public int RingBufferAllocation
        {
            get
            {
                return GetValueOrDefault<int>("ring-buffer-allocation");
            }
        }
        public int SecondsToBuffer
        {
            get
            {
                return GetValueOrDefault<int>("seconds-to-buffer");
            }
        }
        public int MaxBufferCount
        {
            get
            {
                return GetValueOrDefault<int>("max-buffer-count");
            }
        }
        public int MinBufferCount
        {
            get
            {
                return GetValueOrDefault<int>("min-buffer-count");
            }
        }
        /// <summary>
        /// The only fractional setting here, read as a float rather than an int.
        /// </summary>
        public float RebufferFraction
        {
            get
            {
                return GetValueOrDefault<float>("rebuffer-fraction");
            }
        }
        public int BufferingTimeoutSeconds
        {
            get
            {
                return GetValueOrDefault<int>("buffering-timeout-seconds");
            }
        }
        public int MaxBufferUnderruns
        {
            get
            {
                return GetValueOrDefault<int>("max-buffer-underruns");
            }
        }
    }
}
