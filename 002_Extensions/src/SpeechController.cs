/*
 * Shows at most one of two popup objects: a quest popup while its Mission is unlocked and not
 * complete, or a react popup requested through ShowReactPopup. SetPopup applies these rules and
 * ignores every request while the react popup is still active, so the quest popup returns only
 * once the react popup object is no longer active.
 */
using UnityEngine;

public class SpeechController : MonoBehaviour
{
    [SerializeField] private GameObject questPopup;
    [SerializeField] private GameObject reactPopup;
    [SerializeField] private Mission questMission;
    public enum PopupType { None = 0, Quest = 1, React = 2 }
    private PopupType currentPopupType;

    void Awake()
    {
        SetPopup(questMission ? PopupType.Quest : PopupType.None);
    }

    void Update()
    {
        if (!questMission)
        {
            return;
        }

        // Retried every frame, so the quest popup appears once the mission unlocks or the react
        // popup closes, and hides once the mission locks or completes.
        if (currentPopupType != PopupType.Quest || !CanShowQuestPopup())
        {
            SetPopup(PopupType.Quest);
        }
    }

    private bool CanShowQuestPopup()
    {
        // Also requires the react popup to be inactive, so the two popups are never shown
        // together.
        return !reactPopup.activeSelf && questMission && !questMission.IsLocked && !questMission.IsComplete;
    }

    void SetPopup(PopupType type)
    {
        if (currentPopupType == PopupType.React && reactPopup.activeSelf)
        {
            return;
        }

        if (type == PopupType.Quest && !CanShowQuestPopup())
        {
            currentPopupType = PopupType.None;
        }
        else
        {
            currentPopupType = type;
        }

        reactPopup.SetActive(currentPopupType == PopupType.React);
        questPopup.SetActive(currentPopupType == PopupType.Quest);
    }

    public void ShowQuestPopup(bool show)
    {
        SetPopup(show ? PopupType.Quest : PopupType.None);
    }

    public void ShowReactPopup()
    {
        SetPopup(PopupType.React);
    }
}
