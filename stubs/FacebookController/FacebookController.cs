// Stand-in for the game's Facebook sign-in and analytics wrapper (FacebookController): nobody is signed in and a
// login is declined (its failure callback runs); tracking calls print what they track.
using System;
using UnityEngine;

public static class FacebookController
{
    public static bool IsLoggedIn { get; private set; }
    public static string UserID { get; private set; } = "";
    public static Sprite ProfileImage { get; private set; }

    public static void Init() => Console.WriteLine("[Facebook] initialized");

    public static void LoginFaceBook(Action onSuccess, Action onFailure)
    {
        IsLoggedIn = false;
        Console.WriteLine("[Facebook] login declined");
        onFailure?.Invoke();
    }

    public static void LogOut(Action callback)
    {
        IsLoggedIn = false;
        UserID = "";
        ProfileImage = null;
        Console.WriteLine("[Facebook] logged out");
        callback?.Invoke();
    }

    // Name and picture come from the signed-in profile; without one there is nothing to fetch.
    public static void SetNameAndPicture(Action done)
    {
        Console.WriteLine(IsLoggedIn ? "[Facebook] profile loaded" : "[Facebook] no profile: not logged in");
        done?.Invoke();
    }

    public static void TrackingEvents(string category, string eventName, string paramOne, string paramTwo,
        string valueOneName, long valueOne, string valueTwoName, long valueTwo, string valueThreeName, long valueThree)
    {
        Console.WriteLine($"[Facebook] event {category}/{eventName}" + Part(paramOne) + Part(paramTwo)
            + Value(valueOneName, valueOne) + Value(valueTwoName, valueTwo) + Value(valueThreeName, valueThree));
    }

    public static void TrackingPurchase(string productId, string currencyCode, double price) =>
        Console.WriteLine($"[Facebook] purchase {productId} {price.ToString(System.Globalization.CultureInfo.InvariantCulture)} {currencyCode}");

    public static void TrackingCohort(int index, int value) => Console.WriteLine($"[Facebook] cohort {index} = {value}");

    static string Part(string text) => string.IsNullOrEmpty(text) ? "" : " " + text;
    static string Value(string name, long value) => string.IsNullOrEmpty(name) ? "" : $" {name}={value}";
}
