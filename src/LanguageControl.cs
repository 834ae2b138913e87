/*
 * Shows one toggle per language in a toggle group, turns on the toggle whose GameObject name
 * equals the saved language, and passes each newly checked name to GameManager.SetLanguage. Awake
 * subscribes every toggle to one shared handler, so the handler asks the group which toggle is on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Events;

public class LanguageControl : MonoBehaviour
{
    [SerializeField]
    private Color32 checkColor;
    [SerializeField]
    private Color32 uncheckColor;
    [SerializeField]
    private ToggleGroup toggleGroup;
    Toggle cur;

    bool uncheck = false;

    GameManager gameManager;
    GuiManager guiManager;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
        guiManager = FindObjectOfType<GuiManager>();
        var language = gameManager.playerData.language;
        var toggles = toggleGroup.GetComponentsInChildren<Toggle>();        
        foreach (var tog in toggles)
        {
            tog.onValueChanged.AddListener(OnValueChanged);
            // The match is exact on the GameObject name, so toggle names must equal the stored
            // language strings; with no match, cur stays null and nothing is turned on here.
            if (tog.name == language)
            {
                cur = tog;
            }
        }
        if (cur != null)
        {
            cur.isOn = true;
        }
    }

    private void OnValueChanged(bool value)
    {
        if (value)
        {
            // The bool argument only says on or off, not which toggle changed, so the checked
            // toggle is read from the group's active toggles.
            if (toggleGroup.AnyTogglesOn())
            {
                cur = toggleGroup.ActiveToggles().FirstOrDefault();
            }       
            cur.GetComponentInChildren<Text>().color = checkColor;
            gameManager.SetLanguage(cur.name);
            // uncheck is false until some toggle has reported off; only after that does a checked
            // language also call guiManager.ButtonSettings.
            if (uncheck)
            {
                guiManager.ButtonSettings();
            }
            
        }
        else
        {
            // Every toggle that is off takes the uncheck colour: the one that went off is not
            // cur when a toggle left on in the scene gives way to the saved language's in Awake.
            foreach (var tog in toggleGroup.GetComponentsInChildren<Toggle>())
            {
                if (!tog.isOn)
                {
                    tog.GetComponentInChildren<Text>().color = uncheckColor;
                }
            }
            uncheck = true;
        }
    }
}
