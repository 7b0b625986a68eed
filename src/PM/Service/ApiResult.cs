/*
 * Reads the JSON envelope of a service reply and turns its payload into a typed object, trying the
 * "result" string first and then the whole raw reply text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace PM.Service
{
    public class ApiResult
    {
        public ApiResult()
        {
        }

        [JsonProperty("success")]
        public bool Success { get; set; }
        [JsonProperty("result")]
        public string Result { get; set; }
        /// <summary>
        /// Not read from or written to JSON; callers fill it with the full reply text after
        /// deserializing.
        /// </summary>
        [JsonIgnore]
        public string Raw { get; set; }
    }

    public static class ApiResultExt
    {
        /// <summary>
        /// Returns null when Success is false, when both Result and Raw are blank, or when parsing
        /// throws, because every exception is swallowed and t is still null.
        /// </summary>
        public static T GetResult<T>(this ApiResult r) where T : class
        {
            T t = null;
            try
            {
                if (r.Success)
                {
                    if (!String.IsNullOrWhiteSpace(r.Result))
                    {
                        t = JsonConvert.DeserializeObject<T>(r.Result);
                        return t;
                    }
                    else
                    {
                        if (!String.IsNullOrWhiteSpace(r.Raw))
                        {
                            // Only the type names are compared, so any T whose simple name matches
                            // takes this branch.
                            if (typeof(T).Name == typeof(JObject).Name)
                            {
                                try
                                {
                                    // A parse failure is swallowed here and the method falls
                                    // through to return null.
                                    t = JObject.Parse(r.Raw) as T;
                                    return t;
                                }
                                catch { }
                            }
                            else
                            {
                                t = JsonConvert.DeserializeObject<T>(r.Raw);
                                return t;
                            }
                        }
                    }
                }
            }
            catch (Exception) 
            { 
            }
            return t;
        }
    }
}
