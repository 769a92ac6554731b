/*
 * Drives one mission row in the HUD. SetItem stores the row in the mission's UI field so mission
 * code can later call SetProgress, SetTimerFill or SetClear on it. It then picks a layout from the
 * mission type: a block icon with a number, a combo number, a countdown bar, or, for type values
 * above 200, an icon plus a second count. Missions of type NONE keep the plain title.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class MissionItem : MonoBehaviour {
    public Text title;
    public Image clearMark;
    public Image timeBar;
    public Image blockIcon;
    public GameObject timeIcon;
    //new//콤보, 원샷 숫자
    public Text oneshotText;
    public Text comboText;

    RectTransform tr;
    CanvasGroup cg;
    public void SetItem(Mission miss)
    {
        title.gameObject.SetActive(true);
        title.text = miss.title;
        clearMark.gameObject.SetActive(false);
        timeBar.fillAmount = 0;

        miss.UI = this;

        if (miss.type == Mission.MISSION_TYPE.NONE)
        {
            //런 모드
            return;
        }
        MissionTypeSet(miss);
    }

    void MissionTypeSet(Mission miss)
    {
        //new UI
        title.resizeTextForBestFit = true;

        // Every optional part is hidden first so a reused row carries nothing over from its
        // previous layout before the matching branch turns its own parts back on.
        comboText.transform.parent.gameObject.SetActive(false);
        blockIcon.transform.parent.gameObject.SetActive(false);
        oneshotText.gameObject.SetActive(false);
        title.gameObject.SetActive(false);
        timeIcon.SetActive(false);

        if (miss.type == Mission.MISSION_TYPE.COLOR_DEST)
        {
            blockIcon.transform.parent.gameObject.SetActive(true);
            blockIcon.sprite = miss.icon;
            title.gameObject.SetActive(true);
            title.text = miss.title; //숫자
        }
        else if (miss.type == Mission.MISSION_TYPE.COMBO)
        {
            comboText.transform.parent.gameObject.SetActive(true);
            comboText.text = miss.title; //숫자
        }
        else if (miss.type == Mission.MISSION_TYPE.TIME_ATTACK)
        {
            SetTimer();
            // The countdown runs in the mission controller, which is handed this row to update.
            IngameManager.Instance.missionCtrl.StartTimer(miss.time, this);
        }
        else if ((int)miss.type > 200)
        {
            blockIcon.transform.parent.gameObject.SetActive(true);
            blockIcon.sprite = miss.icon;
            title.gameObject.SetActive(true);
            title.text = miss.title; //숫자
            oneshotText.gameObject.SetActive(true);
            oneshotText.text = miss.count.ToString(); //숫자
        }
    }

    public void ColorChange(Sprite _icon)
    {
        blockIcon.sprite = _icon;
    }

    public void SetProgress(int cur, int max, string name)
    {
        title.text = name;
        timeBar.fillAmount = (float)cur / max;
    }
    /// <summary>
    /// 타이머시에 [초] 까지 표기해주는 부분
    /// </summary>
    public void SetTimer()
    {
        timeBar.fillAmount = 1;
        timeIcon.SetActive(true);
        title.gameObject.SetActive(true);
        title.resizeTextForBestFit = false;
        title.fontSize = 55; //수정 가능
    }
    /// <summary>
    /// 타이머시에 미션시간을 지속적으로 보여줌..
    /// </summary>
    /// <param name="timer"></param>
    /// <param name="time"></param>
    public void SetTimerFill(float timer, int time)
    {
        // timer is the elapsed seconds. With time 60 and timer 15 the bar is 0.75 full, and the
        // label, rounded by the format to a whole number, reads 45.
        timeBar.fillAmount = 1 - timer / time;
        title.text = string.Format("{0:0}",(time - timer));
    }
    /// <summary>
    /// 클리어 마크를 표시하고 애니메이션을 시작함
    /// </summary>
    public void SetClear()
    {
        // Only the first call shows and animates the mark; SetItem hides it again when the row is
        // reused.
        if (!clearMark.gameObject.activeSelf)
        {
            clearMark.gameObject.SetActive(true);
            StartCoroutine(CheckAnimation());
        }
    }
    IEnumerator CheckAnimation()
    {
        clearMark.fillAmount = 0;
        // The fill rises at six per second, so the sweep takes about a sixth of a second before it
        // is snapped to full.
        for (float t = 0; t < 1; t += Time.deltaTime*6)
        {
            clearMark.fillAmount = t;            
            yield return null;
        }
        clearMark.fillAmount = 1;         
    }

    public void StartFadeAnimation(float time)
    {
        // The RectTransform and CanvasGroup are looked up once and cached; the object needs a
        // CanvasGroup for the fade.
        if (null == tr)
            tr = GetComponent<RectTransform>();
        if (null == cg)
            cg = GetComponent<CanvasGroup>();
        StartCoroutine(FadeAnimation(time));
    }
    IEnumerator FadeAnimation(float time)
    {
        Vector2 origin = tr.anchoredPosition;
        Vector2 pos = origin;
        pos.y -= 55;
        tr.anchoredPosition = pos;
        cg.alpha = 0;

        // t advances by deltaTime / time, so the loop lasts about time seconds. Alpha starts at
        // 0.2, and with a lerp factor of t + 0.2 each frame closes part of the remaining 55-unit
        // gap. The final lines snap position and alpha to their end values.
        for (float t = 0; t < 1; t+=Time.deltaTime/time)
        {
            pos.y = Mathf.Lerp(pos.y, origin.y, t+0.2f);
            tr.anchoredPosition = pos;
            cg.alpha = t+0.2f;
            yield return null;
        }
        tr.anchoredPosition = origin;
        cg.alpha = 1;
    }
}
