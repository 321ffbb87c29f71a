// Stand-in for the UnityEngine.Rendering enums the stencil materials take.
namespace UnityEngine.Rendering
{
    public enum ColorWriteMask
    {
        Alpha = 1,
        Blue = 2,
        Green = 4,
        Red = 8,
        All = 15
    }

    public enum CompareFunction
    {
        Disabled = 0,
        Never = 1,
        Less = 2,
        Equal = 3,
        LessEqual = 4,
        Greater = 5,
        NotEqual = 6,
        GreaterEqual = 7,
        Always = 8
    }

    /// <summary>
    /// Unity also defines increment, decrement and invert operations.
    /// </summary>
    public enum StencilOp
    {
        Keep = 0,
        Zero = 1,
        Replace = 2
    }
}
