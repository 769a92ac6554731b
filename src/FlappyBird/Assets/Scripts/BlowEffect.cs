/*
 * Spawns short-lived effect prefabs under this object at a given row height and destroys each
 * after a fixed delay. A line clear shows two effects together, lasting 0.3 and 1.0 seconds. The
 * whole-board effect lasts 0.2 seconds at height 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlowEffect : MonoBehaviour
{
    public GameObject LineBlow;
    public GameObject LineBlowSec;
    public GameObject AllBlow;

    public void ActivateLineBlow(int y)
    {
        StartCoroutine(Show(false, y));
    }

    public void ActivateAllBlow(float t)
    {
        StartCoroutine(Show(true, 0));
    }

    IEnumerator Show(bool isAllBlow, int y)
    {
        if (isAllBlow)
        {
            GameObject obj = Instantiate(AllBlow, transform);
            obj.transform.localPosition = new Vector3(0.0f, y, 0.0f);
            yield return new WaitForSeconds(0.2f);
            obj.SetActive(false);
            Destroy(obj);
            obj = null;
        }
        else
        {
            // Both run as separate coroutines, so the two effects start in the same frame and end
            // independently.
            StartCoroutine(DoLineEffect(y));
            StartCoroutine(DoPopEffect(y));
        }        
    }

    IEnumerator DoLineEffect(int y)
    {
        GameObject obj = Instantiate(LineBlow, transform);
        obj.transform.localPosition = new Vector3(0.0f, y, 0.0f);
        yield return new WaitForSeconds(0.3f);
        obj.SetActive(false);
        Destroy(obj);
        obj = null;
    }

    IEnumerator DoPopEffect(int y)
    {
        GameObject objPop = Instantiate(LineBlowSec, transform);
        objPop.transform.localPosition = new Vector3(0.0f, y, 0.0f);
        yield return new WaitForSeconds(1.0f);
        objPop.SetActive(false);
        Destroy(objPop);
        objPop = null;
    }
}
