// Stand-in for NDesk.Options.dll, which no registry serves: its type NDesk.Options.OptionSet,
// as OptionArgs loads it, handing the work on to its renamed successor Mono.Options.
namespace NDesk.Options
{
    public class OptionSet : Mono.Options.OptionSet
    {
    }
}
