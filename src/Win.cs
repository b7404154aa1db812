/*
 * Shows a centered WIN! label and an Ok button once any collider enters this trigger, disabling
 * the Player component at that moment; Ok loads level 0.
 */
using UnityEngine;

public class Win : MonoBehaviour {

	public Player Player;
	bool _win;
	
	/// <summary>
	/// OnGUI can run several times per frame; the nested flexible spaces center the label and
	/// button both ways.
	/// </summary>
	void OnGUI () {
		if(!_win) return;

		GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		var style = new GUIStyle(GUI.skin.label);
		style.fontSize = 70;
		style.alignment = TextAnchor.MiddleCenter;
		GUILayout.Label("WIN!", style, GUILayout.Width(200f));
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		style = new GUIStyle(GUI.skin.button);
		style.fontSize = 25;
		if(GUILayout.Button("Ok", style, GUILayout.Width(100f))){
			Application.LoadLevel(0);
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}

	/// <summary>
	/// Any collider counts, not only the player.
	/// </summary>
	void OnTriggerEnter(Collider other){
		Player.enabled = false;
		_win = true;
	}
}
