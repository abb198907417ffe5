/*
 * Reparents this object under the object named connectToName when the message equal to
 * messageToConnect arrives; an empty trigger never matches, and a missing target changes nothing.
 */
using UnityEngine;

public class ObjectConnectTo : ObjBase {

	public string messageToConnect;
	public string connectToName;

	void connectTo ()	
	{
		GameObject to = GameObject.Find (connectToName);
		if (to != null) {
			this.transform.parent = to.transform;
		}
	}

	protected override void CatchMessage (string message)
	{
		if (messageToConnect != null && messageToConnect.Length > 0 && messageToConnect == message) {
			connectTo();
		}
	}
}
