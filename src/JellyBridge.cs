/*
 * On its first Update, pins one row of a grid-style JellySprite in place by making that row's
 * reference point bodies kinematic, while the rest of the sprite stays physical; other styles only
 * log a warning.
 */
using UnityEngine;

/// <summary>
/// Bridge class for setting a row to kinematic to create "bridges" between jelly sprites (Don't reset)
/// </summary>
[RequireComponent(typeof(JellySprite))]
public class JellyBridge : MonoBehaviour
{
    public float fixedRowFraction = 0.5f;
    bool isFirstUpdate = true;

    void Update()
    {
        if (isFirstUpdate)
        {
            JellySprite sprite = GetComponent<JellySprite>();
            if (sprite.m_Style == JellySprite.PhysicsStyle.Grid)
            {
                // The cast truncates, so with 5 rows and a fraction of 0.5 the pinned row is 2.
                int fixedRow = (int)((sprite.m_GridRows) * fixedRowFraction);
                for (int i = 0; i < sprite.m_GridColumns; i++)
                {
                    // Reference points are indexed row by row, so with 4 columns, row 2 and i = 1
                    // give index 9.
                    int refIndex = (fixedRow * (sprite.m_GridColumns)) + i;
                    if (sprite.ReferencePoints[refIndex].GameObject)
                    {
                        if (sprite.ReferencePoints[refIndex].Body3D)
                        {
                            sprite.ReferencePoints[refIndex].Body3D.isKinematic = true;
                        }
                        if (sprite.ReferencePoints[refIndex].Body2D)
                        {
                            sprite.ReferencePoints[refIndex].Body2D.isKinematic = true;
                        }
                    }
                }
            }
            else
            {
                Debug.LogWarning("JellyBridges can only be used on JellySprites using a Grid style configuration");
            }
            // Cleared for every style, so the pinning or the warning happens only once.
            isFirstUpdate = false;
        }
    }
}
