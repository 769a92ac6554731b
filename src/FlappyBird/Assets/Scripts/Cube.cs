using UnityEngine;

/// <summary>
/// 블럭 한 칸 프리팹: 큐브 메쉬와 파괴/색상 변경 이펙트.
/// </summary>
public class Cube : MonoBehaviour
{
    /// <summary>
    /// These are wired in the prefab inspector; the class only holds references.
    /// </summary>
    public GameObject CubeObj;
    public GameObject PopParticle;
    public GameObject BlowParticle;
    public Animator Anim;
}
