/*
 * Fills the fixed MissionItem slots with the current wave's missions and shows the wave counter.
 * SetMaxMissionCount should be called first, since the header uses maxMission. Slots beyond the
 * list are hidden, and MissionClear addresses slots by the same index as the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MissionList : MonoBehaviour {
    public MissionItem[] items;
    Mission[] missionList;
    int missionIdx;
    int activeCount;
    [Space(10f)]
    public Text waveText;

    [Header("아이템 올라오는 애니메이션 시간")]
    public float riseTime;

    int maxMission;

    public void HideMission()
    {
        for (int a= 0; a< items.Length;a++)
        {
            items[a].gameObject.SetActive(false);
        }
    }

    public void SetMaxMissionCount(int count)
    {
        maxMission = count;
    }
    public void DisplayMission(List<Mission> list,int stage)
    {
        waveText.text = $"WAVE {stage}/{maxMission}";
        for (int a=0;a< items.Length;a++)
        {
            if (a < list.Count)
            {
                items[a].gameObject.SetActive(true);
                items[a].SetItem(list[a]);
                if (a > 0)
                { //미션0번은 컴보라서 사라지는 문구 방식이 다름.
                    items[a].StartFadeAnimation(riseTime);
                }
                else
                {
                    // The first slot does not rise in. If its count is already zero or below, it
                    // is marked clear and hidden straight away.
                    if (0 >= list[a].count)
                    {//클리어한 미션이라면 클리어 처리
                        list[a].clear = true;
                        items[a].gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                items[a].gameObject.SetActive(false);
            }
        }
    }

    public void MissionClear(int idx)
    {
        items[idx].SetClear();
    }
}
