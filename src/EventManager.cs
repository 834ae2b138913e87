/*
 * A static hub of game events. Each event has a matching static method that raises it only when at
 * least one handler is attached, so senders and listeners never reference each other. The events
 * are static, so handlers stay registered until removed, which is why subscribers pair += with -=.
 * Several delegates pass a value by ref, so a handler can change it. With several handlers, each
 * one sees the previous handler's change, and the sender reads the final value.
 */
using UnityEngine;

public class EventManager
{
    #region Delegates
    public delegate void OnGameEvent();
    public delegate void OnGameEventWhithCollider(ref Collider col);
    public delegate void OnGameEventWhithColliderAndFlag(ref Collider col, bool changeDirection);
    /// <summary>
    /// Points travel by ref, so listeners can alter the number held in the caller's variable.
    /// </summary>
    public delegate void OnGameEventWhithParams(ref int points);
    public delegate void OnGameEventWhithFlag(bool next);
    public delegate void OnGameEventWithFloat(ref float value);

    public delegate void OnWeaponEvent(int index, CoinsRatio ratio);
    public delegate void OnGenerateEvent(Transform tr);
    public delegate void OnThrustEvent(Vector3 pos, bool newThrust);
    public delegate void OnKnifeEvent(Vector3 pos);


    #endregion Delegares

    #region Compete
    public static event OnWeaponEvent onChangeWeapon;
    public static void ChangeWeapon(int index, CoinsRatio ratio)
    {
        // The null check skips raising when nobody has subscribed, since invoking a null delegate
        // would throw NullReferenceException.
        if (onChangeWeapon != null) onChangeWeapon(index, ratio);
    }
    #endregion

    #region Game

    public static event OnGenerateEvent onFirstGeneration;
    public static void FirstGeneration(Transform tr)
    {
        if (onFirstGeneration != null) onFirstGeneration(tr);
    }

    public static event OnGenerateEvent onFinishAnimation;
    public static void FinishAnimation(Transform tr)
    {
        if (onFinishAnimation != null) onFinishAnimation(tr);
    }

    /// <summary>
    /// Thrust and spawn both pass a position first; CameraControl subscribes its two CameraAction
    /// overloads to them.
    /// </summary>
    public static event OnThrustEvent onKnifeThrusted;
    public static void KnifeThrusted(Vector3 pos, bool newThrust)
    {
        if (onKnifeThrusted != null) onKnifeThrusted(pos, newThrust);
    }

    public static event OnKnifeEvent onKnifeSpawned;
    public static void KnifeSpawned(Vector3 pos)
    {
        if (onKnifeSpawned != null) onKnifeSpawned(pos);
    }

    public static event OnGameEvent onKnifeForced;
    public static void KnifeForced()
    {
        if (onKnifeForced != null) onKnifeForced();
    }

    public static event OnGameEvent onKnifeRevive;
    public static void KnifeRevive()
    {
        if (onKnifeRevive != null) onKnifeRevive();
    }

    public static event OnGameEventWithFloat onKnifeSwiped;
    /// <summary>
    /// The swipe value goes by ref, so a listener may change what the caller holds afterwards.
    /// </summary>
    public static void KnifeSwiped(ref float value)
    {
        if (onKnifeSwiped != null) onKnifeSwiped(ref value);
    }

    public static event OnGameEvent onSetWeapon;
    public static void SetWeapon()
    {
        if (onSetWeapon != null) onSetWeapon();
    }

    public static event OnGameEvent onKnifeTurned;
    public static void KnifeTurned()
    {
        if (onKnifeTurned != null) onKnifeTurned();
    }

    public static event OnGameEventWhithParams onKnifeTarget;

    public static void KnifeTarget(ref int points)
    {
        if (onKnifeTarget != null) onKnifeTarget(ref points);
    }

    public static event OnGameEventWhithParams onGetPrize;
    public static void GetPrize(ref int reward)
    {
        if (onGetPrize != null) onGetPrize(ref reward);
    }



    public static event OnGameEvent onContinueTarget;
    public static void ContinueTarget()
    {
        if (onContinueTarget != null) onContinueTarget();
    }


    public static event OnGameEventWhithCollider onGameOver;
    /// <summary>
    /// The collider goes by ref, so a listener may replace the reference the caller sees after the
    /// call.
    /// </summary>
    public static void GameOver(ref Collider col)
    {
        if (onGameOver != null) onGameOver(ref col);
    }

    public static event OnGameEventWhithColliderAndFlag onNewThrust;
    public static void NewThrust(ref Collider col, bool changeDirection)
    {
        if (onNewThrust != null) onNewThrust(ref col, changeDirection);
    }

    public static event OnGameEvent onRestart;
    public static void Restart()
    {
        if (onRestart != null) onRestart();
    }

    public static event OnGameEventWhithFlag onSwitchMode;
    public static void SwitchMode(bool next)
    {
        if (onSwitchMode != null) onSwitchMode(next);
    }

    public static event OnGameEvent onGamePlay;
    public static void GamePlay()
    {
        if (onGamePlay != null) onGamePlay();
    }

    public static event OnGameEvent onMenu;
    public static void Menu()
    {
        if (onMenu != null) onMenu();
    }

    public static event OnGameEvent onFullTutorFinished;
    public static void FullTutorFinished()
    {
        if (onFullTutorFinished != null) onFullTutorFinished();
    }

    public static event OnGameEvent onStorageAlarm;
    public static void StorageAlarm()
    {
        if (onStorageAlarm != null) onStorageAlarm();
    }
    #endregion
}
