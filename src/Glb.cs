/// <summary>
/// One shared instance of T.
/// </summary>
public static class Glb<T> where T : new()
{
    public static T Inst = new T();
}
