// Stand-in for Yarn Spinner's Yarn.Unity.YarnCommandAttribute (marks a component method as a <<command>>).
using System;

namespace Yarn.Unity
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class YarnCommandAttribute : Attribute
    {
        public string commandString { get; private set; }

        public YarnCommandAttribute(string commandString)
        {
            this.commandString = commandString;
        }
    }
}
