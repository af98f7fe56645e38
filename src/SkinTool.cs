/*
 * Start and Update are empty, so adding this component has no effect.
 */
using UnityEngine;

public class SkinTool : MonoBehaviour {
    void Start() {

    }

    void Update() {

    }
}
