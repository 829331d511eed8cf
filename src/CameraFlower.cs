/*
 * Makes this object trail a target in 2D on each late frame, and starts the reporting SDK in
 * Awake.
 */
using UnityEngine;
using SdkTools;
public class CameraFlower : MonoBehaviour {
    public Transform targetPos;
    Vector3 Offset;
    private void Awake()
    {
        ReporterManager.Instance.InitReporter();
    }
    private void Start()
    {
        if(targetPos!=null)
        Offset = targetPos.position - transform.position;
    }
    private void LateUpdate()
    {
        if (targetPos != null)
        {
            // Steps from the offset point toward the target at six units per second; the Vector2
            // conversion drops z, which the next line sets again.
            transform.position = Vector2.MoveTowards(transform.position + Offset, targetPos.position, Time.deltaTime * 6);
            transform.position = new Vector3(transform.position.x, transform.position.y + 0.5f, 0);
        }
    }
}
