/*
 * On click, sends MethodName to Reciver, with no error if no method answers.
 */
using UnityEngine;

public class SASendMessageOnClick : SAOnClickAction {

	public GameObject Reciver;
	public string MethodName;

	protected override void OnClick () {
		Reciver.SendMessage(MethodName, SendMessageOptions.DontRequireReceiver);
	}
}
