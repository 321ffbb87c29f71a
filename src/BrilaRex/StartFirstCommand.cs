namespace BrilaRex
{
    /// <summary>
    /// Runs once, after StartUpCommand has added the managers: adds GameManager, whose Awake
    /// starts the resource check.
    /// </summary>
    public class StartFirstCommand : ICommand
    {
        public void Execute(IMessage message)
        {
            AppFacade.Instance.AddManager<GameManager>("GameManager");
        }
    }
}
