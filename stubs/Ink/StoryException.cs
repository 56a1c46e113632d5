// Stand-in for inkle's ink runtime (Ink.Runtime), written from the game's calls; not the real interpreter.
// StoryException: thrown for a bad story file, an unknown path, function or variable, or a wrong call.
using System;

namespace Ink.Runtime
{
    public class StoryException : Exception
    {
        public StoryException(string message) : base(message)
        {
        }
    }
}
