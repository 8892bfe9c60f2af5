/// <summary>
/// Component holding only a public mesh reference, assignable in the inspector.
/// </summary>
public class MeshUVFlip : UnityEngine.MonoBehaviour
{
    public UnityEngine.Mesh _mesh;
}
