// Stand-in for inkle's ink runtime (Ink.Runtime), written from the game's calls; not the real interpreter.
// Choice: one entry of Story.currentChoices.
using System.Collections.Generic;

namespace Ink.Runtime
{
    public class Choice
    {
        // The choice's text as the story file gives it.
        public string text;
        // Its place in currentChoices, for Story.ChooseChoiceIndex.
        public int index;
        // Where the choice stands: "knot.c-N" or "knot.stitch.c-N" (N: the step's place in that knot or stitch).
        public string sourcePath;
        public List<string> tags = new List<string>();
        // The knot or stitch that choosing it diverts to ("END"/"DONE" end the flow).
        internal string targetPath;
    }
}
