/*
 * Declares a three-member enum whose values default to 0, 1 and 2.
 */
namespace PM.Service
{
    public enum LogSource
    {
        PMService,

        AgentWatch,

        AgentSourceUsage
    }
}
