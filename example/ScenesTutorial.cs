// PLACEHOLDER: to be written.
namespace Example
{
    public static partial class Scenes
    {
        static void BuildTutorial() { }
    }
}
