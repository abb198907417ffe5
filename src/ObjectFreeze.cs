using UnityEngine;

// позиция фиксируется в зависимости от сообщения
public class ObjectFreeze : ObjBase
{
    public string messageToStart;

    private bool isFrozen = false;      // заморожен ли объект
    private Vector3 posFrozen = Vector3.zero; // позиция объекта

    // обновляем позицию
    void Update()
    {
        // While frozen, the position is rewritten every frame, overriding any other mover.
        if (isFrozen)
            transform.position = posFrozen;
    }

    // ловим сообщения
    protected override void CatchMessage(string message)
    {
        // An empty or null message name never freezes.
        if (messageToStart != null && messageToStart.Length > 0 && messageToStart == message)
        {
            freeze();
            posFrozen = transform.position;
            isFrozen = true;
        }
    }
}
