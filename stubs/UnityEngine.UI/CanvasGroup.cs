// Stand-in for Unity UI's CanvasGroup (UnityEngine.CanvasGroup): the group alpha the scripts fade, kept as set.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        float value = 1f;
        public float alpha { get => value; set => this.value = Mathf.Clamp01(value); }
    }
}
