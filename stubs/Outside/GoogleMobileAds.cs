// Stand-in for Google Mobile Ads' Unity plug-in, an ad service that is not rebuilt here: loading
// makes an ad ready (an empty ad unit id fails to load); showing, hiding and destroying print what
// a player would see, one line each.
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize(0, 0);

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public class AdRequest
    {
        public class Builder
        {
            private readonly List<string> keywords = new List<string>();

            public Builder AddKeyword(string keyword)
            {
                keywords.Add(keyword);
                return this;
            }

            /// <summary>
            /// The device id is ignored, and Build below drops the keywords, so a request carries
            /// nothing; the real builder passes both to the ad server.
            /// </summary>
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class BannerView
    {
        private readonly string adUnitId;
        private readonly AdPosition position;
        private bool loaded;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.position = position;
        }

        // A banner shows as soon as it has loaded.
        public void LoadAd(AdRequest request)
        {
            // Loading finishes at once here; in the plug-in it completes later and can fail for
            // reasons other than an empty id.
            loaded = !string.IsNullOrEmpty(adUnitId);
            Show();
        }

        public void Show()
        {
            if (loaded)
                Engine.Output("ad: banner " + adUnitId + " shown at the " + position.ToString().ToLowerInvariant());
        }

        public void Hide()
        {
            if (loaded)
                Engine.Output("ad: banner hidden");
        }

        public void Destroy()
        {
            if (loaded)
                Engine.Output("ad: banner removed");
            loaded = false;
        }
    }

    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = !string.IsNullOrEmpty(adUnitId);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (loaded)
                Engine.Output("ad: interstitial " + adUnitId + " shown");
        }

        public void Destroy()
        {
            loaded = false;
        }
    }
}
