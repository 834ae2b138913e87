using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SpecialWeaponsTests
{
    [Fact]
    public void EachSpecialWeaponRunsItsBehaviourWhenThrown()
    {
        var log = new List<string>();
        TestGame.Start();
        System.Action<string> print = Engine.Log;
        Engine.Log = s => { log.Add(s); print(s); };
        TestGame.Run("call GuiManager.ButtonSetDisclaimer false");
        var gm = TestGame.Find<GameManager>();
        var shops = new[] { 29, 46, 47, 61, 62, 63, 64, 65, 97, 101 };
        var names = new[] { "RocketAxe", "ShadowKnife", "ChainSaw", "GunBayonet", "Iceaxe", "Flamethrower", "Tucan", "Guitar", "GlassSword", "Destiny" };
        for (int i = 0; i < shops.Length; i++)
        {
            TestGame.Run("call ShopManager.SetNew " + shops[i]);
            Transform w = TestGame.Find<KnifeControl>().transform;
            Assert.Equal(names[i], w.name);
            Assert.Contains(w.GetComponents<MonoBehaviour>(), c => c.GetType().Name == names[i] + "Control");
            TestGame.Run("swipe 540 312 540 1100", "wait 2", "swipe 540 312 540 700", "wait 2");
        }
        Assert.DoesNotContain(log, s => s.Contains("Exception"));
    }
}
