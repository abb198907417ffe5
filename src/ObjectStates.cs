/*
 * Shows one state visual as a child instantiated from a Resources prefab named after the state.
 * Start replaces any existing first child with the base state. A message found in
 * stateSwitchMessages switches to the prefab at the same index in stateNames. Update returns to
 * the base state once stateDuration seconds have passed since the last switch.
 */
using UnityEngine;

public class ObjectStates : ObjBase {

    public string baseStateName;
    public string[] stateNames;
    public string[] stateSwitchMessages;
    public float stateDuration = 1;

    private GameObject state;
    private string currentStateName;
    private float dTime;


	void Start () {
        if (transform.childCount > 0) {
            state = transform.GetChild(0).gameObject;
        }
        if (state != null) {
            // Removes a placeholder child left in the scene so only the instantiated state
            // remains.
            deleteState(state);
        }
        state = getState(baseStateName);
        currentStateName = baseStateName;
	}

    private void Update() {
        dTime += Time.deltaTime;
        
        // The base state has no timeout; only other states revert, and dTime is reset by every
        // switch.
        if (currentStateName != baseStateName && dTime >= stateDuration) {
            updateState(baseStateName);            
        }
    }
	
	protected override void CatchMessage (string message) {
        string stateName = null;
        // The whole list is scanned, so if a message appears twice the last match wins; stateNames
        // must be at least as long as stateSwitchMessages.
        for (int i = 0; i < stateSwitchMessages.Length; i++) {
            if (stateSwitchMessages[i] == message) {
                stateName = stateNames[i];
            }
        }        
        if (stateName != null) {
            updateState(stateName);
        }
    }

    private void updateState(string stateName) {
        deleteState(state);
        state = getState(stateName);
        currentStateName = stateName;
        dTime = 0;
    }

    private GameObject getState(string stateName) {
        GameObject obj = null;
        
        GameObject prefab = Resources.Load(stateName) as GameObject;
        if (prefab != null) {
            // If no prefab has that name, state stays null while currentStateName still records
            // the requested state.
            obj = Instantiate(prefab, transform.position, transform.rotation) as GameObject;
            obj.transform.parent = this.gameObject.transform;
        }
        
        return obj;
    }

    private void deleteState(GameObject obj) {
        ObjBase.Delete(obj);
    }
}
