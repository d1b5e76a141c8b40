using UnityEngine;

/// <summary>
/// Holder of the top texts, kept at the top middle of the camera view. ShareManager is set in Awake
/// and cleared in OnDestroy.
/// </summary>
public class TopGameObjectsMananger : MonoBehaviour
{
    public static TopGameObjectsMananger ShareManager
    {
        get { return _manager; }
    }

    private static TopGameObjectsMananger _manager = null;

    void Awake()
    {
        _manager = this;
    }

    void OnDestroy()
    {
        _manager = null;
    }

    public void UpdateToTop()
    {
        Vector2 topMiddlePos = CameraManager.ShareManager.TopMiddlePosition();

        transform.position = new Vector3(topMiddlePos.x, topMiddlePos.y, 0);
    }
}
