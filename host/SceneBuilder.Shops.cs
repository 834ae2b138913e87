using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    /// <summary>
    /// The shops' bindings: the weapons list's drag events go to its AutoScroller (an EventTrigger,
    /// as in the editor); the golden shop's pop-up texts sit inside their pop-ups.
    /// </summary>
    static void BuildShops()
    {
        AutoScroller scroller = weaponsPanel.GetComponentInChildren<AutoScroller>(true);
        EventTrigger trigger = scroller.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry drag = new EventTrigger.Entry();
        drag.eventID = EventTriggerType.Drag;
        drag.callback.AddListener(scroller.OnDrag);
        EventTrigger.Entry end = new EventTrigger.Entry();
        end.eventID = EventTriggerType.EndDrag;
        end.callback.AddListener(scroller.OnEndDrag);
        trigger.triggers.Add(drag);
        trigger.triggers.Add(end);

        GoldenShopControl golden = (GoldenShopControl)GameHost.FindSceneObject("GoldenShopControl");
        GameObject earned = PopUp("PopUpEarnedGold", goldenPanel);
        Set(golden, "popupEarnedGold", earned);
        Set(golden, "earnedGold", Label("EarnedGold", earned.transform));
        GameObject bought = PopUp("PopUpBuyGold", goldenPanel);
        Set(golden, "popupBuyGold", bought);
        Set(golden, "buyGold", Label("BuyGold", bought.transform));
        Set(golden, "popupComplete", PopUp("PopUpComplete", goldenPanel));
    }
}
