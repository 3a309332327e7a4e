/*
 * Holds one ads, store and game services object, forwarding each rewarded-ad result to the static
 * OnRewardedFinishedCallback event; GemsPerAd defaults to 10.
 */
using System;
using ThirdParty;
using Valratra.DesignPatterns;
using UnityEngine;

namespace ZenreNix.ZigZag
{
    public class ThirdPartyManager : SingletonMonobehaviour<ThirdPartyManager>
    {
        public static event Action<bool> OnRewardedFinishedCallback = isSuccess => { };

        [SerializeField] private int _gemsPerAd = 10;

        public int GemsPerAd => _gemsPerAd;
        public Ads Ads { get; } = new Ads(isSuccess => OnRewardedFinishedCallback(isSuccess));
        public InApps InApps { get; } = new InApps();
        public GameServices GameServices { get; } = new GameServices();
    }
}
