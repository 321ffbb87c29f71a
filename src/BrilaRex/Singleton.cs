namespace BrilaRex
{
    public class Singleton<T> where T : class, new()
    {
    }
}
