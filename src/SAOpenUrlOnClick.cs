/*
 * Opens the configured url when the sibling button is clicked.
 */
using UnityEngine;

public class SAOpenUrlOnClick : SAOnClickAction {

	public string url;
	
	
	protected override void OnClick () {
		Application.OpenURL(url);
	}
}
