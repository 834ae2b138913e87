/// <summary>
/// Names four possible results of a cloud save or load attempt.
/// </summary>
public enum CloudResult
{
    Saved,
    Downloaded,
    Unavailable,
    Error
}
