namespace BrilaRex
{
    public interface IMessage
    {
        string Name { get; }
        object Body { get; }
        /// <summary>
        /// The third argument of SendMessageCommand, or null.
        /// </summary>
        string Type { get; }
    }
}
