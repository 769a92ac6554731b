/*
 * An empty component whose Start and Update do nothing.
 */
using UnityEngine;

public class OptionControl : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
