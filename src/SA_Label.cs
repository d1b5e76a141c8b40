/*
 * Text accessor over child TextMesh components: get reads the first one found, set writes to every
 * one, and get yields empty when none exist.
 */
using UnityEngine;


public class SA_Label : MonoBehaviour {

	public string text {
		get {
			if(gameObject == null) return string.Empty;

			TextMesh label = gameObject.GetComponentInChildren<TextMesh>();
			if(label != null) {
				return  label.text;
			} else {
				return string.Empty;
			}
		} set {

			if(gameObject == null) return;

			TextMesh[] labels = gameObject.GetComponentsInChildren<TextMesh>();
			foreach(TextMesh label in labels) {
				if(label != null) {
					label.text = value;
				} 
			}
		}
	}
}
