// Stand-in for Yarn Spinner 0.9's results handed to the dialogue UI: Line, Options, Command, OptionChooser.
using System.Collections.Generic;

namespace Yarn
{
    public struct Line
    {
        public string text;
    }

    public struct Options
    {
        public IList<string> options;
    }

    public struct Command
    {
        public string text;
    }

    public delegate void OptionChooser(int selectedOptionIndex);
}
