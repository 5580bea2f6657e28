/*
 * Relays trigger enter, stay and exit events as named messages sent to this GameObject and its
 * ancestors, with the other collider's GameObject as the argument.
 */
using UnityEngine;

public class TriggerSendMessage : ELREBEXTrigger
{
    public string       m_EnterMessage;
    public string       m_StayMessage;
    public string       m_ExitMessage;

    void OnTriggerEnter(Collider other)
    {
        // An empty string turns off relaying for that event.
        if (m_EnterMessage.Length > 0)
        {
            gameObject.SendMessageUpwards( m_EnterMessage, other.gameObject);
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (m_StayMessage.Length > 0)
        {
            gameObject.SendMessageUpwards( m_StayMessage, other.gameObject);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (m_ExitMessage.Length > 0)
        {
            gameObject.SendMessageUpwards( m_ExitMessage, other.gameObject);
        }
    }
}
