/*
 * Holds current and maximum health. AddHealth changes the current value and, when this is the
 * player's health, passes its ratio to MaxHealth and the change to the UI.
 */
using UnityEngine;

public class Health : MonoBehaviour
{
    private bool isPlayer;
    public int CurrHealth { get; private set; }
    public int MaxHealth { get; private set; }

    public void Initialize(int max, bool isplr = true)
    {
        CurrHealth = max;
        MaxHealth = max;
        isPlayer = isplr;
    }

    /// <summary>
    /// Negative values deal damage; the result floors at 0 but is not capped at MaxHealth.
    /// </summary>
    public void AddHealth(int val)
    {
        CurrHealth += val;
        CurrHealth = Mathf.Max(0, CurrHealth);

        UpdateHealth(val);
    }

    private void UpdateHealth(int val)
    {
        if (isPlayer)
        {
            if (CurrHealth <= 0)
            {
                IngameManager.Instance.UImanager.UpdateMyHealth(0, val);
            }
            else
            {
                // The float cast avoids integer division: 30 of 100 gives 0.3.
                IngameManager.Instance.UImanager.UpdateMyHealth((float)CurrHealth / MaxHealth, val);
            }
        }
    }
}
