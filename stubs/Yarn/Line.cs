// Stand-in for Yarn Spinner's Yarn.Line (one line of dialogue text handed to the UI).
namespace Yarn
{
    public class Line
    {
        public string text;
    }
}
