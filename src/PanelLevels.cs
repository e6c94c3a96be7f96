/*
 * Holds the grid of level buttons for the selected world. Ten buttons, with indices 0 to 9, are
 * created on the first select-world signal. On every such signal, each button gets the matching
 * level of the current world, and the panel background is tinted to that world's first colour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Prime31.ZestKit;

public class PanelLevels : MonoBehaviour
{
    public const int LEVEL_COUNT = 10;

    [SerializeField]
    private ButtonLevel prefabButtonLevel;

    [SerializeField]
    private Image imageBackground;

    private List<ButtonLevel> buttons;

    public void Awake()
    {
        Signals.OnSelectWorld += OnSelectWorld;
        Signals.OnSelectLevel += OnSelectLevel;
    }

    public void InitButtons()
    {
        buttons = new List<ButtonLevel>();

        for (int i = 0; i < LEVEL_COUNT; i++)
        {
            var btn = (ButtonLevel)Instantiate(prefabButtonLevel, Vector3.one, Quaternion.identity);
            // SetParent with false keeps the instantiated transform values as local values under
            // this panel.
            btn.transform.SetParent(gameObject.transform, false);
            btn.indexId = i;
            buttons.Add(btn);
        }
    }

    private void OnSelectWorld()
    {
        if (buttons == null)
        {
            InitButtons();
        }

        List<LevelData> currentWorldLevels = DataManager.Instance.Levels;
        if (currentWorldLevels != null)
        {
            // Assumes the current world has at least LEVEL_COUNT levels; any extra levels get no
            // button.
            for (int i = 0; i < LEVEL_COUNT; i++)
            {
                buttons[i].UpdateData(currentWorldLevels[i], Constants.TRANSITION_DOT_5);
            }

            // The background colour moves to the new world's colour over the same transition as
            // the buttons.
            imageBackground.material.ZKcolorTo(DataManager.Instance.CurrentWorld.getColorFirstConverted(), Constants.TRANSITION_DOT_5, "_Color").start();
        }
    }

    private void OnSelectLevel()
    {
        // The previous-world cache is cleared only after the transition delay.
        ActionTask.afterDelay(Constants.TRANSITION_DOT_5, this, task => {
            DataManager.Instance.ResetPreviousCache();
        });
    }
}
