/*
 * Runs coroutines as tracked subtasks on the owning MonoBehaviour and lets a caller yield until
 * all have finished. StartSubTask adds a false flag per coroutine, and its wrapper sets that flag
 * when the coroutine ends. WaitForAll polls every flag once per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineHelper
{
    private MonoBehaviour owner;
    private List<bool> subTaskChecker;

    public CoroutineHelper(MonoBehaviour ownerComp)
    {
        subTaskChecker = new List<bool>();
        owner = ownerComp;
    }

    public void StartSubTask(IEnumerator cor)
    {
        subTaskChecker.Add(false);
        owner.StartCoroutine(JoinCoroutine(subTaskChecker.Count - 1, cor));
    }

    public Coroutine WaitForAll()
    {
        return owner.StartCoroutine(WaitSubTask());
    }

    IEnumerator WaitSubTask()
    {
        bool complete = false;

        while (true)
        {
            // With no subtasks started, this stays true and the wait ends on its first pass.
            complete = true;
            for (int i = 0; i < subTaskChecker.Count; i++)
            {
                if (!subTaskChecker[i])
                {
                    complete = false;
                    break;
                }
            }

            if (complete)
            {
                break;
            }

            yield return null;
        }
        // Clearing lets the next batch number its flags from zero again.
        subTaskChecker.Clear();
    }

    IEnumerator JoinCoroutine(int idx, IEnumerator cor)
    {
        yield return owner.StartCoroutine(cor);
        subTaskChecker[idx] = true;
    }
}
