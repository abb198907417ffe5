/*
 * Shows and hides the object on three messages (switch, hide, unhide), changing the object and all
 * its children together and playing a matching sound each time.
 */
using UnityEngine;

// объект для исчезающих объектов
public class ObjectHider : TouchObject
{
    public string messageToSwitch;
    public string messageToHide;
    public string messageToUnhide;

    public bool hideOnAwake = false;    // скрывать сразу

    public AudioClip hideAudio;         // скрывать звуком
    public AudioClip unhideAudio;       // появлять звуком

    private bool visible = true;

    void Start()
    {
        if (hideOnAwake)
        {
            visible = false;
            SetVisible(gameObject, visible);
        }
    }

    // установить видимость объекта и всех дочерних
    private void SetVisible(GameObject obj, bool visible)
    {
        if (obj != null)
        {
            if (obj.GetComponent<Renderer>() != null)
            {
                // Disabling the collider as well as the renderer keeps a hidden object from being
                // touched.
                obj.GetComponent<Renderer>().enabled = visible;
            }

            if (obj.GetComponent<Collider>() != null)
            {
                obj.GetComponent<Collider>().enabled = visible;
            }

            for (int i = 0; i < obj.transform.childCount; ++i)
            {
                // Recurses into every child, so nested objects at any depth follow the parent's
                // state.
                SetVisible(obj.transform.GetChild(i).gameObject, visible);
            }
        }

    }

    // проиграть звук
    private void playAudioClip(bool visible)
    {
        // audioAction is the fallback when the clip for this direction is not set; if both are
        // null, nothing plays.
        AudioClip clip = audioAction;
        if (visible && unhideAudio != null)
        {
            clip = unhideAudio;
        }
        if (!visible && hideAudio != null)
        {
            clip = hideAudio;
        }
        if (clip != null)
            playAudio(clip);
    }

    // ловим сообщения
    protected override void CatchMessage(string message)
    {
        // The three checks are separate ifs, so when two message names are equal, both branches
        // run in order: switch and hide sharing a name always ends hidden and plays a sound twice.
        if (message == messageToSwitch)
        {
            visible = !visible;
            SetVisible(gameObject, visible);
            playAudioClip(visible);
        }

        if (message == messageToHide)
        {
            visible = false;
            SetVisible(gameObject, visible);
            playAudioClip(visible);
        }

        if (message == messageToUnhide)
        {
            visible = true;
            SetVisible(gameObject, visible);
            playAudioClip(visible);
        }

    }
}
