/*
 * Holds one character's shop entry: its sprites, a buy condition with its value, a name and two
 * diamond prices. It can also take these values over from another instance.
 */
using UnityEngine;



public class CharacterItemInfo : MonoBehaviour
{
    public enum BUY_CONDITION
    {
        DIAMOND,
        FACEBOOK_LOGIN,
        DAILY,
        CASH,
        NONE
    }

    public Sprite CharacterSpr;
    public Sprite DiaGlowSpr;
    public BUY_CONDITION Condition;
    public int ConditionValue;
    public string CharacterName;

    public float DiamondCash;

    public int Diamond;

    /// <summary>
    /// Overwrites this entry's fields with those of info. DiaGlowSpr is not copied, so this entry
    /// keeps its own.
    /// </summary>
    public void Copy(CharacterItemInfo info)
    {
        CharacterSpr = info.CharacterSpr;
        Condition = info.Condition;
        ConditionValue = info.ConditionValue;
        CharacterName = info.CharacterName;
        DiamondCash = info.DiamondCash;
        Diamond = info.Diamond;
    }
}
