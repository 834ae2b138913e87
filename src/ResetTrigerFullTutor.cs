/*
 * A state machine behaviour with no overrides, so attaching it changes nothing.
 */
using UnityEngine;

public class ResetTrigerFullTutor : StateMachineBehaviour
{
}
