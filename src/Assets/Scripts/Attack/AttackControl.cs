/*
 * Keeps a turn-based queue of incoming attacks on the player and answers what those attacks do on
 * the current turn. AttackPlayer queues attacks with staggered delays. UpdateAttack counts each
 * entry's delay down, then its lasting turns. CleanUpAttackList drops entries that have fired and
 * run out. The query methods read the same list to decide the warning text, the attack background,
 * the darkened field, line drops and push-up height. Initialize must run before any other member,
 * since every one of them reads AttackInfoList.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackControl : MonoBehaviour 
{
	public enum DESTROY_TYPE
	{
		LINE_ONE,
		LINE_TWO,
		LINE_ALL,
		COMBO,
		NONE
	}

	/// <summary>
	/// Shared queue of attacks in arrival order; the last entry's delay sets the delay of the next
	/// batch that is queued.
	/// </summary>
	public List<AttackAction> AttackInfoList {get; private set; }

	/// <summary>
	/// Creates the list only when it is missing, so calling this again keeps any attacks already
	/// queued.
	/// </summary>
	public void Initialize()
	{
		if (AttackInfoList == null) 
		{
			AttackInfoList = new List<AttackAction>();
		}
	}

	/// <summary>
	/// Wraps one attack of the given type and delay (third constructor argument 0) and passes it to
	/// AttackPlayer, which may reject it or replace its delay.
	/// </summary>
	public void CreateAttack(int delay, AttackAction.TYPE _type)
	{
        AttackAction[] attack = new AttackAction[1];

		for(int i = 0 ; i < 1 ; ++i)
		{

            attack[i] = new AttackAction(_type, delay, 0);
		}

		AttackPlayer (attack);
	}

	public void AttackPlayer(AttackAction[] attack)
	{
		// With nothing queued, the batch is added with the delays it came with.
		if (AttackInfoList.Count <= 0) 
		{
			// attack info add
			for (int i = 0; i < attack.Length; ++i) 
			{
				AttackInfoList.Add (attack [i]);
			}
		} 
		else 
		{
			bool canAdd = true;

			// A batch is refused when any type in it already has a queued entry that has not fired
			// yet; entries that are already firing do not block it.
			for (int i = 0; i < AttackInfoList.Count; ++i) 
			{
				for (int j = 0; j < attack.Length; j++) 
				{
					if (AttackInfoList[i].Type == attack [j].Type && AttackInfoList [i].AttackGo == false) 
					{
						canAdd = false;
					}
				}
			}

			if (canAdd == false) 
			{
				return;
			}

			// New attacks land two turns after the last queued one: a last delay of 3 gives every
			// attack in the batch delay 5, overwriting their own delays.
			int delay = AttackInfoList [AttackInfoList.Count - 1].AttackDelay;

			delay += 2;

			for (int i = 0; i < attack.Length; ++i) 
			{
				attack [i].AttackDelay = delay;

				AttackInfoList.Add (attack [i]);
			}
		}
	}

	/// <summary>
	/// Advances every entry by one turn. Delay drops to a floor of 0, and an entry whose delay
	/// reaches 0 is marked as fired and loses one lasting turn in the same call. Example: delay 1
	/// with LastingTurn 2 becomes delay 0, fired, LastingTurn 1.
	/// </summary>
	public void UpdateAttack()
	{
		for(int i = 0 ; i < AttackInfoList.Count ; ++i)
		{
			AttackInfoList[i].AttackDelay --;
			AttackInfoList [i].AttackDelay = Mathf.Max (0, AttackInfoList [i].AttackDelay);

			if (AttackInfoList [i].AttackDelay == 0) 
			{
				AttackInfoList [i].AttackGo = true;
			}

			if (AttackInfoList [i].AttackGo == true) 
			{
				AttackInfoList [i].LastingTurn --;
				AttackInfoList [i].LastingTurn = Mathf.Max (0, AttackInfoList [i].LastingTurn);
			}
		}
	}

    public void CleanUpAttackList()
    {
        // Walks backward so RemoveAt does not shift an unvisited entry into the current index.
        for (int i = AttackInfoList.Count -1 ; i >= 0 ; --i)
        {
            // Only entries that have fired and have no lasting turns left are removed.
            if(AttackInfoList[i].LastingTurn <= 0 && AttackInfoList[i].AttackGo == true && AttackInfoList[i].AttackDelay <= 0)
            {
                AttackInfoList.RemoveAt(i);
            }
        }
    }

	public bool NowFieldBlockDark()
	{
		List<AttackAction> attackList = AttackInfoList;
		for(int i = 0 ; i < attackList.Count ; i ++)
		{
            // The field counts as dark while any CLOUD attack is firing, including its later
            // lasting turns.
            if(attackList[i].Type == AttackAction.TYPE.CLOUD && attackList[i].AttackGo == true)
			{
                return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Shows the warning text when an entry that has not fired will reach delay 0 on the next
	/// UpdateAttack; otherwise hides the warning object.
	/// </summary>
	public void UpdateWarningEffect()
	{
		if (AttackInfoList.Count <= 0) 
		{
			IngameManager.Instance.UImanager.AttackedObj.SetActive (false);
		}

		for (int i = 0; i < AttackInfoList.Count; i++) 
		{
			if (AttackInfoList [i].AttackGo == false && AttackInfoList [i].AttackDelay == 1) 
			{
				// Returns after the first match, so the coroutine starts at most once per call.
				StartCoroutine (IngameManager.Instance.UImanager.ShowAttackedText ());
				return;
			}
		}

		IngameManager.Instance.UImanager.AttackedObj.SetActive (false);
	}

	/// <summary>
	/// True while any entry is one or two turns from firing.
	/// </summary>
	public bool NowShowAttackBG()
	{
		if (AttackInfoList.Count <= 0) 
		{
			return false;
		}

		for (int i = 0; i < AttackInfoList.Count; ++i) 
		{
			if (AttackInfoList [i].AttackDelay == 1 || AttackInfoList [i].AttackDelay == 2) 
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Empties the queue and hides the warning object together, so no warning stays up for attacks
	/// that no longer exist.
	/// </summary>
	public void RemoveAllAttack()
	{
		AttackInfoList.Clear ();

		IngameManager.Instance.UImanager.AttackedObj.SetActive (false);
	}

	public void AttackEnemyHealth(int point)
	{
		if (point <= 0) 
		{
			return;
		}
	}

    public void DoAttack(DESTROY_TYPE type)
    {
        if(type == DESTROY_TYPE.LINE_ALL)
        {
           
        }
        else if(type == DESTROY_TYPE.LINE_TWO || type == DESTROY_TYPE.LINE_ONE)
        {

        }
    }

    /// <summary>
    /// Same delay-1 test as the warning, limited to line-drop attacks: true when one will fire on
    /// the next turn.
    /// </summary>
    public bool NextTurnAttackBlockDrop()
    {
        for (int i = 0; i < AttackInfoList.Count; ++i)
        {
            if(AttackInfoList[i].IsLineDropAttack(AttackInfoList[i].Type) && AttackInfoList[i].AttackDelay == 1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Delay 0 means the attack is firing now or is still in its lasting turns.
    /// </summary>
    public bool NowAttackBlockDrop()
    {
        for (int i = 0; i < AttackInfoList.Count; ++i)
        {
            if (AttackInfoList[i].IsLineDropAttack(AttackInfoList[i].Type) && AttackInfoList[i].AttackDelay == 0)
            {
                return true;
            }
        }
        return false;
    }

    public bool NowPushUpAttack()
    {
        for (int i = 0; i < AttackInfoList.Count; ++i)
        {
            if (AttackInfoList[i].IsPushupAttack(AttackInfoList[i].Type) && AttackInfoList[i].AttackDelay == 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the push-up height of the first entry in queue order that is at delay 0 and has a
    /// push-up type; later entries are ignored, and 0 means none. Example: a PUSH_UP_TWO_ONLY entry
    /// gives 2.
    /// </summary>
    public int GetPushUpValue()
    {
        int pushUpValue = 0;

        List<AttackAction> attacks = AttackInfoList;

        for(int i = 0 ; i < attacks.Count ; ++i)
        {
            if(attacks[i].AttackDelay == 0)
            {
                if(attacks[i].Type == AttackAction.TYPE.PUSH_UP_ONE)
                {
                    pushUpValue = 1;
                    break;
                }
                else if(attacks[i].Type == AttackAction.TYPE.PUSH_UP_TWO || attacks[i].Type == AttackAction.TYPE.PUSH_UP_TWO_ONLY)
                {
                    pushUpValue = 2;
                    break;
                }
                else if(attacks[i].Type == AttackAction.TYPE.PUSH_UP_THREE)
                {
                    pushUpValue = 3;
                    break;
                }
                else if (attacks[i].Type == AttackAction.TYPE.PUSH_UP_FOUR)
                {
                    pushUpValue = 4;
                    break;
                }
            }
        }

        return pushUpValue;
    }
}
