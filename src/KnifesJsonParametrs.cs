/*
 * Keeps one tuning table shared by every knife. A bundled JSON resource is parsed at startup; then
 * a remote copy is fetched and replaces it if the download has no error. The fetch repeats on each
 * menu event, and KnifeControl reads entries through the static Get by knife name.
 */
using System.Collections;
using UnityEngine;

public class KnifesJsonParametrs : MonoBehaviour
{
    [SerializeField] private bool enabled;

    private static KnifesJson knifesParams;
    private Coroutine load;
    public static string RemoteUrl = "http://203.0.113.10:1234/Knifes/KnifesParametrs.txt";

    private void Awake()
    {
        // With the inspector flag off, nothing is loaded or subscribed and knifesParams stays
        // unset.
        if (!enabled)
        {
            return;
        }

        // Every return to the menu tries the remote file again.
        EventManager.onMenu += LoadRemoteParametrs;
        LoadLocalParametrs();
        LoadRemoteParametrs();
    }

    private void OnDestroy()
    {
        EventManager.onMenu -= LoadRemoteParametrs;
    }

    private void LoadRemoteParametrs()
    {
        // The load handle keeps at most one download running, so menu events during a download are
        // ignored.
        if (load == null)
        {
            load = StartCoroutine(Load());
        }
    }

    private void LoadLocalParametrs()
    {
        // Needs a text resource named KnifesParametrs whose JSON holds a knifes array.
        string json = Resources.Load("KnifesParametrs").ToString();
        knifesParams = JsonUtility.FromJson<KnifesJson>(json);
    }

    private IEnumerator Load()
    {
        WWW www = new WWW(RemoteUrl);
        yield return www;

        // On a download error, the table already loaded, local or remote, stays in place.
        if (string.IsNullOrEmpty(www.error))
        {
            knifesParams = JsonUtility.FromJson<KnifesJson>(www.text);
        }

        // Clearing the handle lets the next menu event fetch again.
        load = null;
    }

    /// <summary>
    /// Searches linearly by exact name and returns the first match. With no match it returns an
    /// entry with an empty name and all-zero values.
    /// </summary>
    public static KnifeParametrs Get(string name)
    {
        for (int i = 0; i < knifesParams.Length; i++)
        {
            if (knifesParams[i].GetName() == name)
            {
                return knifesParams[i];
            }
        }

        return new KnifeParametrs();
    }
}

[System.Serializable]
class KnifesJson
{
    [SerializeField] private KnifeParametrs[] knifes;

    public KnifesJson(int length)
    {
        knifes = new KnifeParametrs[length];
    }

    public KnifeParametrs this[int index]
    {
        get { return knifes[index]; }
        set { knifes[index] = value; }
    }

    public int Length { get { return knifes.Length; } }
}

[System.Serializable]
public class KnifeParametrs
{
    [SerializeField] private string name;
    /// <summary>
    /// These field names are the JSON keys; there is a single thrust angle pair, not a left and a
    /// right one.
    /// </summary>
    [SerializeField] private float forceRatio, torqueRatio, minThrustAngle, maxThrustAngle, addAngle, minCabbageStalkAngle, maxCabbageStalkAngle;
    [SerializeField] private int particlesAmount;

    public KnifeParametrs(string _name, float _force, float _torque, float _minAngle, float _maxAngle, int _particlesAmount, float _addAngle, float _minStalk, float _maxStalk)
    {
        name = _name;
        forceRatio = _force;
        torqueRatio = _torque;
        minThrustAngle = _minAngle;
        maxThrustAngle = _maxAngle;
        particlesAmount = _particlesAmount;
        addAngle = _addAngle;
        minCabbageStalkAngle = _minStalk;
        maxCabbageStalkAngle = _maxStalk;
    }

    public KnifeParametrs()
    {
        name = string.Empty;
        forceRatio = 0;
        torqueRatio = 0;
        minThrustAngle = 0;
        maxThrustAngle = 0;
        particlesAmount = 0;
        addAngle = 0;
        minCabbageStalkAngle = 0;
        maxCabbageStalkAngle = 0;
    }

    public string GetName() { return name; }

    public void GetParametrs(ref float _force, ref float _torque, ref float _minAngle, ref float _maxAngle, ref int _particlesAmount, ref float _addAngle, ref float _minStalk, ref float _maxStalk)
    {
        _force = forceRatio;
        _torque = torqueRatio;
        _minAngle = minThrustAngle;
        _maxAngle = maxThrustAngle;
        _particlesAmount = particlesAmount;
        _addAngle = addAngle;
        _minStalk = minCabbageStalkAngle;
        _maxStalk = maxCabbageStalkAngle;
    }
}
