/*
 * Declares a MySingleton component with no members of its own.
 */
using UnityEngine;

public class MoveHelpCanvas : MySingleton<MoveHelpCanvas>
{

}
