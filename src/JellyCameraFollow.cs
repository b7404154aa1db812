using UnityEngine;

/// <summary>
/// Basic camera follow script for Jelly Sprites
/// </summary>
public class JellyCameraFollow : MonoBehaviour
{
    // Object to follow
    public JellySprite m_FollowSprite;

    // Update is called once per frame
    void Update ()
    {
	    if(m_FollowSprite.ReferencePoints != null)
        {
            Vector3 newPos = m_FollowSprite.ReferencePoints[0].GameObject.transform.position;
            // Keeps the camera's own z so its depth never changes.
            newPos.z = transform.position.z;
            transform.position = newPos;
        }
	}
}
