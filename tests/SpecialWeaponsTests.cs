/*
 * Checks that each special weapon's control component switches its effects at three points of a
 * throw: in flight, stuck and fallen. After one opening throw, each weapon is equipped through
 * ShopManager.SetNew with its shop index. Its control is found as the MonoBehaviour named after
 * the weapon plus "Control", and it is thrown and checked with one predicate per phase. Log output
 * is collected the whole time, and no line may mention an exception at the end.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SpecialWeaponsTests
{
    /// <summary>
    /// Reads a private field by name and reports whether that ParticleSystem's emission is on; On
    /// gives a GameObject field's own active flag, and State gives the Animator's currentStateName.
    /// </summary>
    static bool Emits(Component c, string name) { return ((ParticleSystem)TestGame.Field<object>(c, name)).emission.enabled; }
    static bool On(Component c, string name) { return ((GameObject)TestGame.Field<object>(c, name)).activeSelf; }
    static string State(Component c) { return c.GetComponent<Animator>().currentStateName; }

    /// <summary>Equipped through the shop's grant, thrown: (in flight, stuck, fallen) checks per weapon.</summary>
    [Fact]
    public void EachSpecialWeaponRunsItsBehaviourWhenThrown()
    {
        var log = new List<string>();
        TestGame.Start();
        Action<string> print = Engine.Log;
        // Wraps the previous printer, so output still goes there while it is also collected.
        Engine.Log = s => { log.Add(s); print(s); };
        TestGame.Run("call GuiManager.ButtonSetDisclaimer false", "swipe 540 312 540 1100", "wait 2.7");
        // Each entry holds the shop index for SetNew, the expected knife name and three checks; c
        // => true means nothing is checked in that phase.
        var weapons = new (int shop, string name, Func<Component, bool> flying, Func<Component, bool> stuck, Func<Component, bool> fallen)[]
        {
            (29, "RocketAxe", c => Emits(c, "particlesMainSystem"), c => true, c => !Emits(c, "particlesMainSystem")),
            (46, "ShadowKnife", c => c.GetComponent<Renderer>().enabled, c => !c.GetComponent<Renderer>().enabled, c => true),
            (47, "ChainSaw", c => Emits(c, "particlesMainSystem") && c.GetComponent<Animator>().enabled, c => Emits(c, "particlesThrustSystem"), c => !c.GetComponent<Animator>().enabled),
            (61, "GunBayonet", c => On(c, "particlesGo") && On(c, "cartridgesParticlesGo"), c => !On(c, "particlesGo"), c => true),
            (62, "Iceaxe", c => On(c, "particlesIceGo") && !On(c, "particlesMainGo"), c => true, c => true),
            (63, "Flamethrower", c => !On(c, "particlesMainGo"), c => On(c, "particlesMainGo"), c => On(c, "particlesFailGo")),
            (64, "Tucan", c => State(c) == "fly" && Emits(c, "particlesMainSystem"), c => State(c) == "hit", c => State(c) == "reset"),
            (65, "Guitar", c => State(c) == "action", c => true, c => State(c) == "reset"),
            (97, "GlassSword", c => true, c => true, c => !c.transform.Find("Blade").gameObject.activeSelf),
            (101, "Destiny", c => Emits(c, "particlesMainSystem"), c => true, c => !Emits(c, "particlesMainSystem")),
        };
        foreach (var w in weapons)
        {
            TestGame.Run("call ShopManager.SetNew " + w.shop);
            Transform knife = TestGame.Find<KnifeControl>().transform;
            Assert.Equal(w.name, knife.name);
            // Array.Find returns null if no component is named after the weapon, and the first
            // check then fails on it.
            Component control = Array.Find(knife.GetComponents<MonoBehaviour>(), c => c.GetType().Name == w.name + "Control");
            TestGame.Run("swipe 540 312 542 1100", "wait 0.6"); // turning right
            Assert.True(w.flying(control), w.name + " in flight");
            // Three and a half seconds cover the ShadowKnife's 2.2 s fade with time to spare.
            TestGame.Run("wait 3.5"); // the shadow knife fades 2.2 s after it sticks
            Assert.True(w.stuck(control), w.name + " stuck");
            // A second, shorter swipe follows; 0.7 s later the weapon's fallen check must hold.
            TestGame.Run("swipe 540 312 540 800", "wait 0.7");
            Assert.True(w.fallen(control), w.name + " fallen");
            TestGame.Run("wait 1");
        }
        // Any collected line containing "Exception" fails the test, even if every behaviour check
        // passed.
        Assert.DoesNotContain(log, s => s.Contains("Exception"));
    }
}
