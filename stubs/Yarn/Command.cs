// Stand-in for Yarn Spinner's Yarn.Command (the text inside a <<command>> that is not part of the language).
namespace Yarn
{
    public class Command
    {
        public string text;
    }
}
