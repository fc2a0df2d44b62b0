// Stand-in for UnityEngine's BoxCollider2D and Animator (not Unity's code): no physics and no animation here.
namespace UnityEngine
{
    public sealed class BoxCollider2D : Behaviour
    {
    }

    public sealed class Animator : Behaviour
    {
        public void SetTrigger(string name)
        {
        }
    }
}
