// PLACEHOLDER: to be written.
namespace Example
{
    public static partial class Scenes
    {
        static void BuildRun(string map) { }
    }
}
