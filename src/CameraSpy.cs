/*
 * Each frame passes the main camera's world position to this object's material as cameraPos.
 */
using UnityEngine;

public class CameraSpy : MonoBehaviour
{

    void Update()
    {
        Vector3 pos = Camera.main.transform.position;
        transform.renderer.material.SetVector("cameraPos", new Vector4( pos.x, pos.y, pos.z, 0f));
    }
}
