using UnityEngine;

/// <summary>
/// 인게임 캐릭터 모델의 애니메이션 재생.
/// </summary>
public class Character : MonoBehaviour
{
    public enum ACTION
    {
        ATTACK,
        DAMAGE,
        DAMAGE_BIG,
        DIE
    }

    private Animator anim;

    public void Initialize(bool isEnemy)
    {
        anim = GetComponent<Animator>();

        //적은 플레이어를 바라보도록 돌림
        if (isEnemy)
            transform.localEulerAngles = new Vector3(0f, 180f, 0f);
    }

    public void PlayAnim(ACTION action)
    {
        if (anim == null)
            return;

        anim.SetTrigger(action.ToString());
    }
}
