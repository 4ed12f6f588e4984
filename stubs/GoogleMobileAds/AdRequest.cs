// Stand-in for GoogleMobileAds.Api.AdRequest (Google Mobile Ads SDK): the request and its extras.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public Dictionary<string, string> Extras { get; private set; }

        AdRequest(Builder builder) { Extras = new Dictionary<string, string>(builder.extras); }

        // Stand-in only: how the network serves an ad for this request, as the shown line says it.
        internal string Served { get { string npa; return Extras.TryGetValue("npa", out npa) && npa == "1" ? " (non-personalized)" : ""; } }

        public class Builder
        {
            internal readonly Dictionary<string, string> extras = new Dictionary<string, string>();

            public Builder AddExtra(string key, string value)
            {
                extras[key] = value;
                return this;
            }

            public AdRequest Build() { return new AdRequest(this); }
        }
    }
}
