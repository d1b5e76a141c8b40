/*
 * Gives the renderer a new material in Awake, then exposes its main texture as a property.
 */
using UnityEngine;

public class SA_Texture : MonoBehaviour {


	void Awake() {
		renderer.material = new Material(renderer.material);
	}
	
	public Texture texture {
		set {
			renderer.material.mainTexture = value;
		}
			
		get {
			return renderer.material.mainTexture;
					
		}
	}
}
