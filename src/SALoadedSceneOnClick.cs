/*
 * On click, loads the scene named levelName through the shared loader.
 */
using UnityEngine;

public class SALoadedSceneOnClick : SAOnClickAction {

	public string levelName;


	protected override void OnClick () {
		SALevelLoader.instance.LoadLevel(levelName);
	}
}
