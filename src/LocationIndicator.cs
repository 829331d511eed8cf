using UnityEngine;

/// <summary>
/// Radar arrow: sits on the screen's edge, on the line from the screen's centre toward its target,
/// turned to point at it. The arrow (child 0) hides while the target is inactive.
/// </summary>
public class LocationIndicator : MonoBehaviour
{
    public GameObject TargetToIndicate;

    void Update()
    {
        bool isShow = TargetToIndicate != null && TargetToIndicate.activeInHierarchy;
        transform.GetChild(0).gameObject.SetActive(isShow);
        if (!isShow)
        {
            return;
        }
        //目标在屏幕上的方向
        Vector3 screenCenter = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        Vector3 dir = Camera.main.WorldToScreenPoint(TargetToIndicate.transform.position) - screenCenter;
        dir.z = 0;
        if (dir.magnitude < 0.01f)
        {
            return;
        }
        // Scales the direction until it meets the nearer edge.
        float scale = Mathf.Min(screenCenter.x / Mathf.Abs(dir.x), screenCenter.y / Mathf.Abs(dir.y));
        transform.position = screenCenter + dir * scale;
        transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
    }
}
