/// <summary>
/// Holds one attack's kind, its delay and its lasting turn count, with AttackGo starting false. Two
/// helpers sort kinds into groups: line-drop (the three ATTACK_BLOCK kinds) and push-up (the five
/// PUSH_UP kinds).
/// </summary>
public class AttackAction
{
    public enum TYPE
    {
        ATTACK_BLOCK_ONE,
        ATTACK_BLOCK_TWO,
        ATTACK_BLOCK_THREE,
        PUSH_UP_ONE,
        PUSH_UP_TWO,
        PUSH_UP_THREE,
        PUSH_UP_FOUR,
        PUSH_UP_TWO_ONLY,
        CLOUD,
        BLUR,
        WAVE_ATTACK,
        NONE

    }

	public TYPE Type;

	public int LastingTurn;
	public int AttackDelay;

	public bool AttackGo;

	public AttackAction(TYPE t, int delay, int lastingTurn)
	{
		AttackDelay = delay;
		Type = t;
		LastingTurn = lastingTurn;

		AttackGo = false;
	}

    /// <summary>
    /// Tests the passed kind rather than this instance's Type field. CLOUD, BLUR, WAVE_ATTACK and
    /// NONE belong to neither group.
    /// </summary>
    public bool IsLineDropAttack(TYPE t)
    {
        if(t == TYPE.ATTACK_BLOCK_ONE || t == TYPE.ATTACK_BLOCK_TWO || t == TYPE.ATTACK_BLOCK_THREE)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool IsPushupAttack(TYPE t)
    {
        if (t == TYPE.PUSH_UP_ONE || t == TYPE.PUSH_UP_TWO || t == TYPE.PUSH_UP_TWO_ONLY || t == TYPE.PUSH_UP_THREE || t == TYPE.PUSH_UP_FOUR)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
