// Stand-in for the ad plug-in: prints what it is asked to do and shows no ads (no network).
using System;

public static class AdvertisementHandler
{
    public enum AdvSize { BANNER }
    public enum AdvOrientation { HORIZONTAL }
    public enum Position { BOTTOM, CENTER_HORIZONTAL }
    public enum AnimationInType { FADE_IN }
    public enum AnimationOutType { FADE_OUT }
    public enum LevelOfDebug { LOW }

    public static void Instantiate(string publisherId, AdvSize size, AdvOrientation orientation, Position vertical, Position horizontal,
        bool test, AnimationInType animationIn, AnimationOutType animationOut, LevelOfDebug debug)
    {
        Console.WriteLine("ads: set up {0} at {1} {2}", size, vertical, horizontal);
    }

    public static void EnableAds() { Console.WriteLine("ads: enabled"); }
    public static void ShowAds() { Console.WriteLine("ads: shown"); }
    public static void HideAds() { Console.WriteLine("ads: hidden"); }
}
