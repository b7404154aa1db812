/*
 * In Awake, builds a mesh from the assigned sprite's vertices, UVs and triangles and sets it as
 * this object's shared mesh, so the sprite shape is drawn as a mesh.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class TestACtivate : MonoBehaviour
{
    public Sprite sprite;

    private Mesh _meshFromSprite;
    private MeshRenderer _meshRenderer;
    private MeshFilter _meshFilter;    

    // Use this for initialization
    void Awake()
    {
        _meshRenderer = GetComponent<MeshRenderer>();
        _meshFilter = GetComponent<MeshFilter>();

        ConvertSpriteToMesh();
    }

    void ConvertSpriteToMesh()
    {
        _meshFromSprite = new Mesh();
        // Sprite vertices are 2D, and the cast gives each one a z of 0.
        _meshFromSprite.vertices = System.Array.ConvertAll(sprite.vertices, vertex => (Vector3)vertex);
        _meshFromSprite.uv = sprite.uv;
        // Sprite triangle indices are ushort and are widened to int for the mesh.
        _meshFromSprite.triangles = System.Array.ConvertAll(sprite.triangles, i => (int)i);

        _meshFilter.sharedMesh = _meshFromSprite;
    }
}
