// Stand-in hook for Unity's physics step (UnityEngine.Physics2D): the engine loop calls Step() once per fixed step; the components stand-in implements StepImpl.
namespace UnityEngine
{
    public static partial class Physics2D
    {
        static partial void StepImpl();
        internal static void Step() => StepImpl();
    }
}
