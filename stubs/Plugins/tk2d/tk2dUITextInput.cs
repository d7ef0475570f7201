// Stand-in for tk2d's tk2dUITextInput: holds the typed text and sends the change message to its target.
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
    public GameObject SendMessageTarget;
    public string SendMessageOnTextChangeMethodName = "";
    [SerializeField] string text = "";

    public string Text
    {
        get { return text; }
        set
        {
            if (text == value) return;
            text = value ?? "";
            if (SendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnTextChangeMethodName))
                SendMessageTarget.SendMessage(SendMessageOnTextChangeMethodName, this, SendMessageOptions.RequireReceiver);
        }
    }
}
