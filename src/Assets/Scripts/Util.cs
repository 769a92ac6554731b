/*
 * Static helpers with no state of their own: PlayerPrefs wrappers with fixed defaults (0 for ints,
 * an empty string for strings), log wrappers, a child-clearing loop, cell counts per block type,
 * distinct random column picks, rounding that sends .5 away from zero, and a check for guest ids.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 공용 유틸 함수 모음 (로그, PlayerPrefs 저장/로드, 블럭 정보 등)
/// </summary>
public static class Util
{
    //공격 블럭 한 줄에 들어가는 돌 블럭 개수 (필드 폭 12 중 절반)
    const int ATTACK_LINE_LENGTH = 6;

    #region 로그
    public static void DebugLog(string msg)
    {
        Debug.Log(msg);
    }

    public static void WarningLog(string msg)
    {
        Debug.LogWarning(msg);
    }
    #endregion

    #region PlayerPrefs
    public static int LoadIntData(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SaveIntData(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static string LoadStringData(string key)
    {
        return PlayerPrefs.GetString(key, string.Empty);
    }

    public static void SaveStringData(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }
    #endregion

    public static void RemoveAllChild(Transform parent)
    {
        // Children are destroyed from the last index down to 0.
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(parent.GetChild(i).gameObject);
        }
    }

    //블럭 타입별 셀 개수 (Block의 위치 설정 코드 기준)
    public static int GetBlockLength(Block.TYPE type)
    {
        switch (type)
        {
            case Block.TYPE.SHORT_STICK:
                return 2;

            case Block.TYPE.LEFT_TOP:
            case Block.TYPE.RIGHT_TOP:
            case Block.TYPE.LEFT_BOTTOM:
            case Block.TYPE.RIGHT_BOTTOM:
            case Block.TYPE.H_STICK:
            case Block.TYPE.STICK:
                return 3;

            case Block.TYPE.BOX:
            case Block.TYPE.H_LONGSTICK:
            case Block.TYPE.LONG_STICK:
            case Block.TYPE.UP_CENTER:
            case Block.TYPE.DOWN_CENTER:
            case Block.TYPE.LEFT_CETER:
            case Block.TYPE.RIGHT_CENTER:
                return 4;

            case Block.TYPE.CROSS:
                return 5;

            case Block.TYPE.ATTACK_BLOCK_ONE:
                // Attack blocks fill whole lines of 6, so one, two and three lines give 6, 12 and
                // 18 cells.
                return ATTACK_LINE_LENGTH;
            case Block.TYPE.ATTACK_BLOCK_TWO:
                return ATTACK_LINE_LENGTH * 2;
            case Block.TYPE.ATTACK_BLOCK_THREE:
                return ATTACK_LINE_LENGTH * 3;
        }
        // Any type not listed above gets 0.
        return 0;
    }

    //0 ~ width-1 중에서 서로 다른 x 좌표를 count개 뽑음
    public static List<int> GetRandomPointX(int count, int width)
    {
        List<int> points = new List<int>();
        for (int i = 0; i < width; i++)
        {
            points.Add(i);
        }

        // This is a partial Fisher-Yates shuffle: each slot i swaps with a random slot from i to
        // width - 1, so the first count entries are distinct. For example, a count of 3 and a
        // width of 12 give three different columns, and a count above the width is cut to the
        // width.
        count = Mathf.Min(count, width);
        for (int i = 0; i < count; i++)
        {
            int rand = Random.Range(i, width);
            int temp = points[i];
            points[i] = points[rand];
            points[rand] = temp;
        }

        // Everything after the first count shuffled entries is dropped.
        points.RemoveRange(count, width - count);
        return points;
    }

    //0.5는 올림
    public static int RoundToInt(float value)
    {
        // A midpoint goes away from zero, so 2.5 becomes 3 and -2.5 becomes -3, where
        // Mathf.RoundToInt would round 2.5 to the even 2.
        return (int)System.Math.Round(value, System.MidpointRounding.AwayFromZero);
    }

    public static AnimationClip[] GetAnimationClips(Animator anim)
    {
        return anim.runtimeAnimatorController.animationClips;
    }

    //게스트 아이디: 2~12자의 글자 또는 숫자
    public static bool IsValidID(string id)
    {
        // Only ids of 2 to 12 characters are accepted. char.IsLetterOrDigit also accepts non-Latin
        // letters and digits.
        if (string.IsNullOrEmpty(id) || id.Length < 2 || id.Length > 12)
            return false;

        for (int i = 0; i < id.Length; i++)
        {
            if (!char.IsLetterOrDigit(id[i]))
                return false;
        }
        return true;
    }
}
