/*
 * Adds rollTorque of angular acceleration about world Z each physics step, ignoring mass.
 */
using UnityEngine;

public class RollingRock : MonoBehaviour {

    public float rollTorque;

    private void FixedUpdate() {
        GetComponent<Rigidbody>().AddTorque(0f, 0f, rollTorque, ForceMode.Acceleration);
    }

}
