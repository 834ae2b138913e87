/*
 * Extends Unity's ToggleGroup with an OnChange event that passes the active toggle whenever a
 * child toggle turns on. Start subscribes only to the toggles that are children at that moment.
 * Turn-off callbacks are ignored, so switching from one toggle to another raises a single event.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BetterToggleGroup : ToggleGroup
{
    // Declare a new delegate type
    public delegate void ChangedEventHandler(Toggle newActive);

    public event ChangedEventHandler OnChange;

    public void Start()
    {
        var childToggles = transform.GetComponentsInChildren<Toggle>();
        foreach (Toggle childToggle in childToggles)
        {
            childToggle.onValueChanged.AddListener(isSelected =>
            {
                if (!isSelected)
                {
                    return;
                }
                var activeToggle = Active();
                if (activeToggle != null)
                {
                    DoOnChange(activeToggle);
                }
            });
        }
    }

    /// <summary>
    /// Returns the first toggle that is on, or null when none are.
    /// </summary>
    public Toggle Active()
    {
        return ActiveToggles().FirstOrDefault();
    }

    protected virtual void DoOnChange(Toggle newactive)
    {
        ChangedEventHandler handler = OnChange;
        if (handler != null)
        {
            handler(newactive);
        }
    }
}
