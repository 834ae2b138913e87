/*
 * Checks two rules of the Meditation game by calling private game methods through reflection: when
 * a knife contact counts as a stick, and when SaveStats replaces a record. The stick test passes
 * KnifeControl.OnCollisionEnter a hand-built Collision and reads the outcome from the counts of
 * onKnifeThrusted and onGameOver events. The record test sets GameManager's counters by field name
 * and calls SaveStats once per case.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules the Meditation jobs rest on: the stick windows and the record rules.</summary>
public class KnifeRulesTests
{
    /// <summary>
    /// Covers private and public instance members, so that GetMethod finds private methods such as
    /// OnCollisionEnter and SaveStats.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    /// <summary>
    /// Invokes a parameterless instance method by name; GetMethod gives null for a missing name,
    /// and the Invoke then throws a NullReferenceException.
    /// </summary>
    static void Call(object o, string name) { o.GetType().GetMethod(name, Any, null, System.Type.EmptyTypes, null).Invoke(o, null); }

    [Fact]
    public void KnifeSticksOnlyWithTheBladeInsideTheAngleOrStalkWindow()
    {
        TestGame.Start();
        TestGame.Run("call GuiManager.ButtonSetDisclaimer false");
        var knife = TestGame.Find<KnifeControl>();
        // The collider held in prevThrustCollider becomes the other side of every simulated
        // contact.
        var platform = (Collider)TestGame.Field<object>(knife, "prevThrustCollider");
        int thrusts = 0, overs = 0;
        // Counting the events, rather than reading knife state, lets hit tell a stick from a fall.
        EventManager.onKnifeThrusted += (p, n) => thrusts++;
        EventManager.onGameOver += (ref Collider c) => overs++;

        // One contact of the platform on the given part with the knife at that z angle (armed, in flight).
        System.Func<float, string, string> hit = (angle, part) =>
        {
            // Re-arms the knife before each contact (forced, not over, not kinematic) so one
            // result cannot block the next, and the answer is whichever counter rose.
            int t = thrusts, o = overs;
            TestGame.SetField(knife, "knifeForced", true);
            TestGame.SetField(knife, "gameOver", false);
            knife.GetComponent<Rigidbody>().isKinematic = false;
            knife.transform.rotation = Quaternion.Euler(0, 0, angle);
            var contact = new ContactPoint { point = knife.transform.position, thisCollider = knife.transform.Find(part).GetComponent<Collider>() };
            knife.GetType().GetMethod("OnCollisionEnter", Any).Invoke(knife, new object[] { new Collision { collider = platform, contacts = new[] { contact } } });
            return thrusts > t ? "stick" : overs > o ? "fall" : "none";
        };

        // ±30 degrees sticks and ±40 falls, so the blade window ends between 30 and 40 degrees
        // either side of zero; the handle falls, and so does 160 without a stalk.
        Assert.Equal("stick", hit(30, "Blade"));
        Assert.Equal("stick", hit(-30, "Blade"));
        Assert.Equal("fall", hit(40, "Blade"));
        Assert.Equal("fall", hit(-40, "Blade"));
        Assert.Equal("fall", hit(0, "Handle"));
        Assert.Equal("fall", hit(160, "Blade"));

        // A knife with a cabbage stalk also sticks inside the stalk's window.
        var stalk = new GameObject("CabbageStalk");
        stalk.transform.SetParent(knife.transform, false);
        TestGame.SetField(knife, "cabbageStalkCollider", stalk.AddComponent<BoxCollider>());
        TestGame.SetField(knife, "haveCabbageStalk", true);
        // With a stalk window of 150 to 170 degrees, 160 on the stalk sticks and 175 falls, while
        // the blade still sticks at 10.
        TestGame.SetField(knife, "minCabbageStalkAngle", 150f);
        TestGame.SetField(knife, "maxCabbageStalkAngle", 170f);
        Assert.Equal("stick", hit(160, "CabbageStalk"));
        Assert.Equal("stick", hit(10, "Blade"));
        Assert.Equal("fall", hit(175, "CabbageStalk"));
    }

    [Fact]
    public void RecordsAreKeptOnlyWhenBeaten()
    {
        TestGame.Start();
        var gm = TestGame.Find<GameManager>();
        var gen = TestGame.Find<Generator>();
        // newRecordNotify is the notice that must stay hidden while a tutorial flag is set.
        var notify = (GameObject)TestGame.Field<object>(TestGame.Find<GuiManager>(), "newRecordNotify");
        gm.playerData.meditationMaxThrust = 5;

        // Meditation compares the series taken at the swipe; the notice waits for the tutorials.
        gen.mode = GameMode.Meditation;
        // The live count is 9 and the swipe count is 5; Meditation uses only the latter, so 5
        // against the record of 5 is no record, while 6 is.
        TestGame.SetField(gm, "actualCurrentNumberStat", 9);
        TestGame.SetField(gm, "lastCurrentNumberStat", 5);
        Call(gm, "SaveStats");
        Assert.Equal(5, gm.playerData.meditationMaxThrust);
        TestGame.SetField(gm, "lastCurrentNumberStat", 6);
        Call(gm, "SaveStats");
        Assert.Equal(6, gm.playerData.meditationMaxThrust);
        // The record was beaten, but the notice stays hidden until newModsTutor is cleared.
        Assert.False(notify.activeSelf);
        gm.playerData.newModsTutor = false;
        TestGame.SetField(gm, "lastCurrentNumberStat", 7);
        Call(gm, "SaveStats");
        Assert.True(notify.activeSelf);

        // Trees and Target compare the live number.
        gen.mode = GameMode.Trees;
        // Trees takes the live count of 9 as its height; Target keeps 9 when it is only equalled
        // and takes 10 once it is beaten.
        Call(gm, "SaveStats");
        Assert.Equal(9, (int)gm.playerData.treesMaxHeight);
        gen.mode = GameMode.Target;
        gm.playerData.targetMaxCombo = 9;
        Call(gm, "SaveStats");
        Assert.Equal(9, gm.playerData.targetMaxCombo);
        TestGame.SetField(gm, "actualCurrentNumberStat", 10);
        Call(gm, "SaveStats");
        Assert.Equal(10, gm.playerData.targetMaxCombo);
        // The Meditation record stays at 7, because the other modes do not touch it.
        Assert.Equal(7, gm.playerData.meditationMaxThrust);
    }
}
