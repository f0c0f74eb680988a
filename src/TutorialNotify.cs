/*
 * Lets a tutorial take over a button's click by finding the button on this object, or else among
 * its children, and replacing its listeners with the given callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TutorialNotify : MonoBehaviour
{
    void Start()
    {
            
    }

    public void RegisterButtonClickedEvent(UnityAction inCallback)
    {
        var button = FindButton();

        if (button != null)
        {
            Debug.Log("TutorialNotify found button:" + button.name);

            // Only the first persistent listener set in the Inspector is turned off;
            // RemoveAllListeners removes runtime listeners but not persistent ones.
            if (button.onClick.GetPersistentEventCount() > 0)
                button.onClick.SetPersistentListenerState(0, UnityEventCallState.Off);
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(inCallback);
        }
        else
        {
            Debug.LogWarning("TutorialNotify try get button, but button not found.");
        }
    }

    public void UnRegisterButtonClickedEvent()
    {
        var button = FindButton();

        if (button != null)
        {
            // Persistent listener 0 stays off after this.
            button.onClick.RemoveAllListeners();
        }
    }

    private Button FindButton()
    {
        var button = gameObject.GetComponent<Button>();

        if (button == null)
        {
            button = gameObject.GetComponentInChildren<Button>();
        }

        return button;
    }
}
