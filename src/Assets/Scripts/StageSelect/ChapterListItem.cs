/*
 * Shows one stage entry as "world-stage" with playable or locked visuals, and starts that stage
 * when its button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterListItem : MonoBehaviour
{
    public Text TitleText;
    public GameObject PlayOn;
    public GameObject PlayOff;
    public Animator anim;

    private int index;

    //---------------------------------------------------------------
    public void StartButtonClick()
    {
        // Uses the index stored by Init, so it falls back to 0 if Init never ran.
        LobbyManager.Instance.StartGame(index);
    }

    public void Init(int _idx, int _world, bool _active)
    {
        index = _idx;
        // Zero-based inputs are shown one-based, e.g. world 0 and index 2 give "1-3".
        TitleText.text = string.Format("{0}-{1}", _world + 1, index + 1);
        PlayOn.SetActive(_active);
        PlayOff.SetActive(!_active);
        anim.enabled = _active;
    }

    //---------------------------
}
