/*
 * Shows one world in the world list: its name, note, lock or completion status, and an indent that
 * marks whether it is the current world. Data arrives through UpdateData, after which every
 * select-world signal refreshes the text and padding; until data is set, refreshes do nothing. A
 * click on an unlocked world that is not already current makes it current and broadcasts the
 * selection, which refreshes every enabled button. A click on a locked world opens the unlock menu
 * instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonWorld : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private TMPro.TextMeshProUGUI textViewLabel;
    [SerializeField] private TMPro.TextMeshProUGUI textViewNote;
    [SerializeField] private TMPro.TextMeshProUGUI textViewStatus;
    [SerializeField] private TMPro.TextMeshProUGUI textArrowIcon;
    [SerializeField] private HorizontalLayoutGroup horizontalLayoutGroup;

    private WorldData model;
    private Material materialFocusLight;

    public void OnEnable()
    {
        // Refreshes on enable because the selection may have changed while the button was
        // disabled; the signal is subscribed only while enabled.
        OnSelectWorld();

        Signals.OnSelectWorld += OnSelectWorld;
    }

    public void OnDisable()
    {
        Signals.OnSelectWorld -= OnSelectWorld;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        VirtualClick();
    }

    public void VirtualClick()
    {
        // Clicking the current world does nothing, so no redundant selection signal is raised.
        if (DataManager.Instance.CurrentWorldIndex == model.indexId)
        {
            return;
        }

        // The lock state is read from DataManager's list at this index rather than from model.
        if (DataManager.Instance.Worlds[model.indexId].isUnlocked)
        {
            DataManager.Instance.UpdateCurrentWorld(model.indexId);
            Signals.SelectWorld();
        }
        else
        {
            Signals.ShowUnlockMenu();
        }
    }

    public void UpdateData(WorldData worldData)
    {
        model = worldData;

        UpdateText();

        OnSelectWorld();
    }

    public void UpdateText()
    {
        textViewLabel.text = model.name;
        textViewNote.text = model.note;

        // Completion is stored as a fraction: 0.996 becomes 99.6, rounds to 100 and shows as
        // complete, while 0.994 rounds to 99 and shows "99%".
        float percentRounded = Mathf.Round(model.percentComplete * 100);
        if (!model.isUnlocked)
        {
            textViewStatus.text = Constants.LOCKED;
        }
        else
        {
            textViewStatus.text = (percentRounded == 100) ? Constants.COMPLETE : percentRounded + "%";
            // The arrow takes the first colour of the current world, not of this button's world.
            textArrowIcon.color = DataManager.Instance.CurrentWorld.getColorFirstConverted();
        }
    }

    private void UpdatePadding()
    {
        // The current world gets a left padding of 20 and others -20; SetLayoutHorizontal applies
        // the change right away.
        horizontalLayoutGroup.padding.left = (DataManager.Instance.CurrentWorldIndex == model.indexId) ? 20 : -20;
        horizontalLayoutGroup.SetLayoutHorizontal();
    }

    public void OnSelectWorld()
    {
        if (model != null)
        {
            UpdateText();
            UpdatePadding();
        }
    }
}
