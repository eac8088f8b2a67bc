// Stand-in for Yarn Spinner's Yarn.Options (the option texts offered to the player, in order).
using System.Collections.Generic;

namespace Yarn
{
    public class Options
    {
        public IList<string> options;
    }
}
