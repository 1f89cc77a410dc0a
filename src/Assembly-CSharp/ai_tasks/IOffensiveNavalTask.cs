public interface IOffensiveNavalTask
{
}
