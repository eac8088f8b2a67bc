// Stand-in for Yarn Spinner's Yarn.OptionChooser (the callback that reports which option the player picked).
namespace Yarn
{
    public delegate void OptionChooser(int selectedOptionIndex);
}
