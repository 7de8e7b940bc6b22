/*
 * Moves the page back to its parent's origin whenever it is enabled.
 */
using UnityEngine;

public class ConnectingPage : MonoBehaviour {

    void OnEnable()
    {
        transform.localPosition = Vector3.zero;
    }

    void Update()
    {
    }
}
