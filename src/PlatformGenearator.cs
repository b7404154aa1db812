/*
 * Fills the attached JTbTerrain with a ring of NumberOfVertices points shaped like a squashed
 * circle, then has it rebuild.
 */
using UnityEngine;

[RequireComponent(typeof(JTbTerrain))]
[ExecuteInEditMode]
public class PlatformGenearator : MonoBehaviour {
	
	JTbTerrain _terrain;
	public Vector2 Size = new Vector2(1, 1);
	public int NumberOfVertices = 20;
	public int Power = 4;
	public float RandomPower = 1;

	// Use this for initialization
	void Start () {
		_terrain = GetComponent<JTbTerrain>();
		Rebuild();
	}

	public void Rebuild(){
		_terrain.Vertices.Clear();
		
		for (int i = 0; i < NumberOfVertices; i++) {
			float angleRad = i * 2 * Mathf.PI / NumberOfVertices;

			float sinAngle = Mathf.Sin(angleRad);
			float cosAngle = Mathf.Cos(angleRad);

			// Power 2 gives a circle and larger values square it off; at 45° with Power 4 each
			// axis is about 0.84.
			Vector2 pos = new Vector2(
				Mathf.Pow( Mathf.Abs(cosAngle), 2f/Power) * Mathf.Sign(cosAngle),
				Mathf.Pow( Mathf.Abs(sinAngle), 2f/Power) * Mathf.Sign(sinAngle)
				);
							 
			// Sine cubed makes the vertical jitter vanish at the sides and peak at top and bottom.
			pos += new Vector2(0, Random.value - 0.5f) * RandomPower * sinAngle * sinAngle * sinAngle;

			pos.Scale(Size);

			_terrain.Vertices.Add(pos);
		}

		_terrain.Rebuild();
	}
}
