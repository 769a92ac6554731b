/*
 * Shows one floating score or praise label and animates it away. Initialize fills the main and
 * bonus texts from the score type and counts, pushes older active sibling labels upward, colours
 * the label and starts FadeOutAndUp. FadeOutAndUp runs a rise, a text fade and an outline fade
 * side by side, then deactivates and destroys the object after ShowTextTime. A sibling's PushUp
 * only records a pending offset in pushValue and nowPushUp, and that label's own MoveUpText
 * applies it on its next frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ComboScoreText : MonoBehaviour
{
    public Text Basic;
    public Text Bonus;
    public Outline BasicOutLine;
    public Outline BonusOutLine;
    public GameObject FxObj;
    Transform basicScoreTrans;
    Transform bonusScoreTrans;

    //스페셜클리어, 줄클리어
    //콤보는 숫자 표기가 따로 있음
    [Space(10f)]
    [Header("블럭 특수 파괴시에 나오는 문구들")]
    public string LineClearText = "COOL !";
    public string DoubleLineClearText = "GREAT !!";
    public string TripleLineClearText = "WOW !";
    public string AllClearText = "AWESOME !";
    public string ColorChangeText = "COLOR CHANGE !";

    [Space(10f)]
    public float MoveUpSpeed = 80f;
    public float ShowTextTime = 1f;
    bool nowPushUp = false;
    bool pushed = false;
    float pushValue;
    public float PushUpvalue = 80f;

    /// <summary>
    /// The two transforms must be cached before SetScoreView, which toggles them. SetColor runs
    /// after SetScoreText because it reads Bonus.color, which the combo case may just have
    /// replaced, and then forces it opaque.
    /// </summary>
    public void Initialize(ScoreControl.TYPE type, int basic, int combo, Color col)
    {
        transform.name = basic + "," + combo;
        basicScoreTrans = Basic.transform;
        bonusScoreTrans = Bonus.transform;

        SetScoreView(type, basic, combo);
        SetScoreText(type, basic, combo);
        SetPosition();
        SetColor(col);

        StartCoroutine(FadeOutAndUp());
    }

    void SetColor(Color col)
    {
        col.a = 1f;
        Basic.color = col;

        Color color = Bonus.color;
        color.a = 1f;
        Bonus.color = color;
    }

    /// <summary>
    /// The new label is taken to be the parent's last child, so each earlier active sibling is
    /// pushed by a count derived from the total child count. Each of those siblings is expected to
    /// carry a ComboScoreText. With three active children, index 0 gets PushUp(2) and index 1 gets
    /// PushUp(1), so older labels move further. Inactive children, such as ones already hidden
    /// while their Destroy is pending, are skipped.
    /// </summary>
    void SetPosition()
    {
        Transform child;
        if (transform.parent.childCount >= 2)
        {
            for (int a = 0, cnt = 0; a < transform.parent.childCount - 1; a++)
            {
                child = transform.parent.GetChild(a);
                if (!child.gameObject.activeSelf)
                    continue;

                child.GetComponent<ComboScoreText>().PushUp(transform.parent.childCount -1 - cnt);
                cnt++;
            }
        }
    }

    /// <summary>
    /// pushValue is the total offset wanted, not an increment: with PushUpvalue 80 and count 2 it
    /// is 160. Once MoveUpText has set pushed, every later request is dropped.
    /// </summary>
    public void PushUp(int count)
    {
        if (pushed)
        {
            return;
        }
        pushValue = PushUpvalue * count;
        nowPushUp = true;
    }

    void SetScoreText(ScoreControl.TYPE type, int basic, int combo)
    {
        switch (type)
        {
            case ScoreControl.TYPE.NO_COMBO:
            case ScoreControl.TYPE.COMBO:
                {
                    //점수 텍스트
                    Basic.text = "+ " + basic * 10;

                    // The score reads basic times ten, so basic 5 shows "+ 50". The bonus counts
                    // from the second hit, so combo 3 reads "2 COMBO". SetScoreView hides the
                    // bonus for NO_COMBO whatever the combo, and for COMBO it shows the bonus only
                    // when combo exceeds 1.
                    if (combo > 1)
                    {
                        //보너스 텍스트
                        Bonus.text = (combo - 1) + " COMBO";
                        Bonus.color = IngameManager.Instance.ComboTextColor;
                    }

                    FxObj.SetActive(false);
                }
                break;
            case ScoreControl.TYPE.LINE:
                {
                    //보너스 텍스트
                    Basic.text = LineClearText;

                    FxObj.SetActive(false);
                }
                break;
            case ScoreControl.TYPE.LINE_DOUBLE:
                {
                    //보너스 텍스트
                    Basic.text = DoubleLineClearText;

                    FxObj.SetActive(false);
                }
                break;
            case ScoreControl.TYPE.LINE_TRIPLE:
                {
                    //보너스 텍스트
                    Basic.text = TripleLineClearText;

                    FxObj.SetActive(false);
                }
                break;
            case ScoreControl.TYPE.COLOR_CHANGE:
                {
                    //보너스 텍스트
                    Basic.text = ColorChangeText;

                    FxObj.SetActive(false);
                }
                break;
            case ScoreControl.TYPE.ALL_CLEAR:
                {
                    //보너스 텍스트
                    Basic.text = AllClearText;

                    FxObj.SetActive(true);
                }
                break;
        }
    }

    void SetScoreView(ScoreControl.TYPE type, int basic, int combo)
    {
        basicScoreTrans.gameObject.SetActive(true);
        if (type == ScoreControl.TYPE.COMBO)
        {
            bonusScoreTrans.gameObject.SetActive(combo > 1);
        }
        else if (type == ScoreControl.TYPE.NO_COMBO || type == ScoreControl.TYPE.LINE || type == ScoreControl.TYPE.LINE_DOUBLE ||
            type == ScoreControl.TYPE.LINE_TRIPLE || type == ScoreControl.TYPE.ALL_CLEAR || type == ScoreControl.TYPE.COLOR_CHANGE)
        {
            bonusScoreTrans.gameObject.SetActive(false);
        }
        else
        {
            bonusScoreTrans.gameObject.SetActive(true);
        }
    }

    IEnumerator FadeOutAndUp()
    {
        //코루틴
        StartCoroutine(MoveUpText());
        StartCoroutine(FadeOutText());
        StartCoroutine(FadeOutTextOutline());

        //time
        yield return new WaitForSeconds(ShowTextTime);

        //Destroy
        gameObject.SetActive(false);
        Destroy(gameObject);
    }

    /// <summary>
    /// 위로 올라가는 코루틴
    /// </summary>
    /// <returns></returns>
    IEnumerator MoveUpText()
    {
        float tick = 0f;

        // Dividing by ShowTextTime makes the total rise MoveUpSpeed units whatever the duration,
        // which is 80 units over 1 second with the defaults. Pushes raise the base height strY,
        // not the speed.
        float moveVal = MoveUpSpeed / ShowTextTime;
        Vector3 pos = transform.localPosition;
        float strY = pos.y;
        float pushedValue = 0f;
        //moveVal
        while (tick <= ShowTextTime)
        {
            #region Push Up if pushed
            if (nowPushUp)
            {
                if (tick < ShowTextTime * 0.5f)
                {
                    // Only the difference from what was already applied is added, so a label
                    // pushed for count 1 and later for count 2 climbs 80 and then another 80. A
                    // request that arrives in the second half of the lifetime is not applied and
                    // sets pushed instead.
                    strY += pushValue - pushedValue;
                    pushedValue = pushValue;
                }
                nowPushUp = false;
                pushed = tick >= ShowTextTime * 0.5f;
            } 
            #endregion
            pos.y = strY + moveVal * tick;
            transform.localPosition = pos;
            tick += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator FadeOutText()
    {
        //introtime
        float delay = 0.3f;
        // With the defaults the text stays opaque for 0.3 seconds and then fades over 0.7,
        // dropping 1/0.7 alpha per second, so it nears zero about when FadeOutAndUp destroys the
        // object. ShowTextTime is assumed to exceed the 0.3 delay.
        float time = ShowTextTime - delay;

        float colVal = 1f / time;
        Color basicCol = Basic.color;
        Color bonusCol = Bonus.color;
        float tick = 0f;

        //time
        yield return new WaitForSeconds(delay);
        //fadeout
        while (tick <= time)
        {
            float alphaVal = 1f - colVal * tick;
            basicCol.a = alphaVal;
            bonusCol.a = alphaVal;
            Bonus.color = bonusCol;
            Basic.color = basicCol;

            tick += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator FadeOutTextOutline()
    {
        //introtime
        float delay = 0.3f;
        float time = ShowTextTime - delay;

        Color basicCol = BasicOutLine.effectColor;
        Color bonusCol = BonusOutLine.effectColor;
        // The outline fades from its own starting alpha rather than from 1, on the same delay and
        // timing as the text.
        float startA = basicCol.a;
        float colVal = startA / time;
        float tick = 0f;

        //time
        yield return new WaitForSeconds(delay);
        //fadeout
        while (tick <= time)
        {
            float alphaVal = startA - colVal * tick;
            basicCol.a = alphaVal;
            bonusCol.a = alphaVal;
            BonusOutLine.effectColor = bonusCol;
            BasicOutLine.effectColor = basicCol;

            tick += Time.deltaTime;
            yield return null;
        }
    }
}
