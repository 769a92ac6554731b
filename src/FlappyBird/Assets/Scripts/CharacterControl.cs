/*
 * Spawns the player and enemy models under their anchor transforms and drives their animations for
 * attacks, damage and death. Initialize must run first. The other methods use the stored Character
 * components, so each needs the matching prefab to have been passed in.
 */
using UnityEngine;

public class CharacterControl : MonoBehaviour
{
    public Transform EnemyTrans;
    public Transform PlayerTrans;

    private Character enemyCharacter;
    private Character playerCharacter;

    public void Initialize(GameObject player, GameObject enemy)
    {
        if (player != null)
        {
            GameObject playerGo = Instantiate(player, PlayerTrans);
            playerGo.transform.localEulerAngles = Vector3.zero;
            playerGo.transform.localPosition = Vector3.zero;

            // Only the root and its direct children move to the UI layer; deeper descendants keep
            // their own layer.
            playerGo.layer = LayerMask.NameToLayer("UI");
            for (int i = 0; i < playerGo.transform.childCount; i++)
            {
                playerGo.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("UI");
            }

            // Models are scaled up 80 times and then given a Character component. Its Initialize
            // receives true for the enemy and false for the player.
            playerGo.transform.localScale = new Vector3(80.0f, 80.0f, 80.0f);
            playerGo.AddComponent<Character>();
            playerCharacter = playerGo.GetComponent<Character>();
            playerCharacter.Initialize(false);
        }

        if (enemy != null)
        {
            GameObject enemyGo = Instantiate(enemy, EnemyTrans);
            enemyGo.transform.localEulerAngles = Vector3.zero;
            enemyGo.transform.localPosition = Vector3.zero;

            enemyGo.layer = LayerMask.NameToLayer("UI");
            for (int i = 0; i < enemyGo.transform.childCount; i++)
            {
                enemyGo.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("UI");
            }

            enemyGo.transform.localScale = new Vector3(80.0f, 80.0f, 80.0f);
            enemyGo.AddComponent<Character>();
            enemyCharacter = enemyGo.GetComponent<Character>();
            enemyCharacter.Initialize(true);
        }
    }

    /// <summary>
    /// normalAttack chooses DAMAGE over DAMAGE_BIG for the side being hit, while the attacker plays
    /// ATTACK. PlayerDamaged mirrors this with the roles swapped.
    /// </summary>
    public void AttackEnemy(bool normalAttack)
    {
        if (normalAttack)
        {
            enemyCharacter.PlayAnim(Character.ACTION.DAMAGE);
        }
        else
        {
            enemyCharacter.PlayAnim(Character.ACTION.DAMAGE_BIG);
        }

        playerCharacter.PlayAnim(Character.ACTION.ATTACK);
    }

    public void PlayerDamaged(bool normalAttack)
    {
        enemyCharacter.PlayAnim(Character.ACTION.ATTACK);

        if (normalAttack)
        {
            playerCharacter.PlayAnim(Character.ACTION.DAMAGE);
        }
        else
        {
            playerCharacter.PlayAnim(Character.ACTION.DAMAGE_BIG);
        }
    }

    public void Dead(bool isEnemy)
    {
        if (isEnemy)
        {
            enemyCharacter.PlayAnim(Character.ACTION.DIE);
        }
        else
        {
            playerCharacter.PlayAnim(Character.ACTION.DIE);
        }
    }
}
