/*
 * Stores the achievement list as an asset with two display colours, and offers indexed access,
 * lookups by UI toggle or by state, and a reset that sets every entry to Closed. Each Achivment
 * pairs serialized data with runtime UI references and a state that Unity does not serialize.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "AchivmentsItems", menuName = "Achivments/AchivmentsItems")]
public class AchivmentsItems : ScriptableObject
{
    public Color32 availableColor;
    public Color32 nonAvailableColor;
    
    [SerializeField]
    private Achivment[] list;

    public Achivment this[int index]
    {
        get { return list[index]; }
        set { list[index] = value; }
    }

    public int Length => list.Length;
    
    /// <summary>
    /// Returns the first entry bound to this toggle, or null when none matches.
    /// </summary>
    public Achivment GetAchivment(Toggle toggle)
    {
        return list.Where(x => x.toggle == toggle).FirstOrDefault();
    }
    
    public Achivment GetAchivment(AchivmentState state)
    {
        // Returns the first entry in the given state, or null when no entry has it.
        return list.Where(x => x.state == state).FirstOrDefault();
    }

    public void Reset()
    {
        for (int i = 0; i < list.Length; i++)
        {
            list[i].state = AchivmentState.Closed;
        }
    }
}

[System.Serializable]
public class Achivment
{
    public string name;
    public int reward;
    public Sprite imageOpened;
    [System.NonSerialized]
    public AchivmentState state = AchivmentState.Closed;
    public Color descriptionFontColor = Color.white;
    public FontStyle descriptionFontStyle;
    [HideInInspector]
    public Toggle toggle;
    [HideInInspector]
    public Image stateImage;
    [HideInInspector]
    public Image checkImage;
    [HideInInspector]
    public bool isNew;
    [HideInInspector]
    public Image isNewImage;
}
