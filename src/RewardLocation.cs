/*
 * Where a rewarded ad is watched from; its number is the origin passed to
 * MelvedexAdsManager.ShowRewardedAd, whose other origins (1 time extension, 2 free gems, 3 rune
 * map, 5 mini-game, 6 daily rewards) are passed as bare numbers.
 */
public enum RewardLocation
{
    Pre_Level = 4
}
