using UnityEngine;

public class MinimapIcon : MonoBehaviour
{
    public string IconName;

    public bool GetPositionFromReferenceGameObject;
    public GameObject ReferenceGameObject;
    public Vector2 IconPosition;

    public RectTransform RectTransform;
    public int Flags;

    /// <summary>
    /// Gets the world position of this icon, taking into account whether or not to use the reference game object.
    /// </summary>
    public Vector2 GetWorldPosition()
    {
        if (GetPositionFromReferenceGameObject == true)
        {
            if (ReferenceGameObject != null)
            {
                return ReferenceGameObject.transform.position;
            }
        }
        else
        {
            return IconPosition;
        }

        return Constants.SentinelVector3;
    }
}
