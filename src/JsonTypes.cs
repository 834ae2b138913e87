/*
 * Lets JsonUtility-style serialization store values that are not plain fields: a DateTime as a
 * long file-time, and a nullable float as a float with a sentinel.
 */
using System;

[Serializable]
public struct JsonDateTime
{
    public long value;

    public static implicit operator DateTime(JsonDateTime jdt)
    {
        return DateTime.FromFileTimeUtc(jdt.value);
    }

    public static implicit operator JsonDateTime(DateTime dt)
    {
        // Years before 2000 are raised to the start of 2000, which keeps ToFileTimeUtc inside its
        // valid range.
        if (dt.Year < 2000)
            dt = new DateTime(2000, 1, 1);

        JsonDateTime jdt = new JsonDateTime();
        jdt.value = dt.ToFileTimeUtc();
        return jdt;
    }
}

[Serializable]
public struct JsonNullableFloat
{
    public float value;

    public static implicit operator float?(JsonNullableFloat fl)
    {
        // -999 means null, so a real value of -999 also reads back as null.
        if (fl.value == -999)
            return null;

        return fl.value;
    }

    public static implicit operator JsonNullableFloat(float? fl)
    {
        JsonNullableFloat nfl = new JsonNullableFloat();
        if (fl.HasValue)
            nfl.value = fl.Value;
        else
            nfl.value = -999;

        return nfl;
    }
}
