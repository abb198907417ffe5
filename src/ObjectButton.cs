using UnityEngine;

public class ObjectButton : ObjectButtonClass {
    public string[] stateNames = new string[] { "off", "on" };	// имена префабов со спрайтами по умолчанию
    private GameObject state;								// текущий спрайт
    private int stateNum;										// последний номер спрайта
    private bool started;										// объект определен (Start)

    /// <summary>
    /// Any child placed in the scene is replaced by the prefab for the current state, which may
    /// have been set by SetState before Start.
    /// </summary>
    private void Start()
    {
        // удаляем спрайт, оставленный в сцене, и создаем текущий
        if (transform.childCount > 0)
        {
            state = transform.GetChild(0).gameObject;
            deleteState(state);
        }
        state = getState(stateNum);
        started = true;
        Init();
    }

    // вызывается из Start() после создания текущего состояния
    protected virtual void Init() {}

	protected override void onTapAction() {
		updateState();
		onTap();
    }

    // меняет состояние для нового (+1)
    private void updateState()
    {
        stateNum++;
        if (stateNum >= stateNames.Length)
        {
            stateNum = 0;
        }
        if (started)        // до Start() состояние только запоминается, спрайт создастся в Start()
        {
            deleteState(state);
            state = getState(stateNum);
        }
    }

    // создает текущее состояние
    // возвращает созданный объект
    private GameObject getState(int n)
    {
        // Returns null when the resource is missing, so the button then has no visible state.
        GameObject obj = null;
        string name = stateNames[n];
        GameObject prefab = Resources.Load(name) as GameObject;
        if (prefab != null)
        {
            obj = Instantiate(prefab, transform.position, transform.rotation) as GameObject;
            obj.transform.localScale = gameObject.transform.localScale;
            obj.transform.parent = gameObject.transform;
        }
        return obj;
    }

    // проверка состояния кнопки
    public bool isPressed()
    {
        bool pressed = false;
        if (stateNum > 0)
        {
            pressed = true;
        }
        return pressed;
    }

    private void deleteState(GameObject obj)
    {
        ObjBase.Delete(obj);
    }

	/* new */

	public override void SetState(bool on) {
		// The state is set one step before the target and updateState then steps to it: -1 becomes
		// 0, which is off, and 0 becomes 1, which is on.
		if (on!=isPressed()) {
			if (on) {
				stateNum = 0;
			} else {
				stateNum = -1;
			}
			updateState();
		}
	}

	public override bool GetState() {
		return isPressed();
	}

}
