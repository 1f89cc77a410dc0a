namespace ActionsNamespace
{
    public interface IAiDebugAction
    {
    }
}
