/*
 * Wires the gacha pop-ups, the push-notification reminder texts and the achievement pop-up's
 * animator states onto objects made earlier in the build. GachaPopUp builds each gacha window
 * inactive under the canvas with an enter/exit/closed animator, a PopUpGacha holding two span
 * labels, and an autoHide value written through FieldSet. The achievements pop-up is found by name
 * under the canvas, so BuildAchievements must already have created it.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    /// <summary>
    /// Gacha pop-ups (countdown, closed by their exit state), the reminder texts, and the
    /// achievement pop-up's open/close states (the close animation's event brings the next one).
    /// </summary>
    static void BuildPrizes()
    {
        Component gacha = (Component)GameHost.FindSceneObject("GachaControl");
        Set(gacha, "popUpRemind", GachaPopUp("PopUpGachaRemind", 0));
        GameObject skip = GachaPopUp("PopUpGachaSkip", 1);
        Set(gacha, "popUpSkip", skip);
        Set(gacha, "skipButtonYes", Go("SkipButtonYes", skip).AddComponent<Button>());
        Set(GameHost.FindSceneObject("PushNotificationManager"), "gachaTexts", new[] { "gacha_1", "gacha_2", "gacha_3" });

        Animator popUp = canvas.transform.Find("PopUpAchivments").GetComponent<Animator>();
        popUp.AddState("open");
        popUp.AddState("close", 0.3f).AddEvent(0.3f, "Send");
    }

    static GameObject GachaPopUp(string name, int autoHide)
    {
        GameObject go = Go(name, canvas.transform, false);
        Animator a = go.AddComponent<Animator>();
        a.AddState("enter");
        a.AddState("exit", 0.3f, "closed").behaviours.Add(ScriptableObject.CreateInstance<DisablePopUpGachaWindow>());
        a.AddState("closed");
        PopUpGacha p = go.AddComponent<PopUpGacha>();
        Set(p, "gachaSpanTextH", Label("SpanH", go.transform));
        Set(p, "gachaSpanTextM", Label("SpanM", go.transform));
        FieldSet(p, "autoHide", autoHide);
        return go;
    }

    static void FieldSet(object target, string field, int enumValue)
    {
        System.Reflection.FieldInfo f = FindField(target.GetType(), field);
        // Enum.ToObject turns the int into the field's own enum type, because SetValue would
        // reject a plain int for an enum field.
        f.SetValue(target, System.Enum.ToObject(f.FieldType, enumValue));
    }
}
